// The outside services as the game reaches them: billing (IAP), ads, Facebook, GetSocial, Helpshift,
// content storage and the video player.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using Facebook.Unity;
using GetSocialSdk.Core;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static SceneKit;

/// <summary>
/// Runs the game's service flows end to end: billing, rewarded and interstitial ads, Facebook login
/// and sharing, GetSocial invites and referrals, Helpshift and content-storage video. Most tests
/// boot to the main menu, build the scene parts a flow needs with SceneKit, and press the flow's
/// buttons. They then check the outcome through the PlayFab client API, the captured log or the
/// prompt's text. Ask waits for each server callback and fails on any error, so balances such as PM
/// and AV come from the server rather than from the game's caches. xUnit builds a new instance per
/// test and disposes it afterwards, so Dispose's logout and path reset run after each test.
/// </summary>
public class ServicesTests : IDisposable
{
    // ---- IAP ----

    [Fact]
    public void BuyingPrizeMoneyInTheShopIsUnpaidAndGrantsNothing()
    {
        TestBoot.ToMainMenu();
        // Scene builds the prompt so that error messages can be read from its body text.
        UIPrompt prompt = Scene();
        int pm = Balance("PM");
        // The STORE row is the paid pack; ShopRow returns it from the cloned rows.
        IAPSelectable pack = ShopRow(IAPData.IAPType.STORE);

        // The first press pays nothing, so within 300 frames the purchase error prompt shows and
        // the balance stays the same.
        pack.button.onClick.Invoke();
        TestWorld.RunUntil(() => PromptText(prompt).Contains("error purchasing Prize Money"), 300, "the purchase error prompt");
        Assert.Equal(pm, Balance("PM"));

        // Even a paid purchase grants nothing: no receipt validates on the server.
        StandardPurchasingModule.TestOnlyPayNextPurchase();
        // A paid purchase still fails, at validation. The ever-purchased flag, which the
        // interstitial tests show blocks ads, stays false.
        pack.button.onClick.Invoke();
        TestWorld.RunUntil(() => PromptText(prompt).Contains("error validating your purchase"), 300, "the validation error prompt");
        Assert.Equal(pm, Balance("PM"));
        Assert.False(AdManager.Instance.UserHasEverPurchasedIAP);
    }

    // ---- Rewarded ads ----

    [Fact]
    public void WatchingAnAdInTheShopCreditsItsPrizeMoneyAndUsesAnAdView()
    {
        TestBoot.ToMainMenu();
        Scene();
        int pm = Balance("PM"), views = Balance("AV");

        ShopRow(IAPData.IAPType.AD).button.onClick.Invoke();
        // Waits on the wallet's cached value, then confirms it on the server: 250 PM credited, one
        // ad view spent, and AdManager's count in step.
        TestWorld.RunUntil(() => WalletManager.Instance.UserPrizeMoney == pm + 250, 300, "the ad's prize money in the wallet");

        Assert.Equal(pm + 250, Balance("PM"));
        Assert.Equal(views - 1, Balance("AV"));
        Assert.Equal(views - 1, AdManager.Instance.AvailableIAPAdViews);
    }

    [Fact]
    public void AnAdThatIsNotWatchedToTheEndCreditsNothing()
    {
        TestBoot.ToMainMenu();
        UIPrompt prompt = Scene();
        int pm = Balance("PM"), views = Balance("AV");

        // The next ad reports Skipped, so no reward is credited and no view is spent.
        Advertisement.TestOnlyReportNextAs(ShowResult.Skipped);
        ShopRow(IAPData.IAPType.AD).button.onClick.Invoke();
        TestWorld.RunUntil(() => PromptText(prompt).Contains("Unable to process Ad"), 300, "the ad error prompt");

        Assert.Equal(pm, Balance("PM"));
        Assert.Equal(views, Balance("AV"));
    }

    [Fact]
    public void TheLastAdViewDisablesTheAdOffer()
    {
        TestBoot.ToMainMenu();
        Scene();
        int pm = Balance("PM"), views = Balance("AV");
        IAPSelectable ad = ShopRow(IAPData.IAPType.AD);

        // Spends every view. After press i the wallet holds pm + 250·i, for example pm + 750 after
        // the third. The row must be usable before each press, and 10 frames let it refresh
        // between presses.
        for (int i = 1; i <= views; i++)
        {
            Assert.True(ad.button.interactable);
            ad.button.onClick.Invoke();
            TestWorld.RunUntil(() => WalletManager.Instance.UserPrizeMoney == pm + 250 * i, 300, "ad " + i + "'s prize money");
            EngineHost.RunFrames(10);
        }

        // With no views left, the row is disabled and its overlay shown. A direct PlayIAPAd
        // reports false right away, with no frames run.
        Assert.False(ad.button.interactable);
        Assert.True(ad.noAdViewsLeftOverlay.activeSelf);
        bool? played = null;
        AdManager.Instance.PlayIAPAd(done => played = done);
        Assert.False(played);
        Assert.Equal(0, Balance("AV"));
    }

    // ---- Interstitial ads ----

    [Fact]
    public void InterstitialAdsPlayAtMostOnceEveryThreeMinutes()
    {
        TestBoot.ToMainMenu();
        int views = Balance("AV");

        // The first interstitial plays and spends one view. Another right after is refused. After
        // 180·30 = 5400 frames one plays again and spends a second view.
        Assert.True(RandomAd());
        Assert.Equal(views - 1, Balance("AV"));
        Assert.False(RandomAd());
        EngineHost.RunFrames(180 * 30); // three minutes of real time
        Assert.True(RandomAd());
        Assert.Equal(views - 2, Balance("AV"));
    }

    [Fact]
    public void APlayerWhoEverPaidSeesNoInterstitialAds()
    {
        TestBoot.ToMainMenu();
        int views = Balance("AV");
        AdManager.Instance.UserHasEverPurchasedIAP = true;

        Assert.False(RandomAd());
        Assert.Equal(views, Balance("AV"));
    }

    // ---- Facebook, invites, sharing ----

    [Fact]
    public void LoggingInWithFacebookLinksThePlayFabAccountAndNamesThePlayer()
    {
        TestBoot.ToMainMenu();
        UIPrompt prompt = Scene();

        LogInWithFacebook(prompt);

        string id = PlayFabManager.Instance.GetPlayfabPlayerID();
        Assert.Equal("Local Test User", UserData("FacebookName"));
        // The display name is the first four characters of the PlayFab id followed by the Facebook
        // name, read from the leaderboard.
        Assert.Equal(id.Substring(0, 4) + "Local Test User", DisplayName());
        Assert.True(AchievementsManager.Instance.Achievements.First(a => a.ID == "connected_facebook").IsCleared);
        // Linked: the server unlinks it without an error.
        Ask<UnlinkFacebookAccountResult>((ok, fail) => PlayFabClientAPI.UnlinkFacebookAccount(new UnlinkFacebookAccountRequest(), ok, fail));
    }

    [Fact]
    public void AFacebookLoginOnALaterLaunchRelinksTheAccount()
    {
        TestBoot.ToMainMenu();
        LogInWithFacebook(Scene());

        // The next launch on this device: the same server player, the Facebook session gone.
        FB.LogOut();
        // Reset clears the host. Loading the main scene then boots the game again, with up to 3000
        // frames to reach the menu.
        EngineHost.Reset();
        TestBoot.RegisterMainScene();
        UnityEngine.SceneManagement.SceneManager.LoadScene(TestBoot.MainScene);
        TestWorld.RunUntil(() => GameControl.CurrentState == GameState.MainMenu, 3000, "the main menu again");
        // Logged captures the second login's log. That login must take the unlink-and-relink path
        // and still end logged in.
        string log = TestWorld.Logged(() => LogInWithFacebook(Scene()));

        Assert.Contains("already linked to current PlayFab account, attempting to unlink", log);
        Assert.True(FB.IsLoggedIn);
    }

    [Fact]
    public void InvitingFriendsFromTheLeaderboardCarriesThePlayersId()
    {
        TestBoot.ToMainMenu();
        UIPrompt prompt = Scene();
        // The leaderboard panel with a prefab entry. Its add-friends button stays disabled until a
        // Facebook login.
        UserLeaderBoardPanel board = Build<UserLeaderBoardPanel>(p => p.entryPrefab = Build<UserLeaderBoardElement>(prefab: true));
        Assert.False(board.addFriendsButton.interactable);

        LogInWithFacebook(prompt);
        Assert.True(board.addFriendsButton.interactable);
        board.addFriendsButton.onClick.Invoke();

        // The invite sent on pressing it carries the player's PlayFab id under ReferralUser.
        Assert.Equal(PlayFabManager.Instance.GetPlayfabPlayerID(), GetSocial.Instance.LastInviteReferralData["ReferralUser"]);
    }

    [Fact]
    public void SharingAClearedBuckleOpensTheFacebookShareWithItsIcon()
    {
        // The title data is chosen before booting, so the game reads content storage from the
        // source tree.
        UseContent();
        TestBoot.ToMainMenu();
        LogInWithFacebook(Scene());

        string log = TestWorld.Logged(() => ShareBuckle("CONNECTED"));

        Assert.Contains("content/Icons/Buckles/Buckle_connected_facebook.png", log);
        Assert.Contains("[Facebook] ShareLink https://www.facebook.com/games/?app_id=", log);
        Assert.Contains("Succesfully shared link", log);
    }

    [Fact]
    public void SharingABuckleWithoutAnIconInContentStorageShowsTheErrorPrompt()
    {
        UseContent();
        TestBoot.ToMainMenu();
        UIPrompt prompt = Scene();
        LogInWithFacebook(prompt);
        // Reporting booster_1 progress comes before sharing the buckle titled PACK OPENER, whose
        // icon this content storage lacks.
        AchievementsManager.Instance.ReportProgressAtomic("booster_1");

        string log = TestWorld.Logged(() => ShareBuckle("PACK OPENER"));

        // The error prompt shows, and no share is attempted.
        Assert.Contains("Unable to post to Facebook", PromptText(prompt));
        Assert.DoesNotContain("[Facebook] ShareLink", log);
    }

    [Fact]
    public void APromptOpenedFromAnotherPromptsButtonStaysShown()
    {
        TestWorld.Fresh();
        UIPrompt prompt = Scene();
        // topCanvas is the prompt's visible layer; an alpha of 1 means it is shown.
        var shown = Get<CanvasGroup>(prompt, "topCanvas");
        // Opened by the button's own callback, and a frame later, as a server's answer comes.
        foreach (Action<UnityEngine.Events.UnityAction> later in new Action<UnityEngine.Events.UnityAction>[] { a => a(), a => EngineHost.Later(() => a()) })
        {
            // Each pass opens a first prompt whose Ok callback opens a second one, either inside
            // the callback or a frame later. Closing the first must not hide the second. Both
            // passes reuse the same prompt.
            prompt.ShowGeneric("Error", "first", () => later(() => prompt.ShowGeneric("Error", "second")));
            EngineHost.RunFrames(10);
            Get<Button>(prompt, "standardButtonOk").onClick.Invoke();
            EngineHost.RunFrames(30);

            Assert.Equal("second", PromptText(prompt));
            Assert.Equal(1f, shown.alpha);
        }
    }

    // ---- Referrals, help ----

    [Fact]
    public void ReferralDataFromInvitesIsReportedAndKeptInUserData()
    {
        TestBoot.ToMainMenu();
        string log = TestWorld.Logged(() =>
        {
            foreach (string inviter in new[] { "A", "B" })
            {
                // Two referrals, A then B, 20 frames apart, so each is handled before the next
                // arrives.
                GetSocial.Instance.TestOnlyReceiveReferralData(new List<Dictionary<string, string>> { new Dictionary<string, string> { { "ReferralUser", inviter } } });
                EngineHost.RunFrames(20);
            }
        });

        Assert.Contains("[PlayFab] event on_referral_data {\"ReferralData\":[{\"ReferralUser\":\"A\"}]}", log);
        // The stored history is a list of entries. Each holds the referral dictionary first and a
        // dictionary with ReceivedTimestamp second, in arrival order.
        var history = Newtonsoft.Json.JsonConvert.DeserializeObject<List<List<Dictionary<string, string>>>>(UserData("ReferralData"));
        Assert.Equal(new[] { "A", "B" }, history.Select(entry => entry[0]["ReferralUser"]));
        Assert.All(history, entry => Assert.True(entry[1].ContainsKey("ReceivedTimestamp")));
    }

    [Fact]
    public void TheHelpButtonOpensTheFaqAndReportsItToPlayFab()
    {
        TestBoot.ToMainMenu();
        HomePanel home = Build<HomePanel>(h => h.cardPanel = Build<HomeCardPanel>(prefab: true));

        string log = TestWorld.Logged(() =>
        {
            home.helpButton.onClick.Invoke();
            EngineHost.RunFrames(5);
        });

        Assert.Contains("[Helpshift] showFAQs", log);
        Assert.Contains("[PlayFab] event helpshift_press_faq", log);
    }

    // ---- Reward videos ----

    [Fact]
    public void AnUnlockedRewardVideoPlaysFromContentStorageToItsEnd()
    {
        UseContent();
        TestBoot.ToMainMenu();
        Scene();
        VideoPlayer();
        VideoDisplayItemUI item = VideoItem();

        string log = TestWorld.Logged(() =>
        {
            // Waits up to 60 frames for the player to appear, then up to 40·30 = 1200 frames for
            // it to be removed at the video's end.
            Get<Button>(item, "playButton").onClick.Invoke();
            TestWorld.RunUntil(() => UnityEngine.Object.FindObjectOfType<MediaPlayerCtrl>() != null, 60, "the video player");
            TestWorld.RunUntil(() => UnityEngine.Object.FindObjectOfType<MediaPlayerCtrl>() == null, 40 * 30, "the end of the video");
        });

        Assert.Contains("Videos/welcome.mp4", log);
        Assert.Contains("Started video Welcome to the Arena", log);
        Assert.Contains("Ended video Welcome to the Arena", log);
        // Once playback ends, the item is no longer marked as loading.
        Assert.False(item.isLoadingVideo);
    }

    [Fact]
    public void AVideoMissingFromContentStorageOpensNoPlayer()
    {
        // The title data is a copy with no content folder beside it, so the video's file cannot be
        // found.
        UseContent(shipped: false);
        TestBoot.ToMainMenu();
        Scene();
        VideoPlayer();
        VideoDisplayItemUI item = VideoItem();

        string log = TestWorld.Logged(() =>
        {
            Get<Button>(item, "playButton").onClick.Invoke();
            EngineHost.RunFrames(10);
        });

        // The failed lookup is logged, no player opens, the item's loading flag is cleared and the
        // loading overlay's content is hidden.
        Assert.Contains("Error getting video download url: FileNotFound", log);
        Assert.Null(UnityEngine.Object.FindObjectOfType<MediaPlayerCtrl>());
        Assert.False(item.isLoadingVideo);
        Assert.False(Get<GameObject>(SingletonBehaviour<GenericLoadingOverlay>.rawInstanceReference, "contentRoot").activeSelf);
    }

    [Fact]
    public void AVideoStartedJustAfterAnotherEndedPlaysOn()
    {
        TestBoot.ToMainMenu();
        Scene();
        VideoPlayer();
        var manager = SingletonBehaviour<CustomVideoPlayerManager>.Instance;
        // Sets a 1000 ms duration on the prefab's media player, so the first video can reach END
        // within 90 frames.
        Get<CustomVideoPlayerInstance>(manager, "videoPlayerPrefab").MediaPlayerScript.durationMs = 1000;
        int secondEnded = 0;
        manager.PlayFullscreenVideo("Videos/first.mp4", true, CustomVideoPlayerManager.EVideoType.Reward, null, null, null, null);
        MediaPlayerCtrl first = UnityEngine.Object.FindObjectOfType<MediaPlayerCtrl>();
        TestWorld.RunUntil(() => first.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.END, 90, "the first video's end");

        // The second video starts right after the first ends. Twenty frames later its end callback
        // must not have run, and it must still be playing.
        manager.PlayFullscreenVideo("Videos/second.mp4", true, CustomVideoPlayerManager.EVideoType.Reward, null, () => secondEnded++, null, null);
        EngineHost.RunFrames(20);  // past the first video's half-second end delay

        Assert.Equal(0, secondEnded);
        // Exactly one player other than the first must exist.
        MediaPlayerCtrl second = UnityEngine.Object.FindObjectsOfType<MediaPlayerCtrl>().Single(p => p != first);
        Assert.Equal(MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING, second.GetCurrentState());
    }

    public void Dispose()
    {
        // Undoes the login and the title file choice, so the next test starts logged out and uses
        // the default title data.
        FB.LogOut();
        PlayFabServer.TitleFilePath = null;
    }

    // ---- helpers ----

    /// <summary>The title data of the source tree, with its content folder, or a copy with none beside it.</summary>
    static void UseContent(bool shipped = true)
    {
        // By default the source tree's title.json is used. With shipped false it is copied,
        // overwriting any earlier copy, into an empty temporary folder and used from there.
        string title = Path.Combine(TestWorld.Root, "stubs", "PlayFab", "title.json");
        if (!shipped)
        {
            string bare = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ixronix-no-content")).FullName;
            File.Copy(title, Path.Combine(bare, "title.json"), true);
            title = Path.Combine(bare, "title.json");
        }
        PlayFabServer.TitleFilePath = title;
    }

    static bool? RandomAd()
    {
        bool? played = null;
        // Waits up to 10 frames for the ad's callback and returns what it reported.
        AdManager.Instance.TryPlayRandomAd(done => played = done);
        TestWorld.RunUntil(() => played.HasValue, 10, "the interstitial's end");
        return played;
    }

    /// <summary>The social prompt's Facebook button, pressed; waits until the whole login procedure is done.</summary>
    static void LogInWithFacebook(UIPrompt prompt)
    {
        bool done = false;
        // The listener is added before the login starts, so the done signal cannot be missed.
        FacebookManager.Instance.AddOnFacebookDataDoneListener(() => done = true);
        FacebookManager.Instance.PromptForLoginFromSocial();
        Get<Button>(prompt, "facebookButton").onClick.Invoke();
        TestWorld.RunUntil(() => done, 300, "the Facebook login");
    }

    static string DisplayName()
    {
        // With one result around the player, the leaderboard's single row is the player's own.
        var request = new GetLeaderboardAroundPlayerRequest { StatisticName = "TotalPM", MaxResultsCount = 1 };
        return Ask<GetLeaderboardAroundPlayerResult>((ok, fail) => PlayFabClientAPI.GetLeaderboardAroundPlayer(request, ok, fail)).Leaderboard[0].DisplayName;
    }

    /// <summary>The buckles view with the titled buckle's details open, and its share button pressed.</summary>
    static void ShareBuckle(string title)
    {
        // Two frames let the panel fill its buckles. First throws if no buckle has that title.
        BucklesPanel panel = Build<BucklesPanel>(p => Set(p, "buckleObjectPrefab", Build<BuckleObjectUI>(prefab: true)));
        panel.SetActive(true);
        EngineHost.RunFrames(2);
        panel.GetComponentsInChildren<BuckleObjectUI>().First(b => Get<Text>(b, "buckleTitle").text == title).Clickable.onClick.Invoke();
        Get<Button>(panel, "buckleShareButton").onClick.Invoke();
        EngineHost.RunFrames(20);
    }

    /// <summary>The video player the main scene holds: its player and reward controls prefabs.</summary>
    static void VideoPlayer()
    {
        // The slide effect is a component on the player's own object.
        CustomVideoPlayerInstance player = Build<CustomVideoPlayerInstance>(p => Set(p, "slideEffect", p.gameObject.AddComponent<UIFullscreenSlideInEffect>()), prefab: true);
        Build<CustomVideoPlayerManager>(m =>
        {
            Set(m, "videoPlayerPrefab", player);
            Set(m, "videoControlsReward", Build<CustomVideoPlayerControlsReward>(prefab: true));
        });
    }

    /// <summary>The videos view of the buckles panel and its one (unlocked) video.</summary>
    static VideoDisplayItemUI VideoItem()
    {
        BucklesPanel panel = Build<BucklesPanel>(p => Set(p, "videoPrefab", Build<VideoDisplayItemUI>(prefab: true)));
        panel.SetActive(true);
        Get<Button>(panel, "videosButton").onClick.Invoke();
        EngineHost.RunFrames(5);
        return panel.GetComponentInChildren<VideoDisplayItemUI>();
    }

    /// <summary>The prompt and loading overlay the main scene holds, wired.</summary>
    static UIPrompt Scene()
    {
        // Short show times let prompt and overlay animations finish within the tests' frame
        // limits.
        Build<GenericLoadingOverlay>(o => Set(o, "showTime", 0.2f));
        Build<GenericToastManager>(t => Set(t, "animTime", 0.2f));
        return Build<UIPrompt>(p =>
        {
            Set(p, "bgShowTime", 0.2f);
            Set(p, "promptShowTime", 0.2f);
        });
    }

    static string PromptText(UIPrompt prompt)
    {
        // An empty string stands in for null text, so Contains never throws.
        return Get<Text>(prompt, "bodyText").text ?? "";
    }

    /// <summary>The shop's IAP tab (rows cloned from one template row), and its row of the given type.</summary>
    static IAPSelectable ShopRow(IAPData.IAPType type)
    {
        IAPSelectable template = Build<IAPSelectable>();
        // The tab buttons sit outside the panel, which hides itself on waking.
        IAPPanel panel = Build<IAPPanel>(p =>
        {
            p.gameObject.AddComponent<CanvasGroup>();
            p.selectables = new List<IAPSelectable> { template };
            p.IAPButton = Build<Button>();
            p.cardButton = Build<Button>();
            p.redeemButton = Build<Button>();
        });
        // Opens the IAP tab; two frames let the rows be cloned from the template. First throws if
        // no row has the type.
        panel.OpenPanel(IAPPanel.ShopPanelState.IAP);
        EngineHost.RunFrames(2);
        return panel.selectables.First(s => s.data.type == type);
    }

    /// <summary>Asks the server through the client API and waits for the answer.</summary>
    static TResult Ask<TResult>(Action<Action<TResult>, Action<PlayFabError>> call)
    {
        TResult result = default(TResult);
        PlayFabError error = null;
        bool done = false;
        // Either callback ends the wait, which allows 10 frames. A server error fails the test
        // through the null check on it.
        call(r => { result = r; done = true; }, e => { error = e; done = true; });
        TestWorld.RunUntil(() => done, 10, "the server's answer");
        Assert.Null(error);
        return result;
    }

    static int Balance(string currency)
    {
        // The dictionary indexer throws KeyNotFoundException if the currency is missing.
        return Ask<GetUserInventoryResult>((ok, fail) => PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(), ok, fail)).VirtualCurrency[currency];
    }

    static string UserData(string key)
    {
        UserDataRecord record;
        // Returns null when the key is absent.
        return Ask<GetUserDataResult>((ok, fail) => PlayFabClientAPI.GetUserData(new GetUserDataRequest(), ok, fail)).Data.TryGetValue(key, out record) ? record.Value : null;
    }
}
