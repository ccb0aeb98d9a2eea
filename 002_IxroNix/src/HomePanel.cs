/*
 * Runs the home screen as a small state machine over HomePanelState. Button clicks call
 * SwitchState, which records the state being left and then fires the OnChangedState delegate. The
 * handlers subscribed in Awake show at most one content panel, toggle the top and bottom button
 * bars, restyle the three main tab buttons and remember the last main tab (campaign, arcade or
 * tournaments). Side panels such as inventory, shop or card get a back action that returns to that
 * remembered main tab. Clicks also play a button sound, and tweening the panel in starts the home
 * music.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using IxroNix;

public class HomePanel : BasePanelUI {
    public enum HomePanelState {
        campaign,
        arcade,
        tournaments,
        social,
        inventory,
        buckles,
        shop,
        card,
        settings,
    }

    public BasePanelUI topButtonPanel;
    public BasePanelUI bottomButtonPanel;

    public Button campaignButton;
    public Button arcadeButton;
    public Button tournamentsButton;

    public Button socialButton;

    public Text campaignButtonText;
    public Text arcadeButtonText;
    public Text tournamentsButtonText;

    public Outline campaignButtonTextOutline;
    public Outline arcadeButtonTextOutline;
    public Outline tournamentsButtonTextOutline;

    public Button inventoryButton;
    public Button bucklesButton;
    public Button shopButton;
    public Button cardButton;
    public Button settingsButton;
    public Button helpButton;

    public BasePanelUI campaignPanel;
    public BasePanelUI arcadePanel;
    public BasePanelUI tournamentPanel;
    public BasePanelUI socialPanel;
    public BasePanelUI inventoryPanel;
    public BasePanelUI bucklesPanel;
    public BasePanelUI shopPanel;
    public HomeCardPanel cardPanel;

    public Sprite activeTabButtonSprite;
    public Sprite idleTabButtonSprite;

    /// <summary>
    /// Defaults to campaign, the first enum value, until the first real SwitchState; the
    /// OnChangedState setter replays it to each newly added handler.
    /// </summary>
    HomePanelState currentState;
    Action<HomePanelState> onChangedState;
    public Action<HomePanelState> OnChangedState {
        set {
            // The setter sees the whole combined delegate after each +=, so when the list has
            // grown it runs only the newly added handler once with the current state, letting a
            // late subscriber sync immediately. Assigning null clears the delegate, so the last
            // handler can be removed.
            if (value == null) {
                onChangedState = null;
                return;
            }
            var awaiters = value.GetInvocationList();
            if (onChangedState == null || awaiters.Length > onChangedState.GetInvocationList().Length) {
                awaiters[awaiters.Length - 1].DynamicInvoke(currentState);
            }
            onChangedState = value;
        }
        get { return onChangedState; }
    }
    /// <summary>
    /// Holds the state that was current just before the latest real change. SwitchState writes it
    /// before firing the handlers, so UpdatePreviousMainState reads the state being left.
    /// </summary>
    HomePanelState previousState;
    /// <summary>
    /// Holds the last of campaign, arcade or tournaments that was left, and starts as campaign.
    /// Every side panel's back action switches to it.
    /// </summary>
    HomePanelState previousMainState;

    protected override void OnTweenInBegin() {
        base.OnTweenInBegin();
        // Home background music starts each time the panel begins tweening in, after the base
        // class has done its own handling.
        SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.Music.BG_Home, true);
    }

    void Awake () {
        campaignButton.onClick.AddListener(OnCampaignButtonClick);
        arcadeButton.onClick.AddListener(OnArcadeButtonClick);

        socialButton.onClick.AddListener(OnSocialButtonClick);

        inventoryButton.onClick.AddListener(OnInventoryButtonClick);
        bucklesButton.onClick.AddListener(OnBucklesButtonClick);
        shopButton.onClick.AddListener(OnShopButtonClick);
        cardButton.onClick.AddListener(OnCardbuttonClick);
        settingsButton.onClick.AddListener(OnShopButtonClick);
        helpButton.onClick.AddListener(OnHelpButtonClick);

        // Many panels can only exit back to home panel
        inventoryPanel.SetUpBackButton(() => { SwitchToPreviousMainstate(); });
        bucklesPanel.SetUpBackButton(() => { SwitchToPreviousMainstate(); });
        shopPanel.SetUpBackButton(() => { SwitchToPreviousMainstate(); });
        cardPanel.SetUpBackButton(() => { SwitchToPreviousMainstate(); });
        // The arcade panel is a main tab too, yet its back action also goes to previousMainState.
        // Going from campaign to arcade stores campaign, so back from arcade returns to campaign.
        arcadePanel.SetUpBackButton(() => { SwitchToPreviousMainstate(); });
        socialPanel.SetUpBackButton(() => { SwitchToPreviousMainstate(); });

        // Each += runs the setter, which calls the newly added handler at once with currentState
        // (campaign at this point). The panels, bars and tab styling are therefore set up during
        // Awake, before any click.
        OnChangedState += UpdatePanels;
        OnChangedState += UpdateButtons;
        OnChangedState += UpdatePreviousMainState;
        OnChangedState += (newstate) => {
            SingletonBehaviour<HelpshiftManager>.Instance.LeaveBreadCrumb("Changed Homepanelstate:" + newstate.ToString());
        };

        // FindObjectOfType returns null when no active leaderboard panel exists, and then no login
        // prompt is wired.
        var leaderboardPanel = FindObjectOfType<UserLeaderBoardPanel>();
        if (leaderboardPanel != null) {
            leaderboardPanel.onLeaderboardUpdated.AddListener(() => {
                SingletonBehaviour<FacebookManager>.Instance.PromptForLoginFromSocial();
            });
        }
    }

    /// <summary>
    /// Used as the back action of every side panel; see previousMainState for how the target is
    /// chosen.
    /// </summary>
    private void SwitchToPreviousMainstate() {
        SwitchState(previousMainState);
    }

    private void OnCampaignButtonClick() {
        SwitchState(HomePanelState.campaign);
        SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.GenericButton);
    }

    private void OnArcadeButtonClick() {
        SwitchState(HomePanelState.arcade);
        SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.GenericButton);
    }

    private void OnTournamentsButtonClick() {
        SwitchState(HomePanelState.tournaments);
        SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.GenericButton);
    }

    private void OnSocialButtonClick() {
        SwitchState(HomePanelState.social);
        SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.GenericButton);

        // The leaderboard refresh is requested after the state switch, and the leaderboard panel
        // itself decides whether this counts as the first time.
        var leaderboardPanel = FindObjectOfType<UserLeaderBoardPanel>();
        if (leaderboardPanel != null) {
            leaderboardPanel.UpdateLeaderboardIfFirstTime();
        }
    }

    private void OnInventoryButtonClick() {
        SwitchState(HomePanelState.inventory);
        SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.GenericButton);
    }

    private void OnBucklesButtonClick() {
        SwitchState(HomePanelState.buckles);
        SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.GenericButton);
    }

    private void OnShopButtonClick() {
        SwitchState(HomePanelState.shop);
        SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.GenericButton);
    }

    private void OnCardbuttonClick() {
        SwitchState(HomePanelState.card);
        SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.GenericButton);
    }

    private void OnSettingsButtonClick() {
        SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.GenericButton);
    }

    /// <summary>
    /// Help does not change state; it only opens the FAQ and plays the click sound.
    /// </summary>
    private void OnHelpButtonClick() {
        SingletonBehaviour<HelpshiftManager>.Instance.OnFAQ();
        SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.GenericButton);
    }

    private void UpdateButtons(HomePanelState newState) {
        campaignButton.interactable = newState != HomePanelState.campaign;
        arcadeButton.interactable = newState != HomePanelState.arcade;

        // The top bar shows only on campaign and tournaments, and the bottom bar on those two plus
        // shop. For example, switching to inventory hides both bars.
        topButtonPanel.SetActive(newState == HomePanelState.campaign || newState == HomePanelState.tournaments);
        bottomButtonPanel.SetActive(newState == HomePanelState.campaign || newState == HomePanelState.tournaments ||  newState == HomePanelState.shop);
    }

    /// <summary>
    /// Reads previousState, the state being left, not newState. Going campaign → inventory stores
    /// campaign. Going inventory → shop then keeps campaign, because inventory is not a main tab,
    /// so back from shop returns to campaign.
    /// </summary>
    private void UpdatePreviousMainState(HomePanelState newState)
    {
        if (previousState == HomePanelState.campaign
         || previousState == HomePanelState.arcade
         || previousState == HomePanelState.tournaments)
        {
            previousMainState = previousState;
        }

        // The selected main tab gets the active sprite, white text and a black outline. The other
        // two get the idle sprite, black text and a white outline.
        campaignButton.image.sprite = newState == HomePanelState.campaign ? activeTabButtonSprite : idleTabButtonSprite;
        arcadeButton.image.sprite = newState == HomePanelState.arcade ? activeTabButtonSprite : idleTabButtonSprite;
        tournamentsButton.image.sprite = newState == HomePanelState.tournaments ? activeTabButtonSprite : idleTabButtonSprite;

        campaignButtonText.color = newState == HomePanelState.campaign ? Color.white : Color.black;
        arcadeButtonText.color = newState == HomePanelState.arcade ? Color.white : Color.black;
        tournamentsButtonText.color = newState == HomePanelState.tournaments ? Color.white : Color.black;

        // fukken ugly
        campaignButtonTextOutline.effectColor = newState == HomePanelState.campaign ? Color.black : Color.white;
        arcadeButtonTextOutline.effectColor = newState == HomePanelState.arcade ? Color.black : Color.white;
        tournamentsButtonTextOutline.effectColor = newState == HomePanelState.tournaments ? Color.black : Color.white;
    }

    /// <summary>
    /// Each panel is active only when its state matches, so at most one shows. The settings state
    /// matches none of them and hides them all.
    /// </summary>
    private void UpdatePanels(HomePanelState newState)
    {
        campaignButton.interactable = newState != HomePanelState.campaign;
        arcadeButton.interactable = newState != HomePanelState.arcade;

        campaignPanel.SetActive(newState == HomePanelState.campaign);
        arcadePanel.SetActive(newState == HomePanelState.arcade);
        tournamentPanel.SetActive(newState == HomePanelState.tournaments);

        // Hide/show side panels
        socialPanel.SetActive(newState == HomePanelState.social);
        inventoryPanel.SetActive(newState == HomePanelState.inventory);
        bucklesPanel.SetActive(newState == HomePanelState.buckles);
        shopPanel.SetActive(newState == HomePanelState.shop);
        cardPanel.SetActive(newState == HomePanelState.card);
    }

    /// <summary>
    /// Public entry for changing state. The two interactable flags are set before the early return,
    /// so a repeated call for the current state still refreshes them without firing any handler.
    /// </summary>
    public void SwitchState(HomePanelState newState) {
        // Handle state disabling.
        campaignButton.interactable = newState != HomePanelState.campaign;
        arcadeButton.interactable = newState != HomePanelState.arcade;

        // previousState is written before currentState changes and before the handlers run. On a
        // repeated state nothing is recorded or fired.
        if (currentState == newState) return;
        previousState = currentState;
        currentState = newState;
        if (onChangedState != null) {
            onChangedState(newState);
        }
    }
}
