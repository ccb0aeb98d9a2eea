// The PlayFab login glue and the economy:
// each test starts from the game's own call or a panel's button and asserts the result on the
// PlayFab stand-in (read back through PlayFabClientAPI) or in the game.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json.Linq;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SceneKit;

/// <summary>
/// Unlike CampaignTests, these helpers fail the test on a refused press or a server error. Most
/// tests poll the server's inventory before and after an action.
/// </summary>
public class EconomyTests
{
    // ---------------------------------------------------------------- the server's state

    static T Call<T>(Action<Action<T>, Action<PlayFabError>> send)
    {
        T result = default;
        PlayFabError error = null;
        bool done = false;
        // Success and error both end the wait. The error is then reported through the assertion
        // message, not thrown inside the callback.
        send(r => { result = r; done = true; }, e => { error = e; done = true; });
        TestWorld.RunUntil(() => done, 60, "the server's answer");
        Assert.True(error == null, error == null ? null : error.ErrorMessage);
        return result;
    }

    static GetUserInventoryResult Inventory()
    {
        return Call<GetUserInventoryResult>((ok, fail) => PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(), ok, fail));
    }

    static int ServerPM()
    {
        // The indexer throws if the player has no PM entry.
        return Inventory().VirtualCurrency["PM"];
    }

    /// <summary>Copies of an item the player holds on the server (uses, or instances without uses).</summary>
    static int Owned(string itemId)
    {
        return Inventory().Inventory.Where(i => i.ItemId == itemId).Sum(i => i.RemainingUses ?? 1);
    }

    static void Buy(string itemId, int price, string store = null)
    {
        // Purchases always use the "Main" catalog and PM. With a null store, the catalog's own
        // price applies.
        Call<PurchaseItemResult>((ok, fail) => PlayFabClientAPI.PurchaseItem(new PurchaseItemRequest
        { CatalogVersion = "Main", ItemId = itemId, StoreId = store, VirtualCurrency = "PM", Price = price }, ok, fail));
    }

    static void LogIn()
    {
        bool done = false;
        PlayFabManager.Instance.EnsureLogin(() => done = true);
        TestWorld.RunUntil(() => done, 60, "the login");
    }

    // ---------------------------------------------------------------- building what a scene holds

    static T Show<T>(T component) where T : Component
    {
        component.gameObject.SetActive(true);
        // One frame is run after activation, before the component is used.
        EngineHost.RunFrame();
        return component;
    }

    /// <summary>A player's press: only on a shown, interactable button.</summary>
    static void Press(Button button)
    {
        // This Press ignores CanvasGroups and fails the test instead of returning false.
        Assert.True(button.gameObject.activeInHierarchy && button.interactable, button.name + " cannot be pressed");
        button.onClick.Invoke();
    }

    static GenericLoadingOverlay Overlay()
    {
        // showTime is shortened by reflection so the overlay's waits stay short.
        return Show(Build<GenericLoadingOverlay>(o => Set(o, "showTime", 0.3f)));
    }

    static bool OverlayHidden()
    {
        // The overlay counts as hidden when its content root is inactive.
        return !Get<GameObject>(SingletonBehaviour<GenericLoadingOverlay>.rawInstanceReference, "contentRoot").activeSelf;
    }

    /// <summary>The toasts an achievement shows (opening a booster earns one).</summary>
    static GenericToastManager Toasts()
    {
        // Short hold and animation times let achievement toasts clear quickly.
        return Show(Build<GenericToastManager>(t => { Set(t, "holdTime", 1f); Set(t, "animTime", 0.3f); }));
    }

    /// <summary>The booster opening panel of the main scene; a keep-all hint id marks a player past the first pack.</summary>
    static BoosterOpener Opener(int keepAllHintId = -1)
    {
        // The toasts are built first, because opening a booster earns an achievement that shows
        // one.
        Toasts();
        return Show(Build<BoosterOpener>(o =>
        {
            var keepAllHint = Build<TapTutorialHintUI>(parent: o.transform);
            // The default id -1 marks a player on the first pack. Tests pass 40 after storing
            // CompletedTutorialStep_40.
            Set(keepAllHint, "tutorialID", keepAllHintId);
            Set(o, "keepAllHint", keepAllHint);
        }));
    }

    /// <summary>Opens the pack the opener shows and waits for the keep/sell options.</summary>
    static void TapOpen(BoosterOpener opener)
    {
        TestWorld.RunUntil(() => opener.boosterButton.gameObject.activeInHierarchy, 600, "a booster pack to open");
        Assert.Equal("TAP ON THE BOOSTER PACK TO OPEN IT", opener.tapText.text);
        Press(opener.boosterButton);
        // The options object appears once the pack's cards are shown.
        TestWorld.RunUntil(() => opener.optionsObject.activeInHierarchy, 600, "the opened cards");
    }

    // ---------------------------------------------------------------- login and data

    [Fact]
    public void EnsureLoginRunsEveryCallerQueuedBeforeTheLoginOnceItSucceeds()
    {
        TestWorld.Fresh();
        var manager = PlayFabManager.Instance;
        int ran = 0;
        // All three callers are queued before any login answer, and none runs synchronously.
        for (int i = 0; i < 3; i++) manager.EnsureLogin(() => ran++);
        Assert.Equal(0, ran);

        TestWorld.RunUntil(() => ran == 3, 60, "the queued callers");
        Assert.True(PlayFabClientAPI.IsClientLoggedIn());
        // Once logged in, EnsureLogin runs its callback immediately, so ran is 4 without waiting.
        manager.EnsureLogin(() => ran++);
        Assert.Equal(4, ran);
        // After one login the stored previous ids equal the current player id.
        Assert.Equal(manager.GetPlayfabPlayerID(), IxroNix.PlayerPrefs.GetString("previousPlayfabUserIDs"));
    }

    [Fact]
    public void AFailedLoginReachesEveryQueuedErrorHandlerAndALaterCallLogsIn()
    {
        TestWorld.Fresh();
        string titleId = PlayFabSettings.TitleId;
        try
        {
            // An unknown title id makes the login fail, so both queued error handlers run.
            PlayFabSettings.TitleId = "NOT-THIS-TITLE";
            int ok = 0, failed = 0;
            for (int i = 0; i < 2; i++) PlayFabManager.Instance.EnsureLogin(() => ok++, e => failed++);
            TestWorld.RunUntil(() => failed == 2, 60, "both error handlers");
            Assert.Equal(0, ok);
            Assert.False(PlayFabClientAPI.IsClientLoggedIn());

            // With the title id restored, a new call logs in, so the earlier failure is not
            // remembered.
            PlayFabSettings.TitleId = titleId;
            PlayFabManager.Instance.EnsureLogin(() => ok++);
            TestWorld.RunUntil(() => ok == 1, 60, "the second login");
        }
        finally
        {
            PlayFabSettings.TitleId = titleId;
        }
    }

    [Fact]
    public void DataManagerDeliversTheCatalogAndStoresAndFetchesUserData()
    {
        TestWorld.Fresh();
        var data = PlayFabDataManager.Instance;
        List<CatalogItem> catalog = null;
        TestWorld.RunCoroutine(data.EnsureCatalog(c => catalog = c, "Main"));
        Assert.Contains(catalog, i => i.ItemId == "booster_basic" && i.ItemClass == "BoosterPack");

        TestWorld.RunCoroutine(data.SetUserDataValue(PlayFabDataManager.USERDATAKEY_CAMPAIGNSTAGEPROGRESS, 3));
        Dictionary<string, int> fetched = null;
        // A key that was never written is absent from the result, not given as 0.
        TestWorld.RunCoroutine(data.FetchUserDataValue_Int(new[] { PlayFabDataManager.USERDATAKEY_CAMPAIGNSTAGEPROGRESS, "NeverWritten" }, d => fetched = d));
        Assert.Equal(3, fetched[PlayFabDataManager.USERDATAKEY_CAMPAIGNSTAGEPROGRESS]);
        Assert.False(fetched.ContainsKey("NeverWritten"));
    }

    [Fact]
    public void StarterPackIsGrantedOnceAndDefaultDataFillsOnlyMissingKeys()
    {
        TestWorld.Fresh();
        TestWorld.RunCoroutine(PlayFabDataManager.Instance.EnsureCatalog(c => { }, "Main"));
        // The starter pack holds one unlock card and one basic booster, and the default data sets
        // CampaignProgress to "1".
        Assert.Equal(1, Owned("card_unlock_jordanreyes"));
        Assert.Equal(1, Owned("booster_basic"));
        Dictionary<string, string> userData = null;
        TestWorld.RunCoroutine(PlayFabDataManager.Instance.FetchUserDataValue(new[] { "CampaignProgress" }, d => userData = d));
        Assert.Equal("1", userData["CampaignProgress"]);

        // The next session (a new manager) checks again: nothing more is granted or overwritten.
        TestWorld.RunCoroutine(PlayFabDataManager.Instance.SetUserDataValue("CampaignProgress", 4));
        // Destroying the manager and running a frame lets Instance hand out a new manager.
        UnityEngine.Object.Destroy(PlayFabDataManager.Instance.gameObject);
        EngineHost.RunFrame();
        TestWorld.RunCoroutine(PlayFabDataManager.Instance.EnsureCatalog(c => { }, "Main"));
        TestWorld.RunCoroutine(PlayFabDataManager.Instance.FetchUserDataValue(new[] { "CampaignProgress" }, d => userData = d));
        Assert.Equal(1, Owned("card_unlock_jordanreyes"));
        Assert.Equal(1, Owned("booster_basic"));
        Assert.Equal("4", userData["CampaignProgress"]);
    }

    [Fact]
    public void AStarterPackCheckThatFailsStillLetsTheCatalogBeFetched()
    {
        TestWorld.Fresh();
        var data = PlayFabDataManager.Instance;
        TestWorld.RunUntil(PlayFabClientAPI.IsClientLoggedIn, 60, "the login");
        PlayFabServer.Reset();  // the session ends before the check's answer, which fails
        // The frames let the failed answer arrive before logging in again.
        EngineHost.RunFrames(3);
        LogIn();

        List<CatalogItem> catalog = null;
        // The catalog must still arrive within 60.
        TestWorld.RunCoroutine(data.EnsureCatalog(c => catalog = c, "Main"), 60);
        Assert.Contains(catalog, i => i.ItemId == "booster_basic");
    }

    [Fact]
    public void WalletFollowsThePrizeMoneyOnTheServer()
    {
        TestWorld.Fresh();
        var wallet = WalletManager.Instance;
        int shown = -1;
        // shown starts at -1, so the first wait ends only on a positive balance from the server.
        wallet.OnPrizeMoneyChanged += pm => shown = pm;
        TestWorld.RunUntil(() => shown > 0, 60, "the balance");
        Assert.Equal(ServerPM(), shown);

        Buy("booster_basic", 500, "cardpack_store");
        // The wallet is told to reload after the server-side purchase.
        wallet.TryLoadDataFromPlayfab();
        TestWorld.RunUntil(() => shown == ServerPM(), 60, "the new balance");
        Assert.Equal(ServerPM(), wallet.UserPrizeMoney);
    }

    [Fact]
    public void PaperTrailLoggerSendsALineToAUdpListener()
    {
        // Port 0 lets the system pick a free loopback port.
        using (var listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
        {
            // Receive throws after 5000 ms instead of hanging if no datagram comes.
            listener.Client.ReceiveTimeout = 5000;
            var logger = new UdpPaperTrailLogger("127.0.0.1", ((IPEndPoint)listener.Client.LocalEndPoint).Port);
            logger.Open();
            logger.Log("ride scored 87.5");
            IPEndPoint from = null;
            // The datagram must be exactly the logged text, with nothing added.
            Assert.Equal("ride scored 87.5", Encoding.ASCII.GetString(listener.Receive(ref from)));
        }
    }

    // ---------------------------------------------------------------- athletes

    static StableViewBuyPanel BuyPanel(AthleteEntityData athlete)
    {
        Overlay();
        var panel = Show(Build<StableViewBuyPanel>());
        // SetStats fills the panel for the athlete to be bought.
        panel.SetStats(athlete);
        return panel;
    }

    [Fact]
    public void UnlockingABullWithPrizeMoneyTakesTheStorePriceAndGrantsItsCard()
    {
        TestBoot.ToMainMenu();
        AthleteEntityData bull = BullsDataManager.Instance.GetItemOfPlayfabID("Bull_TimeBomb");
        Assert.False(bull.isAthleteOwned());
        int before = ServerPM();
        var panel = BuyPanel(bull);

        Press(panel.buyButton);
        TestWorld.RunUntil(() => !panel.gameObject.activeSelf && OverlayHidden(), 120, "the unlock");
        // Bull_TimeBomb's store price is 1500 prize money.
        Assert.Equal(before - 1500, ServerPM());
        Assert.Equal(1, Owned("card_unlock_timebomb"));
        Assert.True(bull.isAthleteOwned());
        // The wallet catches up with the server only after the unlock.
        TestWorld.RunUntil(() => WalletManager.Instance.UserPrizeMoney == before - 1500, 60, "the wallet");
    }

    [Fact]
    public void UnlockingAnAthletePastTheBalanceShowsInsufficientFunds()
    {
        TestBoot.ToMainMenu();
        AthleteEntityData rider = RiderDataManager.Instance.GetItemOfPlayfabID("Rider_SamHollis");
        int before = ServerPM();
        var panel = BuyPanel(rider);

        Press(panel.buyButton);
        TestWorld.RunUntil(() => panel.insufficientFunds.activeSelf, 120, "the insufficient-funds view");
        // The insufficient-funds view replaces the buy view. The balance, the card and ownership
        // stay unchanged.
        Assert.False(panel.BuyPanel.activeSelf);
        Assert.Equal(before, ServerPM());
        Assert.Equal(0, Owned("card_unlock_samhollis"));
        Assert.False(rider.isAthleteOwned());
    }

    // ---------------------------------------------------------------- card packs

    static CardShopPanel Shop(params string[] storeItemIds)
    {
        Overlay();
        var shop = Show(Build<CardShopPanel>(s =>
        {
            foreach (string id in storeItemIds)
                s.cardOptionButtons.Add(Build<CardPackShopElement>(e => { e.storeItemID = id; e.gameObject.AddComponent<Button>(); }, parent: s.transform));
        }));
        // The store counts as ready when its content is shown and the loading overlay is gone.
        TestWorld.RunUntil(() => shop.content.activeSelf && OverlayHidden(), 300, "the card pack store");
        return shop;
    }

    [Fact]
    public void BuyingACardPackTakesPrizeMoneyAndTheOpenerShowsThePack()
    {
        TestBoot.ToMainMenu();
        // The starter pack was opened already.
        string starter = Inventory().Inventory.Single(i => i.ItemId == "booster_basic").ItemInstanceId;
        Call<ConsumeItemResult>((ok, fail) => PlayFabClientAPI.ConsumeItem(new ConsumeItemRequest { ItemInstanceId = starter, ConsumeCount = 1 }, ok, fail));
        var opener = Opener();
        // The opener finishes its first check before buying, so the shown pack must come from the
        // purchase.
        TestWorld.RunUntil(() => !opener.IsCheckingBoosterPacks, 300, "the opener's first check");
        int before = ServerPM();
        List<CardPackShopElement> buttons = Shop("booster_rider", "bundle_boosters").cardOptionButtons;
        CardPackShopElement riderPack = buttons[0];
        Assert.Equal("Rider Pack", riderPack.titleText.text);
        Assert.Equal("1000", riderPack.priceText.text);
        Assert.Equal("Two Basic Packs", buttons[1].titleText.text);

        Press(riderPack.GetComponent<Button>());
        TestWorld.RunUntil(() => opener.boosterButton.gameObject.activeInHierarchy, 300, "the opener showing the pack");
        Assert.Equal(before - 1000, ServerPM());
        Assert.Equal(1, Owned("booster_rider"));
    }

    [Fact]
    public void BuyingACardPackPastTheBalanceOffersTheCurrencyStore()
    {
        TestBoot.ToMainMenu();
        Opener();
        // Two 1000 purchases must leave 0, as asserted below, so the player starts this test with
        // 2000.
        Buy("booster_rider", 1000, "cardpack_store");
        Buy("booster_rider", 1000, "cardpack_store");
        CardShopPanel shop = Shop("booster_basic");

        Press(shop.cardOptionButtons[0].GetComponent<Button>());
        TestWorld.RunUntil(() => shop.insufficientFundsPanel.activeSelf, 120, "the insufficient-funds prompt");
        Assert.Equal(0, ServerPM());
        // The failed purchase adds nothing; only the starter basic pack is held.
        Assert.Equal(1, Owned("booster_basic"));
    }

    // ---------------------------------------------------------------- boosters

    [Fact]
    public void OpeningABoosterGrantsItsCardsAndKeepingAllReportsThem()
    {
        TestBoot.ToMainMenu();
        var opener = Opener();
        TapOpen(opener);
        // On the first pack (hint id -1), sell-all is disabled.
        Assert.False(opener.sellAllButton.interactable);
        // Opening consumes the booster and grants its three cards on the server at once.
        Assert.Equal(0, Owned("booster_basic"));
        Assert.Equal(1, Owned("card_consumable_spur"));
        Assert.Equal(2, Owned("card_action_composure"));
        Assert.Equal(3, opener.selector.GetAllElements().Count);

        Press(opener.keepAllButton);
        TestWorld.RunUntil(() => !opener.IsCheckingBoosterPacks, 300, "the pack's end");
        // Keeping the cards updates the local consumables count.
        Assert.Equal(1, SingletonBehaviour<CardsConsumablesManager>.Instance.GetRemainingUses("card_consumable_spur"));
        var board = Call<GetLeaderboardResult>((ok, fail) => PlayFabClientAPI.GetLeaderboard(new GetLeaderboardRequest { StatisticName = "TotalCards" }, ok, fail));
        // The TotalCards statistic is 3, the card count of one pack.
        Assert.Equal(3, board.Leaderboard.Single().StatValue);
    }

    [Fact]
    public void AnOpenerStartedWithItsPacksAlreadyKnownShowsTheLastOne()
    {
        TestBoot.ToMainMenu();
        Buy("booster_bull", 1000, "cardpack_store");
        var packs = BoosterPackManager.Instance;
        packs.UpdateInventory();
        // The wait ends once the manager has its packs and is not fetching again.
        TestWorld.RunUntil(() => !packs.WaitingForPlayfab() && !packs.IsUpdatingInventory(), 300, "the packs");
        // The last pack's instance id is known before the opener is built.
        Assert.False(string.IsNullOrEmpty(packs.Collection.Last().instanceID));

        TapOpen(Opener());
    }

    [Fact]
    public void APackTheServerWillNotOpenStopsShakingAndCanBeTappedAgain()
    {
        TestBoot.ToMainMenu();
        var opener = Opener();
        TestWorld.RunUntil(() => opener.boosterButton.gameObject.activeInHierarchy, 600, "a booster pack to open");
        string pack = Inventory().Inventory.Single(i => i.ItemId == "booster_basic").ItemInstanceId;
        // The pack is consumed on the server behind the opener's back, so the open is refused.
        Call<ConsumeItemResult>((ok, fail) => PlayFabClientAPI.ConsumeItem(new ConsumeItemRequest { ItemInstanceId = pack, ConsumeCount = 1 }, ok, fail));

        Press(opener.boosterButton);
        TestWorld.RunUntil(() => opener.boosterButton.interactable, 300, "the pack to be offered again");
        Vector3 shown = opener.boosterButton.transform.localPosition;
        EngineHost.RunFrames(10);
        // An unchanged position over 10 frames shows the pack has stopped shaking.
        Assert.Equal(shown, opener.boosterButton.transform.localPosition);
        Assert.Equal("TAP ON THE BOOSTER PACK TO OPEN IT", opener.tapText.text);
    }

    [Fact]
    public void AStackOfPacksIsOpenedOneAfterTheOther()
    {
        TestBoot.ToMainMenu();
        Buy("booster_basic", 500, "cardpack_store");
        var opener = Opener();
        // Two packs are held; after each open the basic count drops by one, to 1 and then 0.
        for (int pack = 2; pack >= 1; pack--)
        {
            TapOpen(opener);
            Assert.Equal(pack - 1, Owned("booster_basic"));
            Assert.Equal(3, opener.selector.GetAllElements().Count);
            Press(opener.keepAllButton);
        }
        TestWorld.RunUntil(() => !opener.IsCheckingBoosterPacks, 300, "the last pack's end");
        Assert.Equal(3, Owned("card_action_composure"));
        Assert.Equal(2, SingletonBehaviour<CardsConsumablesManager>.Instance.GetRemainingUses("card_consumable_spur"));
    }

    [Fact]
    public void SellingAllCardsOfABoosterPaysTheirPriceAndRemovesThem()
    {
        TestBoot.ToMainMenu();
        // The completed step 40 and hint id 40 mark a player past the first pack, which enables
        // sell-all.
        IxroNix.PlayerPrefs.SetBool("CompletedTutorialStep_40", true);
        var opener = Opener(40);
        TapOpen(opener);
        int before = ServerPM();

        Press(opener.sellAllButton);
        Press(opener.confirmButton);
        TestWorld.RunUntil(() => !opener.IsCheckingBoosterPacks, 300, "the pack's end");
        // Selling this pack pays 250 prize money, and the wallet follows.
        Assert.Equal(before + 250, ServerPM());
        Assert.Equal(ServerPM(), WalletManager.Instance.UserPrizeMoney);
        Assert.Equal(0, Owned("card_consumable_spur"));
        // The sold cards are gone, and one composure card remains.
        Assert.Equal(0, Owned("card_collectible_legends_1"));
        Assert.Equal(1, Owned("card_action_composure"));
    }

    [Fact]
    public void ASaleThatFailsLiftsTheLoadingOverlayAndKeepsTheCards()
    {
        TestBoot.ToMainMenu();
        IxroNix.PlayerPrefs.SetBool("CompletedTutorialStep_40", true);
        var opener = Opener(40);
        TapOpen(opener);
        PlayFabServer.Reset();  // the session ends, so the sale fails

        Press(opener.sellAllButton);
        Press(opener.confirmButton);
        // A failed sale must still lift the overlay's raycast block.
        TestWorld.RunUntil(() => !opener.loadingOverlay.blocksRaycasts, 60, "the overlay to lift");
        Assert.Equal(3, opener.selector.GetAllElements().Count);
        // The cards stay offered, and the opener keeps checking.
        Assert.True(opener.IsCheckingBoosterPacks);
    }

    // ---------------------------------------------------------------- card sets

    [Fact]
    public void ACompleteCardSetEarnsItsRewardCardOnce()
    {
        TestBoot.ToMainMenu();
        var sets = CardSetManager.Instance;
        TestWorld.RunUntil(() => !sets.WaitingForPlayfab(), 300, "the card sets");
        CardSet legends = sets.GetItemOfPlayfabID("cardset_legends");
        int got = 0, failed = 0;
        sets.CheckCardSetReward(legends, () => got++, () => failed++);
        // The first check fails because the set is incomplete.
        TestWorld.RunUntil(() => failed == 1, 60, "the incomplete set's answer");

        // No store is given, so the catalog price of 50 applies.
        Buy("card_collectible_legends_1", 50);
        Buy("card_collectible_legends_2", 50);
        var collectibles = SingletonBehaviour<CardsCollectibleManager>.Instance;
        collectibles.UpdateInventory();
        // The collectibles are refreshed before checking the set again.
        TestWorld.RunUntil(() => !collectibles.IsGettingInventory, 60, "the collectibles");
        for (int i = 1; i <= 2; i++)
        {
            sets.CheckCardSetReward(legends, () => got++, () => failed++);
            // Each check must succeed, so got reaches i.
            TestWorld.RunUntil(() => got == i, 120, "the reward");
        }
        Assert.Equal(1, failed);
        Assert.True(legends.GotReward());
        // Two successful checks still grant the reward card only once.
        Assert.Equal(1, Owned("card_collectible_legends_reward"));
    }

    // ---------------------------------------------------------------- coupons

    static RedeemPanel Redeem(RedeemPanel panel, string code)
    {
        Get<InputField>(panel, "couponField").text = code;
        // The info text is cleared first, so the wait below ends only on the new answer.
        Get<Text>(panel, "infoFieldText").text = string.Empty;
        Press(Get<Button>(panel, "redeemButton"));
        TestWorld.RunUntil(() => Get<Text>(panel, "infoFieldText").text != string.Empty && OverlayHidden(), 300, "the coupon's answer");
        return panel;
    }

    [Fact]
    public void RedeemingACouponGrantsItsItemsOnce()
    {
        TestBoot.ToMainMenu();
        Overlay();
        var panel = Show(Build<RedeemPanel>());
        var info = Get<Text>(panel, "infoFieldText");

        Redeem(panel, "WELCOME");
        // The answer lists the items granted, and the retry card count goes from 1 to 2 on the
        // server and locally.
        Assert.Equal("Redeemed Basic Pack, and Second Chance!", info.text);
        Assert.Equal(2, Owned("card_consumable_retry"));
        Assert.Equal(2, SingletonBehaviour<CardsConsumablesManager>.Instance.GetRemainingUses("card_consumable_retry"));

        Redeem(panel, "WELCOME");
        // A second redemption is refused and grants nothing.
        Assert.Equal("Coupon has already been redeemed.", info.text);
        Assert.Equal(2, Owned("card_consumable_retry"));
    }

    /// <summary>
    /// An empty code is refused with its own message, different from an unknown one.
    /// </summary>
    [Theory]
    [InlineData("", "No coupon code entered")]
    [InlineData("NOT-A-COUPON", "Invalid coupon code entered.")]
    public void ABadCouponCodeIsRefused(string code, string message)
    {
        TestWorld.Fresh();
        Overlay();
        // The login happens without booting to the menu.
        LogIn();
        var panel = Show(Build<RedeemPanel>());
        Assert.Equal(message, Get<Text>(Redeem(panel, code), "infoFieldText").text);
    }

    // ---------------------------------------------------------------- an empty inventory

    [Fact]
    public void APlayerWithNothingOnTheServerStillReachesTheMenu()
    {
        TestWorld.WithTitle(title =>
        {
            // An empty starter pack and no currencies leave the new player with nothing.
            title["StarterPack"] = new JArray();
            title["VirtualCurrencies"] = new JObject();
        }, () =>
        {
            TestBoot.ToMainMenu();
            Assert.Empty(Inventory().Inventory);
            Assert.Equal(0, WalletManager.Instance.UserPrizeMoney);
            Assert.Empty(SingletonBehaviour<CardsCollectibleManager>.Instance.GetOwnedEntities());
            var opener = Opener();
            TestWorld.RunUntil(() => !opener.IsCheckingBoosterPacks, 300, "the opener's check");
            // With no packs, the opener finishes its check without showing the opening panel.
            Assert.False(opener.boosterOpeningPanelGameObject.activeSelf);
        });
    }
}
