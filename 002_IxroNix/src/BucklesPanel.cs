/*
 * Panel with two tabs, buckles (achievements) and reward videos, plus a details overlay for a
 * single buckle. The first SetActive call runs Setup, which wires the tab and back buttons and
 * gives the two detail icons their own material copies. Each time the panel opens or a tab is
 * picked, that view is rebuilt from the manager singletons: old children are destroyed and new
 * prefab items are created. Clicking a buckle fills the overlay from that achievement and fades it
 * in, and the back button fades it out.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using IxroNix;
using UnityEngine;
using UnityEngine.UI;

internal class BucklesPanel : BasePanelUI
{
    /// <summary>
    /// Holds the last chosen tab. It persists across SetActive calls, so reopening the panel shows
    /// the same tab. The field starts at Buckles, the first enum value.
    /// </summary>
    private enum ActiveView
    {
        Buckles,
        Videos,
    }

    [SerializeField] private RectTransform bucklesPanel;
    [SerializeField] private RectTransform videosPanel;

    [SerializeField] private Button bucklesButton;
    [SerializeField] private Text bucklesButtonText;
    [SerializeField] private Button videosButton;
    [SerializeField] private Text videosButtonText;

    [SerializeField] private Sprite buttonActiveSprite;
    [SerializeField] private Sprite buttonIdleSprite;
    [SerializeField] private Color textColorActive;
    [SerializeField] private Color textColorIdle;

    [SerializeField, Header("Buckle")] private BuckleObjectUI buckleObjectPrefab;
    [SerializeField] private RectTransform bucklesRow1;
    [SerializeField] private RectTransform bucklesRow2;
    [SerializeField] private RectTransform totalPointsHolder;
    [SerializeField] private Text totalPointsText;

    [SerializeField, Header("BuckleDetails")] private CanvasGroup detailsCanvasGroup;
    [SerializeField] private Button detailsBackButton;
    [SerializeField] private Image detailsIcon;
    [SerializeField] private GameObject buckleShareButtonObject;
    [SerializeField] private Button buckleShareButton;
    [SerializeField] private Color detailsIconLockedColor;
    [SerializeField] private RectTransform detailsProgressOverlay;
    [SerializeField] private Slider detailsProgressSlider;
    [SerializeField] private Text detailsProgressText;
    [SerializeField] private Text detailsTitleText;
    [SerializeField] private Text detailsSubtitleText;
    [SerializeField] private Text detailsPointsText;
    [SerializeField] private RectTransform detailsPointsClearedBG;
    [SerializeField] private RectTransform detailsPointsLockedBG;
    [SerializeField] private Color detailsPointsDescriptionTextColorLocked;
    [SerializeField] private Color detailsPointsDescriptionTextColorCleared;
    [SerializeField] private Text detailsPointsDescriptionText;
    [SerializeField] private Image detailsMoneyIcon;
    [SerializeField] private Text detailsMoneyText;
    /// <summary>
    /// The same duration and easing are used for both the fade-in and the fade-out of the details
    /// overlay.
    /// </summary>
    [SerializeField] private float detailsAnimTime;
    [SerializeField] private Easing.Mode detailsAnimEasing;

    [SerializeField, Header("Videos")] private RectTransform videoHolder;
    [SerializeField] private VideoDisplayItemUI videoPrefab;

    /// <summary>
    /// The tab text outlines get the opposite color of their text, and the two are swapped whenever
    /// the view changes.
    /// </summary>
    public Outline bucklesTextOutline;
    public Outline videoTextOutline;


    private ActiveView activeView;
    /// <summary>
    /// Setup runs lazily from the first SetActive call. This flag keeps the button listeners from
    /// being added twice.
    /// </summary>
    private bool setupDone;

    private Material detailsIconMaterialInstance;
    private Material detailsMoneyIconMaterialInstance;

    private void Setup()
    {
        setupDone = true;
        this.bucklesButton.onClick.AddListener(delegate
        {
            AudioManager.Instance.PlayPiece(AudioManager.UI.GenericButton);
            this.SetViewToBuckles();
        });
        this.videosButton.onClick.AddListener(delegate
        {
            AudioManager.Instance.PlayPiece(AudioManager.UI.GenericButton);
            this.SetViewToVideos();
        });
        this.detailsBackButton.onClick.AddListener(delegate
        {
            AudioManager.Instance.PlayPiece(AudioManager.UI.GenericButton);
            this.HideBuckleDetails();
        });
        // The copies are assigned back to the images, so later _Grayscale changes affect only
        // these two icons and not other users of the shared material.
        this.detailsIconMaterialInstance = new Material(this.detailsIcon.material);
        this.detailsIcon.material = this.detailsIconMaterialInstance;
        this.detailsMoneyIconMaterialInstance = new Material(this.detailsMoneyIcon.material);
        this.detailsMoneyIcon.material = this.detailsMoneyIconMaterialInstance;
        // The overlay starts hidden and is only shown by ShowBuckleDetailsCoroutine.
        this.detailsCanvasGroup.gameObject.SetActive(false);
    }

    public override void SetActive(bool active)
    {
        if (!setupDone)
        {
            Setup();
        }
        base.SetActive(active);
        // These two lines settle the buttons when the panel is hidden. When it is shown, the
        // SetViewTo call below overrides them.
        this.bucklesButton.interactable = (this.activeView != ActiveView.Buckles);
        this.videosButton.interactable = (this.activeView != ActiveView.Videos);
        if (active)
        {
            // Re-running the current view rebuilds its content each time the panel opens, so
            // totals and progress reflect the managers at that moment.
            switch (this.activeView)
            {
                case ActiveView.Buckles:
                    this.SetViewToBuckles();
                    break;
                case ActiveView.Videos:
                    this.SetViewToVideos();
                    break;
            }
        }
    }

    private void SetViewToBuckles()
    {
        // This sound plays on top of the generic button sound from the click listener. It also
        // plays when SetActive reopens the panel.
        AudioManager.Instance.PlayPiece(AudioManager.UI.RewardItemClick);
        this.activeView = ActiveView.Buckles;
        this.bucklesButton.image.sprite = this.buttonActiveSprite;
        this.bucklesButtonText.color = this.textColorActive;
        this.bucklesTextOutline.effectColor = this.textColorIdle;
        this.videoTextOutline.effectColor = this.textColorActive;
        this.videosButton.image.sprite = this.buttonIdleSprite;
        this.videosButtonText.color = this.textColorIdle;
        this.totalPointsHolder.gameObject.SetActive(true);
        this.RefreshBucklesDisplay();
        this.bucklesPanel.gameObject.SetActive(true);
        this.videosPanel.gameObject.SetActive(false);
        // Returning to the buckles tab always closes an open details overlay without a fade.
        this.detailsCanvasGroup.gameObject.SetActive(false);
        // Both tabs are disabled, and only the videos tab is re-enabled after 0.5 seconds. The
        // buckles tab stays disabled because it is the current one, and switching back is blocked
        // for that half second.
        this.bucklesButton.interactable = false;
        this.videosButton.interactable = false;
        base.StartCoroutine(UtilityTG.DelayedInvoke(0.5f, delegate
        {
            this.videosButton.interactable = true;
        }));
    }

    private void SetViewToVideos()
    {
        AudioManager.Instance.PlayPiece(AudioManager.UI.RewardItemClick);
        this.activeView = ActiveView.Videos;
        this.bucklesButton.image.sprite = this.buttonIdleSprite;
        this.bucklesButtonText.color = this.textColorIdle;
        this.videosButton.image.sprite = this.buttonActiveSprite;
        this.videosButtonText.color = this.textColorActive;
        this.totalPointsHolder.gameObject.SetActive(false);
        this.bucklesTextOutline.effectColor = this.textColorActive;
        this.videoTextOutline.effectColor = this.textColorIdle;
        this.RefreshVideosDisplay();
        this.bucklesPanel.gameObject.SetActive(false);
        this.videosPanel.gameObject.SetActive(true);
        this.bucklesButton.interactable = false;
        this.videosButton.interactable = false;
        base.StartCoroutine(UtilityTG.DelayedInvoke(0.5f, delegate
        {
            this.bucklesButton.interactable = true;
        }));
    }

    private void RefreshVideosDisplay()
    {
        // Destroy is deferred to the end of the frame, so childCount does not shrink during the
        // loop and each index stays valid. The old items remain beside the new ones until then.
        for (int i = 0; i < this.videoHolder.childCount; i++)
        {
            UnityEngine.Object.Destroy(this.videoHolder.GetChild(i).gameObject);
        }
        // One item is created per video entry. An empty collection leaves the holder empty.
        List<RewardVideo> collection = RewardVideoDataManager.Instance.Collection;
        for (int j = 0; j < collection.Count; j++)
        {
            VideoDisplayItemUI videoDisplayItemUI = UnityEngine.Object.Instantiate<VideoDisplayItemUI>(this.videoPrefab);
            // SetParent keeps world transforms by default, so the scale is reset to one to undo
            // any scale picked up from the parent.
            videoDisplayItemUI.transform.SetParent(this.videoHolder);
            videoDisplayItemUI.transform.localScale = Vector3.one;
            videoDisplayItemUI.Setup(collection[j]);
        }
    }

    private void RefreshBucklesDisplay()
    {
        for (int i = 0; i < this.bucklesRow1.childCount; i++)
        {
            UnityEngine.Object.Destroy(this.bucklesRow1.GetChild(i).gameObject);
        }
        for (int j = 0; j < this.bucklesRow2.childCount; j++)
        {
            UnityEngine.Object.Destroy(this.bucklesRow2.GetChild(j).gameObject);
        }
        // Shows the sum over the maximum, e.g. "12/40".
        this.totalPointsText.text = string.Format("{0}/{1}", AchievementsManager.Instance.GetScoreSum(), AchievementsManager.Instance.GetScoreMax());
        List<AchievementsManager.Achievement> achievements = AchievementsManager.Instance.Achievements;
        List<AchievementsManager.Achievement> groupMembers = new List<AchievementsManager.Achievement>();
        AchievementsManager.Achievement achievement = null;
        // Holds the indices already used as members of an earlier group, so they are not placed
        // again on their own.
        List<int> placedIndices = new List<int>();
        int row1Count = 0;
        int row2Count = 0;
        // Walks the achievements in order. An ungrouped one becomes a single buckle. The first
        // achievement of a group pulls in every later one with the same Group string, keeping list
        // order, and all of them go into one row. Each group or single goes to the row with fewer
        // buckles so far, and ties go to row 1. For example, a group of 3 goes to row 1, making
        // the counts 3 and 0. The next two singles both go to row 2, making them 3 and 1, then 3
        // and 2.
        for (int i = 0; i < achievements.Count; i++)
        {
            if (!placedIndices.Contains(i))
            {
                groupMembers.Clear();
                achievement = achievements[i];
                placedIndices.Add(i);
                // A null or empty Group means the achievement stands alone.
                if (!string.IsNullOrEmpty(achievement.Group))
                {
                    groupMembers.Add(achievement);
                    for (int j = i + 1; j < achievements.Count; j++)
                    {
                        if (achievements[j].Group == achievement.Group)
                        {
                            groupMembers.Add(achievements[j]);
                            placedIndices.Add(j);
                        }
                    }
                    RectTransform parent;
                    // A whole group goes into one row and adds its full size to that row's count,
                    // so rows can end up uneven by up to one group's size.
                    if (row1Count <= row2Count)
                    {
                        parent = this.bucklesRow1;
                        row1Count += groupMembers.Count;
                    }
                    else
                    {
                        parent = this.bucklesRow2;
                        row2Count += groupMembers.Count;
                    }
                    for (int k = 0; k < groupMembers.Count; k++)
                    {
                        AchievementsManager.Achievement member = groupMembers[k];
                        // Every member except the last passes true as the third SetData argument.
                        // All group members pass true as the second.
                        bool isLastInGroup = k == groupMembers.Count - 1;
                        bool isLatestCleared = member.IsLatestClearedInGroup;
                        BuckleObjectUI buckleObjectUI = UnityEngine.Object.Instantiate<BuckleObjectUI>(this.buckleObjectPrefab);
                        buckleObjectUI.transform.SetParent(parent);
                        buckleObjectUI.transform.localScale = Vector3.one;
                        buckleObjectUI.SetData(member, true, !isLastInGroup, isLatestCleared);
                        // member is declared inside the loop body, so each listener captures
                        // its own achievement.
                        buckleObjectUI.Clickable.onClick.AddListener(delegate
                        {
                            this.ShowBuckleDetails(member);
                        });
                    }
                }
                else
                {
                    RectTransform parent;
                    if (row1Count <= row2Count)
                    {
                        parent = this.bucklesRow1;
                        row1Count++;
                    }
                    else
                    {
                        parent = this.bucklesRow2;
                        row2Count++;
                    }
                    BuckleObjectUI buckleObjectUI = UnityEngine.Object.Instantiate<BuckleObjectUI>(this.buckleObjectPrefab);
                    buckleObjectUI.transform.SetParent(parent);
                    buckleObjectUI.transform.localScale = Vector3.one;
                    // A standalone buckle passes true as the second argument only when Incremental
                    // is above 1. It always passes false for the last two.
                    buckleObjectUI.SetData(achievement, achievement.Incremental > 1, false, false);
                    // achievement is declared outside the loop and reassigned on each pass.
                    // Capturing it directly would make every listener see its final value, so a
                    // per-iteration copy is captured instead.
                    AchievementsManager.Achievement achievementCopy = achievement;
                    buckleObjectUI.Clickable.onClick.AddListener(delegate
                    {
                        this.ShowBuckleDetails(achievementCopy);
                    });
                }
            }
        }
    }

    /// <summary>
    /// Each branch sets the same group of overlay elements: the progress overlay, grayscale, icon
    /// color, point backgrounds, description text, money text and share button. This keeps nothing
    /// from a previously shown buckle from carrying over.
    /// </summary>
    private void ShowBuckleDetails(AchievementsManager.Achievement data)
    {
        this.detailsIcon.sprite = AchievementsManager.GetSprite(data);
        this.detailsTitleText.text = data.Title.ToUpperInvariant();
        this.detailsSubtitleText.text = data.Description.ToUpperInvariant();
        this.detailsPointsText.text = data.Points.ToString();
        // Old handlers are cleared first so repeated openings do not stack share actions. A locked
        // buckle leaves the button with no handler.
        this.buckleShareButton.onClick.RemoveAllListeners();
        if (data.IsCleared)
        {
            this.detailsProgressOverlay.gameObject.SetActive(false);
            this.detailsIconMaterialInstance.SetFloat("_Grayscale", 0f);
            this.detailsMoneyIconMaterialInstance.SetFloat("_Grayscale", 0f);
            this.detailsIcon.color = Color.white;
            this.detailsPointsLockedBG.gameObject.SetActive(false);
            this.detailsPointsClearedBG.gameObject.SetActive(true);
            this.detailsPointsDescriptionText.color = this.detailsPointsDescriptionTextColorCleared;
            this.detailsPointsDescriptionText.text = "GAME POINTS EARNED";
            // "N0" under en-US gives comma thousands separators and no decimals regardless of
            // device culture, e.g. 25000 becomes "25,000".
            this.detailsMoneyText.text = string.Format("{0}", data.PrizeMoney.ToString("N0", CultureInfo.GetCultureInfo("en-US")));
            this.detailsMoneyText.color = this.detailsPointsDescriptionTextColorCleared;
            // The share button is shown only while the Facebook manager reports a logged-in user.
            this.buckleShareButtonObject.SetActive(SingletonBehaviour<FacebookManager>.Instance.IsLoggedIn);
            this.buckleShareButton.onClick.AddListener(delegate
            {
                // Shows a loading overlay, then in its callback requests a download URL for this
                // buckle's icon content. On success it hides the overlay and opens a share prompt
                // with the app page link, a title and message built from data.Title, and the URL.
                // On failure it hides the overlay, shows an error prompt with an empty callback,
                // and passes the error to PlayFabManager.HandleError.
                SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Show("Preparing data", delegate
                {
                    SingletonBehaviour<PlayFabManager>.Instance.GetContentDownloadUrl(AchievementsManager.GetIconContentKey(data), true, delegate (string url)
                    {
                        SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Hide();
                        SingletonBehaviour<FacebookManager>.Instance.PromptToShareLink(FacebookManager.GetAppPageLink(), string.Format("8 To Glory: '{0}' Buckle", data.Title), string.Format("I earned the '{0}' buckle! Come join the glory!", data.Title), url);
                    }, delegate (PlayFab.PlayFabError e)
                    {
                        SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Hide();
                        SimpleSingletonBehaviour<UIPrompt>.Instance.ShowGeneric("Error", "Unable to post to Facebook at this time. If this error persists, please contact the developers.", delegate
                        {
                        });
                        SingletonBehaviour<PlayFabManager>.Instance.HandleError(e, null);
                    });
                });
            });
        }
        else
        {
            // Only multi-step achievements show progress. A single-step locked buckle shows no
            // overlay.
            if (data.Incremental > 1)
            {
                this.detailsProgressOverlay.gameObject.SetActive(true);
                // The casts make this a float division. For 3 of 10, the slider gets 0.3 and the
                // text reads "3/10".
                this.detailsProgressSlider.value = (float)data.LocalProgress / (float)data.Incremental;
                this.detailsProgressText.text = string.Format("{0}/{1}", data.LocalProgress, data.Incremental);
            }
            else
            {
                this.detailsProgressOverlay.gameObject.SetActive(false);
            }
            // A locked buckle gets full grayscale and the locked tint on its icon. The cleared
            // branch sets 0 and white.
            this.detailsIconMaterialInstance.SetFloat("_Grayscale", 1f);
            this.detailsMoneyIconMaterialInstance.SetFloat("_Grayscale", 1f);
            this.detailsIcon.color = this.detailsIconLockedColor;
            this.detailsPointsLockedBG.gameObject.SetActive(true);
            this.detailsPointsClearedBG.gameObject.SetActive(false);
            this.detailsPointsDescriptionText.color = this.detailsPointsDescriptionTextColorLocked;
            this.detailsPointsDescriptionText.text = "GAME POINTS WORTH";
            this.detailsMoneyText.text = string.Format("{0}", data.PrizeMoney.ToString("N0", CultureInfo.GetCultureInfo("en-US")));
            this.detailsMoneyText.color = this.detailsPointsDescriptionTextColorLocked;
            this.buckleShareButtonObject.SetActive(false);
        }
        // The fade starts only after every field is filled, so the overlay appears with the new
        // content already in place.
        base.StartCoroutine(this.ShowBuckleDetailsCoroutine());
    }

    private void HideBuckleDetails()
    {
        base.StartCoroutine(this.HideBuckleDetailsCoroutine());
    }

    /// <summary>
    /// The overlay is activated at alpha 0, and the back button stays disabled until the fade-in
    /// yield resumes, so a hide cannot start mid-fade.
    /// </summary>
    private IEnumerator ShowBuckleDetailsCoroutine()
    {
        this.detailsCanvasGroup.gameObject.SetActive(true);
        this.detailsCanvasGroup.alpha = 0f;
        this.detailsBackButton.interactable = false;
        yield return new WaitForTween(TweenTG.TweenTo(this.detailsCanvasGroup, 1f, this.detailsAnimTime, this.detailsAnimEasing, null));
        this.detailsBackButton.interactable = true;
        yield break;
    }

    /// <summary>
    /// The overlay is deactivated only after the fade-out. The back button stays non-interactable
    /// until the next show re-enables it.
    /// </summary>
    private IEnumerator HideBuckleDetailsCoroutine()
    {
        this.detailsBackButton.interactable = false;
        yield return new WaitForTween(TweenTG.TweenTo(this.detailsCanvasGroup, 0f, this.detailsAnimTime, this.detailsAnimEasing, null));
        this.detailsCanvasGroup.gameObject.SetActive(false);
        yield break;
    }

    
}
