/*
 * Scene singleton that owns the in-game HUD, minigame controllers, result panels and tutorial
 * hints, and switches them in response to TournamentSession events. Setup prepares input and the
 * four gameplay controllers, puts everything into its initial hidden state and returns a callback
 * that repeats input's setup action and that reset. While enabled, session-state changes decide
 * which panels, HUD bars, powerups and timer show, and ride results go to the campaign or arcade
 * results panel. SetGameplayUI keeps at most one gameplay controller active.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class IngameUI : SimpleSingletonBehaviour<IngameUI>, ISetupable
{
	[Header("Minigames")]
	[SerializeField] private InputUI input;
	[SerializeField] private GameObject gameplayUIContainer;
    [SerializeField] private BalanceControllerUI balanceUI;
    [SerializeField] private TapControllerUI tapUI;
    [SerializeField] private TimeControllerUI timeUI;
    [SerializeField] private TimeDualControllerUI timeDualUI;

	[Header("Menus")]
	[SerializeField] private ArcadeResultsPanel arcadeResultsUI;
	[SerializeField] private CampaignResultsPanel campaignResultsUI;
	[SerializeField] private TutorialResultsPanel tutorialResultsUI;
	[SerializeField] private VersusUIPanel versusUI;

	[Header("HUD")]
	[SerializeField] private BarsUI barsUI;
    [SerializeField] private MessageUI messageUI;
    [SerializeField] private IngameTimer uiTimer;

    [Header("Tutorial")]
    [SerializeField] private BalanceTutorialHintUI tutorialBalance;
    [SerializeField] private TapTutorialHintUI tutorialTap;

    /// <summary>
    /// Defaults to UNDEFINED, so the first SetGameplayUI(NONE) from SetInitialState is not skipped
    /// by the equality check.
    /// </summary>
    private GameplayUI currentGameplayUI;


    public InputUI Input { get { return input; } }
    public BalanceControllerUI BalanceUI { get { return balanceUI; } }
    public TapControllerUI TapUI { get { return tapUI; } }
    public TimeControllerUI TimeUI { get { return timeUI; } }
    public TimeDualControllerUI TimeDualUI { get { return timeDualUI; } }

    public ArcadeResultsPanel ArcadeResultsUI { get { return arcadeResultsUI; } }
	public CampaignResultsPanel CampaignResultsUI { get { return campaignResultsUI; } }
    public TutorialResultsPanel TutorialResultsUI { get { return tutorialResultsUI; } }
	public VersusUIPanel VersusUI { get { return versusUI; } }
	public BarsUI BarsUI { get { return barsUI; } }
    public MessageUI MessageUI { get { return messageUI; } }

    public BalanceTutorialHintUI TutorialBalance { get { return tutorialBalance; } }
    public TapTutorialHintUI TutorialTap { get { return tutorialTap; } }

    protected override void Init()
	{
		base.Init();
	}

	private void OnHelpButtonClick()
    {
        HelpshiftManager.Instance.OnContact();
        AudioManager.Instance.PlayPiece<AudioManager.UI>(AudioManager.UI.GenericButton);
    }

    /// <summary>
    /// Each controller is reset instantly before its object is hidden; SetGameplayUI(NONE) at the
    /// end hides all four controllers unless NONE is already current.
    /// </summary>
    private void SetInitialState()
    {
        balanceUI.DisableHighlight(GameplayControllerUI.DisableMode.INSTANT);
        tapUI.DisableHighlight(GameplayControllerUI.DisableMode.INSTANT);
        timeUI.DisableHighlight(GameplayControllerUI.DisableMode.INSTANT);
        timeDualUI.DisableHighlight(GameplayControllerUI.DisableMode.INSTANT);

        uiTimer.Clock.SetValue(0);

        arcadeResultsUI.Reset();
		campaignResultsUI.ResetState();

        versusUI.gameObject.SetActive(false);
        balanceUI.gameObject.SetActive(false);

        arcadeResultsUI.gameObject.SetActive(false);
        campaignResultsUI.gameObject.SetActive(false);
        uiTimer.gameObject.SetActive(false);

        TutorialBalance.gameObject.SetActive(false);

        input.SetInputMethod(InputUI.InputMethod.NONE);


        SetGameplayUI(GameplayUI.NONE);
    }

	/// <summary>
	/// Returns input's setup action combined with SetInitialState, so invoking the result later
	/// runs both and resets the UI again.
	/// </summary>
	public System.Action Setup()
	{

        System.Action callback = null;

        callback += input.Setup();

        callback += SetInitialState;

        // Controllers are set up before SetInitialState because it calls DisableHighlight on each,
        // which relies on the canvas group their Setup prepares.
        balanceUI.Setup(this);
        tapUI.Setup(this);
        timeUI.Setup(this);
        timeDualUI.Setup(this);

        SetInitialState();

        return callback;
    }

    private void OnEnable()
    {
        TournamentSession.OnChangedSessionState += OnChangedSessionState;
        TournamentSession.OnRideSuccess += OnRideSuccess;
        TournamentSession.OnFalloff += OnRideFail;
    }

    private void OnDisable()
    {
        TournamentSession.OnChangedSessionState -= OnChangedSessionState;
        TournamentSession.OnRideSuccess -= OnRideSuccess;
        TournamentSession.OnFalloff -= OnRideFail;
    }


    private void OnChangedSessionState(TournamentSession.SessionState newState)
    {
        bool isTutorial = TournamentManager.Instance.IsTutorialStage;

        // versusUI is shown only in the Versus state and hidden on every other change.
        versusUI.SetActive(newState == TournamentSession.SessionState.Versus);

        if (newState == TournamentSession.SessionState.CountDown)
            messageUI.Countdown();

        // Gameplay controllers show only while riding or in the balance tutorial; in any other
        // state input is cleared as well.
        bool showUI = newState == TournamentSession.SessionState.BullRiding || newState == TournamentSession.SessionState.TutorialBalance;
        
        gameplayUIContainer.SetActive(showUI);

        // Powerups appear only during the ride itself, not in the balance tutorial.
        input.PowerupUI.SetActive(newState == TournamentSession.SessionState.BullRiding);
        barsUI.SetActive(newState == TournamentSession.SessionState.BullRiding || newState == TournamentSession.SessionState.ResultSuccess || newState == TournamentSession.SessionState.ResultFail);

        if (!showUI)
        {
            input.SetInputMethod(InputUI.InputMethod.NONE);
        }
        
        // Campaign stages use the campaign results panel, tutorials the tutorial panel and
        // anything else the arcade panel; each shows only in ResultPage, and the tutorial branch
        // leaves the other two panels untouched.
        if(TournamentManager.Instance.IsCampaignStage)
        {
            arcadeResultsUI.gameObject.SetActive(false);
            campaignResultsUI.gameObject.SetActive(newState == TournamentSession.SessionState.ResultPage);
            if (newState == TournamentSession.SessionState.ResultPage)
            {
                campaignResultsUI.ShowResults();
            }
        } else if (isTutorial)
        {
            if (newState == TournamentSession.SessionState.ResultPage)
            {

                tutorialResultsUI.gameObject.SetActive(true);
                tutorialResultsUI.ShowResults();
            }
            else
            {
                tutorialResultsUI.gameObject.SetActive(false);
            }
        }
        else
        {
            campaignResultsUI.gameObject.SetActive(false);
            arcadeResultsUI.gameObject.SetActive(newState == TournamentSession.SessionState.ResultPage);
            if (newState == TournamentSession.SessionState.ResultPage)
            {
                arcadeResultsUI.ShowResults();
            }
        }



        // The timer shows from bull release through the ride results, and never in a tutorial.
        bool uiTimerEnabled = (newState == TournamentSession.SessionState.BullRelease ||
            newState == TournamentSession.SessionState.BullRiding ||
            newState == TournamentSession.SessionState.ResultFail ||
            newState == TournamentSession.SessionState.ResultSuccess) && !isTutorial;
        
        uiTimer.SetActive(uiTimerEnabled);

    }

	/// <summary>
	/// Only IsCampaignStage is checked, so tutorial rides also report to the arcade results panel.
	/// </summary>
	private void OnRideSuccess(float riderScore, float bullScore)
	{
		if(TournamentManager.Instance.IsCampaignStage)
		{
			campaignResultsUI.OnRideSuccess(riderScore, bullScore);
		}
		else
		{
			arcadeResultsUI.OnRideSuccess(riderScore, bullScore);
		}
	}

	private void OnRideFail(float time, float bullScore)
	{
		if(TournamentManager.Instance.IsCampaignStage)
		{
			campaignResultsUI.OnRideFail(time, bullScore);
		}
		else
		{
			arcadeResultsUI.OnRiderFellOff(time, bullScore);
		}
	}

    #region Gameplay UI

    /// <summary>
    /// Activates only the controller object matching ui and resets that controller instantly; NONE
    /// and UNDEFINED hide all four.
    /// </summary>
    public void SetGameplayUI(GameplayUI ui)
    {
        if (ui == currentGameplayUI) return;  // Never show/hide a UI which is already displaying undesireably.
        
        balanceUI.gameObject.SetActive(ui == GameplayUI.BALANCE);
        tapUI.gameObject.SetActive(ui == GameplayUI.TAP);
        timeUI.gameObject.SetActive(ui == GameplayUI.TIME);
        timeDualUI.gameObject.SetActive(ui == GameplayUI.TIMEDUAL);

        if(ui != GameplayUI.NONE && ui != GameplayUI.UNDEFINED)
            GetGameplayUI(ui).DisableHighlight(GameplayControllerUI.DisableMode.INSTANT);

        currentGameplayUI = ui;
        
    }

    /// <summary>
    /// Returns null for NONE, UNDEFINED or any other value, so callers must check before use.
    /// </summary>
    public GameplayControllerUI GetGameplayUI(GameplayUI ui)
    {
        switch(ui)
        {
            case GameplayUI.BALANCE:
                return balanceUI;
            case GameplayUI.TAP:
                return tapUI;
            case GameplayUI.TIME:
                 return timeUI;
            case GameplayUI.TIMEDUAL:
                 return timeDualUI;
            case GameplayUI.NONE:
            default:
                 return null;
        }
    }

    public enum GameplayUI
    {
        /// <summary>
        /// UNDEFINED is 0, the default for an unset field, which keeps it distinct from an explicit
        /// NONE.
        /// </summary>
        UNDEFINED = 0,
        NONE,
        BALANCE,
        TAP,
        TIME,
        TIMEDUAL 
    }

    #endregion
}
