/*
 * Shows a PlayFab leaderboard chosen by three independent filters: the statistic (cards kept, ride
 * streak, prize money), the audience (friends, around the player, global) and the period (weekly,
 * season, lifetime). Each filter button restyles its group, stores the choice and starts
 * UpdateLeaderBoard. UpdateLeaderBoard builds the full statistic name from statistic and period,
 * shows the loading overlay and sends one of three PlayFab requests. The result callbacks clear
 * the loading flag and start ProcessLeaderBoardEntries, which may add the player's own entry to a
 * friends list, drops unnamed entries, renumbers positions and rebuilds the rows under
 * entriesRoot. The shared loadingLeaderBoard flag makes UpdateLeaderBoard exit at once while a
 * request is in flight.
 */
using System.Collections;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


internal class UserLeaderBoardPanel : BasePanelUI
{
    /// <summary>
    /// Base statistic name without a period suffix, such as TotalCards; UpdateLeaderBoard appends
    /// the suffix for the chosen period.
    /// </summary>
    public string statisticName;
    public LeaderBoardPeriod leaderBoardPeriod;

    /// <summary>
    /// True while a request is in flight and during Awake's initial setup; UpdateLeaderBoard exits
    /// immediately while it is set, and it is cleared by either result handler or by the failure
    /// delegate.
    /// </summary>
    bool loadingLeaderBoard;

    /// <summary>
    /// Selects which PlayFab call UpdateLeaderBoard makes: the friend leaderboard, the leaderboard
    /// around the player, or the global list from the top.
    /// </summary>
    public enum LeaderBoardType
    {
        player,
        global,
        friends
    }

    /// <summary>
    /// Each value maps to a suffix on the statistic name, and lifetime uses the bare name.
    /// </summary>
    public enum LeaderBoardPeriod
    {
        weekly,
        season,
        lifetime
    }

    public LeaderBoardType leaderBoardType = LeaderBoardType.global;

    public GameObject entriesRoot;
    public UserLeaderBoardElement entryPrefab;
    public Button addFriendsButton;

    public Button totalCardsButton;
    public Button rideStreakButton;
    public Button prizeMoneyButton;

    public Button friendsButton;
    public Button playerButton;
    public Button globalButton;

    /// <summary>
    /// These left, middle and right shapes are shared by both three-button filter rows:
    /// friends/player/global and weekly/season/lifetime.
    /// </summary>
    public Sprite filterActiveSpriteLeft;
    public Sprite filterActiveSpriteMiddle;
    public Sprite filterActiveSpriteRight;

    public Sprite filterSpriteLeft;
    public Sprite filterSpriteMiddle;
    public Sprite filterSpriteRight;

    public Sprite activeCategorySprite;
    public Sprite idleCategorySprite;

    public Button weeklyButton;
    public Button seasonButton;
    public Button lifetimeButton;

    public ScrollRect scrollRect;

    /// <summary>
    /// Set once UpdateLeaderBoard gets past its login and loading checks, so Awake's early-exiting
    /// calls leave it false.
    /// </summary>
    bool hasUpdatedOnce = false;

    /// <summary>
    /// Filled in by the EnsureLogin callback; ProcessLeaderBoardEntries compares entries with it to
    /// find and highlight the player's own row.
    /// </summary>
    protected string playerPlayfabID;

    /// <summary>
    /// Full statistic name of the last request; for example, TotalCards with season gives
    /// TotalCards_season. The supplementary fetch reuses it so that its entry comes from the same
    /// statistic as the list being shown.
    /// </summary>
    private string ActiveleaderBoardName = string.Empty;

    /// <summary>
    /// The coroutines started from Awake exit early because loadingLeaderBoard is set. Because of
    /// that, the first real fetch normally comes from this method or from a filter click.
    /// </summary>
    public void UpdateLeaderboardIfFirstTime()
    {
        if (!hasUpdatedOnce)
        {
            StartCoroutine(UpdateLeaderBoard());
        }
    }

    public void Awake()
    {

        addFriendsButton.onClick.AddListener(() =>
        {
            SingletonBehaviour<GetSocialManager>.Instance.ShowInviteDialog();
        });
        // The invite button can be clicked only while the Facebook login listener reports the user
        // as logged in.
        SingletonBehaviour<FacebookManager>.Instance.AddOnLoginStatusListener((isLoggedIn) =>
        {
            addFriendsButton.interactable = isLoggedIn;
        });
        totalCardsButton.onClick.AddListener(() =>
        {
            ChangeStatisticName("TotalCards", "Total Cards Kept");
        });
        rideStreakButton.onClick.AddListener(() =>
        {
            ChangeStatisticName("TotalStreak", "Ride Streak");
        });
        prizeMoneyButton.onClick.AddListener(() =>
        {
            ChangeStatisticName("TotalPM", "Total Prize Money earned");
        });
        friendsButton.onClick.AddListener(() =>
        {
            ChangeLeaderBoardType(LeaderBoardType.friends);
        });
        playerButton.onClick.AddListener(() =>
        {
            ChangeLeaderBoardType(LeaderBoardType.player);
        });
        globalButton.onClick.AddListener(() =>
        {
            ChangeLeaderBoardType(LeaderBoardType.global);
        });
        weeklyButton.onClick.AddListener(() =>
        {
            ChangeTimePeriod(LeaderBoardPeriod.weekly);
        });
        seasonButton.onClick.AddListener(() =>
        {
            ChangeTimePeriod(LeaderBoardPeriod.season);
        });
        lifetimeButton.onClick.AddListener(() =>
        {
            ChangeTimePeriod(LeaderBoardPeriod.lifetime);
        });
        // Raising loadingLeaderBoard around the default selections lets each Change method style
        // its buttons and store its value. The UpdateLeaderBoard that each one starts exits at
        // once, so startup sends no fetch. The defaults are Total Cards, season and around the
        // player.
        loadingLeaderBoard = true;
        ChangeStatisticName("TotalCards", "Total Cards Kept");
        ChangeTimePeriod(LeaderBoardPeriod.season);
        ChangeLeaderBoardType(LeaderBoardType.player);
        loadingLeaderBoard = false;
    }

    /// <summary>
    /// Marks the chosen category button as active (active sprite, white text, black outline) and
    /// the other two as idle, stores the statistic and requests a refresh. fieldName is used only
    /// for the overlay text, and only when the overlay instance already exists.
    /// </summary>
    private void ChangeStatisticName(string newName, string fieldName)
	{
        if (SingletonBehaviour<GenericLoadingOverlay>.rawInstanceReference != null)
		{
            SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.SetText("Loading " + fieldName);
        }
        
        totalCardsButton.GetComponent<Image>().sprite = (newName == "TotalCards") ? activeCategorySprite : idleCategorySprite;
        rideStreakButton.GetComponent<Image>().sprite = (newName == "TotalStreak") ? activeCategorySprite : idleCategorySprite;
        prizeMoneyButton.GetComponent<Image>().sprite = (newName == "TotalPM") ? activeCategorySprite : idleCategorySprite;

        totalCardsButton.GetComponentInChildren<Text>().color = (newName == "TotalCards") ? Color.white : Color.black;
        rideStreakButton.GetComponentInChildren<Text>().color = (newName == "TotalStreak") ? Color.white : Color.black;
        prizeMoneyButton.GetComponentInChildren<Text>().color = (newName == "TotalPM") ? Color.white : Color.black;

        totalCardsButton.GetComponentInChildren<Outline>().effectColor = (newName == "TotalCards") ? Color.black : Color.white;
        rideStreakButton.GetComponentInChildren<Outline>().effectColor = (newName == "TotalStreak") ? Color.black : Color.white;
        prizeMoneyButton.GetComponentInChildren<Outline>().effectColor = (newName == "TotalPM") ? Color.black : Color.white;

        statisticName = newName;

        StartCoroutine(UpdateLeaderBoard());
    }

    /// <summary>
    /// Uses the same styling scheme as ChangeStatisticName, but with the left, middle and right
    /// filter sprites. The stored type is read by the next UpdateLeaderBoard that gets past its
    /// checks.
    /// </summary>
    private void ChangeLeaderBoardType(LeaderBoardType newType)
    {
        friendsButton.GetComponent<Image>().sprite = (newType == LeaderBoardType.friends) ? filterActiveSpriteLeft : filterSpriteLeft;
        playerButton.GetComponent<Image>().sprite = (newType == LeaderBoardType.player) ? filterActiveSpriteMiddle : filterSpriteMiddle;
        globalButton.GetComponent<Image>().sprite = (newType == LeaderBoardType.global) ? filterActiveSpriteRight : filterSpriteRight;

        friendsButton.GetComponentInChildren<Text>().color = (newType == LeaderBoardType.friends) ? Color.white : Color.black;
        playerButton.GetComponentInChildren<Text>().color = (newType == LeaderBoardType.player) ? Color.white : Color.black;
        globalButton.GetComponentInChildren<Text>().color = (newType == LeaderBoardType.global) ? Color.white : Color.black;

        friendsButton.GetComponentInChildren<Outline>().effectColor = (newType == LeaderBoardType.friends) ? Color.black : Color.white;
        playerButton.GetComponentInChildren<Outline>().effectColor = (newType == LeaderBoardType.player) ? Color.black : Color.white;
        globalButton.GetComponentInChildren<Outline>().effectColor = (newType == LeaderBoardType.global) ? Color.black : Color.white;

        leaderBoardType = newType;

        StartCoroutine(UpdateLeaderBoard());
    }

    /// <summary>
    /// Styles the weekly, season and lifetime row the same way, then stores the period that
    /// UpdateLeaderBoard turns into a name suffix.
    /// </summary>
    private void ChangeTimePeriod(LeaderBoardPeriod newPeriod)
	{
        weeklyButton.GetComponent<Image>().sprite = (newPeriod == LeaderBoardPeriod.weekly) ? filterActiveSpriteLeft : filterSpriteLeft;
        seasonButton.GetComponent<Image>().sprite = (newPeriod == LeaderBoardPeriod.season) ? filterActiveSpriteMiddle : filterSpriteMiddle;
        lifetimeButton.GetComponent<Image>().sprite = (newPeriod == LeaderBoardPeriod.lifetime) ? filterActiveSpriteRight : filterSpriteRight;

        weeklyButton.GetComponentInChildren<Text>().color = (newPeriod == LeaderBoardPeriod.weekly) ? Color.white : Color.black;
        seasonButton.GetComponentInChildren<Text>().color = (newPeriod == LeaderBoardPeriod.season) ? Color.white : Color.black;
        lifetimeButton.GetComponentInChildren<Text>().color = (newPeriod == LeaderBoardPeriod.lifetime) ? Color.white : Color.black;

        weeklyButton.GetComponentInChildren<Outline>().effectColor = (newPeriod == LeaderBoardPeriod.weekly) ? Color.black : Color.white;
        seasonButton.GetComponentInChildren<Outline>().effectColor = (newPeriod == LeaderBoardPeriod.season) ? Color.black : Color.white;
        lifetimeButton.GetComponentInChildren<Outline>().effectColor = (newPeriod == LeaderBoardPeriod.lifetime) ? Color.black : Color.white;

        leaderBoardPeriod = newPeriod;

        StartCoroutine(UpdateLeaderBoard());
    }

    /// <summary>
    /// Returns after sending the request, leaving loadingLeaderBoard true. The data arrives later
    /// through OnLeaderBoardResult, and a failure goes to failedToGetLeaderBoard.
    /// </summary>
    public IEnumerator UpdateLeaderBoard()
    {
		if (!PlayFabClientAPI.IsClientLoggedIn() || loadingLeaderBoard)
		{
            yield break;
        }

        // The request below is sent without waiting for this callback, and
        // ProcessLeaderBoardEntries relies on playerPlayfabID to find the player's row.
        SingletonBehaviour<PlayFabManager>.Instance.EnsureLogin(
            delegate ()
            {
                this.playerPlayfabID = SingletonBehaviour<PlayFabManager>.Instance.GetPlayfabPlayerID();
            }, null);


        hasUpdatedOnce = true;
		loadingLeaderBoard = true;

        // When the overlay exists, the request is sent only after the overlay's Show callback
        // runs; when it does not exist, the request goes out immediately.
        if (SingletonBehaviour<GenericLoadingOverlay>.rawInstanceReference != null)
        {
            bool waitingForLoading = true;
            SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Show("Loading Leaderboard", () =>
            {
                waitingForLoading = false;
            });
            while (waitingForLoading)
            {
                yield return null;
            }
        }

		// The nested conditional picks the suffix: weekly gives _weekly, season gives _season and
		// lifetime gives none. For example, TotalStreak with weekly becomes TotalStreak_weekly.
		ActiveleaderBoardName = statisticName + ((leaderBoardPeriod == LeaderBoardPeriod.weekly) ? "_weekly" : (leaderBoardPeriod == LeaderBoardPeriod.season) ? "_season" : string.Empty);

        // All three requests share this failure delegate. It reports the error through
        // PlayFabManager, clears the loading flag so later clicks can refresh, hides the overlay
        // and shows an error prompt.
        System.Action<PlayFabError> failedToGetLeaderBoard =
        delegate (PlayFabError error)
        {
            SingletonBehaviour<PlayFabManager>.Instance.HandleError(error, null);
            loadingLeaderBoard = false;
            Debug.Log("We got an error getting leaderboard: " + error.HttpCode + " status: " + error.ErrorMessage);
            SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Hide(null);
            SimpleSingletonBehaviour<UIPrompt>.Instance.ShowGeneric("Error", $"Failed to fetch leaderboard ({error.ErrorMessage}). Please try again or contact support.", null);
        };

		// All three requests are built every time, but only the one matching leaderBoardType is
		// sent. Each caps results at 64, and friends and global start from position 0.
		GetFriendLeaderboardRequest requestFriends = new GetFriendLeaderboardRequest();
		requestFriends.StatisticName = ActiveleaderBoardName;
        requestFriends.StartPosition = 0;
		requestFriends.MaxResultsCount = 64;

		GetLeaderboardAroundPlayerRequest requestPlayer = new GetLeaderboardAroundPlayerRequest();
		requestPlayer.StatisticName = ActiveleaderBoardName;
        requestPlayer.MaxResultsCount = 64;

		GetLeaderboardRequest requestGlobal = new GetLeaderboardRequest();
		requestGlobal.StatisticName = ActiveleaderBoardName;
        requestGlobal.StartPosition = 0;
		requestGlobal.MaxResultsCount = 64;

        // Friends results go through the two-argument handler with isFriends true, which enables
        // the supplementary fetch for the player's own entry. Around-player results use the
        // overload that takes GetLeaderboardAroundPlayerResult.
        switch (leaderBoardType)
        {
            case LeaderBoardType.friends:
                PlayFabClientAPI.GetFriendLeaderboard(requestFriends, (GetLeaderboardResult r) =>
				{
					OnLeaderBoardResult(r, true);
				},
				failedToGetLeaderBoard);
                break;
            case LeaderBoardType.player:
                PlayFabClientAPI.GetLeaderboardAroundPlayer(requestPlayer, OnLeaderBoardResult,
				failedToGetLeaderBoard);
                break;
            case LeaderBoardType.global:
                PlayFabClientAPI.GetLeaderboard(requestGlobal, (GetLeaderboardResult r) =>
				{
					OnLeaderBoardResult(r, false);
				},
				failedToGetLeaderBoard);
                break;
        }
    }

    /// <summary>
    /// Clears the loading flag before processing, so a new refresh can start while rows are still
    /// being rebuilt. onLeaderboardUpdated fires as soon as the coroutine first yields, which for
    /// friends with a supplementary fetch is before the rows exist.
    /// </summary>
    void OnLeaderBoardResult(GetLeaderboardResult result, bool isFriends)
    {
        Debug.LogFormat("Got leaderboard results: {0}", result.Leaderboard.Count);
        loadingLeaderBoard = false;
        StartCoroutine(ProcessLeaderBoardEntries(result.Leaderboard, isFriends));
        onLeaderboardUpdated.Invoke();
    }

    /// <summary>
    /// Handles the around-player response type, which is never treated as a friends list.
    /// </summary>
    void OnLeaderBoardResult(GetLeaderboardAroundPlayerResult result)
    {
        Debug.LogFormat("Got leaderboard results around player: {0}", result.Leaderboard.Count);
        loadingLeaderBoard = false;
        StartCoroutine(ProcessLeaderBoardEntries(result.Leaderboard, false));
        onLeaderboardUpdated.Invoke();
    }

    /// <summary>
    /// Edits the received list in place (display names, the added entry, positions) before building
    /// one row per remaining entry.
    /// </summary>
    IEnumerator ProcessLeaderBoardEntries(List<PlayerLeaderboardEntry> entries, bool isFriends)
    {
        // Gives -1 when the player is not among the returned entries.
        int playerIndex = entries.FindIndex(a => a.PlayFabId == this.playerPlayfabID);
        
		if (playerIndex >= 0)
		{
			// An unnamed player row would be dropped by the filter below, so it is labelled Me to
			// keep it visible.
			if (string.IsNullOrEmpty(entries[playerIndex].DisplayName))
			{
                entries[playerIndex].DisplayName = "Me";
            }
		}
        else if (isFriends)
        {
			// For a friends list that lacks the player, fetches only the player's own entry
			// (MaxResultsCount 1) and waits for it.
			GetLeaderboardAroundPlayerRequest request = new GetLeaderboardAroundPlayerRequest();
			request.PlayFabId = this.playerPlayfabID;
			request.StatisticName = ActiveleaderBoardName;
            request.MaxResultsCount = 1;
            bool waiting = true;
			PlayFabClientAPI.GetLeaderboardAroundPlayer(request, delegate (GetLeaderboardAroundPlayerResult result)
			{
                playerIndex = result.Leaderboard.FindIndex(a => a.PlayFabId == this.playerPlayfabID);
				if (playerIndex >= 0)
				{
					if (string.IsNullOrEmpty(result.Leaderboard[playerIndex].DisplayName))
					{
                        result.Leaderboard[playerIndex].DisplayName = "Me";
                    }
                    // The added entry is placed by its server Position. For example, friends at 1,
                    // 5 and 9 plus the player at 7 are ordered 1, 5, 7, 9 before renumbering.
                    entries.Add(result.Leaderboard[playerIndex]);
                    entries.Sort((a, b) => a.Position.CompareTo(b.Position));
				}
                else
                {
                    Debug.LogError("Failed to find player with scoreboard results after the supplementary fetch in friends-oriented leaderboard.");
                }
                waiting = false;
			}, delegate (PlayFabError e)
			{
                SingletonBehaviour<PlayFabManager>.Instance.HandleError(e, null);
                waiting = false;
			});

            // Both the success and error callbacks clear waiting; after an error, processing
            // continues with the list as received.
            while (waiting)
            {
                yield return null;
            }
		}

        // When the user hasn't changed their displayname it may be null, which breaks some layout assumptions
        List<PlayerLeaderboardEntry> filteredEntries = entries.FindAll(a => !string.IsNullOrEmpty(a.DisplayName));

		// Positions become 1 to n in list order; for example, server positions 3, 8 and 12 become
		// 1, 2 and 3.
		for (int i = 0; i < filteredEntries.Count; i++)
		{
            // we need to consider the original "position" value to be a unique ID for the player from Playfab
            // so instead we're going to make a new incremented value here
            filteredEntries[i].Position = i + 1;
            Debug.LogFormat("Entry {0} => {1}", i, filteredEntries[i].DisplayName);
		}

        Debug.LogFormat("Total Entries {0} (unfiltered {1})", filteredEntries.Count, entries.Count);

        // Unity defers Destroy to the end of the frame, so childCount stays the same during this
        // loop and every old row is removed.
        for (int i = 0; i < this.entriesRoot.transform.childCount; i++)
        {
            Destroy(this.entriesRoot.transform.GetChild(i).gameObject);
        }

        for (int i = 0; i < filteredEntries.Count; i++)
        {
            // SetParent keeps the world transform by default, so the local scale is reset to one.
            // The second argument of SetData marks the player's own row.
            UserLeaderBoardElement element = Instantiate<UserLeaderBoardElement>(this.entryPrefab);
            element.transform.SetParent(this.entriesRoot.transform);
            element.transform.localScale = Vector3.one;
            element.SetData(filteredEntries[i], filteredEntries[i].PlayFabId == this.playerPlayfabID);
        }

        // Hides the overlay and scrolls to the top, because a vertical normalized position of 1 is
        // the top of a ScrollRect.
        SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Hide(null);
        scrollRect.verticalNormalizedPosition = 1f;
    }

    public void AddData(List<UserLeaderBoardData> data)
    {

    }

    /// <summary>
    /// Listeners are invoked after each successful response, once entry processing has started.
    /// </summary>
    public UnityEvent onLeaderboardUpdated = new UnityEvent();
}

class UserLeaderBoardData
{
    public int rank;
    public string name;
}

class TotalCardLeaderBoardData : UserLeaderBoardData
{

    public int totalCard;

    /// <summary>
    /// Returns whichever argument has the larger totalCard, or a on a tie, and ignores the instance
    /// it is called on.
    /// </summary>
    public TotalCardLeaderBoardData Compare(TotalCardLeaderBoardData a, TotalCardLeaderBoardData b)
    {
        return (a.totalCard >= b.totalCard) ? a : b;
    }
}
