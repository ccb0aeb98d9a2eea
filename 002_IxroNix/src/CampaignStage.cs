/*
 * Runs one campaign stage as a tournament session. Populate reads the stage definition from JSON,
 * and Prepare resets progress and builds a 32-entry simulated scoreboard. After each ride the
 * player's score is recorded, every other entry is simulated and the board is re-sorted.
 * OnSessionDone advances progress, trims the board to the places that qualified in the finished
 * round and starts the next ride, using the boss bull once progress equals sessionCount and
 * running the win routine after it. CheckAndGrantRewards is a coroutine that pays a round's prize
 * money and requests its item through PlayFab cloud scripts, then refreshes the matching inventory
 * manager. progress is the shared state that indexes bulls, prizes, rewards and the per-round
 * score arrays.
 */
using PlayFab.ClientModels;
using PlayFab.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using IxroNix;
using UnityEngine;
using UnityEngine.Events;

public class CampaignStage : TournamentSession {
    #region Serialized data
    /// <summary>
    /// Read from the PointX and PointY fields of the stage JSON in Populate.
    /// </summary>
    public float pointX;
    public float pointY;
    /// <summary>
    /// Reward item IDs, one per round after the first: round k (k &gt; 0) requests rewards[k - 1],
    /// and round 0 sends an empty item ID.
    /// </summary>
    public List<string> rewards;
    /// <summary>
    /// Prize for each regular round, indexed by progress 0 to sessionCount - 1.
    /// </summary>
    public List<int> prizeMoney;
    /// <summary>
    /// Boss-round prize, indexed by the player's final zero-based board position; positions past
    /// the end pay 0.
    /// </summary>
    public List<int> prizeMoneyFinal;
    /// <summary>
    /// Ridden when progress equals sessionCount; Populate falls back to the first collection bull
    /// when the configured ID is unknown.
    /// </summary>
    public BullStats bossBull;
    /// <summary>
    /// Sent with each item grant and compared with the stored campaign progress in
    /// WonGameCoroutine.
    /// </summary>
    public int stageID;
    /// <summary>
    /// Read from the optional BG field.
    /// </summary>
    public string overrideBG;

    [System.Serializable]
    public struct RewardItemData {
        public string itemClass;
        public string displayName;
        public string description;
        public JSONObject customData;
    }
    #endregion

    #region Member variables
    /// <summary>
    /// Index into bullPool for each regular round; ResetTournamentProgress builds it in order
    /// 0..n-1, so round k rides bullPool[k].
    /// </summary>
    private List<int> bullOrderList = new List<int>();
    /// <summary>
    /// Number of regular rounds; the boss round follows at progress == sessionCount, so a stage has
    /// sessionCount + 1 rounds (0 to 3).
    /// </summary>
    private int sessionCount = 3;
    /// <summary>
    /// Current round: -1 until ResetTournamentProgress sets it to 0, and sessionCount + 1 once the
    /// boss round is done.
    /// </summary>
    private int progress = -1;
    /// <summary>
    /// Set by GenerateScoreboardData; positions are found by matching its name, so it must exist
    /// before any position query.
    /// </summary>
    private ScoreboardEntryData playerScoreboardEntry;
    private List<ScoreboardEntryData> scoreboardData = new List<ScoreboardEntryData>();
    /// <summary>
    /// Deep copy of the board taken before each round is simulated, so positions before and after a
    /// round can be compared.
    /// </summary>
    private List<ScoreboardEntryData> previousScoreboardData = new List<ScoreboardEntryData>();
    /// <summary>
    /// One flag per round (sessionCount + 1 in all), so a round's prize money is paid only once
    /// even if CheckAndGrantRewards runs again for it.
    /// </summary>
    private List<bool> moneyGranted;
    /// <summary>
    /// Board size at round 0; each round's threshold halves it, giving 16, 8 and then 4 places.
    /// </summary>
    private int initialScoreboardCount = 32;
    #endregion

    #region Member properties
    public int SessionCount => this.sessionCount;
    public int Progress => this.progress;
    public List<ScoreboardEntryData> ScoreboardData => this.scoreboardData;
    public List<ScoreboardEntryData> PreviousScoreboardData => this.previousScoreboardData;
    public ScoreboardEntryData PlayerScoreboardEntry => this.playerScoreboardEntry;
    #endregion


    #region Logging
    private static Dictionary<string, int> py = new Dictionary<string, int>();

    private IxroNix.UtilityTG.LogObject LogObj = new IxroNix.UtilityTG.LogObject(ColorTG.orange, "CampaignStage");
    #endregion

    #region Inherited Properties
    public override SessionType CurrentSessionType => SessionType.CAMPAIGN;
    #endregion

    #region Serialized data to runtime data
    /// <summary>
    /// Converts the stage JSON into runtime data and ends with ResetTournamentProgress, so a
    /// populated stage starts at round 0. Parsed entries are added to the existing lists;
    /// InstantiateIfNull only creates lists that are null.
    /// </summary>
    public override void Populate(JSONObject source) {
        base.Populate(source);

        // init non-serializable lists
        UtilityTG.InstantiateIfNull(ref this.bullPool);
        UtilityTG.InstantiateIfNull(ref this.riderPool);

        UtilityTG.InstantiateIfNull(ref this.rewards);
        UtilityTG.InstantiateIfNull(ref this.prizeMoney);
        UtilityTG.InstantiateIfNull(ref this.prizeMoneyFinal);
        
        UtilityTG.InstantiateIfNull(ref this.moneyGranted);

        // populate arena and stat variables
        source.GetField(ref this.arenaName, "Arena", "VanModeArena");

        this.pointX = source["PointX"].floatValue;
        this.pointY = source["PointY"].floatValue;

        source.GetField(ref this.overrideBG, "BG");
        source.GetField(ref this.stageID, "StageID");

        // An unknown BossBull ID falls back to the first bull in the collection; the field stays
        // null only when the collection is empty, and the error is logged either way.
        bossBull = BullsDataManager.Instance.GetItemOfPlayfabID(source["BossBull"].stringValue);
        if (bossBull == null) {
            if (BullsDataManager.Instance.Collection.Count > 0) {
                bossBull = BullsDataManager.Instance.Collection[0];
            }
            LogObj.LogError("Failed to get boss bull '{0}', using first available ({1}).",
                source["BossBull"].stringValue, (bossBull == null ? "null" : bossBull.name + " " + bossBull.playfabID));
        }

        // Each BullSelection entry adds one pool bull, with unknown IDs replaced by the first
        // collection bull, so pool order follows the JSON order unless the collection is empty and
        // the entry is skipped.
        List<JSONObject> li = source["BullSelection"].list;
        for(int i = 0; i < li.Count; ++i) {
            BullStats bs = BullsDataManager.Instance.GetItemOfPlayfabID(li[i].stringValue);
            if (bs != null) {
                this.bullPool.Add(bs);
            } else {
                if (BullsDataManager.Instance.Collection.Count > 0) {
                    bs = BullsDataManager.Instance.Collection[0];
                    this.bullPool.Add(bs);
                }
                
                LogObj.LogError("Failed to get valid bull for '{0}', using first available ({1})",
                    li[i].stringValue, (bs == null ? "null" : bs.name + " " + bs.playfabID));
            }
        }

        li = source["Rewards"].list;
        for(int i = 0; i < li.Count; ++i) {
            this.rewards.Add(li[i].stringValue);
        }

        li = source["PrizeMoney"].list;
        for(int i = 0; i < li.Count; ++i) {
            // The cast truncates, e.g. 150.9 becomes 150.
            this.prizeMoney.Add((int)li[i].numericValue);
        }

        li = source["PrizeMoneyFinal"].list;
        for(int i = 0; i < li.Count; ++i) {
            this.prizeMoneyFinal.Add((int)li[i].numericValue);
        }

        // Both are preselected: the stage supplies the bull, and Prepare takes the rider from
        // RiderDataManager.
        this.bullSelectionMode = TournamentSession.SelectionMode.preselected;
        this.riderSelectionMode = TournamentSession.SelectionMode.preselected;

        SetGameplaySettings(SingletonBehaviour<ResourceManager>.Instance.LoadAsset<GameplaySettings>(ResourceManager.PredefinedAsset.SETTINGS_GAMEPLAY));

        // Resetting here sizes bullOrderList to the newly loaded pool and creates the per-round
        // money flags.
        ResetTournamentProgress();
    }
    #endregion

    #region Member functions

    /// <summary>
    /// Set tournament progress to initial value and rebuild the order of bulls
    /// </summary>
    public void ResetTournamentProgress() {

        // build the order of each bull in the bull pool
        bullOrderList.Clear();
        for(int i = 0; i < this.bullPool.Count; ++i) {
            bullOrderList.Add(i);
        }

        // initial state setup
        progress = 0;
        // The flags are re-created for rounds 0 to sessionCount, which discards any record of
        // money paid in an earlier run.
        moneyGranted.Clear();
        for(int i = 0; i < this.sessionCount + 1; ++i) {
            moneyGranted.Add(false);
        }
        bullRidingTime = 0;

        // Both boards are emptied, so Prepare must regenerate the board before scores are recorded
        // or positions queried again.
        previousScoreboardData.Clear();
        scoreboardData.Clear();
    }

    /// <summary>
    /// True only on the boss round, e.g. progress 3 with sessionCount 3.
    /// </summary>
    public bool IsAtBoss() {
        return this.progress == this.sessionCount;
    }

    /// <summary>
    /// Qualification check for a round. The boss round needs a top-three finish (position 0, 1 or
    /// 2), and earlier rounds need a position below the threshold, e.g. round 1 needs position 0 to
    /// 7.
    /// </summary>
    public bool CanContinue(int pgress) {
        if (pgress == this.sessionCount) {
            return GetPlayerPosInScoreboard() < 3;
        } else {
            return GetPlayerPosInScoreboard() < GetScoreboardThresholdPosition(pgress);
        }
    }

    /// <summary>
    /// On the boss round, quitting is allowed only when the player missed the top three; before the
    /// boss it is always allowed.
    /// </summary>
    public bool CanQuit() {
        if (IsAtBoss()) {
            return !CanContinue(this.progress);
        } else {
            return true;
        }
    }

    /// <summary>
    /// Rounds 0 through sessionCount count as in progress; -1 before a reset and sessionCount + 1
    /// after the boss round do not.
    /// </summary>
    public bool IsInProgress() {
        if (this.progress < 0 || this.progress > this.sessionCount) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns a zero-based position found by name. A player missing from the board is treated as
    /// last (Count - 1), and an empty board yields -1.
    /// </summary>
    public int GetPlayerPosInScoreboard() {
        int plPos = scoreboardData.FindIndex(s => s.Name.Equals(playerScoreboardEntry.Name));
        if (plPos < 0) {
            plPos = scoreboardData.Count - 1;
        }
        return plPos;
    }

    /// <summary>
    /// Number of places that qualify after round pgress: 32 / 2^(pgress + 1), with pgress capped at
    /// sessionCount - 1. Round 0 gives 16, round 1 gives 8, and round 2 and later give 4.
    /// </summary>
    public int GetScoreboardThresholdPosition(int pgress) {
        pgress = Mathf.Min(pgress, sessionCount - 1);
        return Mathf.RoundToInt(initialScoreboardCount / Mathf.Pow(2, pgress + 1));
    }

    /// <summary>
    /// Regular rounds pay a fixed prize per round. The boss round pays by the player's current
    /// board position, e.g. position 1 reads prizeMoneyFinal[1].
    /// </summary>
    public int GetPrizeMoney(int pgress) {
        if (pgress < this.sessionCount) {
            return prizeMoney[pgress];
        } else {
            int plPos = GetPlayerPosInScoreboard();
            if (plPos < this.prizeMoneyFinal.Count) {
                return this.prizeMoneyFinal[plPos];
            }
            return 0;
        }
    }

    /// <summary>
    /// Coroutine the caller must run. onDone receives whether anything was granted, the granted
    /// items (null only when the round was not won) and the money amount. The money call is awaited
    /// before the item call starts, so the two cloud script calls do not overlap.
    /// </summary>
    public IEnumerator CheckAndGrantRewards(int pgress, UnityAction<bool, List<RewardItemData>, int> onDone) {

        // A round that was not won reports failure at once, without contacting the server.
        if (!CanContinue(pgress)) {
            LogObj.Log("Grant rewards failed: didn't win round");
            onDone.Invoke(false, null, 0);
            yield break;
        }

        bool waitingForPlayfab = false;
        bool didGrantItems = false;
        int grantedMoney = 0;
        List<RewardItemData> grantedItems = new List<RewardItemData>();

        // Skipped when this round's money was already paid, so a repeated call only requests the
        // item again.
        if (!moneyGranted[pgress]) {
            int prizeMoney = GetPrizeMoney(pgress);

            ExecuteCloudScriptRequest addMoneyRequest = new ExecuteCloudScriptRequest {
                FunctionName = "addPrizeMoney",
                FunctionParameter = new {
                    addChars = prizeMoney
                },
                GeneratePlayStreamEvent = true
            };
            // Both callbacks clear this flag; the loop below yields one frame at a time until
            // PlayFab answers.
            waitingForPlayfab = true;
            PlayFab.PlayFabClientAPI.ExecuteCloudScript(addMoneyRequest, result => {
                JSONObject jsonResult = new JSONObject(PlayFab.Json.JsonWrapper.SerializeObject(result.FunctionResult));
                // Only a PM field updates the local state: the wallet receives the returned PM
                // amount, and the rider is incremented by the requested prize.
                if (jsonResult.HasField("PM")) {
                    Dictionary<string, int> currencies = new Dictionary<string, int>();
                    currencies.Add("PM", (int)jsonResult["PM"].numericValue);
                    SingletonBehaviour<WalletManager>.Instance.DeliverVirtualCurrency(currencies);
                    this.selectedRider.IncrementPrizeMoney(prizeMoney); // don't wait for inventory update; do it now
                }

                // Any successful call marks the round as paid, even one without a PM field; a
                // failed call leaves the flag false, so a later call can try again.
                grantedMoney = prizeMoney;
                moneyGranted[pgress] = true;
                waitingForPlayfab = false;
                LogObj.Log("Granted {0} money as reward", grantedMoney);
            }, e => {
                waitingForPlayfab = false;
                LogObj.LogError("Failed to add money: {0}", e.ErrorMessage);
            });

            while (waitingForPlayfab) {
                yield return null;
            }
        }

        // Also sends pgress as the new campaign progress. Round 0 sends an empty item ID because
        // rewards are indexed from round 1.
        var request = new ExecuteCloudScriptRequest {
            FunctionName = "grantCampaignItemsAndProceed",
            FunctionParameter = new {
                itemID = (pgress > 0) ? rewards[pgress - 1] : string.Empty,
                stageID = this.stageID,
                newCampaignProgress = pgress
            },
            GeneratePlayStreamEvent = true
        };

        waitingForPlayfab = true;
        // Stays null when the call fails or the result is not a JsonObject; then no item is parsed
        // and only the money outcome is reported.
        JsonObject resultData = null;
        PlayFab.PlayFabClientAPI.ExecuteCloudScript(request, result => {
            resultData = result.FunctionResult as JsonObject;
            
            waitingForPlayfab = false;
        }, e => {
            waitingForPlayfab = false;
            LogObj.LogError("Failed to grant items: {0}", e.ErrorMessage);
        });

        while (waitingForPlayfab) {
            yield return null;
        }

        if (resultData != null) {
            string failure = null;
            // A non-empty Failure string means the server refused the grant; it is logged and
            // nothing else changes.
            if (resultData.ContainsKey("Failure")) {
                failure = resultData["Failure"] as string;
            }
            if (string.IsNullOrEmpty(failure)) {
                if (resultData.ContainsKey("NoItems")) {
                    LogObj.Log("Server updated progress, but no items were granted (round 1 should not receive items)");
                } else {
                    // parse the granted items for client info
                    string itemClass = null;
                    // A parse exception is logged, and the inventory refresh below still runs on
                    // whatever itemClass was read before it.
                    try {
                        didGrantItems = true;
                        itemClass = resultData["ItemClass"] as string;
                        string displayName = resultData["DisplayName"] as string;
                        string description = resultData["Description"] as string;
                        // CustomData is optional; an empty string is parsed when the key is
                        // absent.
                        string customData = resultData.ContainsKey("CustomData") ? (resultData["CustomData"] as string) : string.Empty;
                        JSONObject customDataObject = new JSONObject(customData);

                        RewardItemData newItem = new RewardItemData {
                            itemClass = itemClass,
                            displayName = displayName,
                            description = description,
                            customData = customDataObject
                        };
                        grantedItems.Add(newItem);
                        LogObj.Log("Granted: {0}", resultData);

                        // create a typed item data instance
                        resultData.Remove("CustomData");
                        PlayFab.ClientModels.ItemInstance newInventoryItem = PlayFab.Json.JsonWrapper.DeserializeObject<PlayFab.ClientModels.ItemInstance>(resultData.ToString());
                        newInventoryItem.CustomData = customDataObject.ToDictionary();
                    } catch (Exception e) {
                        LogObj.LogError("Failed to parse positive grant item results: {0}", e.Message);
                    }

                    // update the corresponding managers with new inventory/backend data
                    // this makes it so the player doesn't need to restart the game for the reward items to become visible elsewhere
                    switch ((itemClass ?? string.Empty).ToLowerInvariant()) {
                        case "bullstats":
                            LogObj.Log("Detected rewarded item as BullStats, updating BullsDataManager");
                            SingletonBehaviour<BullsDataManager>.Instance.UpdateInventory();
                            while (SingletonBehaviour<BullsDataManager>.Instance.IsGettingInventory) {
                                yield return null;
                            }
                            break;
                        case "riderstats":
                            LogObj.Log("Detected rewarded item as RiderStats, updating RiderDataManager");
                            SingletonBehaviour<RiderDataManager>.Instance.UpdateInventory();
                            while (SingletonBehaviour<RiderDataManager>.Instance.IsGettingInventory) {
                                yield return null;
                            }
                            break;
                        case "cardaction":
                            LogObj.Log("Detected rewarded item as CardAction, updating CardsActionManager");
                            SingletonBehaviour<CardsActionManager>.Instance.UpdateInventory();
                            while (SingletonBehaviour<CardsActionManager>.Instance.IsGettingInventory) {
                                yield return null;
                            }
                            break;
                        case "cardcollectible":
                            LogObj.Log("Detected rewarded item as CardCollectible, updating CardsCollectibleManager");
                            SingletonBehaviour<CardsCollectibleManager>.Instance.UpdateInventory();
                            while (SingletonBehaviour<CardsCollectibleManager>.Instance.IsGettingInventory) {
                                yield return null;
                            }
                            break;
                        case "cardconsumable":
                            LogObj.Log("Detected rewarded item as CardConsumable, updating CardsConsumablesManager");
                            SingletonBehaviour<CardsConsumablesManager>.Instance.UpdateInventory();
                            while (SingletonBehaviour<CardsConsumablesManager>.Instance.IsGettingInventory) {
                                yield return null;
                            }
                            break;
                        default:
                            LogObj.Log("Failed to detect item class ('{0}') as a specific manager that needs to be updated directly", itemClass);
                            break;
                    }
                }
            } else {
                LogObj.Log("Did not grant reward items: {0}", failure);
            }
        }

        // Success means money above zero or a parsed item; a zero prize with no item reports
        // false.
        onDone.Invoke(grantedMoney > 0 || didGrantItems, grantedItems, grantedMoney);

        yield break;
    }

    #region Scoreboard related functionality
    /// <summary>
    /// Builds the round-0 board: the player entry first, then initialScoreboardCount - 1 (31)
    /// distinct simulated names drawn from a fixed pool. Each entry is sized for sessionCount + 1
    /// rounds.
    /// </summary>
    private void GenerateScoreboardData() {
        scoreboardData.Clear();
        previousScoreboardData.Clear();

        // The pool holds 38 names, so 31 distinct picks remain possible even when one name equals
        // the player's.
        string[] allRiderNames = { "Gage Gay", "Robson Palermo", "Kaique Pacheco", "Derek Kolbaba", "Luis Blanco", "J.W. Harris", "Tanner Byrne", "Jess Lockwood", "Reese Cates", "Shane Proctor", "Tyler Harr", "Eduardo Aparecido", "Joao Ricardo Vieira", "Matt Triplett", "Nevada Newman", "Paulo Lima", "Mike Lee", "Silvano Alves", "Fabiano Vieira", "Jorge Valdiviezo", "Juliano Antonio da Silva", "Rubens Barbosa", "Valdiron de Oliveira", "Wallace Vieira de Oliveira", "Aaron Roy", "Cody Heffernan", "Fraser Babbington", "Lachlan Richardson", "Nathan Schaper", "Kurt Shephard", "Ryan Dirteater", "Cody Nance", "Emelio Resende", "Guilherme Marchi", "Jay Miller", "Kasey Hayes", "Mason Lowe", "Winston Lopez" };

        List<string> provisionalRiderNames = new List<string>(allRiderNames);

        this.playerScoreboardEntry = new ScoreboardEntryData(SingletonBehaviour<RiderDataManager>.Instance.GetSelectedRider().name, true, this.sessionCount + 1);
        scoreboardData.Add(playerScoreboardEntry);

        List<int> addedRiderIndices = new List<int>();
        for(int i = 0; i < initialScoreboardCount - 1; ++i) {
            // The predicate rejects indices already used and any case-insensitive match of the
            // player's name, and it records each index it accepts so later draws skip it.
            string randomRiderName = UtilityTG.GetRandomByPredicate(provisionalRiderNames, delegate (string listItem, int index) {
                if (addedRiderIndices.Contains(index)) {
                    return false;
                }

                if (playerScoreboardEntry.Name.ToLower() == listItem.ToLower()) {
                    return false;
                }

                addedRiderIndices.Add(index);
                return true;
            });

            var rider = new ScoreboardEntryData(randomRiderName, false, this.sessionCount + 1);
            scoreboardData.Add(rider);
        }

        // No entry has a result yet, so every comparison here is a tie.
        SortScoreboardData();
    }

    /// <summary>
    /// Simulates every non-player entry for the current round, after first snapshotting the board
    /// with deep copies into previousScoreboardData.
    /// </summary>
    private void UpdateScoreboardData() {
        previousScoreboardData.Clear();
        for(int i = 0; i < scoreboardData.Count; ++i) {
            previousScoreboardData.Add(new ScoreboardEntryData(scoreboardData[i]));
        }

        // Four entries win outright in regular rounds and one does in the boss round. Any other
        // entry wins when a random value exceeds 0.8 (20%), or 0.5 (50%) at the boss.
        int guaranteedWins = (IsAtBoss() ? 1 : 4);
        List<int> guaranteedWinRiderIndices = new List<int>();
        for(int i = 0; i < guaranteedWins; ++i) {
            int guaranteedWinRiderIdx;
            // Redraws until the index is new and not the player's, so the board needs at least
            // guaranteedWins other entries; the sizes 32, 16, 8 and 4 provide that.
            do {
                guaranteedWinRiderIdx = UnityEngine.Random.Range(0, scoreboardData.Count);
            } while (guaranteedWinRiderIndices.Contains(guaranteedWinRiderIdx) || scoreboardData[guaranteedWinRiderIdx] == playerScoreboardEntry);
            guaranteedWinRiderIndices.Add(guaranteedWinRiderIdx);
        }
        LogObj.Log("At least {0} rider(s) are guaranteed to win", guaranteedWins);

        float playerTotalScore = playerScoreboardEntry.GetTotalScore(progress);
        for (int i = 0; i < scoreboardData.Count; ++i) {
            if (scoreboardData[i] == playerScoreboardEntry) {
                continue;
            }

            bool won = guaranteedWinRiderIndices.Contains(i) || UnityEngine.Random.Range(0.0f, 1.0f) > (IsAtBoss() ? 0.5f : 0.8f);
            // Winners always ride the full 8 seconds. Losers get a shorter random time, which is
            // what orders them when the board is sorted.
            float rideTime = won ? 8 : UnityEngine.Random.Range(0.2f, 7.99f);

            // Losers get rider score 0, so TotalScores gives them 0 for the round.
            float riderScore = won ? UnityEngine.Random.Range(40.0f, 46.0f) : 0;
            float bullScore = UnityEngine.Random.Range(40.0f, 46.0f);

            float totalScore = TournamentSession.BullRidefyScore(riderScore + bullScore);
            // When an entry's total would match the player's, its rider score moves 0.25 up or
            // down at random to break the tie.
            if (Mathf.Approximately(totalScore, playerTotalScore)) {
                bool doAdd = UnityEngine.Random.value > 0.5f;
                if (doAdd) {
                    riderScore += 0.25f;
                } else {
                    riderScore -= 0.25f;
                }
                float before = totalScore;
                totalScore = TournamentSession.BullRidefyScore(riderScore + bullScore);
                LogObj.Log("NPC {0} conflicted with player total score {1} and adjusted total score from {2} to {3}",
                    scoreboardData[i].Name, playerTotalScore, before, totalScore);
            }

            // Raw rider and bull scores are stored; GetTotalScore applies BullRidefyScore when
            // read, and only for won rounds.
            scoreboardData[i].SetScores(progress, riderScore, bullScore, won, rideTime);
        }

        SortScoreboardData();
    }

    /// <summary>
    /// Sorts by the current round only: winners before losers, winners by higher total and losers
    /// by longer ride time. E.g. a winner with total 85 ranks above every loser, and a loser who
    /// rode 6.5 s ranks above one who rode 3 s.
    /// </summary>
    private void SortScoreboardData() {
        scoreboardData.Sort(delegate(ScoreboardEntryData a, ScoreboardEntryData b) {

            // deprioritize losses
            if (a.WonRound(progress)) {
                if (b.WonRound(progress)) {
                    return b.GetTotalScore(progress).CompareTo(a.GetTotalScore(progress));
                } else {
                    // a won, b lost
                    return -1;
                }
            } else {
                if (b.WonRound(progress)) {
                    // b won, a lost
                    return 1;
                } else {
                    return b.GetRideTime(progress).CompareTo(a.GetRideTime(progress));
                }
            }
        });
    }

    /// <summary>
    /// Keeps the places that qualified in the round just finished. It runs after progress was
    /// incremented, so reaching round 1 keeps 16, round 2 keeps 8 and the boss round keeps 4.
    /// </summary>
    private void TrimScoreboardData() {
        int threshPosition = GetScoreboardThresholdPosition(progress - 1);
        LogObj.Log("Trimming scoreboard to {0} entries (progress = {1} - 1, current length {2})", threshPosition, this.progress, this.scoreboardData.Count);
        this.scoreboardData.RemoveRange(threshPosition, this.scoreboardData.Count - threshPosition);
    }
    #endregion

    private void SetCurrentBull() {
        // The boss round rides bossBull; regular round k rides bullPool[bullOrderList[k]], so the
        // pool needs at least sessionCount bulls.
        SetSelectedBull(IsAtBoss() ? this.bossBull : this.bullPool[this.bullOrderList[this.progress]]);
    }

    /// <summary>
    /// The bull is chosen for the new progress before the setup callback runs, and the board is
    /// trimmed before the switch to Versus.
    /// </summary>
    private void StartNextRide() {

        // update bull
        SetCurrentBull();

        // prep rider and arena
        if (this.restartSetupable != null) {
            this.restartSetupable.Invoke();
        }

        bullRidingTime = 0;
        TrimScoreboardData();

        SwitchState(SessionState.Versus);
    }

    /// <summary>
    /// The player's score is stored first so UpdateScoreboardData can compare against it when
    /// breaking ties; bullRidingTime supplies the player's ride time.
    /// </summary>
    public void SetScoreForActiveProgress(float riderScore, float bullScore, bool wonRound) {
        // set score data
        playerScoreboardEntry.SetScores(this.progress, riderScore, bullScore, wonRound, bullRidingTime);

        UpdateScoreboardData();
    }

    /// <summary>
    /// Ends the stage early and reports completion to TournamentManager.
    /// </summary>
    public void Quit() {
        UpdateRiderCards();
        TournamentManager.Instance.OnSessionCompleted();
    }

    /// <summary>
    /// Resets progress, picks round 0's bull and the selected rider, and builds the 32-entry board;
    /// hasPrepared is set once this is done.
    /// </summary>
    public override void Prepare() {
        ResetTournamentProgress();

        // bull to use
        SetCurrentBull();

        SetSelectedRider(RiderDataManager.Instance.GetSelectedRider());

        if (selectedRider == null) {
            LogObj.LogError("Selected rider is null...");
        }

        GenerateScoreboardData();

        hasPrepared = true;
    }

    public override void StartSession(Action onSessionCompleted) {
        base.StartSession(onSessionCompleted);
    }

    /// <summary>
    /// Advances to the next round after a ride ends. For example, going from progress 2 to 3 enters
    /// the boss round only if the player placed within round 2's threshold (top 4), and going from
    /// 3 to 4 runs the win routine.
    /// </summary>
    public override void OnSessionDone() {
        UpdateRiderCards();

        this.progress++;
        LogObj.Log("Campaign stage {0} is now at progress {1}/{2}", playfabID, progress, sessionCount);

        if (IsAtBoss()) {

            // final battle
            if (CanContinue(progress - 1)) {
                LogObj.Log("Starting boss bull ride");

                // The next ride starts inside the loading screen's callback, and the loading
                // screen is hidden afterwards.
                SingletonBehaviour<LoadingScreenUI>.Instance.ShowLoading(true, delegate () {
                    StartNextRide();
                    SingletonBehaviour<LoadingScreenUI>.Instance.ShowLoading(false);
                });
            } else {
                LogObj.LogError("Failed to meet continue requirements and execution should never flow to this point. Will quit tournament.");
                Quit();
            }
        } else if (IsInProgress()) {

            SingletonBehaviour<LoadingScreenUI>.Instance.ShowLoading(true, delegate () {
                StartNextRide();
                SingletonBehaviour<LoadingScreenUI>.Instance.ShowLoading(false);
            });

        } else if (this.progress > sessionCount) {
            LogObj.Log("Campaign set is over. All matches done.");
            SingletonBehaviour<CampaignDataManager>.Instance.StartCoroutine(WonGameCoroutine());
        } else {
            LogObj.LogError("Continue-routine was entered but with invalid progress ({0}). Will quit tournament.", this.progress);
            Quit();
        }
    }

    public override void RestartSession() {
        base.RestartSession();
    }

    public override void RiderFellOff() {
        // game is lost; finish and clean up
        SetScoreForActiveProgress(0, TournamentSession.BullRidefyScore(this.arenaController.GetBullScore()), false);
        
        base.RiderFellOff();
    }

    public override void RideSuccessfull(float riderScore, float bullScore) {
        // Records a won round before the base handler runs.
        SetScoreForActiveProgress(riderScore, bullScore, true);
        
        base.RideSuccessfull(riderScore, bullScore);
    }

    /// <summary>
    /// Waits for the overlay's show callback, then writes stageID + 1 as campaign progress and 0 as
    /// stage progress, but only when the fetch succeeded and the stored value is at most stageID.
    /// E.g. stored 3 with stageID 3 writes 4, while stored 5 is left unchanged; a missing key reads
    /// as 0 and is written.
    /// </summary>
    private IEnumerator WonGameCoroutine() {
        bool waiting = true;
        SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Show("Processing", delegate () {
            waiting = false;
        });
        while (waiting) {
            yield return null;
        }

        int playerPos = GetPlayerPosInScoreboard();
        LogObj.Log("Won with player position #{0}", playerPos + 1);

        // update player progress
        int currentStat = 0;
        bool fetchFailed = false;
        yield return SingletonBehaviour<PlayFabDataManager>.Instance.FetchUserDataValue_Int(new string[] { PlayFabDataManager.USERDATAKEY_CAMPAIGNPROGRESS }, result => {
            result.TryGetValue(PlayFabDataManager.USERDATAKEY_CAMPAIGNPROGRESS, out currentStat);
        }, e => fetchFailed = true);
        if (!fetchFailed && currentStat <= stageID) {
            yield return SingletonBehaviour<PlayFabDataManager>.Instance.SetUserDataValue(PlayFabDataManager.USERDATAKEY_CAMPAIGNPROGRESS, stageID + 1, UserDataPermission.Private);
            yield return SingletonBehaviour<PlayFabDataManager>.Instance.SetUserDataValue(PlayFabDataManager.USERDATAKEY_CAMPAIGNSTAGEPROGRESS, 0, UserDataPermission.Private);
        }

        // Progress is reset before completion is signalled, so the stage can be played again.
        ResetTournamentProgress();

        SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Hide();

        this.onSessionCompleted.Invoke();
    }
    #endregion

    /// <summary>
    /// Per-rider results for each round, kept in parallel arrays indexed by progress and sized
    /// maxProgress (sessionCount + 1 in this class).
    /// </summary>
    public class ScoreboardEntryData {
        private string name;
        private bool isPlayer;

        private float[] riderScores;
        private float[] bullScores;
        private bool[] roundWins;
        private float[] rideTimes;

        private int maxProgress;

        public ScoreboardEntryData(string name, bool isPlayer, int maxProgress) {
            this.name = name;
            this.isPlayer = isPlayer;
            this.maxProgress = maxProgress;

            riderScores = new float[maxProgress];
            bullScores = new float[maxProgress];
            roundWins = new bool[maxProgress];
            rideTimes = new float[maxProgress];
        }

        /// <summary>
        /// The arrays are new and filled element by element, so later SetScores calls on the source
        /// leave the copy unchanged.
        /// </summary>
        public ScoreboardEntryData(ScoreboardEntryData other) {
            this.name = other.name;
            this.isPlayer = other.isPlayer;
            this.maxProgress = other.maxProgress;

            this.riderScores = new float[this.maxProgress];
            this.bullScores = new float[this.maxProgress];
            this.roundWins = new bool[this.maxProgress];
            this.rideTimes = new float[this.maxProgress];

            for (int i = 0; i < this.riderScores.Length; ++i) {
                this.riderScores[i] = other.riderScores[i];
            }
            for (int i = 0; i < this.bullScores.Length; ++i) {
                this.bullScores[i] = other.bullScores[i];
            }
            for (int i = 0; i < this.roundWins.Length; ++i) {
                this.roundWins[i] = other.roundWins[i];
            }
            for (int i = 0; i < this.rideTimes.Length; ++i) {
                this.rideTimes[i] = other.rideTimes[i];
            }
        }

        public string Name => this.name;
        public bool IsPlayer => this.isPlayer;
        public float[] RiderScores => this.riderScores;
        public float[] BullScores => this.bullScores;
        /// <summary>
        /// Raw rider plus bull score per round, or 0 when the rider score is not positive. Unlike
        /// GetTotalScore, it ignores roundWins and does not apply BullRidefyScore.
        /// </summary>
        public List<float> TotalScores {
            get {
                List<float> scores = new List<float>();
                for (int i = 0; i < Mathf.Min(riderScores.Length, bullScores.Length); ++i) {
                    if (riderScores[i] > 0) {
                        scores.Add(riderScores[i] + bullScores[i]);
                    } else {
                        scores.Add(0);
                    }
                }
                return scores;
            }
        }
        public bool[] RoundWins => this.roundWins;
        public float[] RideTimes => this.rideTimes;
        public int MaxProgress => this.maxProgress;

        /// <summary>
        /// Returns 0 for a lost round or for a progress past the last round.
        /// </summary>
        public float GetTotalScore(int progress) {
            if (progress >= maxProgress)
                return 0;

            return roundWins[progress] ? TournamentSession.BullRidefyScore(riderScores[progress] + bullScores[progress]) : 0;
        }

        /// <summary>
        /// No range check: progress must be below MaxProgress.
        /// </summary>
        public float GetRideTime(int progress) {
            return rideTimes[progress];
        }

        /// <summary>
        /// Writes past the last round are ignored.
        /// </summary>
        public void SetScores(int progress, float riderScore, float bullScore, bool wonRound, float rideTime) {
            if (progress >= maxProgress)
                return;

            riderScores[progress] = riderScore;
            bullScores[progress] = bullScore;
            roundWins[progress] = wonRound;
            rideTimes[progress] = rideTime;
        }

        /// <summary>
        /// Returns false past the last round.
        /// </summary>
        public bool WonRound(int progress) {
            if (progress >= maxProgress)
                return false;

            return roundWins[progress];
        }
    }
}
