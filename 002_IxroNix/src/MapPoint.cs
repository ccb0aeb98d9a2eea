/*
 * Drives one stage marker on a campaign map: Setup fills its floating details panel from stage
 * data and catalog items, SetState chooses marker visuals and title colors, and Update checks each
 * frame whether the point is on screen and applies a parallax offset to the floater. When the
 * point enters or leaves the screen, Update restarts ShowEffect, which scales the floater in or
 * out. The trigger button runs TriggeredEffect or UnTriggerEffect, which drop the floater and
 * slide the details open, or reverse that. The coroutines and Update share the flags isTriggered,
 * isAnimating, canUntrigger and showEffectActive to decide which of them moves the floater.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using IxroNix;
using PlayFab.ClientModels;

public class MapPoint : MonoBehaviour
{
	/// <summary>
	/// Locked blocks triggering and interaction; Latest looks like Unlocked but also shows the
	/// "new" marker.
	/// </summary>
	public enum StageState
	{
		Locked,
		Unlocked,
		Latest
	}

	//========
	// Fields
	//========

	// General
	[SerializeField]
	[Header("General")]
	private float ParallaxRadiusX = 300;
	[SerializeField]
	private float ParallaxRadiusY = 500;
	[SerializeField]
	private float showAnimationTime = 0.5f;
	/// <summary>
	/// Pixels beyond the left and right screen edges that still count as on screen; the vertical
	/// test has no margin.
	/// </summary>
	[SerializeField]
	private float onScreenDetectionMargin = 100;
	// Objects
	[Header("Objects")]
	[SerializeField]
	private RectTransform floaterChild;
	[SerializeField]
	[CustomName("Floater Contents")]
	private RectTransform floaterDetailsContent;
	[SerializeField]
	private Mask animationMask;
	[SerializeField]
	private GameObject lockIcon;
	[SerializeField]
	[CustomName("\"New\" Marker")]
	private CanvasGroup newMarker;
	[SerializeField]
	private GameObject markerLocked;
	[SerializeField]
	private GameObject markerUnlocked;
	[SerializeField]
	private GameObject markerLatest;
	/// <summary>
	/// Slot 3 is always overwritten by the boss bull in Setup.
	/// </summary>
	[SerializeField]
	private Image[] bullIcons = new Image[4];
	[SerializeField]
	private Text[] bullIconNames = new Text[4];
	[SerializeField]
	private RectTransform rewardItemHolder;
	[SerializeField]
	private MapPointDetailsRewardItem rewardItemPrefab;
	[SerializeField]
	private UILineRenderer line;
	[SerializeField]
	private CanvasGroup lineCanvasGroup;
	[SerializeField]
	private Text badgeText;
	[SerializeField]
	private UIStaticText arenaTitle;
	[SerializeField]
	private Outline arenaTitleOutline;
	[SerializeField]
	private Button triggerButton;
	[SerializeField]
	private Button playButton;
	[SerializeField]
	private TutorialHintUI tutorialHintInitial;
	[SerializeField]
	private TutorialHintUI tutorialHintRide;
	[Space(10)]
	[SerializeField]
	private Text prizeMoney1;
	[SerializeField]
	private Text prizeMoney2;
	[SerializeField]
	private Text prizeMoney3;
	[SerializeField]
	private Text prizeMoneyF1st;
	[SerializeField]
	private Text prizeMoneyF2nd;
	[SerializeField]
	private Text prizeMoneyF3rd;
	// State Tweaks
	[Header("State tweaks"), CustomName("Title Normal Sprite")]
	[SerializeField]
	private Sprite arenaTitleNormalSprite;
	[SerializeField]
	[CustomName("Title Triggered Sprite")]
	private Sprite arenaTitleTriggeredSprite;
	[SerializeField]
	[CustomName("Title Normal Color")]
	private Color arenaTitleNormalColor;
	[SerializeField]
	[CustomName("Title Triggered Color")]
	private Color arenaTitleTriggeredColor;
	[SerializeField]
	[CustomName("Title Locked Color")]
	private Color arenaTitleLockedColor;
	[SerializeField]
	[CustomName("Outline Standard Color")]
	private Color arenaTitleOutlineNormalColor;
	[SerializeField]
	[CustomName("Outline Triggered Color")]
	private Color arenaTitleOutlineTriggeredColor;
	[SerializeField]
	[CustomName("Outline Locked Color")]
	private Color arenaTitleOutlineLockedColor;
	[SerializeField]
	private Color lineNormalColor;
	[SerializeField]
	private Color lineLockedColor;
	[SerializeField]
	private float lineNormalAlpha;
	[SerializeField]
	private float lineLockedAlpha;
	// Triggered tweaks
	[CustomName("Floater Open Pos")]
	[Header("Triggered-effect Tweaks")]
	[SerializeField]
	private int floaterTriggeredPos = -200;
	[SerializeField]
	[CustomName("Floater In Time")]
	private float floaterTriggeredPosInTime = 0.3f;
	[CustomName("Floater Out Time")]
	[SerializeField]
	private float floaterTriggeredPosOutTime = 0.25f;
	[CustomName("Content Open Time")]
	[SerializeField]
	private float floaterContentTriggeredOpenTime = 0.5f;
	[CustomName("Content Close Time")]
	[SerializeField]
	private float floaterContentTriggeredCloseTime = 0.25f;

	// Other
	private StageState stageState;
	private CampaignStage campaignStage;
	private MapPanel mapPanelManager;
	private RectTransform selfRect;
	private RectTransform parentRect;
	private Vector2 canvasRes;
	/// <summary>
	/// Parallax offset recomputed by Update while on screen; the coroutines read it as the
	/// floater's resting position.
	/// </summary>
	private Vector2 floaterDesiredPos;
	private Vector2 screenPos;
	private CanvasGroup floaterCanvasGroup;
	private bool isOnScreen = false;
	private bool lastOnScreen = false;
	private bool isAnimating;
	private bool isTriggered;
	/// <summary>
	/// Set while ShowEffect runs so UnTriggerEffect can end its return movement early and leave the
	/// floater to ShowEffect.
	/// </summary>
	private bool showEffectActive = false;
	private Coroutine activeShowEffect;
	/// <summary>
	/// True only between the end of TriggeredEffect and the start of UnTriggerEffect, so a close
	/// can't start mid-open or twice.
	/// </summary>
	private bool canUntrigger;
	private float lineStartThickness;
	private float triggeredXPos;

	public CampaignStage CampaignStage
	{
		get { return campaignStage; }
	}

	public MapPanel MapPanelManager
	{
		get { return mapPanelManager; }
		set { mapPanelManager = value; }
	}

	/// <summary>
	/// Every marker and the lock icon are turned off first, so exactly one state marker is active
	/// afterwards; Locked adds the lock icon and Latest adds the "new" marker.
	/// </summary>
	public void SetState(StageState state)
	{
		this.stageState = state;

		markerLocked.SetActive(false);
		markerUnlocked.SetActive(false);
		markerLatest.SetActive(false);
		newMarker.gameObject.SetActive(false);
		lockIcon.SetActive(false);

		switch (stageState)
		{
			case StageState.Locked:
				markerLocked.SetActive(true);
				lockIcon.SetActive(true);
				arenaTitle.color = arenaTitleLockedColor;
				arenaTitleOutline.effectColor = arenaTitleOutlineLockedColor;
				lineCanvasGroup.alpha = lineLockedAlpha;
				line.color = lineLockedColor;
				arenaTitle.ForceRebuild = true;
				break;
			default:
				arenaTitle.color = arenaTitleNormalColor;
				arenaTitleOutline.effectColor = arenaTitleOutlineNormalColor;
				lineCanvasGroup.alpha = lineNormalAlpha;
				line.color = lineNormalColor;
				arenaTitle.ForceRebuild = true;
				if (stageState == StageState.Unlocked)
				{
					markerUnlocked.SetActive(true);
				}
				else if (stageState == StageState.Latest)
				{
					markerLatest.SetActive(true);
					newMarker.gameObject.SetActive(true);
				}
				break;
		}
	}

	public bool IsUnlocked()
	{
		return stageState != StageState.Locked;
	}

	/// <summary>
	/// Calling this again adds another set of reward items under rewardItemHolder, because existing
	/// children are not removed.
	/// </summary>
	public void Setup(CampaignStage stageData, int userProgress, int userSubProgress, List<CatalogItem> allRewardItems)
	{
		this.campaignStage = stageData;
		// Arena Names
		arenaTitle.text = stageData.name;
		arenaTitle.ForceRebuild = true;

		// Bull info
		int actualIcons = Mathf.Min(4, campaignStage.bullPool.Count);
		for (int i = 0; i < actualIcons; ++i)
		{
			BullStats bullStats = campaignStage.bullPool[i];
			bullIcons[i].sprite = AssetBundleManager.Instance.GetSpriteAsset("BullThumbnails/Thumbnail_" + bullStats.graphicAssetName);
			bullIconNames[i].text = bullStats.name;
		}

		var boss = campaignStage.bossBull;
		bullIcons[3].sprite = AssetBundleManager.Instance.GetSpriteAsset("BullThumbnails/Thumbnail_" + boss.graphicAssetName);
		bullIconNames[3].text = boss.name;

		// Rewards
		bool lower_stage = userProgress > campaignStage.stageID;
		bool same_stage = userProgress == campaignStage.stageID;
		for (int i = 0; i < campaignStage.rewards.Count; i++)
		{
			// A reward ID with no matching catalog item is logged and skipped, but the round tags
			// of later rewards still follow their index i.
			int itemIndex = allRewardItems.FindIndex(delegate (CatalogItem a) { return a.ItemId == campaignStage.rewards[i]; });
			if (itemIndex >= 0)
			{
				CatalogItem rewardItem = allRewardItems[itemIndex];
				MapPointDetailsRewardItem listItem = Instantiate(rewardItemPrefab);
				listItem.transform.SetParent(rewardItemHolder);
				listItem.transform.localScale = Vector3.one;
				bool hasFreedIt = userSubProgress <= (i + 1);
				bool isAvailable = (!lower_stage) && ((!same_stage) || hasFreedIt);
				// With three rewards the tags are "ROUND 2", "ROUND 3" and "FINAL"; the last
				// reward is always "FINAL".
				string roundTag = i < campaignStage.rewards.Count - 1 ? string.Format("ROUND {0}", i + 2) : "FINAL";
				JSONObject itemData = new JSONObject(rewardItem.CustomData, -2, false, false);
				listItem.SetData(roundTag, rewardItem.DisplayName, rewardItem.ItemClass, rewardItem.Description, itemData);
				listItem.SetAvailable(isAvailable);
			}
			else
			{
				Debug.LogErrorFormat("Failed to find PlayFab item for reward item {0}", campaignStage.rewards[i]);
			}
		}

		// Stage details
		badgeText.text = campaignStage.stageID.ToString();
		// N0 gives whole numbers with group separators in the current culture, for example 12500
		// as "12,500"; a missing entry shows "-".
		prizeMoney1.text = campaignStage.prizeMoney.Count >= 1 ? string.Format("{0:N0}", campaignStage.prizeMoney[0]) : "-";
		prizeMoney2.text = campaignStage.prizeMoney.Count >= 2 ? string.Format("{0:N0}", campaignStage.prizeMoney[1]) : "-";
		prizeMoney3.text = campaignStage.prizeMoney.Count >= 3 ? string.Format("{0:N0}", campaignStage.prizeMoney[2]) : "-";

		prizeMoneyF1st.text = campaignStage.prizeMoneyFinal.Count >= 1 ? string.Format("{0:N0}", campaignStage.prizeMoneyFinal[0]) : "-";
		prizeMoneyF2nd.text = campaignStage.prizeMoneyFinal.Count >= 2 ? string.Format("{0:N0}", campaignStage.prizeMoneyFinal[1]) : "-";
		prizeMoneyF3rd.text = campaignStage.prizeMoneyFinal.Count >= 3 ? string.Format("{0:N0}", campaignStage.prizeMoneyFinal[2]) : "-";
	}

	/// <summary>
	/// The floater starts centered at scale zero, so ShowEffect grows it from nothing. It is also
	/// non-interactive and its details are hidden until it is shown. The line's inspector thickness
	/// is kept as the full width that ShowEffect animates toward.
	/// </summary>
	private void Start()
	{
		// Get variables
		selfRect = GetComponent<RectTransform>();
		parentRect = selfRect.parent.GetComponent<RectTransform>();
		CanvasScaler canvasScaler = GetComponentInParent<CanvasScaler>();
		canvasRes = canvasScaler.referenceResolution;
		this.floaterChild.localPosition = Vector2.zero;
		this.floaterChild.localScale = Vector3.zero;

		floaterCanvasGroup = floaterChild.GetComponent<CanvasGroup>();
		floaterCanvasGroup.interactable = false;
		floaterCanvasGroup.blocksRaycasts = false;
		floaterDetailsContent.gameObject.SetActive(false);
		floaterDetailsContent.parent.gameObject.SetActive(false);

		lineStartThickness = line.Thickness;

		// The play button disables itself after one press, so later taps don't call StartCampaign
		// again.
		playButton.onClick.AddListener(() =>
		{
			AudioManager.Instance.PlayPiece(AudioManager.UI.GenericButton, false);
			StartCampaign();
			playButton.interactable = false;
			tutorialHintInitial.CompletedTutorial();
			tutorialHintRide.CompletedTutorial();
		});

		triggerButton.onClick.AddListener(() =>
		{
			AudioManager.Instance.PlayPiece(AudioManager.UI.GenericButton, false);
			if (!isTriggered)
			{
				FocusAndTrigger();
			}
			else
			{
				UnTrigger();
			}
		});
	}

	/// <summary>
	/// Only unlocked points show hints: the initial hint while closed, the ride hint while open.
	/// </summary>
	private void OnEnable()
	{
		if (IsUnlocked())
		{
			tutorialHintInitial.SetActive(false);
			tutorialHintRide.SetActive(false);

			if (isTriggered)
			{
				tutorialHintInitial.SetActive(false);
				tutorialHintRide.SetActive(true);
			}
			else
			{
				tutorialHintInitial.SetActive(true);
				tutorialHintRide.SetActive(false);
			}
		}
	}

	private void StartCampaign()
	{
		TournamentManager.Instance.PrepareTournamentSession(campaignStage);
	}

	public List<BullStats> GetBulls()
	{
		return campaignStage.bullPool;
	}

	public RiderStats GetFirstRider()
	{
		return campaignStage.riderPool[0];
	}

	/// <summary>
	/// Ignored when already open, locked or off screen. The map panel focuses on this point over
	/// 0.5 s while the open animation runs at the same time, and the winch sound is delayed 0.3 s.
	/// </summary>
	public void FocusAndTrigger()
	{
		if (isTriggered || !IsUnlocked() || !isOnScreen)
		{
			return;
		}

		AudioManager.Instance.PlayPieceDelay(AudioManager.UI.WindowOpenWinch, 0.3f);

		MapPanelManager.FocusOnMapPoint(this, 0.5f);
		StartCoroutine(TriggeredEffect());
	}

	public void UnTrigger()
	{
		if (!canUntrigger)
		{
			return;
		}
		StartCoroutine(UnTriggerEffect());
	}

	/// <summary>
	/// Runs in two phases. First it moves the floater down, then it slides the details content into
	/// view. The mask is enabled only for the duration so the sliding content is clipped.
	/// </summary>
	IEnumerator TriggeredEffect()
	{
		animationMask.enabled = true;
		animationMask.graphic.enabled = true;
		isAnimating = true;
		isTriggered = true;
		triggerButton.image.sprite = arenaTitleTriggeredSprite;
		arenaTitleOutline.effectColor = arenaTitleOutlineTriggeredColor;
		arenaTitle.color = arenaTitleTriggeredColor;
		arenaTitle.ForceRebuild = true;
		// Fix 'new' marker still showing
		if (newMarker.gameObject.activeSelf)
		{
			TweenTG.Tween(newMarker, 1, 0, 0.25f, Easing.Mode.easeInCubic, () =>
			{
				newMarker.gameObject.SetActive(false);
			});
		}
		tutorialHintInitial.SetActive(false);

		float t = 0;
		float startY = floaterChild.localPosition.y;
		// The target is taken relative to this point's own local y, so the floater lands at the
		// same parent-space height wherever the point sits. For example, with local y 120 and
		// floaterTriggeredPos -200, toY is -320.
		float toY = -selfRect.localPosition.y + floaterTriggeredPos;
		while (true)
		{
			// t grows by the frame time over the duration. The loop yields once more after t
			// reaches 1 and then stops.
			t += Time.deltaTime / floaterTriggeredPosInTime;
			t = Mathf.Max(0, t);

			var usedY = EasingUtility.Interpolate(startY, toY, t, Easing.Mode.InSine);
			Vector2 anchoredPos;
			anchoredPos.x = floaterDesiredPos.x;
			anchoredPos.y = usedY;
			floaterChild.localPosition = anchoredPos;
			yield return null;
			if (t >= 1) { break; }
		}

		// Stored so Update can close the panel if the floater later drifts more than 50 units
		// sideways from this x.
		triggeredXPos = floaterChild.localPosition.x;

		t = 0;
		// The content starts one full height above its rest position and slides to 0. For example,
		// a 300-high panel moves from y 300 down to 0.
		startY = floaterDetailsContent.sizeDelta.y;
		toY = 0;

		floaterDetailsContent.gameObject.SetActive(true);
		floaterDetailsContent.parent.gameObject.SetActive(true);

		while (true)
		{
			t += Time.deltaTime / floaterContentTriggeredOpenTime;
			t = Mathf.Max(0, t);

			var usedY = EasingUtility.Interpolate(startY, toY, t, Easing.Mode.InSine);
			Vector2 anchoredPos = floaterDetailsContent.localPosition;
			anchoredPos.y = usedY;
			floaterDetailsContent.localPosition = anchoredPos;
			yield return null;
			if (t >= 1) { break; }
		}
		tutorialHintRide.SetActive(true);
		isAnimating = false;
		canUntrigger = true;
		animationMask.enabled = false;
		animationMask.graphic.enabled = false;
	}

	/// <summary>
	/// Reverses TriggeredEffect: the content slides up by its height and is hidden, then the
	/// floater returns to the parallax height.
	/// </summary>
	IEnumerator UnTriggerEffect()
	{
		animationMask.enabled = true;
		animationMask.graphic.enabled = true;
		canUntrigger = false;
		isAnimating = true;
		triggerButton.image.sprite = arenaTitleNormalSprite;
		arenaTitleOutline.effectColor = arenaTitleOutlineNormalColor;
		arenaTitle.color = arenaTitleNormalColor;
		arenaTitle.ForceRebuild = true;

		float t = 0;
		float startY = 0;
		float toY = floaterDetailsContent.sizeDelta.y;
		tutorialHintInitial.SetActive(true);
		tutorialHintRide.SetActive(false);

		floaterDetailsContent.gameObject.SetActive(true);
		floaterDetailsContent.parent.gameObject.SetActive(true);
		while (true)
		{
			t += Time.deltaTime / floaterContentTriggeredCloseTime;
			t = Mathf.Max(0, t);

			var usedY = EasingUtility.Interpolate(startY, toY, t, Easing.Mode.InSine);
			Vector2 anchoredPos = floaterDetailsContent.localPosition;
			anchoredPos.y = usedY;
			floaterDetailsContent.localPosition = anchoredPos;
			yield return null;
			if (t >= 1) { break; }
		}
		floaterDetailsContent.gameObject.SetActive(false);
		floaterDetailsContent.parent.gameObject.SetActive(false);


		startY = floaterChild.localPosition.y;
		t = 0; // Reset t for use as return movement
		while (true)
		{
			t += Time.deltaTime / floaterTriggeredPosOutTime;
			t = Mathf.Max(0, t);

			var usedY = EasingUtility.Interpolate(startY, floaterDesiredPos.y, t, Easing.Mode.InSine);
			Vector2 anchoredPos;
			anchoredPos.x = floaterDesiredPos.x;
			anchoredPos.y = usedY;
			floaterChild.localPosition = anchoredPos;
			yield return null;
			// Also stops as soon as ShowEffect is running, leaving the floater's scale and
			// position to that coroutine.
			if (t >= 1 || showEffectActive) { break; }
		}
		// isTriggered is cleared only here, so Update keeps the floater's y untouched until the
		// return movement ends.
		isTriggered = false;
		isAnimating = false;

		animationMask.enabled = false;
		animationMask.graphic.enabled = false;
	}

	/// <summary>
	/// Forward grows the floater from its current scale to one and moves it from the center to the
	/// parallax position. Backward shrinks it to zero toward the center in half the time, for
	/// example 0.25 s when showAnimationTime is 0.5.
	/// </summary>
	IEnumerator ShowEffect(bool forward)
	{
		showEffectActive = true;
		isAnimating = true;
		// Hiding closes the panel at once without the slide animation.
		if (!forward)
		{
			// Finish UnTrigger immediately
			isTriggered = false;
			floaterDetailsContent.gameObject.SetActive(false);
			floaterDetailsContent.parent.gameObject.SetActive(false);
		}

		float t = 0;
		float modifT = 0;
		float usedT = 0;
		float duration = forward ? this.showAnimationTime : this.showAnimationTime * 0.5f;
		Vector2 startPos = floaterChild.localPosition;
		Vector3 startScale = floaterChild.localScale;

		if (!forward)
		{
			tutorialHintInitial.SetActive(false);
		}

		// The floater takes clicks only while shown and unlocked.
		floaterCanvasGroup.interactable = forward && IsUnlocked();
		floaterCanvasGroup.blocksRaycasts = forward && IsUnlocked();


		while (true)
		{
			t += Time.deltaTime / duration;
			// Unlike the trigger coroutines, t is capped at 1 here.
			t = Mathf.Min(1, t);

			// Determine mode
			modifT = forward ? t : 1 - t;

			// Determine position in transition
			usedT = EasingUtility.Interpolate(0, 1, modifT, forward ? Easing.Mode.BackEaseOut : Easing.Mode.InBack);

			// Transition everything
			line.Thickness = Mathf.Lerp(0, lineStartThickness, usedT);
			floaterChild.localScale = Vector3.Lerp(
					forward ? startScale : Vector3.zero,
					forward ? Vector3.one : startScale,
					usedT);
			floaterChild.localPosition = Vector2.LerpUnclamped(
					Vector2.zero,
					forward ? floaterDesiredPos : startPos,
					usedT);

			yield return null;

			if (t >= 1) { break; }
		}

		showEffectActive = false;
		isAnimating = false;
		// Brings back the initial hint after showing an unlocked point.
		if (forward && stageState != StageState.Locked)
		{
			tutorialHintInitial.SetActive(true);
		}
	}

	/// <summary>
	/// The point's world position is read as screen coordinates. With a margin of 100 and a width
	/// of 1920, x counts as on screen from -100 to 2020, and y from 0 to the screen height.
	/// </summary>
	void Update()
	{
		screenPos = selfRect.position;

		isOnScreen = MathTG.IsWithin(screenPos.x, -onScreenDetectionMargin, Screen.width + onScreenDetectionMargin) &&
						MathTG.IsWithin(screenPos.y, 0, Screen.height);

		if (isOnScreen)
		{
			// Do parallax effect
			Vector2 res = new Vector2();
			// Maps screen x from 0..width to -1..1 and y from 0..height to 1..-1, then scales by
			// the parallax radii. A point at the screen center gives (0,0); a point at the left
			// edge gives x = -ParallaxRadiusX; a point at the bottom gives y = +ParallaxRadiusY.
			res.x = MathTG.Remap(screenPos.x, 0, Screen.width, -1, 1);
			res.y = MathTG.Remap(screenPos.y, 0, Screen.height, 1, -1);
			floaterDesiredPos = res;
			floaterDesiredPos.x *= ParallaxRadiusX;
			floaterDesiredPos.y *= ParallaxRadiusY;

			// While opening or closing, the coroutines drive y, so only x follows the parallax
			// here.
			if (isAnimating && isTriggered)
			{
				Vector2 anchoredPos = floaterChild.localPosition;
				anchoredPos.x = floaterDesiredPos.x;
				floaterChild.localPosition = anchoredPos;
			}
			else if (!isAnimating)
			{
				if (canUntrigger)
				{
					// Check if content has become misaligned with floater, reset accordingly
					if (!MathTG.IsWithin(floaterChild.localPosition.x, triggeredXPos - 50, triggeredXPos + 50))
					{
						UnTrigger();
					}
				}

				// Don't animate X position at times
				if (isTriggered)
				{
					Vector3 localPos = floaterDesiredPos;
					localPos.y = floaterChild.localPosition.y;
					floaterChild.localPosition = localPos;
				}
				else
				{
					floaterChild.localPosition = floaterDesiredPos;
				}

			}

			// Runs only on the frame the point comes on screen. Any running show or hide is
			// stopped so the new one starts from the floater's current scale and position.
			if (lastOnScreen != isOnScreen)
			{
				if (activeShowEffect != null)
				{
					StopCoroutine(activeShowEffect);
				}
				activeShowEffect = StartCoroutine(ShowEffect(true));
			}
		}
		else
		{
			if (lastOnScreen != isOnScreen)
			{
				if (activeShowEffect != null)
				{
					StopCoroutine(activeShowEffect);
				}
				activeShowEffect = StartCoroutine(ShowEffect(false));
			}
		}

		// Always do
		{
			// Updated after the checks so the next frame can detect a change.
			lastOnScreen = isOnScreen;
		}
	}
}
