// Loadout and meta progression: the Versus loadout, the rider and bull stables,
// the card collection, buckles and leaderboards, each reached through
// the panel or manager the player's action reaches, on panels built as a scene holds them.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SceneKit;

public class MetaTests
{
    // ---- the Versus loadout ----
    [Fact]
    public void VersusLoadoutEquipsATemporaryCardThatTheRoundThenConsumes()
    {
        TestBoot.ToMainMenu();
        var versus = Kit.OpenVersus();
        var stage = TournamentManager.Instance.ActiveSession;
        RiderStats rider = stage.selectedRider;
        // composure is the rider's base value; the simulation value is first expected as base +
        // 0.05 with the card equipped (0.5 gives 0.55), and then back at base once the round has
        // used the card, to three decimal places.
        float composure = rider.composure;

        Kit.Click(versus.temporaryActionCardButtons[0].button);
        Kit.Choose(versus.cardSelector, "card_action_composure");
        Assert.Equal(composure + 0.05f, rider.GetSimulationProperty(RiderStats.SimulationProperty.COMPOSURE), 3);
        // The loadout is saved as JSON under the rider's playfabID followed by "setup"; the first
        // temporary slot is stored as ActionCard3.
        Assert.Equal("card_action_composure", new JSONObject(IxroNix.PlayerPrefs.GetString(rider.playfabID + "setup"))["ActionCard3"].stringValue);
        Kit.Click(Get<Button>(versus, "startButton"));
        // The session has to reach CountDown before OnSessionDone is called directly, ending the
        // round without riding it.
        TestWorld.RunUntil(() => stage.CurrentSessionState == TournamentSession.SessionState.CountDown, 60, "the countdown");

        stage.OnSessionDone();
        EngineHost.RunFrames(5);
        // Uses sums the remaining uses of every inventory instance, so 0 means the round consumed
        // the only copy.
        Assert.Equal(0, Kit.Uses("card_action_composure"));
        Assert.Equal(composure, rider.GetSimulationProperty(RiderStats.SimulationProperty.COMPOSURE), 3);
    }

    [Fact]
    public void ACardInATemporarySlotLeavesItsOtherCopyFreeForTheStaticSlot()
    {
        TestBoot.ToMainMenu();
        // A second composure card is bought, so two copies are owned.
        Kit.Buy("card_action_composure", 100);
        var versus = Kit.OpenVersus();
        RiderStats rider = TournamentManager.Instance.ActiveSession.selectedRider;

        Kit.Click(versus.temporaryActionCardButtons[0].button);
        Kit.Choose(versus.cardSelector, "card_action_composure");
        EngineHost.RunFrames(30);
        Kit.Click(versus.staticActionCardButtons[0].button);
        Kit.Choose(versus.cardSelector, "card_action_composure");

        // Each copy adds 0.05, so a total of base + 0.1 shows that the copy in the temporary slot
        // left the other copy free for the static slot.
        Assert.Equal(rider.composure + 0.1f, rider.GetSimulationProperty(RiderStats.SimulationProperty.COMPOSURE), 3);
    }

    [Fact]
    public void APowerUpChosenOnTheVersusScreenBecomesTheSessionsPowerUpSlot()
    {
        TestBoot.ToMainMenu();
        Kit.Buy("card_consumable_spur", 100);
        var versus = Kit.OpenVersus();
        TournamentSession session = TournamentManager.Instance.ActiveSession;

        Kit.Click(versus.consumableCardButtons[0].button);
        // The retry card must not be offered for a power-up slot.
        Assert.DoesNotContain(versus.cardSelector.cardElements, e => e.activeCard.playfabID == "card_consumable_retry");
        Kit.Choose(versus.cardSelector, "card_consumable_spur");

        var spur = CardsConsumablesManager.Instance.GetItemOfPlayfabID("card_consumable_spur");
        // Assert.Same requires the manager's own item object in the session's slot 0 and in the
        // rider's consumable list, not an equal copy.
        Assert.Same(spur, session.GetConsumableInSlot(0));
        Assert.Same(spur, session.selectedRider.GetConsumableCards()[0]);
    }

    [Fact]
    public void WithAnEmptyInventoryTheLoadoutSlotsOnlyFlashNoCards()
    {
        TestBoot.ToMainMenu();
        // The test relies on the composure card and the retry card being the only action and
        // consumable cards after boot; consuming both leaves none to offer.
        CardsActionManager.Instance.ConsumeItem(CardsActionManager.Instance.GetItemOfPlayfabID("card_action_composure"), 1);
        CardsConsumablesManager.Instance.ConsumeRetryCard();
        EngineHost.RunFrames(3);
        var versus = Kit.OpenVersus();
        var noCards = Get<CanvasGroup>(versus, "noCardsAvailableCanvasGroup");

        // Each slot is pressed in turn. The notice must be shown with some opacity, no selector
        // may open, and the slot stays empty. The loop then waits for the notice to fade, so the
        // second press starts with the notice hidden.
        foreach (EquippableCardButton slot in new[] { versus.staticActionCardButtons[0], versus.consumableCardButtons[0] })
        {
            Kit.Click(slot.button);
            EngineHost.RunFrames(5);
            Assert.True(noCards.gameObject.activeSelf && noCards.alpha > 0f);
            Assert.False(versus.cardSelector.gameObject.activeSelf);
            Assert.Null(slot.activeCard);
            TestWorld.RunUntil(() => !noCards.gameObject.activeSelf, 60, "the notice to fade");
        }
    }

    // ---- the stables ----
    [Fact]
    public void SelectingAnOwnedRiderInTheStableMakesItTheActiveRider()
    {
        TestBoot.ToMainMenu();
        // Buying the unlock card for 50 PM makes Sam Hollis an owned rider.
        Kit.Buy("card_unlock_samhollis", 50);
        var stable = Kit.OpenInventory().riderStablePanel;
        var sam = stable.riderSelectionButtons.First(b => b.riderStats.playfabID == "Rider_SamHollis");

        Kit.Click(sam.buttonElement);
        // The stable shows the rider's name in capitals once it has switched to him; the test
        // allows up to 90 frames.
        TestWorld.RunUntil(() => stable.nameText.text == "SAM HOLLIS", 90, "Sam Hollis in the stable");
        Kit.Click(stable.selectButton);

        // The choice is saved under CurrentSelectedRider, and the manager returns the same
        // RiderStats object the stable button holds.
        Assert.Equal("Rider_SamHollis", IxroNix.PlayerPrefs.GetString("CurrentSelectedRider"));
        Assert.Same(sam.riderStats, RiderDataManager.Instance.GetSelectedRider());
        // Once Sam is selected, the stable shows the selected label in place of the select button.
        Assert.True(stable.selectedText.gameObject.activeSelf);
        Assert.False(stable.selectButton.gameObject.activeSelf);
    }

    [Fact]
    public void ASavedRiderNoLongerInTheCatalogFallsBackToTheFirstOwnedRider()
    {
        TestBoot.ToMainMenu();
        IxroNix.PlayerPrefs.SetString("CurrentSelectedRider", "Rider_Retired");
        // With the cached rider cleared, GetSelectedRider has to resolve the saved id again;
        // Rider_Retired matches no rider, so it falls back to Rider_JordanReyes.
        Set(RiderDataManager.Instance, "selectedRider", null);  // as on the next launch

        Assert.Equal("Rider_JordanReyes", RiderDataManager.Instance.GetSelectedRider().playfabID);
    }

    [Fact]
    public void AnUnownedRiderCanNeitherBeSelectedNorGivenCards()
    {
        TestBoot.ToMainMenu();
        var stable = Kit.OpenInventory().riderStablePanel;
        var sam = stable.riderSelectionButtons.First(b => b.riderStats.playfabID == "Rider_SamHollis");

        Kit.Click(sam.buttonElement);
        TestWorld.RunUntil(() => stable.nameText.text == "SAM HOLLIS", 90, "Sam Hollis in the stable");

        // Sam is not bought in this test, so the stable hides the select button, locks the card
        // slot, shows the buy panel, and SetSelectedRider refuses him by returning false.
        Assert.False(stable.selectButton.gameObject.activeSelf);
        Assert.False(stable.coolnessButton.button.interactable);
        Assert.True(stable.buyPanel.gameObject.activeSelf);
        Assert.False(RiderDataManager.Instance.SetSelectedRider(sam.riderStats));
    }

    [Fact]
    public void EquippingAndReplacingAStaticActionCardSavesTheSetupAndConsumesTheReplacedCard()
    {
        TestBoot.ToMainMenu();
        Kit.Buy("card_action_focus", 150);
        var stable = Kit.OpenInventory().riderStablePanel;

        // The slot is empty at first, so the press opens the selector directly; the composure card
        // shows 5 in the coolness text.
        Kit.Click(stable.coolnessButton.button);
        Kit.Choose(stable.cardSelector, "card_action_composure");
        Assert.Contains("> 5</color>", stable.coolnessText.text);
        // A press on a filled slot first asks for confirmation, and only the confirm button opens
        // the selector.
        Kit.Click(stable.coolnessButton.button);
        Assert.Equal("Replacing an Action card consumes it", stable.confirmText.text);
        Kit.Click(stable.confirmButton);
        Kit.Choose(stable.cardSelector, "card_action_focus");
        EngineHost.RunFrames(5);

        // The setup is stored under the default rider's playfabID followed by "setup"; the static
        // slot is stored as ActionCard0.
        var setup = new JSONObject(IxroNix.PlayerPrefs.GetString("Rider_JordanReyessetup"));
        Assert.Equal("card_action_focus", setup["ActionCard0"].stringValue);
        Assert.Contains("> 10</color>", stable.coolnessText.text);
        // The replaced composure card is consumed (0 uses), while equipping the focus card leaves
        // its single use in place.
        Assert.Equal(0, Kit.Uses("card_action_composure"));
        Assert.Equal(1, Kit.Uses("card_action_focus"));
    }

    [Fact]
    public void BullStableShowsTheBullsRideRecords()
    {
        TestBoot.ToMainMenu();
        var percolator = BullsDataManager.Instance.GetItemOfPlayfabID("Bull_Percolator");
        // One ride is recorded as true with 80 points and one as false with 20.5. The stable is
        // then expected to show 2 rides, 50% (1 of 2) and "100" for the 100.5 points.
        percolator.IncrementStats(true, 80f);
        percolator.IncrementStats(false, 20.5f);
        var inventory = Kit.OpenInventory();

        // The bulls tab only becomes pressable after some frames, so the test waits for it before
        // clicking.
        TestWorld.RunUntil(() => inventory.bullsButton.interactable, 90, "the bulls tab");
        Kit.Click(inventory.bullsButton);
        var stable = inventory.bullStablePanel;
        TestWorld.RunUntil(() => stable.nameText.text == "PERCOLATOR", 90, "Percolator in the stable");

        Assert.Equal("2", stable.numRidesText.text);
        Assert.Equal("50%", stable.ridePercentage.text);
        Assert.Equal("100", stable.totalPointsText.text);
    }

    // ---- the card collection ----
    [Fact]
    public void CardCollectionShowsSetProgressAndOwnedCardsFirst()
    {
        TestBoot.ToMainMenu();
        // The purchases give one of the two LEGENDS cards and a second owned action card.
        Kit.Buy("card_collectible_legends_2", 50);
        Kit.Buy("card_action_strength", 100);
        var cards = Build<HomeCardPanel>();

        cards.SetActive(true);
        TestWorld.RunUntil(() => !cards.IsTweening, 60, "the card sets");
        CardSetElement legends = cards.cardSetsPanel.elements.Single();
        Assert.Equal("LEGENDS", legends.titleText.text);
        // "1/2" means one of the set's two cards is owned.
        Assert.Equal("1/2", legends.totalCountText.text);
        Assert.False(legends.cardElements[2].gameObject.activeSelf);  // a preview slot with no card of the set
        Kit.Click(legends.elementButton);
        // Opening the set lists its two cards and shows the set's reward card apart from them.
        Assert.Equal(2, cards.cardSetsPanel.cardSelector.cardElements.Count);
        Assert.Equal("card_collectible_legends_reward", cards.cardSetsPanel.rewardCardElement.activeCard.playfabID);
        Kit.Click(cards.actionButton);

        var shown = ((BaseCardCollectionPanel)cards.actionCardsPanel).selector.cardElements;
        // Owned cards come first: composure (owned from boot) and strength (bought), then balance
        // and focus. No element on this view is interactable.
        Assert.Equal(new[] { "card_action_composure", "card_action_strength", "card_action_balance", "card_action_focus" }, shown.Select(e => e.activeCard.playfabID));
        Assert.All(shown, e => Assert.False(e.interactable));
    }

    // ---- buckles ----
    [Fact]
    public void ClearingABuckleCreditsItsPrizeMoneyReportsGamePointsAndSavesProgress()
    {
        TestBoot.ToMainMenu();
        // The toast banner is built before any progress is reported, as the main scene holds one.
        Kit.Toasts();
        int before = Kit.Balance("PM");

        // One ride clears the first ride buckle, whose 100 PM is awaited. Progress 1 is saved
        // under both ride_1 and ride_10, and the GamePoints statistic reaches 10.
        AchievementsManager.Instance.ReportProgressIncrement(AchievementDefinitions.Groups.ride, 1);
        TestWorld.RunUntil(() => WalletManager.Instance.UserPrizeMoney == before + 100, 60, "the buckle's prize money");
        // Further frames let the progress save and statistic update finish before the server is
        // asked.
        EngineHost.RunFrames(10);

        Assert.Equal(before + 100, Kit.Balance("PM"));
        var progress = new JSONObject(Kit.UserData("AchievementProgress"));
        Assert.Equal(1, (int)progress["ride_1"].numericValue);
        Assert.Equal(1, (int)progress["ride_10"].numericValue);
        Assert.Equal(10, Kit.MyRank("GamePoints").StatValue);
    }

    [Fact]
    public void ABuckleWithNoGroupAndAnUnknownClassLoadsWithTheOthers()
    {
        // The title data is edited before boot: connected_facebook loses its Group and gets the
        // ItemClass "Social", which no category matches.
        TestWorld.WithTitle(title =>
        {
            var facebook = (JObject)title["Catalogs"]["Achievements"].Single(a => (string)a["ItemId"] == "connected_facebook");
            ((JObject)facebook["CustomData"]).Remove("Group");
            facebook["ItemClass"] = "Social";
        }, TestBoot.ToMainMenu);

        // The edited buckle still loads among all 8, with a null group, and its unknown class
        // falls to the Misc category.
        Assert.Equal(8, AchievementsManager.Instance.Achievements.Count);
        var facebookBuckle = AchievementsManager.Instance.Achievements.Single(a => a.ID == "connected_facebook");
        Assert.Null(facebookBuckle.Group);
        Assert.Equal(AchievementsManager.Achievement.Categories.Misc, facebookBuckle.Category);
    }

    [Fact]
    public void BucklesViewShowsPointsTotalsAndAnIncrementalBucklesProgress()
    {
        TestBoot.ToMainMenu();
        Kit.Toasts();
        // Three rides are reported, which clears the first ride buckle and puts the ten-ride
        // buckle at 3.
        AchievementsManager.Instance.ReportProgressIncrement(AchievementDefinitions.Groups.ride, 3);
        var panel = Build<BucklesPanel>();

        panel.SetActive(true);
        EngineHost.RunFrames(2);

        // "10/110" is the points earned out of the points of all buckles; the one cleared buckle
        // gives 10.
        Assert.Equal("10/110", Get<Text>(panel, "totalPointsText").text);
        var buckles = panel.GetComponentsInChildren<BuckleObjectUI>().ToList();
        Assert.Equal(8, buckles.Count);
        // The second buckle is the ten-ride one, and its details show progress 3 of 10.
        Kit.Click(buckles[1].Clickable);
        Assert.Equal("TEN RIDES", Get<Text>(panel, "detailsTitleText").text);
        Assert.Equal("3/10", Get<Text>(panel, "detailsProgressText").text);
    }

    // ---- leaderboards ----
    [Fact]
    public void LeaderboardRanksNamedPlayersAndMarksThePlayersOwnRow()
    {
        TestBoot.ToMainMenu();
        // The device's player keeps 2 cards, "Rival Rider" keeps 3, and "ghost" keeps 5 but never
        // gets a display name.
        Kit.KeepCards(2);
        Kit.AsOtherPlayer("rival", "Rival Rider", () => Kit.KeepCards(3));
        Kit.AsOtherPlayer("ghost", null, () => Kit.KeepCards(5));

        var rows = Kit.OpenLeaderboard(2).entriesRoot.GetComponentsInChildren<UserLeaderBoardElement>();

        // Only two rows are shown: the rival first and the player second. The nameless player is
        // left out even though the ghost's 5 is the highest score.
        Assert.Equal(new[] { "1", "Rival Rider", "3" }, rows[0].fieldTexts.Select(t => t.text));
        Assert.Equal(new[] { "2", "Me", "2" }, rows[1].fieldTexts.Select(t => t.text));
        Assert.False(rows[0].youText.gameObject.activeSelf);
        Assert.True(rows[1].youText.gameObject.activeSelf);
    }

    [Fact]
    public void FriendsBoardAddsThePlayersOwnRowWhenTheyHaveNoScoreYet()
    {
        TestBoot.ToMainMenu();
        Kit.AsOtherPlayer("rival", "Rival Rider", () => Kit.KeepCards(3));
        var panel = Kit.OpenLeaderboard(2);

        Kit.Click(panel.friendsButton);
        // The player has no friends with scores, so the friends board shows only the player's own
        // row.
        TestWorld.RunUntil(() => panel.entriesRoot.transform.childCount == 1, 30, "the player's row alone");

        var row = panel.entriesRoot.GetComponentInChildren<UserLeaderBoardElement>();
        // With no score yet, the player's own row still appears at position 1 with 0.
        Assert.Equal(new[] { "1", "Me", "0" }, row.fieldTexts.Select(t => t.text));
        Assert.True(row.youText.gameObject.activeSelf);
    }

    [Theory]
    [InlineData("1D00Rider", "1D0000000002", "Rider")]
    [InlineData("Rider", "1D0000000002", "Rider")]
    [InlineData(null, "1D0000000002", "1D0000000002")]
    public void LeaderboardRowsShowTheNameWithoutThePlayerIdTag(string displayName, string playfabId, string shown)
    {
        TestWorld.Fresh();
        var row = Build<UserLeaderBoardElement>();
        // The cases: "1D00Rider" shows "Rider", "Rider" is shown unchanged, and a null name shows
        // the PlayFab id. The name is the second field of the row.
        row.SetData(new PlayerLeaderboardEntry { DisplayName = displayName, PlayFabId = playfabId, Position = 1, StatValue = 7 }, false);
        Assert.Equal(shown, row.fieldTexts[1].text);
    }
}

/// <summary>
/// Opens panels built as a scene holds them (SceneKit), and asks the PlayFab stand-in through the
/// client API, as the game asks it.
/// </summary>
static class Kit
{
    /// <summary>A content-bundle prefab at its Resources path (put in the stand-in's asset cache: it reads no prefab files).</summary>
    static void Asset(string path, params Type[] components)
    {
        var prefab = EngineHost.NewPrefab(path);
        // Each listed component is added to the prefab under its type name before the prefab is
        // registered at the path.
        foreach (Type t in components) Fill(prefab, t, t.Name, 0);
        EngineHost.AddResource(path, prefab);
    }

    static void Lineups()
    {
        // The rider lineups need no components; the generic bull lineup gets a LineUpController,
        // and Percolator's horn gets a MeshRenderer.
        foreach (string rider in new[] { "JordanReyes", "SamHollis" }) Asset("Prefabs/Lineup/Lineup_" + rider);
        Asset("Prefabs/Lineup/Lineup_BullGenericMedium", typeof(LineUpController));
        Asset("Prefabs/Horns/Horn_Percolator", typeof(MeshRenderer));
    }

    /// <summary>The inventory panel opened as the home panel opens it, on its riders tab.</summary>
    public static InventoryPanel OpenInventory()
    {
        Lineups();
        var inventory = Build<InventoryPanel>();
        // A frame runs between building the panel and activating it, and the test then waits until
        // the rider stable shows a name and has stopped tweening.
        EngineHost.RunFrame();
        inventory.SetActive(true);
        TestWorld.RunUntil(() => !string.IsNullOrEmpty(inventory.riderStablePanel.nameText.text) && !inventory.riderStablePanel.IsTweening, 90, "the rider stable");
        return inventory;
    }

    /// <summary>Stage 1 started as its map point does; the Versus screen shown as the HUD does, its hints seen before.</summary>
    public static VersusUIPanel OpenVersus()
    {
        Lineups();
        // Stage 1 is taken from the campaign collection, and the test waits up to 300 frames for
        // the session to finish starting.
        TournamentManager.Instance.PrepareTournamentSession(CampaignDataManager.Instance.Collection.First(s => s.stageID == 1));
        TestWorld.RunUntil(() => !TournamentManager.Instance.isStartingSession, 300, "the arena");
        var versus = Build<VersusUIPanel>();
        int id = 0;
        // The three hints get tutorial ids 1, 2 and 3 in order, and CompletedTutorialStep_1 to _3
        // are set, so every hint counts as already seen.
        foreach (string hint in new[] { "consumableTutorialHint", "actionTutorialHint", "rideTutorialHint" })
        {
            Set(Get<TutorialHintUI>(versus, hint), "tutorialID", ++id);
            IxroNix.PlayerPrefs.SetBool("CompletedTutorialStep_" + id, true);
        }
        versus.SetActive(true);
        TestWorld.RunUntil(() => !versus.IsTweening, 30, "the Versus screen");
        return versus;
    }

    /// <summary>The social tab's leaderboard on its first opening, once it shows that many rows.</summary>
    public static UserLeaderBoardPanel OpenLeaderboard(int rows)
    {
        Build<GenericLoadingOverlay>();
        var panel = Build<UserLeaderBoardPanel>();
        panel.UpdateLeaderboardIfFirstTime();
        // The panel is returned once exactly the asked number of rows is present, within 30
        // frames.
        TestWorld.RunUntil(() => panel.entriesRoot.transform.childCount == rows, 30, rows + " rows");
        return panel;
    }

    /// <summary>The main scene's toast banner, with its animation time.</summary>
    public static void Toasts() { Set(Build<GenericToastManager>(), "animTime", 0.3f); }

    /// <summary>Presses a button as a player can: only while it is shown and interactable.</summary>
    public static void Click(Button button)
    {
        // The check runs before onClick, so a hidden or disabled button fails the test instead of
        // being pressed.
        Assert.True(button.gameObject.activeInHierarchy && button.IsInteractable(), button.name + " can't be pressed");
        button.onClick.Invoke();
        EngineHost.RunFrame();
    }

    /// <summary>Taps the card of that id in a card selector.</summary>
    public static void Choose(CardSelector selector, string itemId)
    {
        // FirstOrDefault gives null for an id the selector does not offer, and the assertion
        // reports it.
        CardElementUI card = selector.cardElements.FirstOrDefault(e => e.activeCard.playfabID == itemId);
        Assert.True(card != null && selector.gameObject.activeInHierarchy, itemId + " is not offered");
        // The card goes through Click, so its button too must be active and interactable.
        Click(card.baseElement.GetComponent<Button>());
    }

    /// <summary>
    /// Turns a callback call into a waiting one. Success stores the answer and sets done; an error
    /// throws an XunitException carrying the server's message. The test then waits up to 10 frames
    /// for an answer.
    /// </summary>
    public static T Ask<T>(Action<Action<T>, Action<PlayFabError>> call)
    {
        T answer = default(T);
        bool done = false;
        call(r => { answer = r; done = true; }, e => { throw new Xunit.Sdk.XunitException(e.ErrorMessage); });
        TestWorld.RunUntil(() => done, 10, "the server's answer");
        return answer;
    }

    static GetUserInventoryResult Inventory() { return Ask<GetUserInventoryResult>((ok, err) => PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(), ok, err)); }

    /// <summary>
    /// Indexing the currency dictionary throws KeyNotFoundException if the server returned no
    /// balance for that code.
    /// </summary>
    public static int Balance(string currency) { return Inventory().VirtualCurrency[currency]; }

    /// <summary>
    /// An instance with no RemainingUses counts as one: instances with 3 uses and with none give 4.
    /// </summary>
    public static int Uses(string itemId) { return Inventory().Inventory.Where(i => i.ItemId == itemId).Sum(i => i.RemainingUses ?? 1); }

    public static string UserData(string key)
    {
        // Data[key] throws if the server returned nothing under the key.
        return Ask<GetUserDataResult>((ok, err) => PlayFabClientAPI.GetUserData(new GetUserDataRequest { Keys = new List<string> { key } }, ok, err)).Data[key].Value;
    }

    public static PlayerLeaderboardEntry MyRank(string statistic)
    {
        // A result count of 1 returns only the player's own entry, which is read as the first row.
        return Ask<GetLeaderboardAroundPlayerResult>((ok, err) => PlayFabClientAPI.GetLeaderboardAroundPlayer(
            new GetLeaderboardAroundPlayerRequest { StatisticName = statistic, MaxResultsCount = 1 }, ok, err)).Leaderboard[0];
    }

    /// <summary>Buys an item at its catalog price; the card managers then read the inventory again.</summary>
    public static void Buy(string itemId, int price)
    {
        // The item is bought from catalog Main in PM; the three card managers then reread the
        // inventory, and ten frames let them finish.
        Ask<PurchaseItemResult>((ok, err) => PlayFabClientAPI.PurchaseItem(new PurchaseItemRequest { CatalogVersion = "Main", ItemId = itemId, VirtualCurrency = "PM", Price = price }, ok, err));
        CardsActionManager.Instance.UpdateInventory();
        CardsConsumablesManager.Instance.UpdateInventory();
        CardsCollectibleManager.Instance.UpdateInventory();
        EngineHost.RunFrames(10);
    }

    /// <summary>Keeps booster cards as the booster opener reports them: TotalCards grows.</summary>
    public static void KeepCards(int count)
    {
        // The instance ids are generated: a count of 3 sends card0, card1 and card2, with an empty
        // playfabIDs list.
        Ask<ExecuteCloudScriptResult>((ok, err) => PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
        {
            FunctionName = "reportKeepItems",
            FunctionParameter = new { instances = Enumerable.Range(0, count).Select(i => "card" + i).ToArray(), playfabIDs = new string[0] }
        }, ok, err));
    }

    /// <summary>Acts as another player of the title, then logs the device's player in again.</summary>
    public static void AsOtherPlayer(string customId, string displayName, Action act)
    {
        // The login creates the account if needed. A display name is set only when one is given,
        // so a null name leaves that player nameless. Logging back in with the device id points
        // later calls at the test's player again.
        Login(customId);
        if (displayName != null)
            Ask<UpdateUserTitleDisplayNameResult>((ok, err) => PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest { DisplayName = displayName }, ok, err));
        act();
        Login(SystemInfo.deviceUniqueIdentifier);
    }

    static void Login(string customId)
    {
        Ask<LoginResult>((ok, err) => PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest { CustomId = customId, CreateAccount = true }, ok, err));
    }
}
