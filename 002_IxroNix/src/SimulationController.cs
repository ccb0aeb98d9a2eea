/*
 * Runs a bull ride as a chain of minigame simulations and keeps the shared ride state: lives, bull
 * anger and two score keepers. After Init, one of the Start methods launches a coroutine that
 * drives the active GameplaySimulation. The simulation reports back through EventSucceeded or
 * EventFailed, which update scores, lives and anger and may switch to the next simulation. During
 * the main ride, anger rises each frame and on every success; once it is full, a weighted random
 * signature move runs as a single instant-fail event, and afterwards play returns to balance.
 * Powerup cards feed in through ConsumableActivated, and Stop ends the running coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using IxroNix;
using UnityEngine;
using Random = UnityEngine.Random;

public class SimulationController : MonoBehaviour {
    /// <summary>
    /// Keys for CreateSimulation and the simulations cache; NONE has no case there, so passing it
    /// throws ArgumentOutOfRangeException.
    /// </summary>
    public enum SimulationType {
        NONE,
        BALANCE,
        BALANCE_TUTORIAL,
        SIGNATURE_MOVE_TAP,
        SIGNATURE_MOVE_TAP_TUTORIAL,
        SIGNATURE_MOVE_TIME,
        SIGNATURE_MOVE_TIMEDUAL
    }

    public enum EventAction {
        NONE,
        SUCCESS_SMALL,
        SUCCESS_MEDIUM,
        SUCCESS_LARGE,
        FAILURE_SMALL,
        FAILURE_MEDIUM,
        FAILURE_LARGE
    }

    private const SimulationType DEFAULT_SIMULATION_TYPE = SimulationType.BALANCE;

    private const string COMPLETED_TUTORIAL = "CompletedRideTutorial";

    /// <summary>
    /// Threshold in seconds for the main loop: a signature move only starts while the session has
    /// more than this much real time left.
    /// </summary>
    protected const float LONGEST_SPECIALMOVE = 1.867f;

    /// <summary>
    /// Set by RideFailed and cleared at the start of each main ride; DoSignatureMove reads it to
    /// skip restoring normal speed after a fall.
    /// </summary>
    private bool hasFailed = false;
    private ScoreKeeper riderScoreKeeper;
    private ScoreKeeper bullScoreKeeper;

    private BullController bull;
    private BullStats bullStats;
    private RiderController rider;
    private RiderStats riderStats;
    private GameplaySettings gameplaySettings;
    private CameraCoordinator cameraCoordinator;

    /// <summary>
    /// One instance per type, created on first use in StartSimulation and reused for later events
    /// of that type.
    /// </summary>
    private Dictionary<SimulationType, GameplaySimulation> simulations;
    private CurrentSimulation activeSimulation;

    /// <summary>
    /// Overwritten by Init from GameplaySettings.BaseLives.
    /// </summary>
    private int maxLives = 2;
    private int lives = 2;

    private BarsUI barsUI;

    /// <summary>
    /// Kept in 0..1 by SetBullAnger; reaching 1 triggers a signature move in the main loop.
    /// </summary>
    private float bullAnger;

    private Coroutine simulationRoutine;
    private Coroutine bullAngerTick;
    private Coroutine signatureSlowmotionRoutine;

    /// <summary>
    /// Pauses DoBullAngerTick without stopping the coroutine; cleared while a signature move is
    /// being set up.
    /// </summary>
    private bool bullAngerTickActive = false;

    /// <summary>
    /// True only at a campaign boss stage, where TimingDual joins the signature move pool.
    /// </summary>
    private bool allowAllMinigames;

    /// <summary>
    /// Options of the running simulation. A numEventsToComplete of -1 means no limit; a positive
    /// count is reduced per result in CheckIfFinishedSimulation, and at zero the controller
    /// switches to stateOnFinish. isInstantFail makes any failure end the ride.
    /// </summary>
    private struct CurrentSimulation {
        public GameplaySimulation current;
        public int numEventsToComplete;
        public bool isInstantFail;
        public SimulationType stateOnFinish;

        /// <summary>
        /// Mutates activeSimulation in place, which works because it is accessed as a field and not
        /// through a property that would return a copy of the struct.
        /// </summary>
        public void SetDefaults() {
            current = null;
            numEventsToComplete = -1;
            isInstantFail = false;
            stateOnFinish = DEFAULT_SIMULATION_TYPE;
        }
    }

    public void SetupPowerups() {
        // In tutorials the powerup button still calls ConsumableActivated but stays disabled until
        // DoTutorialSimulation enables it after the balance steps.
        if (SingletonBehaviour<TournamentManager>.Instance.ActiveSession.CurrentSessionType ==
            TournamentSession.SessionType.TUTORIAL) {
            SimpleSingletonBehaviour<IngameUI>.Instance.Input.SetTutorialPowerup(ConsumableActivated);
            SimpleSingletonBehaviour<IngameUI>.Instance.Input.PowerupUI.SetInteractable(false);
        } else {
            List<CardConsumable> consumables = new List<CardConsumable>(2);

            consumables.Add(SingletonBehaviour<TournamentManager>.Instance.ActiveSession.GetConsumableInSlot(0));
            consumables.Add(SingletonBehaviour<TournamentManager>.Instance.ActiveSession.GetConsumableInSlot(1));

            // Walks backwards so RemoveAt does not shift an unvisited entry; empty slots are
            // dropped and the UI gets only the filled ones, from zero to two.
            for (int i = consumables.Count - 1; i >= 0; i--) {
                if (consumables[i] == null) {
                    consumables.RemoveAt(i);
                }
            }

            SimpleSingletonBehaviour<IngameUI>.Instance.Input.SetPowerups(consumables, ConsumableActivated);
        }
    }

    public BullStats BullStats {
        get { return this.bullStats; }
    }

    /// <summary>
    /// Must run before any Start method: it fills the references the coroutines read, resets lives
    /// to BaseLives, and builds fresh score keepers and an empty simulation cache.
    /// </summary>
    public void Init(BullController bull, BullStats bullStats,
        RiderController rider, RiderStats riderStats,
        GameplaySettings gameplaySettings, CameraCoordinator cameraCoordinator) {
        this.bull = bull;
        this.bullStats = bullStats;
        this.rider = rider;
        this.riderStats = riderStats;
        this.gameplaySettings = gameplaySettings;
        this.cameraCoordinator = cameraCoordinator;

        this.barsUI = SimpleSingletonBehaviour<IngameUI>.Instance.BarsUI;

        maxLives = this.gameplaySettings.BaseLives;
        lives = maxLives;

        riderScoreKeeper = new ScoreKeeper();
        bullScoreKeeper = new ScoreKeeper();

        simulations = new Dictionary<SimulationType, GameplaySimulation>(2);
        activeSimulation.SetDefaults();

        if (SingletonBehaviour<TournamentManager>.Instance.ActiveSession.CurrentSessionType ==
            TournamentSession.SessionType.CAMPAIGN) {
            this.allowAllMinigames =
                (SingletonBehaviour<TournamentManager>.Instance.ActiveSession as CampaignStage).IsAtBoss();
        } else {
            this.allowAllMinigames = false;
        }
    }

    private void StartSimulation(SimulationType type, int numEventsToComplete = -1, bool isInstantFail = false,
        SimulationType stateOnFinish = DEFAULT_SIMULATION_TYPE) {
        // Simulations are created lazily, so a type never used in a ride is never constructed.
        if (!simulations.ContainsKey(type)) {
            simulations.Add(type, CreateSimulation(type));
        }

        // StopSimulation resets activeSimulation to defaults, so the new options are written only
        // after it has run and the new simulation has started.
        StopSimulation();

        activeSimulation.current = simulations[type];
        activeSimulation.current.StartSimulation(this, bull, bullStats, rider, riderStats, gameplaySettings);

        activeSimulation.isInstantFail = isInstantFail;
        activeSimulation.numEventsToComplete = numEventsToComplete;
        activeSimulation.stateOnFinish = stateOnFinish;
    }

    private void StopSimulation() {
        if (activeSimulation.current != null) {
            activeSimulation.current.StopSimulation();
            activeSimulation.SetDefaults();
        }
    }

    private GameplaySimulation CreateSimulation(SimulationType type) {
        GameplaySimulation sim = null;
        switch (type) {
            case SimulationType.BALANCE:
                sim = new BalanceSimulation();
                break;
            case SimulationType.BALANCE_TUTORIAL:
                sim = new BalanceTutorialSimulation();
                break;
            case SimulationType.SIGNATURE_MOVE_TAP:
                sim = new TapSimulation();
                break;
            case SimulationType.SIGNATURE_MOVE_TAP_TUTORIAL:
                sim = new TapTutorialSimulation();
                break;
            case SimulationType.SIGNATURE_MOVE_TIME:
                sim = new TimingSimulation();
                break;
            case SimulationType.SIGNATURE_MOVE_TIMEDUAL:
                sim = new TimingDualSimulation();
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        return sim;
    }

    /// <summary>
    /// Stops any active simulation first; the ride itself begins inside the coroutine.
    /// </summary>
    public void StartMainGameplaySimulation() {
        StopSimulation();

        simulationRoutine = StartCoroutine(DoMainGameplaySimulation());
    }

    private IEnumerator DoMainGameplaySimulation() {
        StartSimulation(SimulationType.BALANCE);
        barsUI.SetInitials(0f, 1f);
        hasFailed = false;

        bullAngerTickActive = true;
        bullAngerTick = StartCoroutine(DoBullAngerTick());
        // Starting anger is half of the base rate: with aggressiveness 3 it is 1/(5-3)*0.5 = 0.25.
        AddBullAnger((1f / (5f - bullStats.simulationProperties.aggressiveness)) * 0.5f);

        TournamentSession session = SingletonBehaviour<TournamentManager>.Instance.ActiveSession;

        // Never exits on its own; Stop ends it with StopCoroutine.
        while (true) {
            float timeLeft = session.GetRealTimeLeft();
            // Anger is clamped to 1, so this fires once the bar is full; with 1.867 s or less left
            // the move is held back and balance events continue.
            if ((Mathf.Approximately(bullAnger, 1f) || bullAnger > 1f) && timeLeft > LONGEST_SPECIALMOVE) {
                // Yields the nested coroutine, so balance updates pause until the move ends.
                yield return StartCoroutine(DoSignatureMove(GetRandomSignatureMove(this.bullStats)));
            } else {
                // UpdateSimulation gets the current anger every frame and reports when the next
                // balance event may start.
                bool eventReady = activeSimulation.current.UpdateSimulation(bullAnger);

                // An event starts only if its Duration fits in the remaining session time;
                // otherwise the loop waits a frame.
                if (eventReady && timeLeft > activeSimulation.current.Duration) {
                    activeSimulation.current.StartEvent();
                    // Waits on IsDoingEvent through WaitForExpression before the loop checks
                    // again.
                    yield return new WaitForExpression(() => activeSimulation.current.IsDoingEvent());
                } else {
                    yield return null;
                }
            }
        }
    }

    private IEnumerator DoSignatureMove(SimulationType move) {
        // The tick is paused and anger emptied before the move, so the bar cannot refill during
        // the one second lead-in.
        bullAngerTickActive = false;
        SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.VO.SpecialMove);
        barsUI.ReleaseBullEnergy();
        bullAnger = 0f;
        yield return new WaitForRealSeconds(1f);

        // One event, instant fail: any miss sets lives to zero, and a success counts the event
        // down to zero so CheckIfFinishedSimulation switches back to BALANCE.
        StartSimulation(move, 1, true);
        activeSimulation.current.StartEvent();

        // Subscribed only while the move runs and removed at its end, so the bull's slow-motion
        // signal changes time scale only during a signature move.
        bull.OnSignatureSlowmotion += OnSlowmotion;

        bullAngerTickActive = true;
        yield return new WaitForExpression(() => activeSimulation.current.IsDoingEvent());

        // After a fall the slow motion is left as it is; otherwise speed, audio mix and field of
        // view are restored.
        if (!hasFailed) {
            SlowMotionExit();
        }
        bull.OnSignatureSlowmotion -= OnSlowmotion;
    }

    private void OnSlowmotion(float time) {
        // Scale is the event's value divided by the move's Duration, e.g. 0.5 over a 5 s move
        // gives a time scale of 0.1.
        SlowMotionEnter(time / activeSimulation.current.Duration);
    }

    private void SlowMotionEnter(float scale) {
        SingletonBehaviour<SlowMoManager>.Instance.Set(scale);
        SingletonBehaviour<AudioManager>.Instance.SetMix(AudioManager.Mix.GAMEPLAY_SIGNATUREMOVE);
        cameraCoordinator.ActiveCamera.SetFieldOfViewOffset(1f);
    }

    private void SlowMotionExit() {
        SingletonBehaviour<SlowMoManager>.Instance.Set(1f, 0.4f, Easing.Mode.EaseInQuart);
        SingletonBehaviour<AudioManager>.Instance.SetMix(AudioManager.Mix.GAMEPLAY_RIDING);
        cameraCoordinator.ActiveCamera.SetFieldOfViewOffset(0f);
    }

    private IEnumerator DoBullAngerTick() {
        // Rate per second is BullAngerTick / (5 - aggressiveness): with BullAngerTick 0.1 and
        // aggressiveness 3 anger rises 0.05 per second, so from 0.25 it fills in 15 s, sooner with
        // successes.
        float bullAngerDelta = 1f / (5f - bullStats.simulationProperties.aggressiveness);
        while (true) {
            if (bullAngerTickActive) {
                AddBullAnger(Time.deltaTime * (gameplaySettings.BullAngerTick * bullAngerDelta));
            }

            yield return null;
        }
    }

    public void StartBalanceTutorial() {
        StopSimulation();

        simulationRoutine = StartCoroutine(DoBalanceTutorialSimulation());
    }

    /// <summary>
    /// Runs two balance tutorial events, then reports completion; simulationRoutine is cleared
    /// before StopSimulation because the coroutine is finishing by itself.
    /// </summary>
    private IEnumerator DoBalanceTutorialSimulation() {
        StartSimulation(SimulationType.BALANCE_TUTORIAL);

        yield return new WaitForRealSeconds(1f);
        activeSimulation.current.StartEvent();
        yield return new WaitForExpression(() => activeSimulation.current.IsDoingEvent());
        activeSimulation.current.StartEvent();
        yield return new WaitForExpression(() => activeSimulation.current.IsDoingEvent());

        SingletonBehaviour<TournamentManager>.Instance.ActiveSession.CompletedTutorialBalance();

        simulationRoutine = null;
        StopSimulation();
    }

    public void StartTutorialSimulation() {
        StopSimulation();

        simulationRoutine = StartCoroutine(DoTutorialSimulation());
    }

    /// <summary>
    /// Asks a PlayFab CloudScript function to grant the tutorial reward, then refreshes the local
    /// card inventory when it returns.
    /// </summary>
    private void RequestTutorialPack() {
        PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest() {
            FunctionName = "grantTutorialReward",
            FunctionParameter = new {

            },
            GeneratePlayStreamEvent = true
        };

        PlayFab.PlayFabClientAPI.ExecuteCloudScript(request, result => {
            Debug.Log("Done granting tutorial rewards");
            SingletonBehaviour<CardsConsumablesManager>.Instance.UpdateInventory();
        }, (PlayFab.PlayFabError error) => { });
    }

    private IEnumerator DoTutorialSimulation() {
        SetBullAnger(0f);
        StartSimulation(SimulationType.BALANCE_TUTORIAL);
        yield return new WaitForRealSeconds(1f);

        // Each step adds 0.5/steps anger, so all steps together give half the bar: with 4
        // directions each adds 0.125.
        int steps = BalanceTutorialSimulation.DIRECTIONS.Length;
        for (int i = 0; i < steps; i++) {
            activeSimulation.current.StartEvent();
            yield return new WaitForExpression(() => activeSimulation.current.IsDoingEvent());
            AddBullAnger(0.5f / (float) steps);
        }

        StopSimulation();

        SimpleSingletonBehaviour<IngameUI>.Instance.Input.PowerupUI.SetInteractable(true);

        // This routine starts no anger tick, so the rest of the bar must come from other
        // AddBullAnger calls, such as ConsumableActivated.
        while (bullAnger < 1f) {
            yield return null;
        }

        yield return new WaitForRealSeconds(1f);

        barsUI.ReleaseBullEnergy();
        bullAnger = 0f;

        yield return new WaitForRealSeconds(1f);

        // Slows time to 0.05 over 1 s before the tap tutorial; the Set call after the event brings
        // it back to normal over 0.4 s.
        SingletonBehaviour<SlowMoManager>.Instance.Set(0.05f, 1f, Easing.Mode.EaseInQuart);
        StartSimulation(SimulationType.SIGNATURE_MOVE_TAP_TUTORIAL);
        yield return new WaitForRealSeconds(1f);
        activeSimulation.current.StartEvent();
        yield return new WaitForExpression(() => activeSimulation.current.IsDoingEvent());
        SingletonBehaviour<SlowMoManager>.Instance.Set(1f, 0.4f, Easing.Mode.EaseInQuart);

        // Saved before the reward request and the success report, so the flag is stored even if
        // the routine is stopped during the last wait.
        IxroNix.PlayerPrefs.SetBool(COMPLETED_TUTORIAL, true);

        RequestTutorialPack();

        yield return new WaitForRealSeconds(1f);

        SingletonBehaviour<TournamentManager>.Instance.ActiveSession.RideSuccessfull(1.0f, 1.0f);

        simulationRoutine = null;
        StopSimulation();
    }

    /// <summary>
    /// Ends the ride coroutine and the anger tick; references are nulled so a second call does
    /// nothing.
    /// </summary>
    public void Stop() {
        if (simulationRoutine != null) {
            StopCoroutine(simulationRoutine);
            simulationRoutine = null;
        }

        if (bullAngerTick != null) {
            StopCoroutine(bullAngerTick);
            bullAngerTick = null;
        }
    }

    public void EventFailed(GameplaySimulation sim) {
        // Ignored unless the session is in the BullRiding state.
        if (SingletonBehaviour<TournamentManager>.Instance.ActiveSession.CurrentSessionState !=
            TournamentSession.SessionState.BullRiding) {
            return;
        }

        if (activeSimulation.isInstantFail) {
            SetLives(0);
            RideFailed();
            return;
        }

        // A miss counts as 0 for the rider and 1 for the bull, both with the same second argument
        // of 2 that signature successes use.
        riderScoreKeeper.AddEvent(0f, 2);
        bullScoreKeeper.AddEvent(1f, 2);

        // AddLives returns false once lives reach zero; the ride has then failed, so no message is
        // shown and no event is counted. With 2 lives, the first miss leaves 1 and shows MISS, the
        // second ends the ride.
        if (!AddLives(-1))
            return;

        SimpleSingletonBehaviour<IngameUI>.Instance.MessageUI.SetMessage("MISS!", MessageUI.MessageType.MINOR, MessageUI.ExpletiveType.IN_FADEOUT, 0.5f);

        CheckIfFinishedSimulation();
    }

    public void EventSucceeded(GameplaySimulation sim, bool signatureMove, float normalizedScore) {
        // EaseOutQuint lifts middle scores toward 1 before they reach the score keepers.
        float normalizedTime = EasingUtility.Interpolate(0.0f, 1.0f, normalizedScore, Easing.Mode.EaseOutQuint);
        float normalizedDifficulty = Mathf.Clamp(bullStats.simulationProperties.GetNormalizedDifficulty(), 0.3f, 1f);
        // Popup is round(score × difficulty × 10) kept within 1..10, with difficulty held in
        // 0.3..1: score 0.9 at difficulty 0.6 shows +5, while score 0.05 at difficulty 0.2 becomes
        // 0.05 × 0.3 × 10 = 0.15, rounds to 0 and is raised to +1.
        string scorePopupString = "+" + Mathf.Clamp(Mathf.RoundToInt(normalizedScore * normalizedDifficulty * 10f), 1, 10);
        if (!signatureMove) {
            riderScoreKeeper.AddEvent(normalizedTime);
            bullScoreKeeper.AddEvent(normalizedTime);

            // The first threshold exceeded wins, so 0.9 shows AWESOME and 0.2 or less shows CLOSE
            // CALL.
            if (normalizedScore > 0.98f) {
                SimpleSingletonBehaviour<IngameUI>.Instance.MessageUI.SetMessage("PERFECT!", MessageUI.MessageType.MINOR, MessageUI.ExpletiveType.IN_FADEOUT, 0.5f);
            } else if (normalizedScore > 0.85f) {
                SimpleSingletonBehaviour<IngameUI>.Instance.MessageUI.SetMessage("AWESOME!", MessageUI.MessageType.MINOR, MessageUI.ExpletiveType.IN_FADEOUT, 0.5f);
            } else if (normalizedScore > 0.7f) {
                SimpleSingletonBehaviour<IngameUI>.Instance.MessageUI.SetMessage("NICE!", MessageUI.MessageType.MINOR, MessageUI.ExpletiveType.IN_FADEOUT, 0.5f);
            } else if (normalizedScore > 0.45f) {
                SimpleSingletonBehaviour<IngameUI>.Instance.MessageUI.SetMessage("GOOD!", MessageUI.MessageType.MINOR, MessageUI.ExpletiveType.IN_FADEOUT, 0.5f);
            } else if (normalizedScore > 0.2f) {
                SimpleSingletonBehaviour<IngameUI>.Instance.MessageUI.SetMessage("OKAY!", MessageUI.MessageType.MINOR, MessageUI.ExpletiveType.IN_FADEOUT, 0.5f);
            } else {
                SimpleSingletonBehaviour<IngameUI>.Instance.MessageUI.SetMessage("CLOSE CALL!", MessageUI.MessageType.MINOR, MessageUI.ExpletiveType.IN_FADEOUT, 0.5f);
            }

            SimpleSingletonBehaviour<IngameUI>.Instance.MessageUI.SetMessage(scorePopupString, MessageUI.MessageType.SCORE, MessageUI.ExpletiveType.IN_FADEOUT, 0.75f);
        } else {
            // Signature moves record the second argument 2 and show only the score popup.
            riderScoreKeeper.AddEvent(normalizedTime, 2);
            bullScoreKeeper.AddEvent(normalizedTime, 2);

            SimpleSingletonBehaviour<IngameUI>.Instance.MessageUI.SetMessage(scorePopupString, MessageUI.MessageType.SCORE, MessageUI.ExpletiveType.IN_FADEOUT, 0.75f);
        }

        // Every success raises anger, which can trigger the next signature move in the main loop.
        AddBullAnger(gameplaySettings.BullAngerSuccessGain);

        CheckIfFinishedSimulation();
    }

    /// <summary>
    /// Limits of -1 or 0 are never counted down. A count of 1 drops to 0 on the next result and
    /// switches to stateOnFinish, normally BALANCE.
    /// </summary>
    private void CheckIfFinishedSimulation() {
        if (activeSimulation.numEventsToComplete > 0) {
            activeSimulation.numEventsToComplete--;

            if (activeSimulation.numEventsToComplete <= 0) {
                StartSimulation(activeSimulation.stateOnFinish);
            }
        }
    }

    private void RideFailed() {
        // Guarded by the BullRiding state like EventFailed; hasFailed tells DoSignatureMove not to
        // restore normal speed.
        if (SingletonBehaviour<TournamentManager>.Instance.ActiveSession.CurrentSessionState !=
            TournamentSession.SessionState.BullRiding)
            return;

        SingletonBehaviour<TournamentManager>.Instance.ActiveSession.RiderFellOff();
        hasFailed = true;
    }

    /// <summary>
    /// Used both as the tutorial powerup callback and for normal card slots. Consumes one card and
    /// puts the button on a 2 s cooldown before the effect is applied.
    /// </summary>
    private void ConsumableActivated(CardConsumable card) {
        Debug.Log("Activated: " + card.type);

        SimpleSingletonBehaviour<IngameUI>.Instance.MessageUI.SetMessage(card.name.ToUpper(), MessageUI.MessageType.MAJOR,
            MessageUI.ExpletiveType.IN, 1f);

        SingletonBehaviour<CardsConsumablesManager>.Instance.ConsumeItem(card, 1);
        SimpleSingletonBehaviour<IngameUI>.Instance.Input.PowerupUI.SetCooldown(2f);

        switch (card.type) {
            case ConsumableType.HEAL:
                // Heals card.level lives, capped at maxLives by SetLives.
                AddLives(1 * card.level);
                SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.PowerUpHeal);
                break;
            case ConsumableType.SPUR:
                // Level 2 adds 0.6 anger; from 0.5 that clamps to 1 and starts a signature move on
                // the next main loop pass if time allows.
                AddBullAnger(card.level * 0.3f);
                SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.PowerUpBullRageUp);
                // SPUR also records a full-value rider score event with card.level as second
                // argument.
                riderScoreKeeper.AddEvent(1f, card.level);
                break;
            case ConsumableType.ANTISPUR:
                AddBullAnger(card.level * -0.3f);
                SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.PowerUpBullRageDown);
                break;
        }

        SingletonBehaviour<AchievementsManager>.Instance.ReportProgressIncrement(AchievementDefinitions.Groups.consumable, 1);
    }

    private void SetBullAnger(float f) {
        // Clamps to 0..1 and updates the bull bar through SetUIValues.
        bullAnger = Mathf.Clamp01(f);
        SetUIValues();
    }

    private void AddBullAnger(float f) {
        SetBullAnger(bullAnger + f);
    }

    /// <summary>
    /// Updates the player bar with lives/maxLives, then returns false after calling RideFailed when
    /// lives are zero or less; values above maxLives are brought back to maxLives.
    /// </summary>
    private bool SetLives(int value) {
        lives = value;

        barsUI.SetPlayerValue((float) lives / (float) maxLives);

        if (lives <= 0) {
            RideFailed();
            return false;
        } else if (lives > maxLives) {
            lives = maxLives;
        }

        return true;
    }

    private bool AddLives(int delta) {
        return SetLives(lives + delta);
    }

    private void SetUIValues() {
        barsUI.SetBullValue(bullAnger);
    }

    public float GetNormalizedRiderScore() {
        return riderScoreKeeper.GetAverage();
    }

    public float GetNormalizedBullScore() {
        return bullScoreKeeper.GetAverage();
    }

    public bool ValidRound() {
        return riderScoreKeeper.IsValid() && bullScoreKeeper.IsValid();
    }

    /// <summary>
    /// Reused list cleared on each call; candidates are Tapping, Timing and, at a boss stage,
    /// TimingDual.
    /// </summary>
    readonly List<GameplaySettings.Minigame> minigamesSelectionCache = new List<GameplaySettings.Minigame>(5);
    SimulationType GetRandomSignatureMove(BullStats bull) {
        minigamesSelectionCache.Clear();

        minigamesSelectionCache.Add(gameplaySettings.Tapping);
        minigamesSelectionCache.Add(gameplaySettings.Timing);
        if (allowAllMinigames)
            minigamesSelectionCache.Add(gameplaySettings.TimingDual);

        minigamesSelectionCache.Sort((x, y) => x.Weight.CompareTo(y.Weight));

        float totalWeight = 0f;
        for (int i = 0; i < minigamesSelectionCache.Count; i++) {
            totalWeight += minigamesSelectionCache[i].Weight;
        }

        // Draws f below the total weight and walks the list subtracting each weight until f falls
        // inside one: with Tapping 2 and Timing 3, total 5, f = 3.1 skips Tapping (f becomes 1.1)
        // and picks Timing.
        float f = Random.Range(0f, totalWeight - Mathf.Epsilon);

        for (int i = 0; i < minigamesSelectionCache.Count; i++) {
            if (f < minigamesSelectionCache[i].Weight) {
                return minigamesSelectionCache[i].SimulationType;
            } else {
                f -= minigamesSelectionCache[i].Weight;
            }
        }

        // Reached only if rounding lets f pass every weight; returns the heaviest entry, which
        // sorts last.
        return minigamesSelectionCache[minigamesSelectionCache.Count - 1].SimulationType;
    }
}
