/*
 * Drives the rider stable screen. On each tween-in it waits for the card and rider data managers
 * to load, then sizes a pool of rider buttons to the rider collection and routes their clicks into
 * SetRider. Choosing a rider redraws the name, record stats, three action-card slot buttons and
 * attribute sliders, and swaps the 3D model by sliding the old one out and the new one in.
 * activeRider is the state every panel reads. A click that arrives while a model is still sliding
 * in is parked in nextSelectedRider and applied when that slide ends.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using IxroNix;

public class RiderStableView : BaseStableView
{
    #region references
    /// <summary>
    /// Loaded rider models are parented here, and both slide tweens measure their x and z positions
    /// from this transform's position.
    /// </summary>
    public Transform riderAnchor;
    public Image backgroundImage;
    public Text nameText;


    // stat panel references 
    public Text streakText;
    /// <summary>
    /// Filled from GetPrizeMoneyEarned in SetRiderStats.
    /// </summary>
    public Text ridePercentage;
    public Text totalPointsText;

    public Text coolnessText;
    public Text balanceText;
    public Text strengthText;

    /// <summary>
    /// Each attribute has a base slider and a bonus slider. The bonus slider is tweened to base
    /// plus bonus, so its fill beyond the base slider shows the bonus. SetupSliders gives all six a
    /// range of 0 to 400.
    /// </summary>
    public Slider coolnessSlider;
    public Slider coolnessBonusSlider;
    public Slider balanceSlider;
    public Slider balanceBonusSlider;
    public Slider strengthSlider;
    public Slider strengthBonusSlider;

    // end of stat panel references
    #endregion
    public EquippableCardButton coolnessButton;
    public EquippableCardButton balanceButton;
    public EquippableCardButton strengthButton;

    public Button selectButton;
    public Text selectedText;

    public RiderCardSelector cardSelector;

    #region entity specific
    public List<RiderSelectionButton> riderSelectionButtons;
    /// <summary>
    /// The rider currently shown. It stays null until the first SetRider, and SetDefaultEntity
    /// clears it so the selected rider is not rejected as unchanged.
    /// </summary>
    private RiderStats activeRider;
    /// <summary>
    /// A rider clicked while TweenInModelInProgress is true. Only the latest click is kept, and
    /// TweenInNewRider consumes it when its slide finishes.
    /// </summary>
    private RiderStats nextSelectedRider;

    /// <summary>
    /// The model on screen. TweenOutCurrentEntity destroys it when its slide-out completes, and
    /// TweenInNewRider replaces it.
    /// </summary>
    private GameObject activeRiderModel;
    #endregion
    /// <summary>
    /// ShowNoCardsMessage fades this group in and out.
    /// </summary>
    [SerializeField] CanvasGroup noCardsAvailableCanvasGroup;
    #region confirm
    int outTween;
    /// <summary>
    /// Holds the id of the model slide-in tween while it runs, and is reset to -1 once it
    /// completes.
    /// </summary>
    int riderTweenIn;

    public Text confirmText;
    public GameObject confirmObject;
    public Button confirmButton;
    public Button cancelConfirmButton;
    #endregion

    /// <summary>
    /// The camera rect covers the left half of the screen, for example 0 to 960 by full height on a
    /// 1920-wide screen. Every field is set up before base.Init runs. The collection-update
    /// subscription made here is removed in OnDestroy.
    /// </summary>
    protected override void Init()
    {
        // setup camera rect so it doesn't conflict with canvas
        cameraPixelRect = new Rect(0, 0, 0.5f * Screen.width, Screen.height);
        // hide the confirmation object
        confirmObject.SetActive(false);

        // Slider ranges must be set before any TweenSlider writes a value, or the slider clamps
        // the value to its old range.
        SetupSliders();
        // hook up the on click select button event
        selectButton.onClick.AddListener(SelectCurrentRider);
        // hook up the on updated data event


        RiderDataManager.OnUpdatedCollection += OnUpdatedPlayfabData;
        SetupEquipmentButtons();


        base.Init();
    }

    void OnDestroy()
    {
        // The event is static on RiderDataManager, so without this it would keep calling back into
        // a destroyed view.
        RiderDataManager.OnUpdatedCollection -= OnUpdatedPlayfabData;
    }

    protected override void OnTweenInBegin()
    {
        // Runs on every tween-in, so the buttons are rebuilt from current data each time the
        // screen opens.
        StartCoroutine(LoadPlayFabData());
        base.OnTweenInBegin();
    }

    /// <summary>
    /// Every slot button plays the click sound and shares the same three callbacks. Those callbacks
    /// receive the button itself and branch on its card type, action type and slot.
    /// </summary>
    void SetupEquipmentButtons()
    {
        coolnessButton.button.onClick.AddListener(() =>
            {
                AudioManager.Instance.PlayPiece(AudioManager.UI.GenericButton);
            });

        balanceButton.button.onClick.AddListener(() =>
            {
                AudioManager.Instance.PlayPiece(AudioManager.UI.GenericButton);
            });

        strengthButton.button.onClick.AddListener(() =>
            {
                AudioManager.Instance.PlayPiece(AudioManager.UI.GenericButton);
            });
        // The slot index given here becomes cardButton.cardSlot, which ShowCardSelection writes
        // into. It must match the array index that SetAttributeStats reads for the same button.
        coolnessButton.SetCardTypeAndSlot(EquippableCardButton.CardType.staticAction, ActionType.COMPOSURE, 0);
        balanceButton.SetCardTypeAndSlot(EquippableCardButton.CardType.staticAction, ActionType.BALANCE, 1);
        strengthButton.SetCardTypeAndSlot(EquippableCardButton.CardType.staticAction, ActionType.STRENGTH, 2);

        coolnessButton.OnCheckIfThereIsCards = AvailableCards;
        coolnessButton.OnOpenCardSelection = ShowCardSelection;
        coolnessButton.OnShowNoCards = ShowNoCardsMessage;

        balanceButton.OnCheckIfThereIsCards = AvailableCards;
        balanceButton.OnOpenCardSelection = ShowCardSelection;
        balanceButton.OnShowNoCards = ShowNoCardsMessage;

        strengthButton.OnCheckIfThereIsCards = AvailableCards;
        strengthButton.OnOpenCardSelection = ShowCardSelection;
        strengthButton.OnShowNoCards = ShowNoCardsMessage;
    }

    /// <summary>
    /// Returns true when activeRider holds a card in that slot. It needs activeRider to be set and
    /// slot to be a valid index into the card array.
    /// </summary>
    bool GotCardAlready(int slot)
    {
        CardAction[] cards = activeRider.GetActionCards();
        if (cards[slot] != null)
        {
            return true;
        }

        return false;
    }

    void ShowNoCardsMessage()
    {
        // Fades in over 0.5 s, and only in the completion callback starts a 1.5 s fade-out, so one
        // call lasts 2 s in total.
        TweenTGManager.Instance.StartTween(0.5f, f =>
            {
                noCardsAvailableCanvasGroup.alpha = EasingUtility.Interpolate(0, 1, f);
            }, () =>
            {
                TweenTGManager.Instance.StartTween(1.5f, f =>
                    {
                        noCardsAvailableCanvasGroup.alpha = EasingUtility.Interpolate(1, 0, f);
                    });
            });
    }

    /// <summary>
    /// Consumable buttons ask whether any consumable is owned. Action buttons ask only about owned
    /// cards of their own action type, so the strength button with no STRENGTH cards owned returns
    /// false even if other types are owned.
    /// </summary>
    bool AvailableCards(EquippableCardButton cardButton)
    {
        if (cardButton.cardType == EquippableCardButton.CardType.consumable)
        {
            List<CardConsumable> consumablesList = CardsConsumablesManager.Instance.GetOwnedEntities();

            return consumablesList.Count > 0;

        }
        else
        {
            List<CardAction> owned = CardsActionManager.Instance.GetOwnedCardsOfType(cardButton.actionType);
            return owned.Count > 0;
        }
    }

    void ShowCardSelection(EquippableCardButton cardButton)
    {

        // Opening the selector is wrapped in an action so it can run now or be deferred behind the
        // confirmation dialog. activeRider is read when these lambdas run, not when
        // ShowCardSelection is called.
        System.Action ShowSelection = () =>
        {
            cardSelector.ShowSelection(cardButton, activeRider, cardSelected =>
            {
                activeRider.SetActionCard(cardSelected, cardButton.cardSlot);
                SetAttributeStats(activeRider);
            }, null);
        };

        // Only replacing an existing action card asks for confirmation. Consumable buttons and
        // empty action slots open the selector directly.
        if (cardButton.cardType != EquippableCardButton.CardType.consumable && cardButton.activeCard != null)
        {
            string message = "Replacing an Action card consumes it";
            ShowConfirmation(message, false, ShowSelection);
        }
        else
        {
            ShowSelection();
        }
    }

    /// <summary>
    /// When skip is true, OnConfirm runs immediately and the dialog never appears.
    /// </summary>
    void ShowConfirmation(string message, bool skip, System.Action OnConfirm)
    {
        if (skip)
        {
            OnConfirm();
        }
        else
        {
            confirmObject.SetActive(true);
            confirmText.text = message;
            // Assigning fresh events drops the listeners from any earlier confirmation, so one
            // click runs only the current OnConfirm.
            confirmButton.onClick = new Button.ButtonClickedEvent();
            confirmButton.onClick.AddListener(() =>
                {
                    confirmObject.SetActive(false);
                    OnConfirm();
                });
            cancelConfirmButton.onClick = new Button.ButtonClickedEvent();
            cancelConfirmButton.onClick.AddListener(() =>
                {
                    confirmObject.SetActive(false);
                });
        }
    }

    /// <summary>
    /// Writes the card into activeRider's slot and updates only the matching slot button. A slot
    /// outside 0 to 2 still stores the card and redraws the stats, but updates no button. A
    /// non-null card that is not a CardAction makes the cast throw before anything is written.
    /// </summary>
    void SetActiveRiderCard(Card card, int slot)
    {
        CardAction actionCard = (CardAction)card;
        activeRider.SetActionCard(card, slot);
        if (slot == 0)
        {
            coolnessButton.SetCard(card, activeRider);
        }
        else if (slot == 1)
        {
            balanceButton.SetCard(card, activeRider);
        }
        else if (slot == 2)
        {
            strengthButton.SetCard(card, activeRider);
        }
        SetAttributeStats(activeRider);
    }
    // initate playfab dat
    IEnumerator LoadPlayFabData()
    {
        // wait for playfab data
        while (CardsCollectibleManager.Instance.WaitingForPlayfab())
        {
            // Each iteration waits one frame.
            yield return 1;
        }

        // Collectible cards are awaited first, then rider data. The buttons are built only after
        // both managers report ready.
        while (RiderDataManager.Instance.WaitingForPlayfab())
        {
            yield return 1;
        }

        isPlayfabInitiated = true;
        OnPlayfabData(RiderDataManager.Instance.Collection);
    }

    /// <summary>
    /// Collection updates go through the same path as the initial load.
    /// </summary>
    void OnUpdatedPlayfabData(List<RiderStats> data)
    {
        OnPlayfabData(data);
    }

    /// <summary>
    /// Grows or shrinks the button list to data.Count, then binds button i to rider i. For example,
    /// 3 buttons and 5 riders gives 2 clones of button 0, while 5 buttons and 2 riders destroys the
    /// last 3. Growing needs at least one button in the list to clone from.
    /// </summary>
    void OnPlayfabData(List<RiderStats> data)
    {
        // populate available rider statss
        // if there's not enough buttons to represent the collection, instantiate new buttons
        if (riderSelectionButtons.Count < data.Count)
        {
            while (riderSelectionButtons.Count < data.Count)
            {
                // instantiate a new button
                GameObject newButton = Instantiate(riderSelectionButtons[0].gameObject);
                // set its parent to the buttons
                newButton.transform.SetParent(riderSelectionButtons[0].transform.parent, false);
                // add the button to the list
                riderSelectionButtons.Add(newButton.GetComponent<RiderSelectionButton>());
            }
        }
        else if (riderSelectionButtons.Count > data.Count)
        {
            while (riderSelectionButtons.Count > data.Count)
            {
                // Removing from the end keeps index 0, the clone template, for as long as data is
                // non-empty.
                Destroy(riderSelectionButtons[riderSelectionButtons.Count - 1].gameObject);
                riderSelectionButtons.RemoveAt(riderSelectionButtons.Count - 1);
            }
        }

        for (int i = 0; i < data.Count; i++)
        {
            // The handler is assigned rather than added, so repeated loads do not stack handlers
            // on reused buttons.
            riderSelectionButtons[i].OnStableButtonClicked = OnRiderClicked;
            riderSelectionButtons[i].SetRiderStats(data[i]);
        }

        // UpdateSelectionButton dereferences activeRider, so it is skipped until a rider has been
        // set.
        if (activeRider != null)
        {
            UpdateSelectionButton();
        }
    }

    /// <summary>
    /// Wired to the buy panel in SetUpBuyPanel, so each button re-reads its rider's stats after a
    /// purchase.
    /// </summary>
    protected override void RefreshSelectionButtons()
    {
        RiderDataManager.Instance.GetSelectedRider();
        // call refresh stats on the selection buttons
        for (int i = 0; i < riderSelectionButtons.Count; i++)
        {
            riderSelectionButtons[i].RefreshStats();
        }
    }

    void OnRiderClicked(StableSelectionButton riderSelectionButton)
    {
        // Scrolls to the clicked button's sibling index whether or not the rider changes.
        SetScrollPosition(riderSelectionButton.transform.GetSiblingIndex(), riderSelectionButtons.Count);
        // The highlight follows only when SetRider accepts the rider. A click made during a model
        // slide is queued, but still returns true and so still highlights.
        if (SetRider(riderSelectionButton.riderStats))
        {
            riderSelectionButton.Highlight();
        }
    }

    /// <summary>
    /// Clearing activeRider first forces SetRider to do a full switch even when the selected rider
    /// is already shown.
    /// </summary>
    protected override void SetDefaultEntity()
    {
        activeRider = null;

        SetRider(RiderDataManager.Instance.GetSelectedRider());

        for (int i = 0; i < riderSelectionButtons.Count; i++)
        {
            // Matches by reference. If no button holds the selected rider, nothing is scrolled to
            // or highlighted.
            if (riderSelectionButtons[i].riderStats == activeRider)
            {
                SetScrollPosition(riderSelectionButtons[i].transform.GetSiblingIndex(), riderSelectionButtons.Count);
                riderSelectionButtons[i].Highlight();
                break;
            }
        }
    }

    // when the player clicks select
    void SelectCurrentRider()
    {
        AudioManager.Instance.PlayPiece(AudioManager.UI.GenericButton);
        // if it's a user updates their current selected rider through RiderDataManager
        if (activeRider != null && RiderDataManager.Instance.SetSelectedRider(activeRider))
        {
            UpdateSelectionButton();
        }
    }

    protected override void SetUpBuyPanel()
    {
        // Buy requests go to RiderDataManager, and a finished purchase refreshes the rider
        // buttons.
        buyPanel.SetupBuyPanel(RiderDataManager.Instance.RequestBuy);
        buyPanel.OnNotifyStableView = RefreshSelectionButtons;
    }

    #region model specific
    // called when the player clicks a Rider button
    public bool SetRider(RiderStats stats)
    {
        // Returns false for the rider already shown. While a model is sliding in, it only queues
        // the rider and returns true without changing activeRider.
        if (activeRider == stats)
        {
            return false;
        }

        if (TweenInModelInProgress)
        {
            nextSelectedRider = stats;
            return true;
        }

        activeRider = stats;
        SetEntity(activeRider);
        UpdateSelectionButton();
        // The model slide is not in progress at this point, so both coroutines pass their wait
        // loops immediately and the stats are written in this frame before the model swap begins.
        StartCoroutine(SetRiderStats(stats));
        StartCoroutine(SetRiderModel(stats));

        return true;
    }

    IEnumerator SetRiderStats(RiderStats stats)
    {
        while (TweenInModelInProgress)
        {
            yield return 1;
        }

        // name stuff
        nameText.text = stats.name.ToUpper();

        // if any rider isn't owned, we hide the stats
        if (stats.isAthleteOwned())
        {
            // An unowned rider has the parent rows of its three record texts hidden. The texts are
            // still written below, so the hidden rows hold current values.
            streakText.transform.parent.gameObject.SetActive(true);
            ridePercentage.transform.parent.gameObject.SetActive(true);
            totalPointsText.transform.parent.gameObject.SetActive(true);

            streakText.text = stats.GetRiderStreak().ToString();
            ridePercentage.text = stats.GetPrizeMoneyEarned().ToString();
            totalPointsText.text = stats.GetTotalPointsGained().ToString();
        }
        else
        {
            streakText.transform.parent.gameObject.SetActive(false);
            ridePercentage.transform.parent.gameObject.SetActive(false);
            totalPointsText.transform.parent.gameObject.SetActive(false);
        }

        streakText.text = stats.GetRiderStreak().ToString();
        ridePercentage.text = stats.GetPrizeMoneyEarned().ToString();
        totalPointsText.text = stats.GetTotalPointsGained().ToString();

        // attributes & bonuses
        SetAttributeStats(stats);
    }

    /// <summary>
    /// The select button shows only for an owned rider that is not already the selected one, and
    /// the selected label shows exactly when it is. activeRider must be non-null.
    /// </summary>
    void UpdateSelectionButton()
    {
        if (activeRider.isSelectedRider)
        {
            selectButton.gameObject.SetActive(false);
        }
        else
        {
            selectButton.gameObject.SetActive(activeRider.owned);
        }

        selectedText.gameObject.SetActive(activeRider.isSelectedRider);
    }

    /// <summary>
    /// Unowned riders get disabled, empty slot buttons, and owned riders show their slot 0 to 2
    /// cards. For each attribute, the base slider goes to the value and the bonus slider to value
    /// plus bonus. For example, composure 150 with bonus 30 tweens the sliders to 150 and 180 and
    /// reads COMPOSURE 150 + 30.
    /// </summary>
    void SetAttributeStats(RiderStats stats)
    {
        CardAction[] actionCards = stats.GetActionCards();
        if (!stats.owned)
        {
            coolnessButton.button.interactable = false;
            balanceButton.button.interactable = false;
            strengthButton.button.interactable = false;

            coolnessButton.SetCard(null, activeRider);
            balanceButton.SetCard(null, activeRider);
            strengthButton.SetCard(null, activeRider);
        }
        else
        {
            coolnessButton.button.interactable = true;
            balanceButton.button.interactable = true;
            strengthButton.button.interactable = true;

            coolnessButton.SetCard(actionCards[0], activeRider);
            balanceButton.SetCard(actionCards[1], activeRider);
            strengthButton.SetCard(actionCards[2], activeRider);
        }

        int coolness = stats.GetDisplayProperty(RiderStats.SimulationProperty.COMPOSURE);
        int coolnessBonus = stats.GetDisplayBonus(RiderStats.SimulationProperty.COMPOSURE);
        TweenSlider(coolnessSlider, coolness);
        TweenSlider(coolnessBonusSlider, coolness + coolnessBonus);
        // The bonus part is written even when the bonus is 0, giving "+ 0".
        coolnessText.text = "COMPOSURE <color=#CCCCCC> " + coolness.ToString() +
            "</color> +<color=#FEC13EFF> " + coolnessBonus.ToString() + "</color>";

        int balance = stats.GetDisplayProperty(RiderStats.SimulationProperty.BALANCE);
        int balanceBonus = stats.GetDisplayBonus(RiderStats.SimulationProperty.BALANCE);
        TweenSlider(balanceSlider, balance);
        TweenSlider(balanceBonusSlider, balance + balanceBonus);
        balanceText.text = "BALANCE <color=#CCCCCC> " + balance.ToString() +
            "</color> +<color=#FC8E38FF> " + balanceBonus.ToString() + "</color>";

        int strength = stats.GetDisplayProperty(RiderStats.SimulationProperty.STRENGTH);
        int strengthBonus = stats.GetDisplayBonus(RiderStats.SimulationProperty.STRENGTH);
        TweenSlider(strengthSlider, strength);
        TweenSlider(strengthBonusSlider, strength + strengthBonus);
        strengthText.text = "STRENGTH <color=#CCCCCC> " + strength.ToString() +
            "</color> +<color=#FF6136FF> " + strengthBonus.ToString() + "</color>";
    }

    /// <summary>
    /// All six sliders share the 0 to 400 range, so base and bonus fills are comparable across
    /// attributes.
    /// </summary>
    void SetupSliders()
    {
        coolnessSlider.minValue = 0;
        coolnessSlider.maxValue = 400;
        coolnessBonusSlider.minValue = 0;
        coolnessBonusSlider.maxValue = 400;

        balanceSlider.minValue = 0;
        balanceSlider.maxValue = 400;
        balanceBonusSlider.minValue = 0;
        balanceBonusSlider.maxValue = 400;

        strengthSlider.minValue = 0;
        strengthSlider.maxValue = 400;
        strengthBonusSlider.minValue = 0;
        strengthBonusSlider.maxValue = 400;
    }

    /// <summary>
    /// Tweens from the slider's current value to the target over 0.7 s with a quartic ease-out. The
    /// start is captured at call time, so a new tween begins from wherever the slider currently
    /// sits.
    /// </summary>
    void TweenSlider(Slider slider, float value)
    {
        float startValue = slider.value;
        SingletonBehaviour<TweenTGManager>.Instance.StartTween(0.7f, f =>
            {
                slider.value = EasingUtility.Interpolate(startValue, value, f, Easing.Mode.EaseOutQuartic);
            });
    }

    /// <summary>
    /// Waits for any running slide-in, then starts the slide-out of the old model and the slide-in
    /// of the new one at the same time.
    /// </summary>
    IEnumerator SetRiderModel(RiderStats stats)
    {
        while (TweenInModelInProgress)
        {
            yield return 1;
        }

        StartCoroutine(TweenOutCurrentEntity());
        StartCoroutine(TweenInNewRider(stats));
    }

    protected override IEnumerator TweenOutCurrentEntity()
    {
        // The old model is captured in a local so that TweenInNewRider replacing activeRiderModel
        // does not redirect this tween.
        GameObject oldRider = activeRiderModel;

        if (oldRider != null)
        {
            int outTween = SingletonBehaviour<TweenTGManager>.Instance.StartTween(0.7f, f =>
            {
                Vector3 position = oldRider.transform.position;
                // x moves from anchor x to anchor x minus 1.3, and z becomes anchor z plus up to
                // 1. With the anchor at (0, 0, 5), f = 1 puts the model at x -1.3, z 6 before it
                // is destroyed.
                position.x = EasingUtility.Interpolate(
                    riderAnchor.position.x,
                    riderAnchor.position.x - 1.3f,
                    f,
                    Easing.Mode.EaseInQuart);
                position.z = riderAnchor.position.z - EasingUtility.Interpolate(
                    0, -1,
                    f,
                    Easing.Mode.easeInCubic);
                oldRider.transform.position = position;
                if (f >= 1)
                {
                    Destroy(oldRider);
                }
            });
            // Completes at once when there is no old model.
            yield return new WaitForTween(outTween);
        }
    }

    IEnumerator TweenInNewRider(RiderStats stats)
    {
        // Setting the flag before loading makes any SetRider call during the load or slide queue
        // its rider instead of switching.
        TweenInModelInProgress = true;

        GameObject newRiderModel = null;

        // The asset arrives through a callback. It is parented with its local transform kept and
        // hidden until the wait loop below sees it.
        stats.GetLineupAsset(riderModel =>
            {
                riderModel.transform.SetParent(riderAnchor, false);
                newRiderModel = riderModel;
                newRiderModel.SetActive(false);
            });

        while (newRiderModel == null)
        {
            yield return 1;
        }

        activeRiderModel = newRiderModel;
        activeRiderModel.SetActive(true);

        // Slides in from anchor x minus 1.3 to anchor x over 0.7 s, leaving y and z as loaded.
        riderTweenIn = SingletonBehaviour<TweenTGManager>.Instance.StartTween(0.7f, f =>
            {
                Vector3 position = activeRiderModel.transform.position;
                position.x = EasingUtility.Interpolate(
                    riderAnchor.position.x - 1.3f,
                    riderAnchor.position.x,
                    f,
                    Easing.Mode.easeInCubic);
                activeRiderModel.transform.position = position;
            });
        yield return new WaitForTween(riderTweenIn);
        riderTweenIn = -1;
        TweenInModelInProgress = false;

        // The queued rider now gets a full switch. If it is already the active rider, SetRider
        // returns false and the queue is simply cleared.
        if (nextSelectedRider != null)
        {
            SetRider(nextSelectedRider);
            nextSelectedRider = null;
        }
    }
    #endregion
}
