/*
 * Runs a single bull-riding round in the arena. Setup spawns a new bull, rider and
 * SimulationController at a randomly chosen rack, then returns Restart so the caller can rebuild
 * the round; Restart calls Cleanup before Setup. The static
 * TournamentSession.OnChangedSessionState event drives each phase: music and mix changes,
 * releasing the bull, starting the simulation, and the replay once a result arrives. Update
 * advances the session clock, scaled so that a round always spans 8 clock units, and plays tick
 * sounds. The two score methods map simulation results through the gameplay-settings curves.
 */
using UnityEngine;
using System.Collections.Generic;
using IxroNix;
using System.Collections;



public class ArenaController : MonoBehaviour, ISetupable
{
    #region CONSTANTS
    #endregion

    #region PROPERTIES
    #endregion

    #region MEMBERS
    [SerializeField] private BullRack[] allBullRacks;
    [SerializeField] private CameraCoordinator cameraCoordinater;
    [SerializeField] private BoxCollider boundsOuter;
    [SerializeField] private BoxCollider boundsInner;
    private TournamentSession activeSession;
    private SimulationController simController;
    private BullController bullController;
    private RiderController riderController;
    private BullRack activeBullRack;
    /// <summary>
    /// Kept so that Cleanup can stop a replay that is still running.
    /// </summary>
    private Coroutine replayRoutine;
    private GenericAudioManager<AudioManager>.IPlayingAudio backgroundMusic = null;
    /// <summary>
    /// True only during BullRelease and BullRiding; the grunt loops keep running while it stays
    /// true.
    /// </summary>
    private bool isBullriding = false;
    /// <summary>
    /// The next whole clock unit at which a tick plays. It starts at 1 and is reset by Cleanup.
    /// </summary>
    private float nextSoundTick = 1f;
    #endregion

    #region EVENTS
    #endregion

    #region UNITY_API
    private void Start ()
    {
        TournamentSession.OnChangedSessionState += OnChangedSessionState;
    }
    private void OnDestroy ()
    {
        if (backgroundMusic != null) backgroundMusic.Stop();
        TournamentSession.OnChangedSessionState -= OnChangedSessionState;
    }
    #endregion


    private void Restart ()
    {
        Cleanup();
        Setup ();
    }

    /// <summary>
    /// The time scale is reset because DoReplay sets slow motion, and stopping the replay early
    /// would otherwise leave it in place. The simulation component is destroyed here, and Setup
    /// adds a fresh one.
    /// </summary>
    private void Cleanup ()
    {
        if (replayRoutine != null) 
        {
            StopCoroutine(replayRoutine);
            replayRoutine = null;
        }
        SingletonBehaviour<SlowMoManager>.Instance.SetDefaults(); //protect to be safe
        Destroy(simController);
        if (bullController != null)
        {
            Destroy(bullController.gameObject);
            bullController = null;
        }
        if (riderController != null)
        {
            Destroy(riderController.gameObject);
            riderController = null;
        }
        nextSoundTick = 1f;
    }

	/// <summary>
	/// Requires at least one bull rack, since the random index is taken from the whole array. The
	/// bull is spawned before the rider, because the rider mounts onto it, and both must exist
	/// before simController.Init.
	/// </summary>
	public System.Action Setup()
    {

		//get the current active session
        activeSession = SingletonBehaviour<TournamentManager>.Instance.ActiveSession;

        //add simulation controller
        simController = gameObject.AddComponent<SimulationController>();

		//close all bull racks
        for (int i = 0; i < allBullRacks.Length; i++)
        {
            // Every door is closed so that only the chosen rack's door later opens on release.
            allBullRacks[i].CloseDoor();
        }

		//randomly select a bull rack to use
        activeBullRack = allBullRacks[Random.Range(0, allBullRacks.Length)];

		//tell camera coordinator about the setup and tell it to go to intro state
        //assumes a script reference to the initial state for the intro state
        cameraCoordinater.SetInitialState(activeBullRack);

        //initiate and configure bull based on the bulls stats.
        bullController = SpawnBull(SingletonBehaviour<ResourceManager>.Instance.GetBullPrefab(activeSession.selectedBull.size), activeSession.selectedBull);

        //initiate and configure rider based on the riders stats.
        riderController = SpawnRider(SingletonBehaviour<ResourceManager>.Instance.LoadAsset<GameObject>(ResourceManager.PredefinedAsset.PREFAB_RIDER_GENERIC_MEDIUM), activeSession.selectedRider, bullController);

        SimpleSingletonBehaviour<IngameUI>.Instance.BarsUI.SetNames(activeSession.selectedRider.name, activeSession.selectedBull.name);

        //initiate simulator, simulator handles everything with physics.
        simController.Init(bullController, activeSession.selectedBull, riderController, activeSession.selectedRider, activeSession.gameplaySettings, cameraCoordinater);

        return Restart;
    }

    /// <summary>
    /// Spawns at the active rack's spawn point, so activeBullRack must already be set.
    /// </summary>
    private BullController SpawnBull (GameObject prefab, BullStats bull)
    {
        GameObject bullObject = Instantiate(prefab, activeBullRack.Spawn.position, activeBullRack.Spawn.rotation);
        BullController bc = bullObject.GetComponent<BullController>();
        bc.Init(bull, SingletonBehaviour<ResourceManager>.Instance.LoadAsset<BullAnimationsSettings>(ResourceManager.PredefinedAsset.SETTINGS_BULLANIMATIONS), activeBullRack.GetJumpoutPosition(), boundsInner, cameraCoordinater, activeBullRack.IsLeft);
        return bc;
    }

    private RiderController SpawnRider (GameObject prefab, RiderStats rider, BullController bc)
    {
        GameObject riderObject = Instantiate(prefab);
        RiderController rc = riderObject.GetComponent<RiderController>();
        rc.Init(rider);
        rc.MountTo(bc);
        return rc;
    }

    /// <summary>
    /// Stops earlier music before starting the arena track, so repeated intros don't stack.
    /// BullRelease starts the two grunt loops, which end on their own once a later state clears
    /// isBullriding.
    /// </summary>
    private void OnChangedSessionState (TournamentSession.SessionState newState)
    {
        isBullriding = (newState == TournamentSession.SessionState.BullRiding || newState == TournamentSession.SessionState.BullRelease);
        if (newState == TournamentSession.SessionState.Intro)
        {
            if (backgroundMusic != null) backgroundMusic.Stop();
            AudioManager.Instance.SetMix(AudioManager.Mix.GAMEPLAY_INTRO);
            backgroundMusic = AudioManager.Instance.PlayStoppable(AudioManager.Music.BG_Arena, true);
            AudioManager.Instance.PlayPiece(AudioManager.Music.BG_Crowd, true);
        }
        else if (newState == TournamentSession.SessionState.TutorialBalance)
        {
            simController.StartBalanceTutorial();
        }
        else if (newState == TournamentSession.SessionState.CountDown)
        {
            simController.SetupPowerups();
            AudioManager.Instance.PlayPieceDelay(AudioManager.UI.BullGrunt, 1.5f);
            AudioManager.Instance.PlayPieceDelay(AudioManager.UI.BullGrunt, 2.5f);
        }
        else if (newState == TournamentSession.SessionState.BullRelease)
        {
            AudioManager.Instance.PlayPiece(AudioManager.Gate.ReleaseCheerLoud);
            bullController.Release();
            riderController.Release();
            activeBullRack.OpenDoor();
            StartCoroutine(RiderGrunts());
            StartCoroutine(BullGrunts());
        }
        else if (newState == TournamentSession.SessionState.BullRiding)
        {
            if (activeSession is TutorialSession) {
                simController.StartTutorialSimulation();
            }else{
                simController.StartMainGameplaySimulation();
            }
            AudioManager.Instance.SetMix(AudioManager.Mix.GAMEPLAY_RIDING, 1f);
        }
        else if (newState == TournamentSession.SessionState.ResultFail || newState == TournamentSession.SessionState.ResultSuccess)
        {

            bool success = newState == TournamentSession.SessionState.ResultSuccess;
            if (!success) StartCoroutine(FellOffSound());
            // Stored in replayRoutine so that Restart can cancel the replay.
            replayRoutine = StartCoroutine(DoReplay(success));
            simController.Stop();
            AudioManager.Instance.SetMix(AudioManager.Mix.MAIN_MENU);
        }
    }

    /// <summary>
    /// Clock units advance at 8 / RoundTime per second; with RoundTime 16 they reach 8 after 16
    /// real seconds. At most one tick plays per frame, with a siren added from clock unit 8 onward.
    /// </summary>
    private void Update ()
    {
        if (activeSession != null)
        {
            activeSession.AddTime(Time.deltaTime * (8f / activeSession.gameplaySettings.RoundTime));

            if ((activeSession.GetTime()) >= (nextSoundTick))
            {
                if (activeSession.GetTime() >= 8f)
                {
                    AudioManager.Instance.PlayPiece(AudioManager.Effect.TimeSiren);
                }
                AudioManager.Instance.PlayPiece(AudioManager.Effect.TimeTick);
                nextSoundTick++;
            }
        }
    }

    /// <summary>
    /// Plays at 0.35 time scale. On a fall, the eased random value in 0–1 gives a hold time of
    /// 0.5–6.5 s, with the cubic ease favouring short holds. CompletedReplay runs after the wait.
    /// </summary>
    private IEnumerator DoReplay (bool success)
    {
        SingletonBehaviour<SlowMoManager>.Instance.Set(0.35f);
        if (success)
        {
            SimpleSingletonBehaviour<IngameUI>.Instance.MessageUI.SetMessage("8 SECONDS!", MessageUI.MessageType.MAJOR, MessageUI.ExpletiveType.IN, 2f);
            yield return new WaitForRealSeconds(3f);
        }
        else
        {
            float holdTime = 0.5f + EasingUtility.Interpolate(0f, 1f, Random.Range(0f, 1f), Easing.Mode.easeInCubic) * 6f;
            bullController.RiderFelloff();
            riderController.RiderFelloff(holdTime);
            Debug.Log("holdTime: " + holdTime);
            yield return new WaitForRealSeconds(holdTime + 3f);
        }
        activeSession.CompletedReplay();
    }

    /// <summary>
    /// The first grunt plays at once, then follows at random gaps of 0.2–2.7 s in scaled time.
    /// </summary>
    private IEnumerator RiderGrunts ()
    {
        while (isBullriding)
        {
            AudioManager.Instance.PlayPiece(AudioManager.Effect.RIDER_GRUNT);
            yield return new WaitForSeconds(Random.Range(.2f,2.7f));
            
        }
    }

    private IEnumerator BullGrunts () {
        while (isBullriding)
        {
            AudioManager.Instance.PlayPiece(AudioManager.Effect.BULL_GRUNT);
            yield return new WaitForSeconds(Random.Range(.2f,2.7f));
        }
    }

    private IEnumerator FellOffSound()
    {
        AudioManager.Instance.PlayPiece(AudioManager.VO.OhNoe);
        yield return new WaitForSeconds(Random.Range(.5f,1.4f));
        AudioManager.Instance.PlayPiece(AudioManager.Effect.BULL_ROAR);
    }

    /// <summary>
    /// When the round is not valid, the score comes from the curve's bottom fifth.
    /// </summary>
    public float GetRiderScore ()
    {
        if (simController.ValidRound())
        {
            return activeSession.gameplaySettings.RiderScoreDistrubtion.Evaluate(simController.GetNormalizedRiderScore());
        }
        return activeSession.gameplaySettings.RiderScoreDistrubtion.Evaluate(Random.Range(0f, 0.2f));
    }

    public float GetBullScore ()
    {
        if (simController.ValidRound())
        {
            float normalized = simController.GetNormalizedBullScore();
            // Each difficulty tier adds 0.095 before clamping. For example, 0.6 plus tier 2 gives
            // 0.79.
            normalized += simController.BullStats.simulationProperties.GetTieredDifficulty() * 0.095f;
            float score = activeSession.gameplaySettings.BullScoreDistrubtion.Evaluate(Mathf.Clamp01(normalized));
            if (simController.BullStats.simulationProperties.GetRoundedTier() >= 4)
            {
                // This flat bonus is added after the curve, so the score can exceed the curve's
                // maximum.
                score += 2.75f;
            }
            return score;
        }
        return activeSession.gameplaySettings.BullScoreDistrubtion.Evaluate(Random.Range(0f, 0.2f));
    }
}
