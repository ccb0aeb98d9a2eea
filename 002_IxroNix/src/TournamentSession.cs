/*
 * Holds one bull-riding session: its arena scene, bull and rider pools and choices, equipped
 * consumable cards, and a state machine. The expected order is Prepare, then StartLoadingArena
 * (which calls InitSceneObjects), then StartSession. After that, the Completed calls step through
 * Intro, Versus (campaign only), CountDown, BullRelease and BullRiding. AddTime ends the ride with
 * RideSuccessfull once 8 units pass, while RiderFellOff ends it in failure; both update stats,
 * raise static events and report the ride. Each state change notifies the static
 * OnChangedSessionState listeners, some behind a fade.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using IxroNix;

public class TournamentSession : PlayFabEntityData
{    
    public enum SessionType
	{
		UNDEFINED,
		ARCADE,
		CAMPAIGN,
		TUTORIAL
	}

    public enum SelectionMode
    {
        random,
        preselected,      
        selectable
    }

    public enum SessionState
    {
        WaitingForInitialization,
        Intro,
        Versus,
        TutorialBalance,
        CountDown,
        BullRelease,
        BullRiding,
        ResultFail,
        ResultSuccess,
        ResultPage
    }

    /// <summary>
    /// Slots are indexed by position, and empty slots hold null.
    /// </summary>
    protected List<CardConsumable> equippedConsumables = new List<CardConsumable>(2);
    public List<CardConsumable> EquippedConsumables { get { return equippedConsumables; } }

    public string arenaName;
    public ArenaController arenaController;
    public List<BullStats> bullPool;
    public List<RiderStats> riderPool;
    public RiderStats selectedRider;
    public BullStats selectedBull;
    public GameplaySettings gameplaySettings;
    public SelectionMode riderSelectionMode;
    public SelectionMode bullSelectionMode;

	private Scene scene;
    public AsyncOperation loadingSceneOperation;
     
    /// <summary>
    /// Ride time runs on a fixed scale of 8 units; GetRealTime converts it to round seconds.
    /// </summary>
    protected float bullRidingTime;

    protected bool hasPrepared = false;

    /// <summary>
    /// These events are static, so handlers receive them from whichever session raises them.
    /// </summary>
    public static System.Action<float, float> OnFalloff;
    public static System.Action<float, float> OnRideSuccess;
    public static System.Action<float> OnTimeUpdated;

    protected System.Action onSessionCompleted;

    public bool HasPrepared { get { return hasPrepared; } }

    private SessionState currentSessionState;
    public SessionState CurrentSessionState { get { return currentSessionState; } }

     private SessionState lastSessionState;
    public SessionState LastSessionState { get { return lastSessionState; } }
    virtual public SessionType CurrentSessionType { get { return SessionType.ARCADE; } }

    /// <summary>
    /// Static, so it is shared by all sessions.
    /// </summary>
    protected static System.Action<SessionState> onChangedSessionState;
    public static System.Action<SessionState> OnChangedSessionState
    {
        get
        {
            return onChangedSessionState;
        }
        set
        {
            // A handler added with += gets the active session's current state straight away,
            // provided TournamentManager exists and has a session. Removals, and assignments with
            // no more handlers than before, only store the new value.
            if (value != null)
            {
                //invoke new delegates with current state if singletonBehaviour has an instance
                System.Delegate[] delegates = value.GetInvocationList();
                if (onChangedSessionState == null || delegates.Length > onChangedSessionState.GetInvocationList().Length)
                {
                    //Dynamic invoke the last delegate in the new list, it is actually just the one that was added.
                    if (TournamentManager.InstanceExists() && TournamentManager.Instance.ActiveSession != null)
                    {
                        // The newest handler is last in the invocation list, so only that handler
                        // is invoked.
                        delegates[delegates.Length - 1].DynamicInvoke(new object[] { (TournamentManager.Instance.ActiveSession.currentSessionState) });
                    }
                }
            }
            onChangedSessionState = value;
        }
    }
    protected System.Action restartSetupable;
    CanvasGroup transitionOverlay;

    public TournamentSession() { }

    public TournamentSession(string arenaName)
    {
        currentSessionState = SessionState.WaitingForInitialization;
        lastSessionState = currentSessionState;
        // Each session built with this constructor adds one more breadcrumb handler to the static
        // event.
        OnChangedSessionState += (newstate) => { HelpshiftManager.Instance.LeaveBreadCrumb("Changed TournamentSession:" + newstate); };
        this.arenaName = arenaName;
    }

	public override void Populate (JSONObject source)
	{
		base.Populate (source);
	}

    protected void SwitchState(SessionState newstate)
    {
		// Switching to the current state does nothing, so listeners are not notified twice.
		if (newstate != currentSessionState) {
			currentSessionState = newstate;
			lastSessionState = currentSessionState;
			TournamentManager.Instance.StartCoroutine (DoStateTransition ());
		}
    }

    protected void UpdateRiderCards()
    {
        if (selectedRider != null)
        {
            selectedRider.ConsumeActionCards();
        }
    }

    IEnumerator DoStateTransition()
    {
        // Only Versus and CountDown fade through the overlay; every other state notifies listeners
        // at once.
        bool doTransition = currentSessionState == SessionState.Versus || currentSessionState == SessionState.CountDown;
        CanvasGroup overlay = GetTransitionOverlay();
        if (overlay == null || !doTransition)
        {
            OnChangedSessionState(currentSessionState);
        }
        else
        {
            overlay.blocksRaycasts = true;
            Easing.Mode easing = Easing.Mode.EaseOutQuartic;
            // Listeners get the new state while the overlay is fully opaque, so scene changes they
            // make stay hidden. Raycasts are blocked for the whole second.
            yield return TweenTG.Tween(overlay, 0.0f, 1.0f, 0.5f, easing);
            OnChangedSessionState(currentSessionState);
            yield return TweenTG.Tween(overlay, 1.0f, 0.0f, 0.5f, easing);
            overlay.blocksRaycasts = false;
        }
    }

    /// <summary>
    /// Caches the CanvasGroup once found. When no object named TransitionOverlay exists, it returns
    /// null and searches again on the next call.
    /// </summary>
    CanvasGroup GetTransitionOverlay()
    {
        if (transitionOverlay != null)
            return transitionOverlay;

        GameObject go = GameObject.Find("TransitionOverlay");
        if (go != null)
        {
            transitionOverlay = go.GetComponent<CanvasGroup>();
            return transitionOverlay;
        }
        return null;
    }

    public virtual void Prepare()
    {
        hasPrepared = true;
    }

    public void InitSceneObjects()
    {
		// The scene is resolved by arena name only when StartLoadingArena has not already set it.
		if (!scene.IsValid ()) {
			scene = SceneManager.GetSceneByName (arenaName);
		}
        //reset setupables
        restartSetupable = null;
        // Setup delegates from an earlier scan are dropped first. Each root ArenaController and
        // IngameUI then adds its Setup result once, and RestartSession invokes the combined
        // delegate.
        GameObject[] rootGameObject = scene.GetRootGameObjects();
        for (int i = 0; i < rootGameObject.Length; i++)
        {
            //setup arena controller if exists
            ArenaController arenaC = rootGameObject[i].GetComponent<ArenaController>();
            if (arenaC != null)
            {
                // With several root ArenaControllers, the last one found is kept.
                arenaController = arenaC;
                restartSetupable += arenaController.Setup();
            }
            ///setup VS stuff
            IngameUI ingameUI = rootGameObject[i].GetComponent<IngameUI>();
            if (ingameUI != null)
            {
                restartSetupable += ingameUI.Setup();
            }
        }
    }
    
    /// <summary>
    /// Pads the list with nulls up to the slot: slot 3 on a two-entry list adds two nulls. The old
    /// card is always unequipped, and the slot stays empty if TryEquip fails.
    /// </summary>
    public void SetConsumableSlot(CardConsumable card, int slot)
    {
		//add fake or real card (meaning null or card) to equipped SLOT:
		while (slot >= equippedConsumables.Count) {
			equippedConsumables.Add(null);
		}
		UnequipConsumableSlot(slot);

		//if a card was added... try to use it
  		if(card == null)
	    {
		    return;
	    }
		if (card.TryEquip())
		{
			equippedConsumables[slot] = card;
		}
    }

    void UnequipConsumableSlot(int slot)
    {
        if (equippedConsumables[slot] != null)
            equippedConsumables[slot].UnEquip();
        equippedConsumables[slot] = null;
    }

    /// <summary>
    /// Returns null for slots past the list, empty slots, and cards whose count is zero or less.
    /// </summary>
    public CardConsumable GetConsumableInSlot(int slot)
    {
        if (slot >= equippedConsumables.Count) return null;
		CardConsumable equipped = equippedConsumables [slot];
		if (equipped == null || equipped.count <= 0) {
			return null;
		}
        return equipped;
    }

    public IEnumerator StartLoadingArena(System.Action onLoadSuccessfull)
    {        
        // The scene load begins only after the loading screen reports done, so the switch happens
        // behind it.
        while (!LoadingScreenUI.Instance.IsDone)
        {
            //wait till loading background is active
            yield return null;
        }
        // LoadSceneAsync with only a name uses single mode, replacing the loaded scenes. The
        // handle is kept for InitSceneObjects and UnloadArena.
        loadingSceneOperation = SceneManager.LoadSceneAsync(arenaName);
        scene = SceneManager.GetSceneByName(arenaName);

        while (!loadingSceneOperation.isDone)
        {
            yield return 1;
        }

        // Scene objects are wired before the callback, so restart delegates exist once the caller
        // proceeds.
        InitSceneObjects();
        onLoadSuccessfull();
    }

    public void SetRiderPool(List<RiderStats> riderPool)
    {
        this.riderPool = riderPool;
    }

    public void SetBullPool(List<BullStats> bullPool)
    {
        this.bullPool = bullPool;
    }

    public BullStats GetRandomBullFromSelection()
    {
        return BullsDataManager.Instance.GetRandomFromSelection(bullPool);
    }

    public RiderStats GetRandomRiderFromSelection()
    {
        return RiderDataManager.Instance.GetRandomFromSelection(riderPool);
    }

    public void SetSelectedRider(RiderStats rider)
    {
        this.selectedRider = rider;
    }

    public void SetSelectedBull(BullStats bull)
    {
        this.selectedBull = bull;
    }

    public void SetGameplaySettings(GameplaySettings gs)
    {
        this.gameplaySettings = gs;
    }

    /* Session Progression methods */

	public virtual void StartSession(System.Action onSessionCompleted)
	{
		// Handlers accumulate with +=, so each call to StartSession adds another completion
		// handler.
		this.onSessionCompleted += onSessionCompleted;
		// Without both a bull and a rider, the session logs an error and stays in its current
		// state.
		if (this.selectedBull == null || this.selectedRider == null)
        {
            Debug.LogError("SelectedBull or Rider is null");
        }
		else
		{
            SwitchState(SessionState.Intro);
		}
	}

	public virtual void OnSessionDone()
	{
		onSessionCompleted ();
	}

    public virtual void RestartSession()
    {
        Debug.Log("Restarting session");
        // Nothing happens until InitSceneObjects has collected setup delegates. Otherwise this
        // resets the scene, clears the ride time, and returns to Versus in a campaign or to
        // CountDown in other modes.
        if (restartSetupable != null)
        {
            restartSetupable();
            bullRidingTime = 0;
            SwitchState(CurrentSessionType == SessionType.CAMPAIGN ? SessionState.Versus : SessionState.CountDown);
        }
    }
    
    public void UnloadArena()
    {
        SceneManager.UnloadScene(scene.buildIndex);
    }

    public void CompletedTutorialBalance()
    {
        SwitchState(SessionState.CountDown);
    }

    public virtual void CompletedIntro()
    {
        SwitchState(CurrentSessionType == SessionType.CAMPAIGN ? SessionState.Versus : SessionState.CountDown);
    }

    public virtual void CompletedVersus()
    {
        SwitchState(SessionState.CountDown);
    }

    public virtual void CompletedCountdown()
    {
        SwitchState(SessionState.BullRelease);
    }

    public virtual void BullReleased()
    {
        SwitchState(SessionState.BullRiding);
    }

    public void CompletedReplay()
    {
        SwitchState(SessionState.ResultPage);
    }

    public virtual void AddTime(float time)
    {
        // Time counts only during BullRelease and BullRiding.
        if ((currentSessionState == SessionState.BullRelease) ||
            (currentSessionState == SessionState.BullRiding))
        {
            bullRidingTime += time;
            // Reaching 8 clamps the time and ends the ride. RideSuccessfull moves the state to
            // ResultSuccess, so later calls add nothing.
            if (bullRidingTime >= 8.0f)
            {
                bullRidingTime = 8.0f;
                RideSuccessfull(BullRidefyScore(arenaController.GetRiderScore()), BullRidefyScore(arenaController.GetBullScore()));
            }

            if (OnTimeUpdated != null)
            {
                // This fires after the success handling, so listeners see 8 on the final tick.
                OnTimeUpdated(bullRidingTime);
            }
        }
    }

    public float GetTime()
     {
         return bullRidingTime;
     }

	public float GetRealTime()
	{
		// Maps the 8-unit scale onto RoundTime seconds: with RoundTime 6, a ride time of 4 gives 4
		// / (8 / 6) = 3 s, leaving 3 s.
		return bullRidingTime / (8.0f / gameplaySettings.RoundTime);
	}
    public float GetRealTimeLeft()
    {
        return gameplaySettings.RoundTime - GetRealTime();
    }

    public virtual void RiderFellOff()
    {
        float bullScore = BullRidefyScore(arenaController.GetBullScore());
        SwitchState(SessionState.ResultFail);
        // The streak gets 0 on a fall-off and 1 on a success.
        selectedRider.IncrementRideStreak(0);
        selectedBull.IncrementStats(false, BullRidefyScore(bullScore));

        if (OnFalloff != null)
        {
            OnFalloff(bullRidingTime, BullRidefyScore(bullScore));
        }
        // Reports the quarter-rounded bull score, a rider score of 0 and the elapsed ride time.
        TournamentManager.Instance.ReportSessionRide(this, bullScore, 0, this.bullRidingTime);
    }

    public virtual void RideSuccessfull(float riderScore, float bullScore)
    {
        SwitchState(SessionState.ResultSuccess);
        selectedRider.IncrementRideStreak(1);

        if (OnRideSuccess != null)
        {
            OnRideSuccess(BullRidefyScore(riderScore), BullRidefyScore(bullScore));
        }
        
        // Total points add both scores, each rounded to a quarter.
        selectedRider.IncrementTotalPoints(BullRidefyScore(riderScore) + BullRidefyScore(bullScore));
        selectedBull.IncrementStats(true, BullRidefyScore(bullScore));

        // Reports the scores as passed in, with a fixed ride time of 8.1.
        TournamentManager.Instance.ReportSessionRide(this, bullScore, riderScore, 8.1f);

        AchievementsManager.Instance.ReportProgressIncrement(AchievementDefinitions.Groups.ride, 1);

        // Per-bull achievements skip the tutorial and bulls without a PlayFab id. Ids are compared
        // in lowercase, and unlisted bulls count only toward the general ride achievement above.
        if (CurrentSessionType != SessionType.TUTORIAL && selectedBull != null && string.IsNullOrEmpty(selectedBull.playfabID) == false)
        {
            switch (selectedBull.playfabID.ToLowerInvariant())
            {
                case "bull_timebomb":
                    AchievementsManager.Instance.ReportProgressIncrement(AchievementDefinitions.Groups.ride_TimeBomb, 1);
                    break;
                case "bull_whodey":
                    AchievementsManager.Instance.ReportProgressIncrement(AchievementDefinitions.Groups.ride_WhoDey, 1);
                    break;
                case "bull_beavercreekbeau":
                    AchievementsManager.Instance.ReportProgressIncrement(AchievementDefinitions.Groups.ride_BeaverCreekBeau, 1);
                    break;
                case "bull_magictrain":
                    AchievementsManager.Instance.ReportProgressIncrement(AchievementDefinitions.Groups.ride_MagicTrain, 1);
                    break;
                case "bull_redrover":
                    AchievementsManager.Instance.ReportProgressIncrement(AchievementDefinitions.Groups.ride_RedRover, 1);
                    break;
                case "bull_crossfire":
                    AchievementsManager.Instance.ReportProgressIncrement(AchievementDefinitions.Groups.ride_Crossfire, 1);
                    break;
                case "bull_pearlharbor":
                    AchievementsManager.Instance.ReportProgressIncrement(AchievementDefinitions.Groups.ride_PearlHarbor, 1);
                    break;
                case "bull_bruiser":
                    AchievementsManager.Instance.ReportProgressIncrement(AchievementDefinitions.Groups.ride_Bruiser, 1);
                    break;
                case "bull_longjohn":
                    AchievementsManager.Instance.ReportProgressIncrement(AchievementDefinitions.Groups.ride_LongJohn, 1);
                    break;
                case "bull_airtime":
                    AchievementsManager.Instance.ReportProgressIncrement(AchievementDefinitions.Groups.ride_AirTime, 1);
                    break;
            }
        }
    }

    /// <summary>
    /// Rounds to the nearest quarter: 3.1 gives Mathf.Round(12.4) / 4 = 3.0, and 3.2 gives 13 / 4 =
    /// 3.25. An exact half such as 3.125 rounds 12.5 to the even 12, giving 3.0.
    /// </summary>
    public static float BullRidefyScore(float score)
    {
        return Mathf.Round(score * 4.0f) / 4.0f;
    }
}
