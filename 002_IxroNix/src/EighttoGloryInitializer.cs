using UnityEngine;
using UnityEngine.CrashLog;
using IxroNix;
using System.Collections;

/// <summary>
/// Drives first-launch startup: begins preloading when GameControl enters Preloading, waits for the
/// data managers in dependency order, then starts the tutorial ride or opens the main menu.
/// </summary>
public class EighttoGloryInitializer : MonoBehaviour
{
    private const string DEFAULT_RIDER = "Rider_JordanReyes";
    private const string DEFAULT_BULL = "Bull_Percolator";
    private const string COMPLETED_TUTORIAL = "CompletedRideTutorial";

    private TutorialSession tutorialTournament;

    private SplashScreenBGSound splashScreenBG;
    public GameObject splashScreenBGprefab;

    /// <summary>
    /// Static, so crash reporting and splash music are set up once per process even if this scene
    /// loads again.
    /// </summary>
    private static bool hasInitializedOnce = false;     // Prevent many-inits (reset occurs between dev scenes

    /// <summary>
    /// Static, so the five-second minimum splash applies only to the first preload of the process.
    /// </summary>
    private static bool hasWaitedOnce = false;
    void Start()
    {
        SingletonBehaviour<GameControl>.Instance.SetMainScene("Main_8toGlory");
        // Preloading is driven by the state change rather than by Start, so the coroutine runs
        // only when GameControl enters Preloading.
        SingletonBehaviour<GameControl>.Instance.OnChangedState += OnChangedState;
    }

    void OnDestroy()
    {
        // Unsubscribe so the singleton does not call back into a destroyed initializer after a
        // scene change.
        SingletonBehaviour<GameControl>.Instance.OnChangedState -= OnChangedState;
    }

    void OnChangedState(GameState newState)
    {
        if (newState == GameState.Preloading)
        {
            StartCoroutine(WaitForManagersToLoad());
        }
    }

    private IEnumerator WaitForManagersToLoad()
    {
        var startTime = Time.time;
        SingletonBehaviour<LoadingScreenUI>.Instance.ForceShowLoading(true);

        if (!hasInitializedOnce)    // Standard init stuff goes here...
        {
            // Crash reporting should be first
            string crashReportingId = "YOUR_CRASH_REPORTING_PROJECT_ID";   // Default Test Project for debug runtime
            var rs = ReleaseSettings.GetReleaseSettings();
            // With no release settings, the test project id above is kept.
            if (!(rs == null))
            {
                crashReportingId = rs.CrashReportingId;
            }
            // Init comes before anything else in the first-run block so that later startup
            // failures can be reported.
            CrashReporting.Init(crashReportingId, Application.version, string.Format("UID={0}, Model={1}, Type={2}, Name={3}", SystemInfo.deviceUniqueIdentifier, SystemInfo.deviceModel, SystemInfo.deviceType, SystemInfo.deviceName));
            Debug.LogFormat("Using crash reporting id: {0}", crashReportingId);
            
            // Start splashscreen music.
            var go = GameObject.Instantiate(splashScreenBGprefab);
            splashScreenBG = go.GetComponent<SplashScreenBGSound>();
            splashScreenBG.Init();

            hasInitializedOnce = true;
        }

        yield return new WaitForEndOfFrame();

        // Creating the managers before any waiting lets their PlayFab loads run in parallel rather
        // than one after another.
        SingletonBehaviour<CardsActionManager>.AssertInstance();
        SingletonBehaviour<CardsConsumablesManager>.AssertInstance();
        SingletonBehaviour<CardsCollectibleManager>.AssertInstance();       // Non-loading-blocking manager because it can reasonably have an empty inventory data
        SingletonBehaviour<IAPDataManager>.AssertInstance();
        SingletonBehaviour<IAPManager>.AssertInstance();
        SingletonBehaviour<AthleteUnlockManager>.AssertInstance();
        SingletonBehaviour<SocialManager>.AssertInstance();
        
        // Must exist before FacebookManager, because a login restored from the last session links
        // to GetSocial right after FB.Init.
        SingletonBehaviour<GetSocialManager>.AssertInstance();      // Needed by the Facebook manager for linking to GetSocial account upon being logged in
        SingletonBehaviour<FacebookManager>.AssertInstance();       // Handles logging in and passing data to GetSocial and PlayFab if Facebook account is to be used
        SingletonBehaviour<AchievementsManager>.AssertInstance();

        // Gives the newly created managers a frame to initialise before they are polled.
        yield return 1; // Needed for wait-for-initialization 
        yield return SingletonBehaviour<AchievementsManager>.Instance.WaitForPlayFab();

        while (SingletonBehaviour<CardsActionManager>.Instance.WaitingForPlayfab()) { yield return 1; }
        while (SingletonBehaviour<CardsConsumablesManager>.Instance.WaitingForPlayfab()) { yield return 1; }
        while (SingletonBehaviour<CardsCollectibleManager>.Instance.WaitingForPlayfab()) { yield return 1; }
        while (SingletonBehaviour<IAPDataManager>.Instance.WaitingForPlayfab()) { yield return 1; }

        // This second group is created only after the card and IAP managers have loaded.
        SingletonBehaviour<BullsDataManager>.AssertInstance();
        SingletonBehaviour<RiderDataManager>.AssertInstance();
        SingletonBehaviour<HelpshiftManager>.AssertInstance();
        SingletonBehaviour<RewardVideoDataManager>.AssertInstance();
        SingletonBehaviour<AdManager>.AssertInstance();
        SingletonBehaviour<PlayerPrefsManager>.AssertInstance();

        // save file will take bull/athlete tokens into account, so wait for both of these before starting campaign
        // in all likelyhood, campaign manager doesnt need to wait for either... but just to be safe
        while (SingletonBehaviour<BullsDataManager>.Instance.WaitingForPlayfab()) { yield return 1; }
        // The unlock progression token depends on rider data, so this wait must come before the
        // campaign manager is created.
        while (SingletonBehaviour<RiderDataManager>.Instance.WaitingForPlayfab()) { yield return 1; } // must wait for riders to be done because getting the unlock progression token needs to wait for this...
        while (SingletonBehaviour<RewardVideoDataManager>.Instance.WaitingForPlayfab()) { yield return 1; }

        // Created last because the save file takes bull and rider tokens into account.
        SingletonBehaviour<CampaignDataManager>.AssertInstance();
        yield return 1;     // Needed for wait-for-initialization 
        while (SingletonBehaviour<CampaignDataManager>.Instance.WaitingForPlayfab()) { yield return 1; }

		// 5 second delay at first launch
		if(!hasWaitedOnce)
        {
            // Time counts from the start of preloading, so the wait only makes up the difference;
            // if loading took 3 s, only about 2 s more are waited.
            while (Time.time - startTime < 5)
            {
                yield return null;
            }
        }
        // Set after the wait so later preloads skip it.
        hasWaitedOnce = true;
        
        // The tutorial branch does not hide the loading screen; the tournament flow is left to do
        // so.
        if (!IxroNix.PlayerPrefs.GetBool(COMPLETED_TUTORIAL, false))
        {
            SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.Gate.ReleaseCheerLoud);

            // The splash music is stopped only after the cheer has started, so the two sounds
            // overlap briefly.
            StopSplashBG();

            StartTutorialSession();
        }
        else
        {
            SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.Gate.ReleaseCheerLoud);

            StopSplashBG();

            SingletonBehaviour<GameControl>.Instance.SwitchGameState(GameState.MainMenu);

            // It's easy to miss this sound playing when the loading screen pops off at startup...
            // So instead... We will play it now.
            if (SingletonBehaviour<AudioHandler>.Instance.ShouldPlayNewBoosterSound)
            {
                SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.AffirmSuccess);
                SingletonBehaviour<AudioHandler>.Instance.ShouldPlayNewBoosterSound = false;
            }

            // Hidden only after the state switch, so the menu is in place before the loading
            // screen comes off.
            SingletonBehaviour<LoadingScreenUI>.Instance.ShowLoading(false);
        }
    }

    /// <summary>
    /// Mutes the source before stopping it, then destroys the component; the spawned GameObject
    /// itself is not destroyed here.
    /// </summary>
    void StopSplashBG()
    {
        if (splashScreenBG != null)
        {
            AudioSource source = splashScreenBG.GetComponent<AudioSource>();
            if (source != null)
            {
                source.volume = 0f;
                source.Stop();
            }
            Destroy(splashScreenBG);
        }
    }

    /// <summary>
    /// Builds the tutorial ride in code with a preselected rider and bull, so no campaign data is
    /// needed.
    /// </summary>
    void StartTutorialSession()
    {
        // set up tutorial session data manually instead of loading from fake campaign data
        tutorialTournament = new TutorialSession("VanModeArena");
        tutorialTournament.bullSelectionMode = TournamentSession.SelectionMode.preselected;
        tutorialTournament.riderSelectionMode = TournamentSession.SelectionMode.preselected;
        // Relies on the rider and bull managers having finished loading, which the waits above
        // ensure.
        tutorialTournament.SetSelectedRider(RiderDataManager.Instance.GetItemOfPlayfabID(DEFAULT_RIDER));
        tutorialTournament.SetSelectedBull(BullsDataManager.Instance.GetItemOfPlayfabID(DEFAULT_BULL));
        tutorialTournament.SetGameplaySettings(SingletonBehaviour<ResourceManager>.Instance.LoadAsset<GameplaySettings>(ResourceManager.PredefinedAsset.SETTINGS_GAMEPLAY));

        // switch to game state then start tournament session
        SingletonBehaviour<GameControl>.Instance.SwitchGameState(GameState.TournamentSession);
        // The state is switched first so the tournament session is prepared under
        // TournamentSession state.
        SingletonBehaviour<TournamentManager>.Instance.PrepareTournamentSession(tutorialTournament);
    }
}
