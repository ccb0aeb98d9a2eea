/*
 * Loads achievement definitions from a PlayFab catalog and the player's saved progress, keeps that
 * progress locally, and writes it back after each change. Init starts WaitForPlayFab, which keeps
 * starting LoadFromPlayFab until a load succeeds. A load parses catalog items into Achievement
 * objects, links the members of each group, sorts by Order, and then applies the stored progress
 * JSON. ReportProgress maps an ID or group name to its achievements and applies the new value. It
 * then shows award or milestone toasts, runs cloud scripts for prize money and game points, and
 * sends the whole progress map through SendProgressData, which only sends once loading has
 * finished.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using static IxroNix.UtilityTG;
using UnityEngine;

public class AchievementsManager : SingletonBehaviour<AchievementsManager> {

  /// <summary>
  /// Specifies how the achievement's progress should be incremented.
  /// </summary>
  public enum AchievementProgressType {
    /// <summary>
    /// Instantly sets the progress to 1.
    /// </summary>
    Atomic,
    /// <summary>
    /// Adds the supplied progress to the current progress value.
    /// </summary>
    Increment,
    /// <summary>
    /// Sets the supplied progress value as the achievement's current progress.
    /// </summary>
    Absolute
  }

  /// <summary>
  /// One catalog achievement plus the player's local progress; it counts as cleared once
  /// localProgress reaches incremental, so Incremental is the progress threshold.
  /// </summary>
  public class Achievement {

    public enum Categories {
      Misc,
      RideCount,
      BullRideCount,
      FullCardSet,
      Campaign,
      BoosterPack,
      Consumables
    }

    private int order = 0;
    private string id = "?";
    private string title = "?";
    private int points = 0;
    private string description = string.Empty;
    private Categories category = Categories.Misc;
    private int incremental = 1;
    /// <summary>
    /// Progress milestones of this size show a toast before the achievement clears, e.g. 5 gives
    /// toasts at 5, 10, 15.
    /// </summary>
    private int notifyInterval = 1;
    private string group = null;
    private uint prizeMoney = 0;

    private int localProgress = 0;
    /// <summary>
    /// Replaced by SetGroupMembers; in LoadFromPlayFab every member of one group receives the same
    /// list instance, so it is shared rather than copied per achievement.
    /// </summary>
    private List<Achievement> groupMembers = new List<Achievement>();

    public Achievement(int order, string id, string title, int points, string description,
        Categories category, int incremental, int notifyInterval, uint prizeMoney, string group) {
      this.order = order;
      this.id = id;
      this.title = title;
      this.points = points;
      this.description = description;
      this.category = category;
      this.incremental = incremental;
      this.notifyInterval = notifyInterval;
      this.prizeMoney = prizeMoney;
      this.group = group;
      this.localProgress = 0;
    }

    public int Order {
      get { return order; }
    }

    public string ID {
      get { return id; }
    }

    public string Title {
      get { return title; }
    }

    public int Points {
      get { return points; }
    }

    public string Description {
      get { return description; }
    }

    public Categories Category {
      get { return category; }
    }

    public int Incremental {
      get { return incremental; }
    }

    public int NotifyInterval {
      get { return notifyInterval; }
    }

    public string Group {
      get { return group; }
    }

    public uint PrizeMoney {
      get { return prizeMoney; }
    }

    public int LocalProgress {
      get { return localProgress; }
      set { localProgress = value; }
    }

    public bool IsCleared {
      get { return localProgress >= incremental; }
    }

    /// <summary>
    /// A group with only one member counts as ungrouped, so ReportProgress always shows its
    /// milestone toasts.
    /// </summary>
    public bool IsPartOfGroup {
      get { return groupMembers.Count > 1; }
    }

    /// <summary>
    /// True for an uncleared member whose immediate predecessor in Order is cleared, or which is
    /// first in its group. With thresholds 1, 10, 50, 100 and progress 12, only the 50 member
    /// returns true. Achievements not found in their own member list (no group) return false.
    /// </summary>
    public bool IsLatestLockedInGroup {
      get {
        if (IsCleared) { return false; }
        int index = groupMembers.FindIndex((a) => { return a == this; });
        if (index < 0) { return false; }
        if (index > 0) {
          Achievement prev = groupMembers[index - 1];
          if (!prev.IsCleared) {
            return false;
          }
        }
        return true;
      }
    }

    /// <summary>
    /// Mirror of IsLatestLockedInGroup: a cleared member whose next member is still locked, or the
    /// last member of the group.
    /// </summary>
    public bool IsLatestClearedInGroup {
      get {
        if (!IsCleared) { return false; }
        int index = groupMembers.FindIndex((a) => { return a == this; });
        if (index < 0) { return false; }
        if (index < groupMembers.Count - 1) {
          Achievement next = groupMembers[index + 1];
          if (next.IsCleared) {
            return false;
          }
        }
        return true;
      }
    }

    /// <summary>
    /// Sorts the passed list in place; because the list is shared, each call re-sorts the same list
    /// for all members.
    /// </summary>
    public void SetGroupMembers(List<Achievement> groupMembers) {
      this.groupMembers = groupMembers;
      this.groupMembers.Sort((a, b) => {
        return a.order.CompareTo(b.order);
      });
    }

  }

  public LogObject LogObj = new LogObject(new Color(0f, 0.5f, 0f), "Achievements");

  /// <summary>
  /// Prefix for the asset-bundle sprite names and the fallback sprite in GetSprite.
  /// </summary>
  public static readonly string UIBasePath = "UI/Buckles/";
  public static readonly string ContentStorageIconBasePath = "Icons/Buckles/";

  /// <summary>
  /// hasFetchedData stops sends until stored progress is read; isFetchingData stops overlapping
  /// loads; isSendingProgressData and queuedSendRequest allow one running send and one waiting
  /// send.
  /// </summary>
  private bool hasFetchedData = false;
  private bool isFetchingData = false;
  private bool isSendingProgressData = false;
  private bool queuedSendRequest = false;

  private string playFabCatalog = "Achievements";
  private float updateIntervalSeconds = 20f;

  private List<Achievement> achievements = new List<Achievement>();

  public bool HasFetchedData {
    get { return hasFetchedData; }
  }

  public List<Achievement> Achievements {
    get { return achievements; }
  }

  protected override void Init() {
    base.Init();
    // Keeps this manager alive across scene loads.
    DontDestroyOnLoad(gameObject);

    StartCoroutine(WaitForPlayFab());
  }

  /// <summary>
  /// Polls every frame; when a load has ended without success, isFetchingData is false again, so
  /// the next frame starts a retry.
  /// </summary>
  public IEnumerator WaitForPlayFab() {
    // Wait for PlayFab catalog to be fetched
    while (!hasFetchedData) {
      if (!isFetchingData) {
        StartCoroutine(LoadFromPlayFab());
      }
      yield return null;
    }
  }

  private IEnumerator LoadFromPlayFab() {
    isFetchingData = true;

    LogObj.Log("Fetching Achievements");

    // Emptied first so a retry after a failed load does not duplicate entries.
    achievements.Clear();

    bool fetchFailed = false;
    // Achievements with no Group are still added but never linked, keeping their empty member
    // list.
    yield return PlayFabDataManager.Instance.EnsureCatalog((items) => {
      Dictionary<string, List<Achievement>> groups = new Dictionary<string, List<Achievement>>();
      for (int i = 0; i < items.Count; ++i) {
        Achievement achievement = ParseAchievementData(items[i]);
        if (achievement != null) {
          achievements.Add(achievement);
          if (achievement.Group == null) { continue; }
          if (!groups.ContainsKey(achievement.Group)) {
            groups.Add(achievement.Group, new List<Achievement>());
          }
          groups[achievement.Group].Add(achievement);
        }
      }
      foreach (KeyValuePair<string, List<Achievement>> pair in groups) {
        for (int i = 0; i < pair.Value.Count; ++i) {
          pair.Value[i].SetGroupMembers(pair.Value);
        }
      }

    }, playFabCatalog, (e) => { fetchFailed = true; });
    
    // Sorting by Order here also fixes the order of targets in ReportProgress.
    achievements.Sort((a, b) => {
      return a.Order.CompareTo(b.Order);
    });

    // The progress tracked will be sent later when update requested.
    yield return PlayFabDataManager.Instance.FetchUserDataValue(
      new string[] { PlayFabDataManager.USERDATAKEY_ACHIEVEMENTPROGRESS },
      (result) => {
        string dataValue = null;
        // A missing progress key only logs a warning; fetchFailed stays false, so the load still
        // succeeds with all progress at zero.
        if (result.TryGetValue(PlayFabDataManager.USERDATAKEY_ACHIEVEMENTPROGRESS, out dataValue)) {
          JSONObject achievementProgress = new JSONObject(dataValue);
          ReadFromAchievementProgress(achievementProgress);
        } else {
          LogObj.LogWarning("Failed to find achievement progress value from user data value response");
        }
      },
      (e) => {
        LogObj.LogError("Error fetching user achievement progress data: ({0}) {1}", e.Error, e.ErrorMessage);
        fetchFailed = true;
      });       

    // Cleared before the failure check so WaitForPlayFab can start a retry.
    isFetchingData = false;
    if (fetchFailed) { yield break; }
    hasFetchedData = true;
  }

  /// <summary>
  /// Requests made while one send is queued return at once: the queued send builds its JSON after
  /// waiting, so it already includes their changes.
  /// </summary>
  private IEnumerator SendProgressData() {
    if (!hasFetchedData) {
      // Progress not yet read from the server would be sent as zeros.
      yield break;
    }

    if (queuedSendRequest) {
      // Another one queued, discard.
      yield break;
    }

    if (isSendingProgressData) {
      queuedSendRequest = true;
      LogObj.Log("Another send request is in progress, queueing another.");
      while (isSendingProgressData) { yield return null; }
      queuedSendRequest = false;
    }

    LogObj.Log("Sending achievement progress data update");

    isSendingProgressData = true;
    // Snapshot of every achievement's progress taken now, after any wait.
    JSONObject progress = ConstructAchievementProgress();

    // An error only logs; the flag below is still cleared, so later sends are not blocked.
    yield return PlayFabDataManager.Instance.SetUserDataValue<string>(
      PlayFabDataManager.USERDATAKEY_ACHIEVEMENTPROGRESS, progress.ToString(),
      UserDataPermission.Public,
      (e) => {
        LogObj.LogError("Failed to update progress data: ({0}) {1}", e.Error, e.ErrorMessage);
      });

    LogObj.Log("Sent: {0}", progress.ToString());

    isSendingProgressData = false;

    LogObj.Log("Sent updated user progress data");
  }

  private void ShowAwardMessage(Achievement achievement) {
    GenericToastManager.Instance.ShowToast("Buckle Unlocked!",
      achievement.Title, GetSprite(achievement));
  }

  /// <summary>
  /// Toast text is progress over threshold, e.g. "7/10".
  /// </summary>
  private void ShowNotifyIntervalMessage(Achievement achievement) {
    GenericToastManager.Instance.ShowToast(achievement.Title,
      string.Format("{0}/{1}", achievement.LocalProgress, achievement.Incremental),
      GetSprite(achievement));
  }

  private IEnumerator AwardAchievementCoroutine(Achievement achievement) {
    LogObj.Log("Granting user reward for '{0}'", achievement.ID);

    ShowAwardMessage(achievement);

    // Both cloud-script calls are started without waiting in between; the loop below ends once a
    // callback sets waiting to false.
    bool waiting = true;

    // Add prize money value
    var addMoneyRequest = new ExecuteCloudScriptRequest {
      FunctionName = "addPrizeMoney",
      FunctionParameter = new { PrizeMoney = achievement.PrizeMoney },
      GeneratePlayStreamEvent = true,
    };
    PlayFabClientAPI.ExecuteCloudScript(addMoneyRequest, (result) => {
      // The function result is reserialized to JSON; a "PM" field in it is delivered to the wallet
      // as PM currency.
      JSONObject results = new JSONObject(PlayFab.Json.JsonWrapper.SerializeObject(result.FunctionResult));
      if (results.HasField("PM")) {
        Dictionary<string, int> vcs = new Dictionary<string, int>();
        vcs.Add("PM", (int)results["PM"].numericValue);
        WalletManager.Instance.DeliverVirtualCurrency(vcs);
      }
      waiting = false;
      Debug.LogFormat("Granted {0} prize money as achievement reward", achievement.PrizeMoney);
    }, (error) => {
      waiting = false;
      Debug.LogErrorFormat("Failed to add achievement prize money: {0}", error.ErrorMessage);
    });

    // Update Achievements Leaderboard
    waiting = true;
    // GetScoreSum runs after ReportProgress has already raised this achievement's progress, so its
    // points are included.
    var updateStatRequest = new ExecuteCloudScriptRequest {
      FunctionName = "reportGamePoints",
      FunctionParameter = new { Score = GetScoreSum() },
    };
    PlayFabClientAPI.ExecuteCloudScript(updateStatRequest, (result) => {
      LogObj.Log("Updated achievements game points on PlayFab");
      waiting = false;
    }, (error) => {
      LogObj.LogError("Failed to update achievements game points: ({0}) {1}", error.Error, error.ErrorMessage);
      waiting = false;
    });
    while (waiting) { yield return null; }

    LogObj.Log("Successfully awarded achievement");
  }

  /// <summary>
  /// Items lacking ItemClass, CustomData or Bundle return null and never enter the achievements
  /// list.
  /// </summary>
  private Achievement ParseAchievementData(CatalogItem item) {
    if (item == null) { return null; }
    if (item.ItemClass == null) { return null; }
    if (item.CustomData == null) { return null; }
    if (item.Bundle == null) { return null; }

    // CustomData is read as JSON; any field it lacks keeps the default set below.
    JSONObject data = new JSONObject(item.CustomData);

    // Set defaults
    int order = 0;
    int points = 0;
    Achievement.Categories category = Achievement.Categories.Misc;
    int incremental = 1;
    int notifyInterval = 1;
    uint prizeMoney = 0;
    string group = null;

    // Parse
    data.GetField(ref order, "Order");
    data.GetField(ref points, "Points");
    data.GetField(ref incremental, "Incremental");
    data.GetField(ref notifyInterval, "NotifyInterval");

    if (data.HasField("Group")) {
      group = data["Group"].stringValue;
    }

    // Get money bundled with achievement (granted upon acquisition)
    if (item.Bundle != null && item.Bundle.BundledVirtualCurrencies != null) {
      // TryGetValue leaves prizeMoney at 0 when the bundle has no "PM" currency.
      item.Bundle.BundledVirtualCurrencies.TryGetValue("PM", out prizeMoney);
    }

    // Retrieve category from item class name, if any
    try {
      // Spaces are removed and case is ignored, so "Bull Ride Count" parses as BullRideCount.
      // IsDefined rejects numeric strings such as "42", which Enum.Parse accepts as values outside
      // the enum.
      Achievement.Categories parsedCategory = (Achievement.Categories)System.Enum.Parse(typeof(Achievement.Categories), item.ItemClass.Replace(" ", string.Empty), true);
      if (System.Enum.IsDefined(typeof(Achievement.Categories), parsedCategory)) { category = parsedCategory; }
    } catch (System.ArgumentException) {
      // An item class that names no category keeps the Misc default.
    }

    return new Achievement(order,
      item.ItemId, item.DisplayName, points, item.Description, category,
      incremental, notifyInterval, prizeMoney, group);
  }

  /// <summary>
  /// Builds one flat object mapping each achievement ID to its progress, zeros included.
  /// </summary>
  private JSONObject ConstructAchievementProgress() {
    JSONObject data = new JSONObject();
    for (int i = 0; i < achievements.Count; ++i) {
      data.AddField(achievements[i].ID, achievements[i].LocalProgress);
    }
    return data;
  }

  /// <summary>
  /// Looks up "UI/Buckles/Buckle_&lt;ID&gt;" in the asset bundles first, then falls back to the
  /// Resources sprite named "Fallback".
  /// </summary>
  public static Sprite GetSprite(Achievement achievement) {
    string spriteName = UIBasePath + "Buckle_" + achievement.ID;
    Sprite sprite = SingletonBehaviour<AssetBundleManager>.Instance.GetSpriteAsset(spriteName);
    if (sprite != null) { return sprite; }

    sprite = Resources.Load<Sprite>(UIBasePath + "Fallback");
    Debug.LogWarningFormat("Couldn't find achievement sprite resource: {0}", spriteName);
    return sprite;
  }

  /// <summary>
  /// E.g. ID ride_10 gives "Icons/Buckles/Buckle_ride_10.png".
  /// </summary>
  public static string GetIconContentKey(Achievement achievement) {
    return ContentStorageIconBasePath + "Buckle_" + achievement.ID + ".png";
  }

  /// <summary>
  /// IDs absent from the stored JSON keep their current progress; stored keys with no matching
  /// achievement are ignored.
  /// </summary>
  private void ReadFromAchievementProgress(JSONObject progressData) {
    for (int i = 0; i < achievements.Count; ++i) {
      int progressValue = 0;
      if (progressData.GetField(ref progressValue, achievements[i].ID)) {
        achievements[i].LocalProgress = progressValue;
      }
    }
  }

  private void AwardAchievement(Achievement achievement) {
    StartCoroutine(AwardAchievementCoroutine(achievement));
  }

  public int GetScoreSum() {
    int sum = 0;
    for (int i = 0; i < achievements.Count; ++i) {
      if (achievements[i].IsCleared) {
        sum += achievements[i].Points;
      }
    }
    return sum;
  }

  public int GetScoreMax() {
    int max = 0;
    for (int i = 0; i < achievements.Count; ++i) {
      max += achievements[i].Points;
    }
    return max;
  }

  /// <summary>
  /// Atomic sets progress to 1, so it clears only achievements whose Incremental is 1 or less.
  /// </summary>
  public void ReportProgressAtomic(string achievementId) {
    ReportProgress(achievementId, AchievementProgressType.Atomic);
  }

  public void ReportProgressIncrement(string achievementId, int incrementDelta) {
    ReportProgress(achievementId, AchievementProgressType.Increment, incrementDelta);
  }

  public void ReportProgressAbsolute(string achievementId, int value) {
    ReportProgress(achievementId, AchievementProgressType.Absolute, value);
  }
  
  /// <summary>
  /// The string can name one achievement, a group, or both. All matched achievements share one
  /// progress value built from the highest current progress. E.g. Increment 1 on "ride" with every
  /// member at 9 sets all to 10, clearing a member whose Incremental is 10.
  /// </summary>
  public void ReportProgress(string achievementId, AchievementProgressType type, int value = 0) {
    LogObj.Log("Reporting progress: id/group '{0}', type {1}, value {2}", achievementId, type, value);

    // Figure out which achievements are associated with the supplied ID or group
    List<Achievement> targets = new List<Achievement>();

    Achievement exact = achievements.Find((a) => { return a.ID == achievementId; });
    if (exact != null) {
      // There is an exact achievement for ID
      targets.Add(exact);
    }
    // And there may be a group with the same ID
    targets.AddRange(achievements.FindAll((a) => { return !string.IsNullOrEmpty(a.Group) && a.Group == achievementId;} ));

    bool changed = false;
    // Set after a target clears, so the next target in Order does not show a milestone toast right
    // after the award toast.
    bool waitNotify = false;

    // Get the latest progress from achievements in the group
    int latestProgress = 0;
    // Targets start from the highest stored progress so group members that drifted apart are
    // brought back together.
    for (int i = 0; i < targets.Count; ++i) {
      latestProgress = Mathf.Max(latestProgress, targets[i].LocalProgress);
    }

    // Determine new progress value
    int newProgress;
    switch (type) {
    case AchievementProgressType.Atomic: {
      newProgress = 1; // = 1
      break;
    }
    case AchievementProgressType.Increment: {
      newProgress = latestProgress + value; // += value
      break;
    }
    case AchievementProgressType.Absolute: {
      newProgress = value; // = value
      break;
    }
    default: {
      newProgress = 1;
      break;
    }
    }

    // Iterate and update the progresses
    for (int i = 0; i < targets.Count; ++i) {

      Achievement achievement = targets[i];
      int newAchievementProgress = newProgress;

      LogObj.Log("Setting achievement id '{0}' of group '{1}' from {2} -> {3}", achievement.ID, achievement.Group, achievement.LocalProgress, newAchievementProgress);
      
      bool preWasClear = achievement.IsCleared;
      int preAchievementProgress = achievement.LocalProgress;

      // Adjust the progress on the target achievement
      if (preAchievementProgress != newAchievementProgress) {
        changed = true;
        achievement.LocalProgress = newAchievementProgress;

        if (achievement.IsCleared && !preWasClear) {
          AwardAchievement(achievement);
        } else if (!achievement.IsCleared) {
          // Counts how many whole intervals each value holds; with NotifyInterval 5, going from 9
          // to 11 moves from 1 to 2 and shows a toast.
          int preNotifyInterval = Mathf.FloorToInt(preAchievementProgress / (float)achievement.NotifyInterval);
          int curNotifyInterval = Mathf.FloorToInt(newAchievementProgress / (float)achievement.NotifyInterval);
          if (curNotifyInterval > preNotifyInterval) {
            // && binds tighter than ||: ungrouped achievements always notify, while grouped ones
            // notify only when they are the next locked goal and the previous target did not just
            // clear.
            if (!achievement.IsPartOfGroup || !waitNotify && achievement.IsLatestLockedInGroup) {
              // Only notify for latest goal
              ShowNotifyIntervalMessage(achievement);
            }
          }
        }
      }

      // Reset on every target, so it only affects the target that comes right after the one that
      // cleared.
      waitNotify = achievement.IsCleared && !preWasClear;
    }

    if (changed) {
		// Clear buckles_all when it is the only locked achievement left
		int clear = 0;
		bool hasAll = false;
		// Counts locked achievements, stopping at two, since only the case of exactly one matters.
		for (int i = 0; i < achievements.Count; ++i) {
			if (!achievements[i].IsCleared) {
				if(achievements[i].ID == AchievementDefinitions.buckles_all)
				{
					hasAll = true;
				}
				clear++;
				if(clear > 1){
					break;
				}
			}
		}
		if (clear == 1 && hasAll) {
			// The nested call clears buckles_all and sends progress itself, so this call returns
			// without sending a second time.
			ReportProgressAtomic(AchievementDefinitions.buckles_all);
			return;
		}
		StartCoroutine(SendProgressData());
    } else {
      LogObj.Log("No achievement progresses changed, so no update is sent to PlayFab.");
    }

    // An unmatched ID changes nothing, so nothing was sent; only this error is logged.
    if (targets.Count == 0) {
      LogObj.LogError("No achievement found matching id/group '{0}' (provided progress type {1} value {2})", achievementId, type, value);
    }
  }

}
