/*
 * Shows a stable of bulls. It keeps a row of selection buttons matched to the loaded bull list,
 * shows the chosen bull's stats as text and three animated sliders, and slides its model in at
 * riderAnchor while the previous model slides out and is destroyed. SetBull is the entry point for
 * both clicks and the default pick. While a model is still sliding in, SetBull only records the
 * newest pick in nextSelectedBull, and TweenInNewBull applies that pick when it finishes. The
 * stats and model coroutines both wait on TweenInModelInProgress before acting.
 */
using System.Collections;
using System.Collections.Generic;
using IxroNix;
using UnityEngine;
using UnityEngine.UI;
using System;

public class BullStableView : BaseStableView
{
	public Transform 		riderAnchor;
	public Image 			backgroundImage;
	public Text           	nameText;
	public Text           	numRidesText;
	public Text			  	ridePercentage;
	public Text			  	totalPointsText;
	public Text           	coolnessText;
	public Text           	balanceText;
	public Text           	strengthText;
	public Slider		  	coolnessSlider;
	public Slider		  	balanceSlider;
	public Slider		  	strengthSlider;
	public List<BullSelectionButton> selectionButtons;

	private BullStats 		activeBull;
	private BullStats		nextSelectedBull;
    private GameObject      activeModel;
    private int             outTween;
    private int             riderTweenIn;

	protected override void Init ()
	{
		// The camera gets the right half of the screen at full height; at 1920x1080 this gives
		// (960, 0, 960, 1080).
		this.cameraPixelRect = new Rect(Screen.width * 0.5f, 0, Screen.width * 0.5f,Screen.height);
		this.riderAnchor.localScale = Vector3.one;
		// The three sliders get their 0–400 range here, before any value is tweened into them.
		this.SetupSliders();

		// OnPlayfabData handles both the first load and later collection updates, so the button
		// row is rebuilt each time.
		SingletonBehaviour<BullsDataManager>.Instance.OnLoadedPlayfabData += OnPlayfabData;

		SingletonBehaviour<BullsDataManager>.Instance.OnLoadedPlayfabData += (list) => { this.isPlayfabInitiated = true; };
		BullsDataManager.OnUpdatedCollection += this.OnPlayfabData;
		BullsDataManager.OnUpdatedCollection += (list) => { };
		base.Init ();
	}

	private void OnPlayfabData (List<BullStats> data)
	{
		if (data == null)
		{
			Debug.Log("(data == null)");
			return;
		}
		// Growing clones selectionButtons[0] next to the original, so at least one button must
		// exist; with 3 buttons and 5 bulls, two clones are appended.
		if (this.selectionButtons.Count < data.Count)
		{
			while (this.selectionButtons.Count < data.Count)
			{
				GameObject go = GameObject.Instantiate(this.selectionButtons[0].gameObject);
				go.transform.SetParent(this.selectionButtons[0].transform.parent, false);
				this.selectionButtons.Add(go.GetComponent<BullSelectionButton>());
			}
		}
		else if (this.selectionButtons.Count > data.Count)
		{
			while (this.selectionButtons.Count > data.Count)
			{
				// Surplus buttons are removed from the end, destroying the object and the list
				// entry together, so the remaining indices still line up with data.
				GameObject.Destroy(this.selectionButtons[this.selectionButtons.Count - 1].gameObject);
				this.selectionButtons.RemoveAt(this.selectionButtons.Count - 1);
			}
		}
		// Each button is rebound to data[i] and gets the click handler again, so button order
		// follows data order.
		for (int i = 0; i < data.Count; i++)
		{
			this.selectionButtons[i].OnStableButtonClicked = this.OnBullClicked;
			this.selectionButtons[i].SetBullStats(data[i]);
		}
	}

	protected override void RefreshSelectionButtons()
	{
		for (int i = 0; i < this.selectionButtons.Count; i++)
		{
			this.selectionButtons[i].RefreshStats();
		}
	}
	private void OnBullClicked(StableSelectionButton selectionButton)
	{
		// The list scrolls to the clicked button even when it is already active; the highlight
		// follows only when SetBull reports a change.
		this.SetScrollPosition(selectionButton.transform.GetSiblingIndex(), this.selectionButtons.Count);
		if (this.SetBull(selectionButton.bullStats))
		{
			selectionButton.Highlight();
		}
	}

	protected override void SetUpBuyPanel ()
	{
		this.buyPanel.SetupBuyPanel(SingletonBehaviour<BullsDataManager>.Instance.RequestBuy);
		this.buyPanel.OnNotifyStableView = this.RefreshSelectionButtons;
	}

	protected override void SetDefaultEntity ()
	{
		// Clearing activeBull first makes SetBull treat the first available bull as new, so its
		// stats and model load even if it was shown before.
		this.activeBull = null;
		this.SetBull(SingletonBehaviour<BullsDataManager>.Instance.GetFirstAvailableBull());
		for (int i = 0; i < this.selectionButtons.Count; i++)
		{
			if (this.selectionButtons[i].bullStats == this.activeBull)
			{
				SetScrollPosition(this.selectionButtons[i].transform.GetSiblingIndex(), this.selectionButtons.Count);
				this.selectionButtons[i].Highlight();
				break;
			}
		}
	}

	/// <summary>
	/// Returns true whenever stats differs from activeBull, whether it is applied now or queued,
	/// and false when the current bull is picked again. While queued, only the latest pick is kept
	/// and activeBull stays unchanged.
	/// </summary>
	public bool SetBull (BullStats stats)
	{
		if (activeBull != stats)
		{
			if (TweenInModelInProgress)
			{
				nextSelectedBull = stats;
			}
			else
			{
				activeBull = stats;
	            this.SetEntity (stats);
	            StartCoroutine(SetBullStats(stats));
	            StartCoroutine(SetBullModel(stats));
			}
            return true;
		}
		return false;
	}

	private IEnumerator SetBullStats(BullStats stats)
	{
		// Yielding 1 resumes on the next frame, so the labels wait until any model slide-in has
		// finished.
		while (TweenInModelInProgress)
		{
			yield return 1;
		}
        this.nameText.text = stats.name.ToUpper();
        this.numRidesText.transform.parent.gameObject.SetActive(true);
        this.ridePercentage.transform.parent.gameObject.SetActive(true);
        this.totalPointsText.transform.parent.gameObject.SetActive(true);
		this.numRidesText.text = stats.GetNumRides().ToString();
		// The ride percentage is a fraction, so 0.456 is shown as "46%" after scaling and F0
		// rounding.
		this.ridePercentage.text = (stats.GetRidePercentage() * 100.0f).ToString("F0") + "%";
		this.totalPointsText.text = stats.GetTotalPoints().ToString("F0");

		this.SetAttributeStats(stats);
	}

	private void SetAttributeStats(BullStats stats)
	{
		// Each integer display value drives a 0–400 slider and appears in grey rich text after its
		// label.
		int aggr =  stats.GetDisplayProperty(BullStats.SimulationProperty.AGGRESSIVENESS);
		TweenSlider(this.coolnessSlider, aggr);
		this.coolnessText.text = "AGGRESSIVENESS <color=#CCCCCC> " + aggr.ToString() + "</color> ";
		int agility = stats.GetDisplayProperty(BullStats.SimulationProperty.AGILITY);
		TweenSlider(this.balanceSlider, agility);
		this.balanceText.text = "AGILITY <color=#CCCCCC> " + (agility).ToString() + "</color> ";
		int power = stats.GetDisplayProperty(BullStats.SimulationProperty.POWER);
		TweenSlider(this.strengthSlider, power);
		this.strengthText.text = "POWER <color=#CCCCCC> " + (power).ToString() + "</color> ";
	}

	private void SetupSliders()
	{
		this.coolnessSlider.minValue = 0.0f;
		this.coolnessSlider.maxValue = 400f;
		this.balanceSlider.minValue = 0.0f;
		this.balanceSlider.maxValue = 400f;
		this.strengthSlider.minValue = 0.0f;
		this.strengthSlider.maxValue = 400f;
	}
	private void TweenSlider(Slider slider, float value)
	{
		// The start value is captured before the tween, so a second call starts from wherever the
		// previous 0.7 s ease-in-out animation left the slider.
		float startValue = slider.value;
		SingletonBehaviour<TweenTGManager>.Instance.StartTween(0.7f, delegate(float f)
				{
					slider.value = EasingUtility.Interpolate(startValue, value, f, Easing.Mode.EaseInOutQuad);
				});
	}
	private IEnumerator SetBullModel(BullStats stats)
	{
		while (this.TweenInModelInProgress)
		{
			yield return 1;
		}
        // Both coroutines start together, so the old model leaves while the new one loads and
        // enters.
        StartCoroutine(TweenOutCurrentEntity());
        StartCoroutine(TweenInNewBull(stats));
    }
    protected override IEnumerator TweenOutCurrentEntity ()
    {
        // The outgoing model is kept in a local, so the closure still moves and destroys it after
        // activeModel points at the new bull.
        GameObject oldRider = activeModel;
        if (oldRider != null)
        {
            int outTween = SingletonBehaviour<TweenTGManager>.Instance.StartTween(0.7f, delegate(float f) 
            {
                Vector3 pos = oldRider.transform.position;
                // Over 0.7 s the old model moves 1.3 units along x, and z goes from anchor z to
                // anchor z + 2, because the interpolated value runs from 0 to -2 and is
                // subtracted; it is destroyed once f reaches 1.
                pos.x = EasingUtility.Interpolate(riderAnchor.position.x, riderAnchor.position.x + 1.3f, f, Easing.Mode.EASE_OUT_CUBIC);
                pos.z = riderAnchor.position.z - EasingUtility.Interpolate(0.0f, -2.0f, f, Easing.Mode.OutQuad);
                oldRider.transform.position = pos;
                if (f >= 1.0f)
                {
                    GameObject.Destroy(oldRider);
                }
            });
            yield return new WaitForTween(outTween);
        }
    }

    private IEnumerator TweenInNewBull(BullStats stats)
    {
        // The flag is set before the asset request, so any SetBull call during loading or sliding
        // is queued instead of starting another model.
        this.TweenInModelInProgress = true;
        GameObject newModel = null;
        // The asset arrives through a callback and is parented to the anchor but kept hidden until
        // the loop below picks it up.
        stats.GetLineupAsset(delegate(GameObject model) 
        {
            model.transform.SetParent(this.riderAnchor, false);
            newModel = model;
            newModel.SetActive(false);
        });
        while (newModel == null)
        { 
        	yield return 1; 
        }
        this.activeModel = newModel;

        this.activeModel.SetActive(true);
        this.riderTweenIn = TweenTGManager.Instance.StartTween(0.7f, delegate(float f) 
        {
            Vector3 pos = this.activeModel.transform.position;
            // The new model enters from the same +1.3 x offset the old one leaves toward.
            pos.x = EasingUtility.Interpolate(riderAnchor.position.x + 1.3f, riderAnchor.position.x, f, Easing.Mode.OutQuad);
            this.activeModel.transform.position = pos;
        });
        yield return new WaitForTween(this.riderTweenIn);
        // -1 marks that no slide-in tween is running.
        this.riderTweenIn = -1;
        this.TweenInModelInProgress = false;

        // The flag is already cleared, so SetBull applies the queued bull at once rather than
        // queuing it again.
        if (this.nextSelectedBull != null)
		{
			this.SetBull(this.nextSelectedBull);
			this.nextSelectedBull = null;
		}
    }
}
