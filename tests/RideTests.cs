// The ride's jobs and the rules they rest on. The arena scene is not in the project, so a test builds what it would
// hold: the HUD with its references filled, and what the arena's Setup would make from the missing prefabs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static SceneKit;
using State = TournamentSession.SessionState;
using Move = SimulationController.SimulationType;

/// <summary>
/// Each arena test starts with Arena.Boot, which clears the static session callbacks and resets the
/// world before it loads the main scene. Tests that need no arena call TestWorld.Fresh instead, or
/// build their objects directly.
/// </summary>
public class RideTests
{
    /// <summary>The arena scene of a session: the HUD it holds, and the arena controller with its simulation and bull.</summary>
    class Arena
    {
        /// <summary>
        /// The session under test. Tests read its state, its clock and its selected rider, bull and
        /// settings through this field.
        /// </summary>
        public readonly TournamentSession Session;
        public readonly SimulationController Sim;
        public readonly BullController Bull;
        /// <summary>
        /// Left inactive by the constructor until Ride, so the controller's own startup waits while
        /// the session is stepped by hand.
        /// </summary>
        public readonly ArenaController Controller;
        /// <summary>
        /// Read by Play on every frame. A test clears Steer to leave the stick alone and miss
        /// balance events, or clears Tap to send no taps.
        /// </summary>
        public bool Steer = true, Tap = true;
        /// <summary>
        /// Looked up through the singleton on each read, so it finds the IngameUI that the
        /// registered arena scene built.
        /// </summary>
        public IngameUI Hud => SimpleSingletonBehaviour<IngameUI>.Instance;

        /// <summary>The game booted to the menu (or into the tutorial), with the arena scene registered.</summary>
        public static void Boot(bool tutorialDone = true)
        {
            // The callbacks are static and outlive a test, so they are cleared first. A test that
            // listens subscribes only after Boot returns.
            TournamentSession.OnChangedSessionState = null;
            TournamentSession.OnRideSuccess = null;
            TestWorld.Fresh();
            // The flag is written and flushed before the main scene loads, so the boot reads this
            // test's value.
            IxroNix.PlayerPrefs.SetBool("CompletedRideTutorial", tutorialDone);
            IxroNix.PlayerPrefs.Flush();
            TestBoot.RegisterMainScene();
            // Loading "VanModeArena" builds an IngameUI, which is the object Hud later finds.
            EngineHost.RegisterScene("VanModeArena", () => Build<IngameUI>());
            UnityEngine.SceneManagement.SceneManager.LoadScene(TestBoot.MainScene);
            // The state waited for follows the flag: with the tutorial done the boot stops at
            // MainMenu, and otherwise it goes straight into a TournamentSession. The wait allows
            // up to 3000 frames, and the label names the step in a failure.
            TestWorld.RunUntil(() => GameControl.CurrentState == (tutorialDone ? GameState.MainMenu : GameState.TournamentSession), 3000, "the start");
        }

        /// <summary>
        /// Builds a session with a fixed rider and bull, found by PlayFab ID, and the gameplay
        /// settings asset. Tests may fill its power-up slots before they hand it to the Arena
        /// constructor, which prepares it.
        /// </summary>
        public static TournamentSession Arcade()
        {
            var session = new TournamentSession("VanModeArena");
            session.SetSelectedRider(RiderDataManager.Instance.GetItemOfPlayfabID("Rider_JordanReyes"));
            session.SetSelectedBull(BullsDataManager.Instance.GetItemOfPlayfabID("Bull_Percolator"));
            session.SetGameplaySettings(Settings());
            return session;
        }

        /// <summary>The session loaded and brought to the ride, each step fired as the arena's objects fire it.</summary>
        public Arena(TournamentSession session)
        {
            Session = session;
            // A session that is already active, such as the tutorial ride the boot started, is not
            // prepared a second time.
            if (TournamentManager.Instance.ActiveSession != session) TournamentManager.Instance.PrepareTournamentSession(session);
            TestWorld.RunUntil(() => session.CurrentSessionState == State.Intro, 3000, "the intro");
            // What ArenaController.Setup makes from the prefabs: the simulation and the bull it drives.
            var controllerObject = new GameObject("ArenaController");
            // Unity defers Awake on a component added to an inactive object until the object is
            // activated. The controller therefore does nothing of its own until Ride.
            controllerObject.SetActive(false);
            Controller = controllerObject.AddComponent<ArenaController>();
            Sim = new GameObject("Simulation").AddComponent<SimulationController>();
            Bull = Build<BullController>();
            Bull.gameObject.AddComponent<Animator>();
            Bull.Init(session.selectedBull, ScriptableObject.CreateInstance<BullAnimationsSettings>(), Vector3.zero, null, null, false);
            // The simulation gets the same rider, bull and settings objects that the session
            // holds, so its scores come from the session's own data.
            Sim.Init(Bull, session.selectedBull, null, session.selectedRider, session.gameplaySettings, null);
            // The private fields are found by name. If one is renamed, GetField returns null and
            // SetValue throws a NullReferenceException.
            foreach (var field in new Dictionary<string, object> { { "activeSession", session }, { "simController", Sim }, { "bullController", Bull } })
                typeof(ArenaController).GetField(field.Key, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Controller, field.Value);
            session.arenaController = Controller;

            session.CompletedIntro();  // the intro camera's rail
            // Waits with RunUntil's default frame limit.
            TestWorld.RunUntil(() => session.CurrentSessionState == State.CountDown);
            Sim.SetupPowerups();  // the controller at the countdown
            // 600 frames is 20 seconds at the 30 frames per second that Wait assumes.
            TestWorld.RunUntil(() => session.CurrentSessionState == State.BullRelease, 600, "the countdown's end");
            session.BullReleased();  // the bull out of the box
            // The constructor returns with the session in BullRiding but the controller still
            // inactive. The power-up tests use the arena in this state without calling Ride.
            TestWorld.RunUntil(() => session.CurrentSessionState == State.BullRiding);
        }

        /// <summary>The arena controller takes over: it starts the simulation and runs the clock.</summary>
        public Arena Ride()
        {
            // Activating the object runs the controller's deferred startup.
            Controller.gameObject.SetActive(true);
            return this;
        }

        /// <summary>Runs frames while the rider holds the stick on each balance target and taps.</summary>
        public void Play(Func<bool> done, int maxFrames = 3000)
        {
            // Passing true also finds inactive children, so both controls are found even while
            // they are hidden.
            var stick = Hud.GetComponentInChildren<Joystick>(true);
            var tap = Hud.GetComponentInChildren<TapButtonUI>(true);
            TestWorld.RunUntil(() =>
            {
                // On each frame the stick is set to the balance target's direction, but only while
                // the balance UI is shown. With Steer false, the stick keeps whatever value it
                // had.
                if (Steer && Hud.BalanceUI.gameObject.activeInHierarchy) stick.normalizedValue = Hud.BalanceUI.Direction;
                // Sends a press on every frame that the tap button is active. The event data
                // carries no event system.
                if (Tap && tap.IsActive()) tap.OnPointerDown(new PointerEventData(null));
                // done is checked after the frame's input is sent. RunUntil stops as soon as it is
                // true and fails after maxFrames.
                return done();
            }, maxFrames, "the ride's turn");
        }

        /// <summary>
        /// The rider score is NaN until the first event is scored, so Scored turns true with the
        /// first result.
        /// </summary>
        public bool Scored => !float.IsNaN(Sim.GetNormalizedRiderScore());
        /// <summary>
        /// Only children named "buttons…" count, in hierarchy order. Tests index them as slot 0 and
        /// slot 1.
        /// </summary>
        public Button[] Powerups => Hud.Input.PowerupUI.GetComponentsInChildren<Button>(true).Where(b => b.name.StartsWith("buttons")).ToArray();
        public float Anger => Hud.BarsUI.GetComponentInChildren<BullAngerIndicatorUI>(true).NormalizedValue;
        /// <summary>
        /// The filter drops the anger indicator, which the EnergyIndicatorUI search also returns,
        /// so the lives bar is read.
        /// </summary>
        public float Lives => Hud.BarsUI.GetComponentsInChildren<EnergyIndicatorUI>(true).First(e => !(e is BullAngerIndicatorUI)).NormalizedValue;
    }

    /// <summary>
    /// The test-ride starter test asserts that the settings it sees are the same instance, so the
    /// loader must return one object on every call.
    /// </summary>
    static GameplaySettings Settings() => ResourceManager.Instance.LoadAsset<GameplaySettings>(ResourceManager.PredefinedAsset.SETTINGS_GAMEPLAY);

    /// <summary>
    /// Turns a PlayFab call into a plain return value. The success callback stores the result and
    /// sets a flag, and the error callback throws with the server's message. Frames are pumped
    /// until the flag is set, for at most 100 frames.
    /// </summary>
    static T Ask<T>(Action<Action<T>, Action<PlayFabError>> call)
    {
        T answer = default(T);
        bool answered = false;
        call(r => { answer = r; answered = true; }, e => { throw new Exception(e.ErrorMessage); });
        TestWorld.RunUntil(() => answered, 100, "the server's answer");
        return answer;
    }

    /// <summary>
    /// Asks for the leaderboard around the player with one result, so row 0 is the player's own. An
    /// empty leaderboard throws an index error.
    /// </summary>
    static int ServerStreak() => Ask<GetLeaderboardAroundPlayerResult>((ok, fail) => PlayFabClientAPI.GetLeaderboardAroundPlayer(
        new GetLeaderboardAroundPlayerRequest { StatisticName = "TotalStreak", MaxResultsCount = 1 }, ok, fail)).Leaderboard[0].StatValue;

    /// <summary>
    /// A single copy (count 1) of the given type and level, named after the enum value.
    /// </summary>
    static CardConsumable Card(ConsumableType type, int level) => new CardConsumable { name = type.ToString(), type = type, level = level, count = 1 };

    /// <summary>
    /// Converts seconds to frames at 30 a second and adds one frame for the cast's truncation. For
    /// example, 2.2 s gives (int)66.00… + 1 = 67 frames, and 1.2 s gives 37.
    /// </summary>
    static void Wait(float seconds) => EngineHost.RunFrames((int)(seconds * 30) + 1);

    // ---- The jobs ----

    [Fact]
    public void TutorialRideTeachesTheStickThePowerupAndTheTapAndIsDoneForGood()
    {
        // With the tutorial not done, the boot itself makes the tutorial session active, and the
        // test rides that session.
        Arena.Boot(tutorialDone: false);
        var arena = new Arena(TournamentManager.Instance.ActiveSession).Ride();

        arena.Play(() =>
        {
            // Looked up on every frame, since the button may be hidden or cooling down. It is
            // pressed only while it is shown and interactable.
            Button spur = arena.Powerups[0];
            if (spur.gameObject.activeInHierarchy && spur.interactable) spur.onClick.Invoke();
            return arena.Session.CurrentSessionState == State.ResultPage;
        });

        Assert.True(IxroNix.PlayerPrefs.GetBool("CompletedRideTutorial", false));
        Assert.Equal(0f, arena.Session.GetTime());  // the clock never ends a tutorial ride
        // The reward card arrives after the ride, so the test waits up to 300 frames for a spur
        // count above zero.
        TestWorld.RunUntil(() => SingletonBehaviour<CardsConsumablesManager>.Instance.GetItemOfPlayfabID("card_consumable_spur").count > 0,
            300, "the tutorial reward");
        Assert.Equal(1, ServerStreak());
    }

    [Fact]
    public void FlawlessRideHeldForEightSecondsScoresTheTopOfTheCurves()
    {
        Arena.Boot();
        float riderScore = -1, bullScore = -1;
        // Subscribed after Boot, because Boot clears this callback.
        TournamentSession.OnRideSuccess += (r, b) => { riderScore = r; bullScore = b; };
        var arena = new Arena(Arena.Arcade()).Ride();

        arena.Play(() => arena.Session.CurrentSessionState == State.ResultPage);

        // A flawless ride lasts the full 8 seconds, and the real time left reaches zero to three
        // decimals.
        Assert.Equal(8f, arena.Session.GetTime());
        Assert.Equal(0f, arena.Session.GetRealTimeLeft(), 3);
        Assert.Equal(47f, riderScore);
        Assert.Equal(46f, bullScore);
        // The local streak and the server's TotalStreak each record this one ride.
        Assert.Equal(1, arena.Session.selectedRider.GetRiderStreak());
        Assert.Equal(1, ServerStreak());
    }

    [Fact]
    public void WithoutAnIntroCameraTheArenaCamerasStillFollowTheRide()
    {
        Arena.Boot();
        var arena = new Arena(Arena.Arcade());
        // The coordinator is built with its intro camera cleared. One frame runs so it starts
        // before the ride begins.
        var cameras = Build<CameraCoordinator>(adjust: c => c.introCamera = null);
        EngineHost.RunFrame();

        arena.Ride().Play(() => arena.Session.CurrentSessionState == State.ResultPage);

        // After the ride the far camera is on and the ground camera is off.
        Assert.True(cameras.farCamera.gameObject.activeSelf);
        Assert.False(cameras.groundCamera.gameObject.activeSelf);
    }

    [Fact]
    public void PowerupPressedDuringARideSpursTheBullAndUsesUpTheCard()
    {
        Arena.Boot();
        // The spur card is granted on the server, and the local inventory is then refreshed. The
        // wait ends only when the fetch has finished and a spur is counted.
        Ask<ExecuteCloudScriptResult>((ok, fail) => PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest { FunctionName = "grantTutorialReward" }, ok, fail));
        var cards = SingletonBehaviour<CardsConsumablesManager>.Instance;
        cards.UpdateInventory();
        TestWorld.RunUntil(() => !cards.IsGettingInventory && cards.GetItemOfPlayfabID("card_consumable_spur").count > 0);
        CardConsumable spur = cards.GetItemOfPlayfabID("card_consumable_spur");
        TournamentSession session = Arena.Arcade();
        session.SetConsumableSlot(spur, 0);  // the loadout's two power-up slots
        session.SetConsumableSlot(cards.GetItemOfPlayfabID("card_consumable_heal"), 1);
        // Ride is not called, so the buttons are pressed while the controller is inactive.
        var arena = new Arena(session);
        Button[] buttons = arena.Powerups;

        buttons[0].onClick.Invoke();

        Assert.False(buttons[1].interactable);  // the other one cools down for 2 s
        Wait(2.2f);
        // After the cooldown the anger bar stands at 0.3 to three decimals.
        Assert.Equal(0.3f, arena.Anger, 3);
        Assert.True(buttons[1].interactable);
        // The spur's slot stays disabled because its only copy is used up.
        Assert.False(buttons[0].interactable);
        Assert.Equal(0, spur.count);
        Assert.DoesNotContain(Ask<GetUserInventoryResult>((ok, fail) => PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(), ok, fail))
            .Inventory, i => i.ItemId == "card_consumable_spur");  // its one use is gone
    }

    [Fact]
    public void RideStatisticsAreKeptInPrefsAndReadBackOnTheNextStart()
    {
        Arena.Boot();
        RiderStats rider = RiderDataManager.Instance.GetItemOfPlayfabID("Rider_JordanReyes");
        BullStats bull = BullsDataManager.Instance.GetItemOfPlayfabID("Bull_Percolator");
        rider.IncrementRideStreak(1);  // two rides held, one with prize money
        rider.IncrementTotalPoints(85.25f);
        rider.IncrementRideStreak(1);
        rider.IncrementTotalPoints(86.5f);
        rider.IncrementPrizeMoney(1500);
        // The first call records a held ride and the second a fall. The rider's points add up to
        // 85.25 + 86.5 = 171.75. The bull has 1 held ride out of 2, which is 0.5, and 42.5 + 40.25
        // = 82.75 points.
        bull.IncrementStats(true, 42.5f);
        bull.IncrementStats(false, 40.25f);

        var riderAgain = new RiderStats();  // as the next start loads them from the catalog
        riderAgain.SetCatalogItem(rider.catalogItem);
        // Rebuilt from the source data alone, so the asserts check the round trip through
        // GetSource and Populate.
        riderAgain.Populate(rider.GetSource());
        var bullAgain = new BullStats();
        bullAgain.SetCatalogItem(bull.catalogItem);
        bullAgain.Populate(bull.GetSource());

        Assert.Equal(2, riderAgain.GetRiderStreak());
        Assert.Equal(171.75f, riderAgain.GetTotalPointsGained());
        Assert.Equal(1500, riderAgain.GetPrizeMoneyEarned());
        Assert.Equal(2, bullAgain.GetNumRides());
        Assert.Equal(0.5f, bullAgain.GetRidePercentage());
        Assert.Equal(82.75f, bullAgain.GetTotalPoints());
    }

    [Fact]
    public void TestRideStarterRidesTheDefaultRiderOnTheDefaultBull()
    {
        Arena.Boot();
        // Adding the component is enough to start a ride, and the test waits until that ride's
        // session reaches Intro.
        new GameObject("TestRideInitializer").AddComponent<TestRideInitializer>();

        TestWorld.RunUntil(() => TournamentManager.Instance.ActiveSession != null
            && TournamentManager.Instance.ActiveSession.CurrentSessionState == State.Intro, 3000, "the test ride");

        TournamentSession ride = TournamentManager.Instance.ActiveSession;
        Assert.Equal("Rider_JordanReyes", ride.selectedRider.playfabID);
        // The starter's bull is TimeBomb, not the Percolator that Arcade picks.
        Assert.Equal("Bull_TimeBomb", ride.selectedBull.playfabID);
        Assert.Same(Settings(), ride.gameplaySettings);
    }

    // ---- The balance ----

    [Fact]
    public void BalanceEnginePushesHarderForAStrongerBullAndNeverLeavesTheCircle()
    {
        // Random is seeded with 3, so each call repeats the same run. Each of the 300 steps must
        // stay inside the unit circle, with 0.0001 allowed for float error. A reset must return
        // the bull to zero. The mean distance is returned.
        float AveragePush(float aggressiveness, float power, float step)
        {
            UnityEngine.Random.InitState(3);
            var engine = new BalanceEngine();
            engine.ResetSimulation();
            engine.SetParameters(aggressiveness, 2f, power);
            float sum = 0f;
            for (int i = 0; i < 300; i++)
            {
                engine.Update(step);
                Assert.True(engine.BullSimulationPos.magnitude <= 1.0001f);
                sum += engine.BullSimulationPos.magnitude;
            }
            engine.ResetSimulation();
            Assert.Equal(Vector2.zero, engine.BullSimulationPos);
            return sum / 300;
        }

        // At 30 steps a second, stats of 4 must push more than 1.5 times as far on average as
        // stats of 0.5.
        Assert.True(AveragePush(4f, 4f, 1f / 30f) > 1.5f * AveragePush(0.5f, 0.5f, 1f / 30f));
        // The result is ignored. This run only checks the circle and the reset under extreme
        // input.
        AveragePush(40f, 40f, 5f);  // stats past the caps and long frames
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void BalanceEventIsWonByHoldingTheStickOnTheTarget(bool follow)
    {
        Arena.Boot();
        var arena = new Arena(Arena.Arcade()).Ride();
        // Ride runs no frames, so the switch takes effect from the first frame of Play.
        arena.Steer = follow;

        arena.Play(() => arena.Scored, 600);
        // Another 1.2 s passes before the bars are read.
        Wait(1.2f);

        Assert.Equal(follow ? 1f : 0f, arena.Sim.GetNormalizedRiderScore());
        // Following the target scores 1 and keeps both lives. Missing scores 0 and leaves the
        // lives bar at 0.5.
        Assert.Equal(follow ? 1f : 0.5f, arena.Lives);  // a miss takes one of the two lives
    }

    // ---- The signature moves ----

    [Theory]
    [InlineData(Move.SIGNATURE_MOVE_TAP, false, true, 1f)]  // taps fill the bar in time
    [InlineData(Move.SIGNATURE_MOVE_TAP, false, false, 0f)]  // without taps the time runs out
    [InlineData(Move.SIGNATURE_MOVE_TIME, true, true, 1f)]  // a tap inside the hit area
    [InlineData(Move.SIGNATURE_MOVE_TIME, false, true, 0f)]  // a tap at the bar's start, outside it
    [InlineData(Move.SIGNATURE_MOVE_TIMEDUAL, true, true, 1f)]  // both phases hit
    [InlineData(Move.SIGNATURE_MOVE_TIMEDUAL, false, true, 0f)]
    public void SignatureMoveIsWonOnlyByTheRightTaps(Move type, bool wideHitArea, bool tapping, float riderScore)
    {
        Arena.Boot();
        var arena = new Arena(Arena.Arcade());
        GameplaySettings settings = arena.Session.gameplaySettings;
        if (wideHitArea)
        {
            // The JSON copy of the settings is changed so that the primary and secondary hit
            // ranges have min and max both 1. A new settings object is then filled from it. The
            // hit cases rely on these values, and the session's own settings stay unchanged.
            JObject json = JObject.Parse(File.ReadAllText(Path.Combine(TestWorld.Root, "002_IxroNix", "src", "Resources", "GameplaySettings.json")));
            json["timing"]["hitArea"] = json["timingDual"]["hitArea"] = json["timingDual"]["secondaryModifier"] = new JObject { ["min"] = 1, ["max"] = 1 };
            settings = ScriptableObject.CreateInstance<GameplaySettings>();
            JsonUtility.FromJsonOverwrite(json.ToString(), settings);
        }
        // Any type other than TAP or TIME gets the dual timing move.
        GameplaySimulation move = type == Move.SIGNATURE_MOVE_TAP ? new TapSimulation()
            : type == Move.SIGNATURE_MOVE_TIME ? new TimingSimulation() : new TimingDualSimulation();
        // The move runs on the arena's simulation and bull with the chosen settings. The
        // controller stays inactive, so this move supplies the event.
        move.StartSimulation(arena.Sim, arena.Bull, arena.Session.selectedBull, null, arena.Session.selectedRider, settings);
        arena.Tap = tapping;

        move.StartEvent();
        // The Tap switch decides whether Play presses the button. The loop ends with the first
        // score, or fails after 600 frames.
        arena.Play(() => arena.Scored, 600);

        Assert.Equal(riderScore, arena.Sim.GetNormalizedRiderScore());
    }

    // ---- Scores and the ride clock ----

    [Fact]
    public void ScoreKeeperWeighsEventsAndRejectsRoundsWithoutASuccess()
    {
        var keeper = new ScoreKeeper();
        Assert.False(keeper.IsValid());  // no events
        // The second argument weights the event, so the average becomes (0×2 + 0.9×1) / 3 = 0.3.
        keeper.AddEvent(0f, 2);  // a miss counts twice
        // A round made only of misses stays invalid however they are weighted.
        Assert.False(keeper.IsValid());
        keeper.AddEvent(0.9f);
        Assert.Equal(0.3f, keeper.GetAverage(), 5);
        Assert.True(keeper.IsValid());
        var flawless = new ScoreKeeper();
        flawless.AddEvent(1f, 2);
        Assert.True(flawless.IsValid());
    }

    /// <summary>
    /// Scores go to the nearest quarter point. For example, 7.3 × 4 = 29.2 rounds to 29, giving
    /// 7.25, and 7.4 × 4 = 29.6 rounds to 30, giving 7.5.
    /// </summary>
    [Theory]
    [InlineData(7.3f, 7.25f)]
    [InlineData(7.4f, 7.5f)]
    public void ScoresAreRoundedToQuarterPoints(float score, float rounded) => Assert.Equal(rounded, TournamentSession.BullRidefyScore(score));

    [Fact]
    public void RideClockStandsStillBeforeTheBullIsReleased()
    {
        TestWorld.Fresh();
        var session = new TournamentSession("VanModeArena");
        session.SetGameplaySettings(Settings());
        // Added before the bull's release, so the ride time stays 0 while the real time left is
        // still the full 15 seconds.
        session.AddTime(3f);
        Assert.Equal(0f, session.GetTime());
        Assert.Equal(15f, session.GetRealTimeLeft());
    }

    [Fact]
    public void CampaignRoundRanksWinnersByScoreThenLosersByRideTimeAndTheTopHalfGoesOn()
    {
        Arena.Boot();
        // Stage 1 is prepared with 32 entrants.
        CampaignStage stage = SingletonBehaviour<CampaignDataManager>.Instance.Collection.Find(s => s.stageID == 1);
        stage.Prepare();
        Assert.Equal(32, stage.ScoreboardData.Count);

        // Records the player's round as rider 44, bull 43, with the third argument true.
        stage.SetScoreForActiveProgress(44f, 43f, true);

        List<CampaignStage.ScoreboardEntryData> board = stage.ScoreboardData;
        // Checks each neighbouring pair of the board. No winner may follow a loser, winners fall
        // in score, and losers fall in ride time.
        for (int i = 1; i < board.Count; i++)
        {
            Assert.False(board[i].WonRound(0) && !board[i - 1].WonRound(0));
            if (board[i].WonRound(0)) Assert.True(board[i - 1].GetTotalScore(0) >= board[i].GetTotalScore(0));
            else if (!board[i - 1].WonRound(0)) Assert.True(board[i - 1].GetRideTime(0) >= board[i].GetRideTime(0));
        }
        // The position is zero-based, so places 0 to 15 are the top half of 32, and only those may
        // continue.
        Assert.Equal(stage.GetPlayerPosInScoreboard() < 16, stage.CanContinue(0));
        // Ending the session moves the stage on. The wait allows 300 frames for the next Versus
        // screen.
        stage.OnSessionDone();
        TestWorld.RunUntil(() => stage.CurrentSessionState == State.Versus, 300, "the next round");
        Assert.Equal(1, stage.Progress);
        // The next round keeps half the board, and it uses bull 1 from the stage's pool.
        Assert.Equal(16, stage.ScoreboardData.Count);
        Assert.Same(stage.bullPool[1], stage.selectedBull);
    }

    // ---- Difficulty ----

    [Theory]
    [InlineData("cooldown", 4, 0, 0, 0, 1f)]  // an agile bull leaves the least rest between events
    [InlineData("cooldown", 3, 0, 0, 2, 1.75f)]  // the rider's balance counters half its worth
    [InlineData("cooldown", 1, 0, 0, 4, 2.5f)]  // but never below a bull of nothing
    [InlineData("duration", 4, 0, 0, 0, 2.25f)]  // agility and power averaged
    [InlineData("tap duration", 0, 4, 0, 0, 4f)]  // agility alone
    [InlineData("tap decay", 0, 4, 0, 0, 0.3f)]
    [InlineData("hit area", 0, 4, 0, 0, 0.12f)]
    [InlineData("speed", 4, 0, 0, 0, 1.2f)]
    [InlineData("second hit area", 0, 0, 4, 0, 0.5f)]
    public void DifficultyFollowsTheBullCounteredByTheRider(string value, float agility, float power, float aggressiveness, float riderBalance, float expected)
    {
        TestWorld.Fresh();
        GameplaySettings s = Settings();
        var bull = new BullStats();
        bull.simulationProperties.agility = agility;
        bull.simulationProperties.power = power;
        bull.simulationProperties.aggressiveness = aggressiveness;
        var rider = new RiderStats { playfabID = "Rider_Test", balance = riderBalance };
        // Maps each case name to one formula. A name that is not in the map throws
        // KeyNotFoundException.
        var formulas = new Dictionary<string, Func<float>>
        {
            { "cooldown", () => s.Balancing.EvaluateCooldown(bull, rider) }, { "duration", () => s.Balancing.EvaluateDuration(bull, rider) },
            { "tap duration", () => s.Tapping.EvaluateDuration(bull, rider) }, { "tap decay", () => s.Tapping.EvaluateDecayRate(bull, rider) },
            { "hit area", () => s.Timing.EvaluateHitArea(bull, rider) }, { "speed", () => s.Timing.EvaluateSpeed(bull, rider) },
            { "second hit area", () => s.TimingDual.EvaluateSecondary(bull, rider) }
        };
        // Compared to four decimals, so float rounding in the curves does not fail a case.
        Assert.Equal(expected, formulas[value](), 4);
    }

    // ---- Cards and power-ups ----

    [Fact]
    public void PowerupSlotsHoldNoMoreCopiesThanOwned()
    {
        var session = new TournamentSession("VanModeArena");
        CardConsumable heal = Card(ConsumableType.HEAL, 1);
        session.SetConsumableSlot(heal, 0);
        // A single copy can fill only one slot, so the second slot stays empty.
        session.SetConsumableSlot(heal, 1);  // the only copy is in slot 0
        Assert.Same(heal, session.GetConsumableInSlot(0));
        Assert.Null(session.GetConsumableInSlot(1));

        // Clearing slot 0 frees the copy for slot 1.
        session.SetConsumableSlot(null, 0);
        session.SetConsumableSlot(heal, 1);
        Assert.Same(heal, session.GetConsumableInSlot(1));
        // A slot whose card count falls to zero reads back as empty, though the card was never
        // removed from it.
        heal.count = 0;  // used up
        Assert.Null(session.GetConsumableInSlot(1));
    }

    [Fact]
    public void ActionCardCopiesAreEquippedOncePerRider()
    {
        // Two copies, each held by at most one rider. Equipping the same rider again takes no
        // further copy.
        var card = new CardAction { count = 2 };
        Assert.True(card.TryEquip("Rider_A"));
        Assert.True(card.TryEquip("Rider_A"));  // again: still one copy
        Assert.True(card.TryEquip("Rider_B"));
        Assert.False(card.TryEquip("Rider_C"));  // both copies in use
        Assert.True(card.TryEquip("Rider_B"));  // a rider who holds a copy keeps it
        Assert.Equal(2, card.equippedCards);
        // Unequipping frees a copy for another rider.
        card.UnEquip("Rider_A");
        Assert.True(card.TryEquip("Rider_C"));
    }

    [Fact]
    public void SpurAndCalmMoveTheAngerByThreeTenthsALevel()
    {
        Arena.Boot();
        TournamentSession session = Arena.Arcade();
        session.SetConsumableSlot(Card(ConsumableType.SPUR, 3), 0);
        session.SetConsumableSlot(Card(ConsumableType.ANTISPUR, 1), 1);
        var arena = new Arena(session);

        // Level 3 gives 3 × 0.3 = 0.9 of anger. The 2.1 s wait is longer than the 2 s cooldown, so
        // the second button can be pressed.
        arena.Powerups[0].onClick.Invoke();
        Wait(2.1f);
        Assert.Equal(0.9f, arena.Anger, 3);
        Assert.Equal(1f, arena.Sim.GetNormalizedRiderScore());  // a spur counts as perfect events
        // A level 1 calm takes 0.3 away, giving 0.9 − 0.3 = 0.6.
        arena.Powerups[1].onClick.Invoke();
        Wait(1.2f);
        Assert.Equal(0.6f, arena.Anger, 3);
    }

    [Fact]
    public void TheBullsFireHidesSoonAfterItFadesOutEvenWithTimeStopped()
    {
        TestWorld.Fresh();
        var fire = Build<BullFireUI>();
        fire.SetActive(true);
        // The show tween finishes first, and only then is time stopped.
        TestWorld.RunUntil(() => !fire.IsTweening, 300, "the fire's explosion");
        Time.timeScale = 0f;
        fire.SetActive(false);
        // With timeScale 0, the fire must still hide within 60 frames.
        TestWorld.RunUntil(() => !fire.gameObject.activeSelf, 60, "the fire to hide");
    }

    [Fact]
    public void HealAtFullLivesIsCappedSoTheNextMissStillCostsHalf()
    {
        Arena.Boot();
        TournamentSession session = Arena.Arcade();
        session.SetConsumableSlot(Card(ConsumableType.HEAL, 1), 0);
        var arena = new Arena(session).Ride();
        // Steering is off, so the first balance event is missed.
        arena.Steer = false;

        // The heal is used at full lives. The expected 0.5 afterwards shows it did not raise lives
        // past full.
        arena.Powerups[0].onClick.Invoke();
        arena.Play(() => arena.Scored, 600);
        Wait(1.2f);

        Assert.Equal(0.5f, arena.Lives);
    }

    // ---- Athletes and their statistics ----

    [Fact]
    public void AthleteIsOwnedOnlyThroughItsUnlockCard()
    {
        Arena.Boot();
        Assert.True(RiderDataManager.Instance.GetItemOfPlayfabID("Rider_JordanReyes").isAthleteOwned());
        Assert.False(new RiderStats().isAthleteOwned());
        // An unlock card that no one owns gives no ownership.
        Assert.False(new RiderStats { unlockCard = "card_unlock_nobody" }.isAthleteOwned());
    }

    [Theory]
    [InlineData("streak", new[] { 1, 1, 1, 1, 1 }, "STREAK: 5")]
    [InlineData("streak", new[] { 1, 1, 1, 0, 1, 1 }, null)]  // a fall starts the streak again
    [InlineData("prize", new[] { 240000, 20000 }, "PRIZEMONEY EARNED: 260000")]
    [InlineData("points", new[] { 990, 20 }, "TOTAL POINTS EARNED: 1010.00")]
    public void MilestonesAreToastedAtTheirIntervals(string statistic, int[] steps, string toast)
    {
        TestWorld.Fresh();
        GenericToastManager toasts = Build<GenericToastManager>();
        var rider = new RiderStats { playfabID = "Rider_Test", name = "Test" };
        // The statistic name routes each step. Any name other than "streak" or "prize" adds
        // points.
        foreach (int step in steps)
        {
            if (statistic == "streak") rider.IncrementRideStreak(step);
            else if (statistic == "prize") rider.IncrementPrizeMoney(step);
            else rider.IncrementTotalPoints(step);
        }
        // Five frames give the toast manager time to show its text.
        EngineHost.RunFrames(5);

        // The toast is the first text containing ":". With none shown the result is null, which
        // the streak case with a fall expects.
        Assert.Equal(toast, toasts.GetComponentsInChildren<Text>(true).Select(t => t.text).FirstOrDefault(t => t != null && t.Contains(":")));
    }
}
