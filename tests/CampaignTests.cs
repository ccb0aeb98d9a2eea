// System jobs around the menu (content check, splash, diagnostics, back to the menu) and the menu and campaign jobs
// (hints, hub, map, campaign stage, retry, arcade), each through the handlers the player's action reaches.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using State = TournamentSession.SessionState;
using static SceneKit;

/// <summary>
/// The tests drive the game through what a player or the engine would reach: scene builders
/// registered before SceneManager.LoadScene, button presses that go through Press, and client API
/// calls answered over frames through Ask. Each test starts from a fresh world, either directly or
/// through a helper.
/// </summary>
public class CampaignTests
{
    // ---- content bundles ----

    [Fact]
    public void ContentCheckWithNothingToDownloadLoadsTheMainScene()
    {
        TestWorld.Fresh();
        TestBoot.RegisterMainScene();
        // The builder is registered before the load, so LoadScene builds the download window. With
        // the default title data, the check is expected to finish without stopping.
        EngineHost.RegisterScene("LoadAssetbundle", () => Build<AssetbundleDownloadWindowUI>());
        SceneManager.LoadScene("LoadAssetbundle");

        // The content check has to hand over to the main scene by itself. The text asserted next
        // is what the player sees when nothing is missing.
        TestWorld.RunUntil(() => SceneManager.GetActiveScene().name == TestBoot.MainScene, 600, "the main scene");
        Assert.Equal("You are up to date", AssetBundleManager.Instance.GetDownloadText);
        // Reaching the main scene is not enough on its own; the game state must also move on to
        // Preloading.
        TestWorld.RunUntil(() => GameControl.CurrentState == GameState.Preloading, 30, "preloading");
    }

    [Fact]
    public void ContentCheckWithABundleMissingWaitsForThePlayer()
    {
        TestWorld.Fresh();
        // A unique folder per run keeps this title file and bundle apart from other tests. It is
        // deleted in the finally block.
        string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "title-" + Guid.NewGuid().ToString("N"))).FullName;
        Directory.CreateDirectory(Path.Combine(folder, "content"));
        // A file under content/cards makes the entry's content key resolvable. The error-window
        // test uses "no-such-bundle" instead.
        File.WriteAllText(Path.Combine(folder, "content", "cards"), "bundle");
        var title = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(PlayFabServer.TitleFilePath));
        // Single quotes are swapped for double quotes so the JSON can be written inline. The size
        // 1.5 is what later shows as "download size 1.50 Mb".
        title["TitleData"]["Android100"] = "[{'name':'cards','publicName':'Cards','contentKey':'cards','version':1,'hashCode':'0123456789abcdef0123456789abcdef','size':1.5}]".Replace('\'', '"');
        File.WriteAllText(Path.Combine(folder, "title.json"), title.ToString());
        string original = PlayFabServer.TitleFilePath;
        // The server reads the edited copy. The original path is restored in finally, so later
        // tests read the normal title again.
        PlayFabServer.TitleFilePath = Path.Combine(folder, "title.json");
        try
        {
            AssetbundleDownloadWindowUI window = null;
            // The window starts hidden, so the wait below can only end when the content check
            // itself shows it.
            EngineHost.RegisterScene("LoadAssetbundle", () => window = Build<AssetbundleDownloadWindowUI>(adjust: ui => ui.downloadWindow.SetActive(false)));
            SceneManager.LoadScene("LoadAssetbundle");

            TestWorld.RunUntil(() => window.downloadWindow.activeSelf, 600, "the download window");
            // The extra frames confirm the scene stays on LoadAssetbundle while it waits for the
            // player.
            EngineHost.RunFrames(30);
            Assert.Equal("LoadAssetbundle", SceneManager.GetActiveScene().name);
            // The size is printed with two decimals: 1.5 becomes "1.50".
            Assert.Contains("download size 1.50 Mb", AssetBundleManager.Instance.GetDownloadSizeText);
        }
        finally
        {
            PlayFabServer.TitleFilePath = original;
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void ContentCheckWithABundleMissingFromContentStorageShowsTheErrorWindow()
    {
        TestWorld.Fresh();
        // The content key names nothing in content storage, so the check has to take its failure
        // path.
        TestWorld.WithTitle(title => title["TitleData"]["Android100"] = "[{'name':'cards','publicName':'Cards','contentKey':'no-such-bundle','version':1,'hashCode':'0123456789abcdef0123456789abcdef'}]".Replace('\'', '"'), () =>
        {
            AssetbundleDownloadWindowUI window = null;
            // The error window is hidden first, so only the failure path can make it active.
            EngineHost.RegisterScene("LoadAssetbundle", () => window = Build<AssetbundleDownloadWindowUI>(adjust: ui => ui.errorWindow.SetActive(false)));
            SceneManager.LoadScene("LoadAssetbundle");

            TestWorld.RunUntil(() => window.errorWindow.activeSelf, 600, "the error window");
            EngineHost.RunFrames(5);
            // Only the "ERROR: " prefix is fixed. The rest of the message is not checked.
            Assert.StartsWith("ERROR: ", window.errorText.text);
        });
    }

    // ---- splash logos and music; diagnostics ----

    [Fact]
    public void SplashLogosFadeInAndOutThenTheSplashIsGone()
    {
        TestWorld.Fresh();
        var splash = Build<Splashscreen>();

        EngineHost.RunFrames(30);
        Assert.True(Splashscreen.showingSplashScreen);
        // After 30 frames the first logo must be fully opaque, compared to two decimal places.
        Assert.Equal(1f, splash.zenvoRioLogo.color.a, 2);

        // A destroyed component compares equal to null through Unity's overloaded equality. The
        // wait therefore ends when the splash object is destroyed.
        TestWorld.RunUntil(() => splash == null, 300, "the splash to end");
        Assert.False(Splashscreen.showingSplashScreen);
    }

    [Fact]
    public void SplashMusicPlaysWhilePreloadingAndStopsAtTheMenu()
    {
        AudioSource music = null;
        bool played = false;
        FirstBootOfTheProcess(() =>
        {
            // The source is looked up each frame until one is found, then kept, so it can still be
            // inspected after its SplashScreenBGSound component is gone.
            music = music ?? UnityEngine.Object.FindObjectOfType<SplashScreenBGSound>()?.GetComponent<AudioSource>();
            // The flag stays true once the music has been seen playing on any frame.
            played |= music != null && music.isPlaying;
        });

        Assert.True(played);
        Assert.False(music.isPlaying);
        // At the menu the same AudioSource is silent and has lost its SplashScreenBGSound
        // component.
        Assert.Null(music.GetComponent<SplashScreenBGSound>());
    }

    [Fact]
    public void FirstBootRecordsTheCrashReportingIdAndLeavesStateBreadcrumbs()
    {
        // The boot's log output is captured so the Helpshift lines can be searched.
        string log = TestWorld.Logged(() => FirstBootOfTheProcess(null));

        var release = ReleaseSettings.GetReleaseSettings();
        // Without release settings, the crash-reporting project id is expected to stay at the
        // fallback literal.
        Assert.Equal(release != null ? release.CrashReportingId : "YOUR_CRASH_REPORTING_PROJECT_ID", UnityEngine.CrashLog.CrashReporting.ProjectId);
        Assert.Contains("[Helpshift] setUserIdentifier " + PlayFabManager.Instance.GetPlayfabPlayerID(), log);
        Assert.Contains("[Helpshift] leaveBreadCrumb Changed GameControl:Preloading", log);
        // There is one breadcrumb per game-state change, Preloading and then MainMenu.
        Assert.Contains("[Helpshift] leaveBreadCrumb Changed GameControl:MainMenu", log);
    }

    /// <summary>The first boot of a process (crash reporting, splash music), calling watch every frame.</summary>
    static void FirstBootOfTheProcess(Action watch)
    {
        TestWorld.Fresh();
        // Clearing the private static flag by reflection lets the initializer run its
        // once-per-process setup again. An earlier test in the same process would otherwise have
        // used it up.
        typeof(EighttoGloryInitializer).GetField("hasInitializedOnce", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        // The flag is stored before the boot, so the initializer reads it as already completed.
        IxroNix.PlayerPrefs.SetBool("CompletedRideTutorial", true);
        var splashPrefab = EngineHost.NewPrefab("SplashScreenBGSound");
        splashPrefab.AddComponent<AudioSource>().loop = true;
        // The prefab carries a looping AudioSource and the SplashScreenBGSound component, with its
        // chant clip loaded from Resources.
        splashPrefab.AddComponent<SplashScreenBGSound>().SFX_InitChantSound = Resources.Load<AudioClip>("Audio/InitChant");
        EngineHost.RegisterScene(TestBoot.MainScene, () =>
        {
            // The main scene's builder hands the initializer the music prefab. It also adds a
            // loading screen that has the CanvasGroup RunUntilShown reads elsewhere.
            new GameObject("EighttoGloryInitializer").AddComponent<EighttoGloryInitializer>().splashScreenBGprefab = splashPrefab;
            new GameObject("LoadingScreenUI", typeof(CanvasGroup), typeof(LoadingScreenUI));
        });
        SceneManager.LoadScene(TestBoot.MainScene);
        // watch runs on every poll, before the state check, so callers can sample the scene on
        // each frame of the boot.
        TestWorld.RunUntil(() => { if (watch != null) watch(); return GameControl.CurrentState == GameState.MainMenu; }, 3000, "the main menu");
    }

    // ---- back to the menu after a session ----

    [Fact]
    public void SessionCompletedReloadsTheMainSceneAndReturnsToTheMenu()
    {
        TestBoot.ToMainMenu();
        var session = new TournamentSession("VanModeArena");
        session.SetSelectedRider(RiderDataManager.Instance.GetItemOfPlayfabID("Rider_JordanReyes"));
        session.SetSelectedBull(BullsDataManager.Instance.GetItemOfPlayfabID("Bull_Percolator"));
        // A plain TournamentSession in the arena, with a rider and a bull, is enough to leave the
        // menu.
        TournamentManager.Instance.PrepareTournamentSession(session);
        RunUntilShown(session, State.Intro);
        var states = new List<GameState>();
        // The listener is added only after the intro is shown, so only the transitions caused by
        // OnSessionDone are recorded.
        GameControl.Instance.OnChangedState += s => states.Add(s);

        session.OnSessionDone();

        TestWorld.RunUntil(() => GameControl.CurrentState == GameState.MainMenu, 3000, "the menu again");
        // The order is exact: the session state, then Preloading from the reload, then MainMenu.
        Assert.Equal(new[] { GameState.TournamentSession, GameState.Preloading, GameState.MainMenu }, states);
        Assert.Null(TournamentManager.Instance.ActiveSession);
        // A new initializer in the scene shows that the main scene was built again.
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<EighttoGloryInitializer>());
    }

    // ---- the hub ----

    [Fact]
    public void HubTabsShowTheirPanelsAndBackReturnsToTheLastMainTab()
    {
        TestBoot.ToMainMenu();
        var menu = Build<MainMenuPanelManager>();
        HomePanel home = menu.homePanel;
        EngineHost.RunFrames(10);
        // After start-up the campaign tab is the one shown.
        Assert.True(home.campaignPanel.gameObject.activeSelf);

        string log = TestWorld.Logged(() =>
        {
            // Pressing arcade first makes it the last main tab, which Back has to return to.
            Assert.True(Press(home.arcadeButton));
            // The settings button opens shopPanel. The bottom bar stays and the top bar is hidden.
            Assert.True(Press(home.settingsButton));
            EngineHost.RunFrames(10);
            Assert.True(home.shopPanel.gameObject.activeSelf);
            Assert.True(home.bottomButtonPanel.gameObject.activeSelf);
            Assert.False(home.topButtonPanel.gameObject.activeSelf);
            // Back from the shop lands on arcade, the last main tab pressed, not on campaign.
            Assert.True(Press(home.shopPanel.BackButton));
            EngineHost.RunFrames(10);
        });
        // The home panel's state change is logged as a breadcrumb named "shop".
        Assert.Contains("[Helpshift] leaveBreadCrumb Changed Homepanelstate:shop", log);
        Assert.True(home.arcadePanel.gameObject.activeSelf);
        Assert.False(home.shopPanel.gameObject.activeSelf);

        // A game-state change outside the menu hides the whole home panel and shows the selection
        // panel.
        GameControl.Instance.SwitchGameState(GameState.BullSelect);
        EngineHost.RunFrames(10);
        Assert.False(home.gameObject.activeSelf);
        Assert.True(menu.selectionPanel.gameObject.activeSelf);
    }

    // ---- the campaign map, its hints ----

    [Theory]
    [InlineData(1, new[] { MapPoint.StageState.Latest, MapPoint.StageState.Locked })]
    [InlineData(2, new[] { MapPoint.StageState.Unlocked, MapPoint.StageState.Latest })]
    [InlineData(3, new[] { MapPoint.StageState.Unlocked, MapPoint.StageState.Unlocked })]
    public void MapUnlocksTheStagesUpToTheSavedCampaignProgress(int progress, MapPoint.StageState[] states)
    {
        TestBoot.ToMainMenu();
        // The progress is written to the server before the map is built, so the map reads it while
        // placing its points.
        Ask<UpdateUserDataResult>((ok, fail) => PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest
        {
            Data = new Dictionary<string, string> { { "CampaignProgress", progress.ToString() } }
        }, ok, fail));

        List<MapPoint> points = BuildMap();

        Assert.Equal(new[] { 1, 2 }, points.Select(p => p.CampaignStage.stageID));
        // stageState is private and is read by reflection through Get.
        Assert.Equal(states, points.Select(p => Get<MapPoint.StageState>(p, "stageState")));
    }

    [Fact]
    public void WithNoSavedCampaignProgressTheFirstStageIsOpen()
    {
        // Empty default user data leaves no CampaignProgress key. The map then shows the same
        // states as progress 1.
        TestWorld.WithTitle(title => title["DefaultUserData"] = new JObject(), TestBoot.ToMainMenu);

        List<MapPoint> points = BuildMap();

        Assert.Equal(new[] { MapPoint.StageState.Latest, MapPoint.StageState.Locked }, points.Select(p => Get<MapPoint.StageState>(p, "stageState")));
    }

    [Fact]
    public void LockedStageCannotBeOpenedOrPlayed()
    {
        TestBoot.ToMainMenu();
        MapPoint locked = BuildMap()[1];
        // Checking that the point is on screen first means a failed open below can't be blamed on
        // visibility.
        Assert.True(Get<bool>(locked, "isOnScreen"));

        // The trigger button itself can be pressed; the point simply must not open.
        Assert.True(Press(Get<Button>(locked, "triggerButton")));
        EngineHost.RunFrames(60);

        Assert.False(Get<bool>(locked, "isTriggered"));
        // The play button stays unreachable because its details never open.
        Assert.False(Press(Get<Button>(locked, "playButton")));
        Assert.Null(TournamentManager.Instance.ActiveSession);
    }

    [Fact]
    public void PlayingAStageCompletesItsMapHintsForGood()
    {
        TestBoot.ToMainMenu();
        MapPoint point = BuildMap()[0];
        var initial = Get<TutorialHintUI>(point, "tutorialHintInitial");
        Assert.True(initial.gameObject.activeSelf);

        Assert.True(Press(Get<Button>(point, "triggerButton")));
        // canUntrigger becomes true once the stage details are open.
        TestWorld.RunUntil(() => Get<bool>(point, "canUntrigger"), 120, "the stage details");
        Assert.True(Get<TutorialHintUI>(point, "tutorialHintRide").gameObject.activeSelf);
        Assert.True(Press(Get<Button>(point, "playButton")));
        EngineHost.RunFrames(30);

        // A CampaignStage is itself the TournamentSession, so the active session is the very stage
        // object.
        Assert.Same(point.CampaignStage, TournamentManager.Instance.ActiveSession);
        // Tutorial ids 1 and 2 come from BuildMap, which gives them to the initial and ride hints.
        Assert.True(IxroNix.PlayerPrefs.GetBool("CompletedTutorialStep_1", false));
        Assert.True(IxroNix.PlayerPrefs.GetBool("CompletedTutorialStep_2", false));
        // Asking the completed hint to show again leaves it hidden, so the completion persists.
        initial.SetActive(true);
        Assert.False(initial.gameObject.activeSelf);
    }

    // ---- play a campaign stage, retry a round ----

    [Fact]
    public void WinningEveryRoundOfAStageGrantsTheRewardsAndAdvancesTheCampaign()
    {
        CampaignStage stage = StartStage();
        // Balances are read from the server before the rides, so the gains can be measured.
        int prizeMoney = Held("PM"), strengthCards = Held("card_action_strength");

        string log = TestWorld.Logged(() =>
        {
            // The <= bound plays SessionCount + 1 rides. For example, a count of 3 gives four
            // rides and four result screens.
            for (int round = 0; round <= stage.SessionCount; round++)
            {
                RideAndWin(stage);
                ContinueFromResults();
            }
            TestWorld.RunUntil(() => GameControl.CurrentState == GameState.MainMenu, 3000, "the menu after the stage");
        });

        // Clearing stage 1 moves the saved progress from 1 to 2.
        Assert.Equal("2", UserData("CampaignProgress"));
        foreach (int money in new[] { 100, 200, 300, 1000 })
            Assert.Contains("Granted " + money + " money as reward", log);
        // The four logged rewards add up to 100 + 200 + 300 + 1000 = 1600 prize money at least.
        Assert.True(Held("PM") >= prizeMoney + 1600);
        Assert.Equal(strengthCards + 1, Held("card_action_strength"));
    }

    [Fact]
    public void LostRoundGrantsNothingAndLeavesOnlyQuit()
    {
        CampaignStage stage = StartStage();
        int prizeMoney = Held("PM");
        // The round's score is recorded as lost directly, without riding.
        stage.SetScoreForActiveProgress(0f, 40f, false);

        bool? granted = null;
        // The reward coroutine is run to its end. The callback's first argument says whether
        // anything was granted.
        TestWorld.RunCoroutine(stage.CheckAndGrantRewards(stage.Progress, (ok, items, money) => granted = ok));

        Assert.False(granted);
        Assert.False(stage.CanContinue(stage.Progress));
        Assert.True(stage.CanQuit());
        Assert.Equal(prizeMoney, Held("PM"));
    }

    /// <summary>
    /// A retry card and an ad view each cost one unit. The paid retry costs DefaultRetryCost prize
    /// money from title data.
    /// </summary>
    [Theory]
    [InlineData("retryUseCardButton", "card_consumable_retry")]
    [InlineData("retryWatchAdButton", "AV")]
    [InlineData("retryBuyButton", "PM")]
    public void RetryOptionsTakeTheirPriceAndRestartTheRound(string option, string price)
    {
        CampaignStage stage = StartStage();
        // A won ride leads to the round's results, where the retry button lives.
        RideAndWin(stage);
        int before = Held(price);

        Retry(option);

        // For example, if DefaultRetryCost is 200, the paid retry must lower PM by 200. The other
        // options lower their item or currency by 1.
        int cost = price == "PM" ? int.Parse(Ask<GetTitleDataResult>((ok, fail) => PlayFabClientAPI.GetTitleData(new GetTitleDataRequest(), ok, fail)).Data["DefaultRetryCost"]) : 1;
        Assert.Equal(before - cost, Held(price));
        // Retrying resets the stage's progress to the first round.
        Assert.Equal(0, stage.Progress);
    }

    [Fact]
    public void RetryWithoutARetryCardOffersOnlyTheOtherOptions()
    {
        CampaignStage stage = StartStage();
        CardsConsumablesManager.Instance.ConsumeRetryCard();
        // The retry card is spent, and the test waits until the manager reports none left.
        TestWorld.RunUntil(() => !CardsConsumablesManager.Instance.GotRetryCard(), 30, "the retry card used");
        RideAndWin(stage);

        Retry("retryBuyButton");

        // Without a card, that option is disabled and its overlay says so, while the paid retry
        // above still worked.
        Assert.False(Get<Button>(Results, "retryUseCardButton").interactable);
        Assert.Equal("NO CARDS LEFT", Get<Text>(Results, "retryUseCardDisabledOverlayText").text);
    }

    // ---- arcade free ride ----

    [Fact]
    public void ArcadeRideStartsASessionWithThePickedAthletesAndTellsTheServer()
    {
        TestBoot.ToMainMenu();
        foreach (PlayFabEntityData athlete in BullsDataManager.Instance.GetOwnedEntities().Cast<PlayFabEntityData>().Concat(RiderDataManager.Instance.GetOwnedEntities()))
            Set(athlete, "lineUpAsset", new GameObject("Lineup " + athlete.name));
        // The adjust callback swaps in an ArcadePanel, parented under the home panel, before the
        // menu runs.
        HomePanel home = Build<MainMenuPanelManager>(adjust: m => m.homePanel.arcadePanel = Build<ArcadePanel>(parent: m.homePanel.transform)).homePanel;
        var arcade = (ArcadePanel)home.arcadePanel;
        EngineHost.RunFrames(10);

        string log = TestWorld.Logged(() =>
        {
            Assert.True(Press(home.arcadeButton));
            TestWorld.RunUntil(() => arcade.rideButton.gameObject.activeInHierarchy, 300, "the ride button");
            Assert.True(Press(arcade.rideButton));
            TestWorld.RunUntil(() => GameControl.CurrentState == GameState.TournamentSession, 600, "the arcade session");
        });

        TournamentSession session = TournamentManager.Instance.ActiveSession;
        // The arcade button path sets the session type to ARCADE, not campaign.
        Assert.Equal(TournamentSession.SessionType.ARCADE, session.CurrentSessionType);
        // The session's bull is the same object the panel's bull selection holds.
        Assert.Same(session.selectedBull, arcade.bullSelectionController.GetSelectedEntityData());
        // The server event carries the rider and bull names as JSON.
        Assert.Contains("[PlayFab] event arcadesession_started {\"Rider\":\"" + session.selectedRider.name + "\",\"Bull\":\"" + session.selectedBull.name + "\"}", log);
    }

    // ---- the scenes' objects ----

    /// <summary>The campaign tab's map on a canvas, built until its points are placed.</summary>
    static List<MapPoint> BuildMap()
    {
        // The canvas and its scaler share a 1920x1080 size, which gives the map a known screen
        // area.
        var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(1920, 1080);
        canvas.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1920, 1080);
        MapPanel map = Build<MapPanel>(adjust: m =>
        {
            Get<RectTransform>(m, "dragListener").gameObject.AddComponent<UnityEngine.EventSystems.EventTrigger>();
            // The drag root is as tall as the canvas.
            Get<RectTransform>(m, "dragRoot").sizeDelta = new Vector2(0, 1080);
            // The background prefab's random pool gets an entry to pick from.
            Get<List<string>>(Get<MapPointBG>(m, "BGPrefab"), "defaultRandomPool").Add("Desert");
            // The details with the play button sit in the floater, shown when the point opens.
            MapPoint point = Get<MapPoint>(m, "mapPointPrefab");
            RectTransform floater = Get<RectTransform>(point, "floaterChild");
            floater.gameObject.AddComponent<CanvasGroup>();
            var details = new GameObject("Details", typeof(RectTransform)).transform;
            details.SetParent(floater, false);
            // The play button ends up under floaterDetailsContent inside Details. Press can reach
            // it only when the floater's CanvasGroup is interactable and the details are active.
            Get<RectTransform>(point, "floaterDetailsContent").SetParent(details, false);
            Get<Button>(point, "playButton").transform.SetParent(Get<RectTransform>(point, "floaterDetailsContent"), false);
            foreach (string hint in new[] { "tutorialHintInitial", "tutorialHintRide" })
            {
                // Ids 1 and 2 match the CompletedTutorialStep_1 and _2 keys checked after a play.
                Set(Get<TutorialHintUI>(point, hint), "tutorialID", hint.EndsWith("Initial") ? 1 : 2);
                // The hints start hidden, so a shown hint was shown by the map itself.
                Get<TutorialHintUI>(point, hint).gameObject.SetActive(false);
            }
        }, parent: canvas.transform);
        // mapUpdated marks the points as placed. The extra frames let them settle before the list
        // is read.
        TestWorld.RunUntil(() => Get<bool>(map, "mapUpdated"), 600, "the map");
        EngineHost.RunFrames(30);
        return Get<List<MapPoint>>(map, "mapPoints");
    }

    /// <summary>The menu, the arena scene with its HUD, and stage 1 started as the map's play button does.</summary>
    static CampaignStage StartStage()
    {
        TestBoot.ToMainMenu();
        // The loading overlay is built before the session starts.
        Build<GenericLoadingOverlay>();
        EngineHost.RegisterScene("VanModeArena", () => Build<IngameUI>(adjust: ui =>
        {
            CampaignResultsPanel results = ui.CampaignResultsUI;
            // The close button starts non-interactable. ContinueFromResults then reads
            // "interactable" as "a reward popup is open".
            Get<Button>(results, "rewardPopupCloseButton").interactable = false;
            foreach (string button in new[] { "retryUseCardButton", "retryWatchAdButton", "retryBuyButton", "retryPanelBackButton" })
                Get<Button>(results, button).transform.SetParent(Get<CanvasGroup>(results, "retryPopup").transform, false);
            Get<RectTransform>(results, "scoreContentRoot").gameObject.AddComponent<VerticalLayoutGroup>();
            var summary = Get<CampaignScoreSummaryUI>(results, "scoreSummary");
            // i runs from 1 to 3, adding three summary pieces to displays.
            for (int i = 1; i < 4; i++)
                Get<List<CampaignScoreSummaryPieceUI>>(summary, "displays").Add(Build<CampaignScoreSummaryPieceUI>(parent: summary.transform));
            var entry = Get<ScoreEntryUI>(results, "scoreEntryPrefab");
            entry.gameObject.AddComponent<LayoutElement>();
            foreach (string badge in new[] { "scoreBadgeFirst", "scoreBadgeSecond", "scoreBadgeThird" })
                Get<RectTransform>(entry, badge).gameObject.AddComponent<Image>();
        }));
        // First throws if the collection holds no stage 1.
        CampaignStage stage = CampaignDataManager.Instance.Collection.First(s => s.stageID == 1);
        TournamentManager.Instance.PrepareTournamentSession(stage);
        RunUntilShown(stage, State.Intro);
        return stage;
    }

    /// <summary>Runs until the session is in the state and the loading screen is off.</summary>
    static void RunUntilShown(TournamentSession session, State state)
    {
        // All three conditions must hold together: the state, a finished loading screen, and a
        // CanvasGroup faded to exactly 0.
        TestWorld.RunUntil(() => session.CurrentSessionState == state && LoadingScreenUI.Instance.IsDone
            && LoadingScreenUI.Instance.GetComponent<CanvasGroup>().alpha == 0f, 600, "the session's " + state);
    }

    /// <summary>A won round: arena intro, the player's start at versus, HUD countdown, release, 8 s, replay.</summary>
    static void RideAndWin(CampaignStage stage)
    {
        // Only the first round starts at Intro. Later rounds come back from the results in another
        // state.
        if (stage.CurrentSessionState == State.Intro) stage.CompletedIntro();
        TestWorld.RunUntil(() => stage.CurrentSessionState == State.Versus, 600, "the versus screen");
        EngineHost.RunFrames(30);
        Assert.True(Press(Get<Button>(SimpleSingletonBehaviour<IngameUI>.Instance.VersusUI, "startButton")));
        TestWorld.RunUntil(() => stage.CurrentSessionState == State.BullRelease, 600, "the countdown");
        stage.BullReleased();
        // Both ride values are 50, and the round ends as a success.
        stage.RideSuccessfull(50f, 50f);
        stage.CompletedReplay();
    }

    /// <summary>Continue to the scoreboard, close the reward popup if any, continue to the next round.</summary>
    static void ContinueFromResults()
    {
        CampaignResultsPanel results = Results;
        Button next = Get<Button>(results, "continueButton"), close = Get<Button>(results, "rewardPopupCloseButton");
        TestWorld.RunUntil(() => Presenting(results) && next.interactable, 600, "the round's results");
        // The first continue moves from the round's results to the scoreboard.
        Assert.True(Press(next));
        TestWorld.RunUntil(() => close.interactable || !Presenting(results), 600, "the reward popup");
        // A reward popup appears only for some rounds. It is closed only when its close button has
        // become interactable.
        if (close.interactable) Assert.True(Press(close));
        TestWorld.RunUntil(() => !Presenting(results), 600, "the end of the results");
        // The second continue, once the presentation is over, starts the next round.
        Assert.True(Press(next));
    }

    static CampaignResultsPanel Results
    {
        get { return SimpleSingletonBehaviour<IngameUI>.Instance.CampaignResultsUI; }
    }

    static bool Presenting(CampaignResultsPanel results)
    {
        // The panel counts as presenting while its private presentation coroutine field is
        // non-null.
        return Get<IEnumerator>(results, "presentationCoroutine") != null;
    }

    /// <summary>Retry from the round's results with an option, until the round is at versus again.</summary>
    static void Retry(string option)
    {
        CampaignResultsPanel results = Results;
        Button retry = Get<Button>(results, "retryButton");
        TestWorld.RunUntil(() => Presenting(results) && retry.interactable, 600, "the round's results");
        Assert.True(Press(retry));
        // The back button turning interactable means the retry popup's options can now be pressed.
        TestWorld.RunUntil(() => Get<Button>(results, "retryPanelBackButton").interactable, 600, "the retry options");
        Assert.True(Press(Get<Button>(results, option)));
        // The round is back at versus, ready to be ridden again.
        TestWorld.RunUntil(() => TournamentManager.Instance.ActiveSession.CurrentSessionState == State.Versus, 600, "the round again");
    }

    // ---- the player, the server, the log ----

    /// <summary>A press reaches a button only when it is shown, interactable and no canvas group above blocks it.</summary>
    static bool Press(Button button)
    {
        bool reachable = button.gameObject.activeInHierarchy && button.interactable;
        // Any CanvasGroup on the button or an ancestor with interactable false blocks the press.
        // blocksRaycasts is not checked.
        for (Transform t = button.transform; t != null && reachable; t = t.parent)
            reachable = t.GetComponent<CanvasGroup>() == null || t.GetComponent<CanvasGroup>().interactable;
        // The click is invoked only when reachable. The return value lets tests assert that a
        // press was refused.
        if (reachable) button.onClick.Invoke();
        return reachable;
    }

    /// <summary>A call to the server through the client API, answered over frames.</summary>
    static T Ask<T>(Action<Action<T>, Action<PlayFabError>> call) where T : class
    {
        T answer = null;
        // An error fails the test at once with the server's message. The answer stays null until a
        // success.
        call(r => answer = r, e => Assert.Fail(e.ErrorMessage));
        TestWorld.RunUntil(() => answer != null, 30, "the server's answer");
        return answer;
    }

    static string UserData(string key)
    {
        // Data[key] throws if the key was never written.
        return Ask<GetUserDataResult>((ok, fail) => PlayFabClientAPI.GetUserData(new GetUserDataRequest(), ok, fail)).Data[key].Value;
    }

    /// <summary>The player's balance of a virtual currency, or the uses left of an item.</summary>
    static int Held(string id)
    {
        var inventory = Ask<GetUserInventoryResult>((ok, fail) => PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(), ok, fail));
        // A currency id returns its balance. Otherwise matching items are summed, with an item
        // without uses counting as 1. For example, one item with 3 uses and one without gives 4.
        return inventory.VirtualCurrency.ContainsKey(id) ? inventory.VirtualCurrency[id] : inventory.Inventory.Where(i => i.ItemId == id).Sum(i => i.RemainingUses ?? 1);
    }
}
