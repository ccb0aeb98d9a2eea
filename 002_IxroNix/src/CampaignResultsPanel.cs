/*
 * Drives the end-of-ride results screen for a campaign stage and the retry flow offered from it.
 * ShowResults starts PresentScoreProcess, a coroutine that resets every panel and fades the score
 * page in. It then ticks the rider, bull and final score clocks, switches to a scoreboard that
 * scrolls to the player, and waits for reward granting that ran alongside before showing a reward
 * popup. OnRideSuccess or OnRideFail must store the ride's scores before ShowResults runs, because
 * the coroutine reads those fields. Retry opens a popup with three paths: a retry card, a rewarded
 * ad, or prize money spent through a cloud script, where an insufficient-funds answer opens a
 * second panel of store purchases rebuilt whenever the IAP manager rebuilds its item list. The
 * Continue button works in two stages through the shared atScoreboard flag.
 */
using System.Collections;
using System.Collections.Generic;
using IxroNix;
using UnityEngine;
using UnityEngine.Events;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UI = UnityEngine.UI;

public class CampaignResultsPanel : MonoBehaviour
{
	[SerializeField]
	[Header("Panels")]
	UICanvasGroupAlphaFader staticBG;
	[SerializeField]
	CampaignBackgroundUI headerFooterBars;
	[SerializeField]
	CampaignBackgroundUI scoreDynamicBG;
	[SerializeField]
	UICanvasGroupAlphaFader scoreTop;
	[SerializeField]
	UICanvasGroupAlphaFader scoreBottom;
	[SerializeField]
	UICanvasGroupAlphaFader scoreBottomHider;
	[SerializeField]
	UICanvasGroupAlphaFader scoreboardHolder;
	[SerializeField]
	UICanvasGroupAlphaFader rewardPopupBG;
	[SerializeField]
	UICanvasGroupAlphaFader rewardPopupControls;
	[SerializeField]
	CampaignScoreSummaryUI scoreSummary;
	[SerializeField]
	RectTransform scoreContentRoot;
	[SerializeField]
	UI.LayoutElement infoMessageElement;
	[SerializeField]
	RectTransform scoreboardScrollView;
	[SerializeField]
	GameObject rewardPopupObject;
	[SerializeField]
	RectTransform rewardPopupContents;
	[SerializeField]
	RectTransform rewardPopupItemHolder;

	[Header("Buttons")]
	[SerializeField]
	UI.Button retryButton;
	[SerializeField]
	UI.Button continueButton;
	[SerializeField]
	UI.Button quitButton;
	[SerializeField]
	UI.Button rewardPopupCloseButton;
	[SerializeField]
	GameObject facebookShareButtonContainer;
	[SerializeField]
	UI.Button facebookShareButton;

	[Header("Clocks")]
	[SerializeField]
	ClockUI riderScoreClock;
	[SerializeField]
	ClockUI bullScoreClock;
	[SerializeField]
	ClockUI finalScoreClock;

	[Header("Animation")]
	[SerializeField]
	float clockTickTime;
	[SerializeField]
	float contentHolderOpenTime;
	[SerializeField]
	float contentHolderTargetHeight;
	[SerializeField]
	Easing.Mode contentHolderEasingMode;
	[SerializeField]
	float infoElementHeight;
	[SerializeField]
	float infoElementOpenTime;
	[SerializeField]
	Easing.Mode infoElementEasingMode;
	/// <summary>
	/// Height of the spacer objects placed both above and below the scoreboard entries;
	/// ScrollToEntry adds it to the row offset so the scroll target matches the laid-out position.
	/// </summary>
	[SerializeField]
	float topPadding;
	/// <summary>
	/// Passed negated as the scroll tween's time argument, and also used as seconds (plus 0.25) to
	/// wait after each scoreboard scroll in PresentScoreProcess.
	/// </summary>
	[SerializeField]
	float scoreboardScrollSpeed;
	[SerializeField]
	Easing.Mode scoreboardScrollEasing;
	[SerializeField]
	float waitBeforeRewardControlsShow;
	[SerializeField]
	float waitBeforeShowingRewards;
	[SerializeField]
	float delayBetweenShowingRewardItems;
	[SerializeField]
	AnimatedElementUI buttonsContainerAnim;
	[SerializeField]
	AnimatedElementUI headerContainerAnim;

	[SerializeField]
	[Header("Retry Panel")]
	CanvasGroup retryPopup;
	[SerializeField]
	UI.Button retryPanelBackButton;
	[SerializeField]
	RectTransform retryUseCardRect;
	[SerializeField]
	RectTransform retryWatchAdRect;
	[SerializeField]
	RectTransform retryBuyRect;
	[SerializeField]
	UI.Button retryUseCardButton;
	[SerializeField]
	UI.Button retryWatchAdButton;
	[SerializeField]
	UI.Button retryBuyButton;
	[SerializeField]
	UI.Text retryBuyCostText;
	[SerializeField]
	float retryFadeTime;
	[SerializeField]
	Easing.Mode retryFadeEasing;
	[SerializeField]
	float retryItemShowTime;
	[SerializeField]
	Easing.Mode retryItemShowEasingIn;
	[SerializeField]
	Easing.Mode retryItemShowEasingOut;
	[SerializeField]
	float retryItemShowTimeOffset;
	[SerializeField]
	GameObject retryUseCardDisabledOverlay;
	[SerializeField]
	UI.Text retryUseCardDisabledOverlayText;
	[SerializeField]
	GameObject retryWatchAdDisabledOverlay;
	[SerializeField]
	UI.Text retryWatchAdDisabledOverlayText;
	[SerializeField]
	CanvasGroup retryIAPPanelGroup;
	[SerializeField]
	UI.Button retryIAPBackButton;
	[SerializeField]
	RectTransform retryIAPItemRoot;
	[SerializeField]
	IAPSelectable retryIAPItemPrefab;
	[SerializeField]
	float retryIAPShowTime;
	[SerializeField]
	Easing.Mode retryIAPShowEasing;
	[SerializeField]
	float retryIAPItemShowTime;
	[SerializeField]
	float retryIAPItemShowTimeOffset;
	[SerializeField]
	Easing.Mode retryIAPItemEasingIn;
	[SerializeField]
	Easing.Mode retryIAPItemEasingOut;
	[SerializeField]
	WalletText retryCurrentPrizeMoneyText;

	[Header("Other")]
	[SerializeField]
	UI.Text infoText;
	[SerializeField]
	UI.Text headerText;
	[SerializeField]
	UI.Text headerSubText;
	[SerializeField]
	UI.Text scoreboardText;
	[SerializeField]
	ScoreEntryUI scoreEntryPrefab;
	[SerializeField]
	ResultRewardItem rewardItemPrefab;
	/// <summary>
	/// Handle of the running PresentScoreProcess, kept so ShowResults can stop an earlier run
	/// before starting a new one; null when none is tracked.
	/// </summary>
	IEnumerator presentationCoroutine;
	/// <summary>
	/// Scores from the latest ride, written by OnRideSuccess or OnRideFail and read when the
	/// presentation ticks the clocks and computes the final score.
	/// </summary>
	float riderScore;
	float bullScore;
	/// <summary>
	/// False while the score page is shown; the first Continue press sets it, and a press while it
	/// is true ends the session. ResetState clears it for each presentation.
	/// </summary>
	bool atScoreboard;

	/// <summary>
	/// Rank sound picked from the player's scoreboard index in PresentScoreProcess and played when
	/// the scoreboard scrolls to the player.
	/// </summary>
	AudioManager.UI soundEffect;
	/// <summary>
	/// Entries created by PopulateInitialScores in scoreboard order; ChangeScoresToCurrent and the
	/// hide effect address them by the same positions.
	/// </summary>
	List<ScoreEntryUI> scoreboardEntries = new List<ScoreEntryUI>();
	/// <summary>
	/// Store items currently shown in the retry IAP panel, rebuilt by OnIAPUpdated and scaled in
	/// and out by the show and hide coroutines.
	/// </summary>
	List<IAPSelectable> iapItems = new List<IAPSelectable>();

	/// <summary>
	/// The tournament's active session cast with as, so it is null when that session is not a
	/// CampaignStage; callers dereference it directly, which is why ShowResults checks
	/// IsCampaignStage first.
	/// </summary>
	CampaignStage activeStage
	{
		get
		{
			return SingletonBehaviour<TournamentManager>.Instance.ActiveSession as CampaignStage;
		}
	}

	#region Lifecycle
	/// <summary>
	/// Wires every button once and subscribes to the IAP and ad managers, so the retry panels stay
	/// current even while hidden. The ad listener enables the watch-ad button when one or more
	/// views are available, and otherwise disables it behind an overlay with a wait message.
	/// </summary>
	void Start()
	{
		retryButton.onClick.AddListener(OnRetryButton);
		continueButton.onClick.AddListener(OnContinueButton);
		quitButton.onClick.AddListener(OnQuitButton);
		retryPanelBackButton.onClick.AddListener(OnRetryPanelBackButton);
		retryIAPBackButton.onClick.AddListener(OnRetryIAPBackButton);
		retryUseCardButton.onClick.AddListener(OnRetryUseCardButton);
		retryWatchAdButton.onClick.AddListener(OnRetryWatchAdButton);
		retryBuyButton.onClick.AddListener(OnRetryBuyButton);

		buttonsContainerAnim.Setup();
		headerContainerAnim.Setup();

		SingletonBehaviour<IAPManager>.Instance.AddOnValidItemsBuiltListener(OnIAPUpdated);
		SingletonBehaviour<AdManager>.Instance.AddOnAvailableIAPAdViewsUpdatedListener((int views) =>
		{
			if (views > 0)
			{
				retryWatchAdButton.interactable = true;
				retryWatchAdDisabledOverlay.SetActive(false);
			}
			else
			{
				retryWatchAdButton.interactable = false;
				retryWatchAdDisabledOverlay.SetActive(true);
				retryWatchAdDisabledOverlayText.text = "WATCH AD AGAIN IN A FEW HOURS";
			}
		});
	}

	/// <summary>
	/// Rebuilds the retry IAP panel from the manager's list, keeping only entries that are both
	/// allowed in the store and of STORE type. Old children are destroyed by index without shifting
	/// because Unity's Destroy takes effect at the end of the frame, so childCount does not drop
	/// inside the loop. Each created item reports clicks to OnIAPItemClicked.
	/// </summary>
	void OnIAPUpdated(List<IAPData> obj)
	{
		iapItems.Clear();
		
		// delete existing
		for (int i = 0; i < retryIAPItemRoot.childCount; i++)
			Destroy(retryIAPItemRoot.GetChild(i).gameObject);

		// populate anew
		for (int i = 0; i < obj.Count; i++)
		{
			var data = obj[i];

			if (data.allowedStore == true && data.type == IAPData.IAPType.STORE)
			{
				var createdItem = Instantiate(retryIAPItemPrefab);
				createdItem.transform.SetParent(retryIAPItemRoot);
				// SetParent keeps the world transform by default, which can change local scale, so
				// the scale is reset to the prefab size under the layout root.
				createdItem.transform.localScale = Vector3.one;
				createdItem.SetStats(data);
				createdItem.OnClicked += OnIAPItemClicked;
				iapItems.Add(createdItem);
			}
		}
	}

	/// <summary>
	/// Starts a purchase for a store item once the loading overlay is up. Success and failure
	/// handlers are added to the manager's next-purchase events before Purchase is called, and the
	/// callback given to Purchase routes into the same error path with Unknown as the reason.
	/// </summary>
	void OnIAPItemClicked(IAPSelectable obj)
	{
		Debug.LogFormat("Clicked IAP: {0}", obj.data.playfabID);
		SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.GenericButton);

		if (obj.data.type == IAPData.IAPType.STORE)
		{
			SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Show("Processing", () =>
			{
				SingletonBehaviour<IAPManager>.Instance.OnNextIAP_Success.AddListener(OnIAPItemPurchaseSuccess);
				SingletonBehaviour<IAPManager>.Instance.OnNextIAP_Fail.AddListener(OnIAPItemPurchaseError);
				SingletonBehaviour<IAPManager>.Instance.Purchase(obj.data, () =>
				{
					OnIAPItemPurchaseError(PurchaseFailureReason.Unknown);
				});
			});
		}
	}

	/// <summary>
	/// Second stage of a purchase: the receipt is validated through PlayFab while the overlay shows
	/// a new message. On validation the wallet is reloaded from PlayFab and, after the overlay
	/// hides, the IAP panel closes so the player is back at the retry options; on failure only the
	/// overlay is hidden and an error prompt shown.
	/// </summary>
	void OnIAPItemPurchaseSuccess(IAPData data, PurchaseEventArgs e)
	{
		Debug.LogFormat("Successfully purchased IAP item {0}", data.playfabID);

		SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.SetText("Verifying purchase");

		SingletonBehaviour<IAPManager>.Instance.ValidatePurchaseForPlayFab(data, e.purchasedProduct, () =>
		{
			Debug.Log("Succesfully validated purchase");

			SingletonBehaviour<WalletManager>.Instance.TryLoadDataFromPlayfab();

			SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Hide(() =>
			{
				StartCoroutine(HideRetryIAPOptions());
			});
		}, () =>
		{
			SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Hide();
			SimpleSingletonBehaviour<UIPrompt>.Instance.ShowGeneric("Error", "There was an error validating your purchase. Please restart the app or contact support.");
		});
	}

	/// <summary>
	/// Hides the overlay for every failure reason, but only reasons other than UserCancelled show
	/// the error prompt; a cancel only logs.
	/// </summary>
	void OnIAPItemPurchaseError(PurchaseFailureReason reason)
	{
		SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Hide();

		if (reason != PurchaseFailureReason.UserCancelled)
		{
			Debug.LogErrorFormat("Error purchasing IAP: {0} (Unknown might mean that the system is not initialized or the item is not for sale).", reason);
			SimpleSingletonBehaviour<UIPrompt>.Instance.ShowGeneric("Error", "There was an error purchasing Prize Money (no real money has been drawn). Please try again or contact support.");
		}
		else
			Debug.Log("User cancelled purchase");
	}
	#endregion

	#region Stage Logic
	/// <summary>
	/// Puts every score-page panel into its starting state: running fades are stopped first so they
	/// cannot overwrite the alphas set here, then panels are made transparent and inactive, clocks
	/// zeroed and atScoreboard cleared. The bottom hider is set opaque because the presentation
	/// later reveals the bottom panel by fading the hider out.
	/// </summary>
	public void ResetState()
	{
		staticBG.StopFade();
		scoreTop.StopFade();
		scoreBottom.StopFade();
		scoreboardHolder.StopFade();

		staticBG.Group.alpha = 0f;
		scoreTop.Group.alpha = 0f;
		scoreBottom.Group.alpha = 0f;
		scoreBottomHider.Group.alpha = 1f;
		scoreboardHolder.Group.alpha = 0f;

		retryPopup.gameObject.SetActive(false);
		staticBG.gameObject.SetActive(false);
		scoreDynamicBG.gameObject.SetActive(false);
		scoreTop.gameObject.SetActive(false);
		scoreBottom.gameObject.SetActive(false);
		scoreboardHolder.gameObject.SetActive(false);

		headerFooterBars.SetActiveInstant(false);

		riderScoreClock.SetValue(0f);
		bullScoreClock.SetValue(0f);
		finalScoreClock.SetValue(0f);

		atScoreboard = false;
	}

	/// <summary>
	/// Builds the scoreboard as it stood before this round: a spacer, one entry per scoreboard row,
	/// and another spacer. For Progress 2 it shows PreviousScoreboardData with round index 1; for
	/// Progress 0 there is no earlier board, so current data is used with index 0. Each entry is
	/// flagged as the player's when its name matches, gets a one-based rank, and is marked
	/// thresholded when its index is below the threshold position for that round.
	/// </summary>
	public void PopulateInitialScores()
	{
		// delete current entries
		for(int i = 0; i < scoreContentRoot.childCount; i++)
		{
			Destroy(scoreContentRoot.GetChild(i).gameObject);
		}

		scoreboardEntries.Clear();
		
		// add padding top
		var paddingTopObject = new GameObject("PaddingTop");
		var paddingTopLayoutElement = paddingTopObject.AddComponent<UI.LayoutElement>();
		paddingTopLayoutElement.preferredHeight = topPadding;
		paddingTopObject.transform.SetParent(scoreContentRoot);
		paddingTopObject.transform.localScale = Vector3.one;

		// populate
		var scoreboardData = activeStage.Progress > 0 ? activeStage.PreviousScoreboardData : activeStage.ScoreboardData;
		// Clamped at zero so the first round does not pass -1 as the round index.
		var progress = Mathf.Max(0, activeStage.Progress - 1);

		for (int i = 0; i < scoreboardData.Count; i++)
		{
			var createdObject = Instantiate(scoreEntryPrefab);
			createdObject.transform.SetParent(scoreContentRoot);
			createdObject.transform.localScale = Vector3.one;
			createdObject.SetData(
				scoreboardData[i], 
				progress,
				scoreboardData[i].Name.Equals(activeStage.PlayerScoreboardEntry.Name),
				i + 1,
				i < activeStage.GetScoreboardThresholdPosition(progress)
			);
			scoreboardEntries.Add(createdObject);
		}

		// padding bottom
		var paddingBottomObject = new GameObject("PaddingBottom");
		var paddingBottomLayoutElement = paddingBottomObject.AddComponent<UI.LayoutElement>();
		paddingBottomLayoutElement.preferredHeight = topPadding;
		paddingBottomObject.transform.SetParent(scoreContentRoot);
		paddingBottomObject.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Rewrites the existing entries in place with the current scoreboard and round; the loop
	/// indexes scoreboardEntries by the positions of ScoreboardData, so both lists must line up row
	/// for row. At the boss round every row but the last is thresholded; otherwise rows above the
	/// threshold position for the current progress are.
	/// </summary>
	public void ChangeScoresToCurrent()
	{
		var scoreboardData = activeStage.ScoreboardData;
		var playerPosition = activeStage.GetPlayerPosInScoreboard();

		for (int i = 0; i < scoreboardData.Count; i++)
		{
			var isThresholded = activeStage.IsAtBoss() ? i < scoreboardData.Count - 1 : i < activeStage.GetScoreboardThresholdPosition(activeStage.Progress);
			scoreboardEntries[i].SetData(
				scoreboardData[i],
				activeStage.Progress,
				scoreboardData[i].Name.Equals(activeStage.PlayerScoreboardEntry.Name),
				i + 1,
				isThresholded
			);
		}
	}

	/// <summary>
	/// Restarts the presentation, stopping any earlier run before a fresh PresentScoreProcess
	/// starts. If the active session is not a campaign stage, activeStage would be null, so the
	/// session is completed instead.
	/// </summary>
	public void ShowResults()
	{
		if (SingletonBehaviour<TournamentManager>.Instance.IsCampaignStage)
		{
			DisposePresentationCoroutine();

			presentationCoroutine = PresentScoreProcess();
			StartCoroutine(presentationCoroutine);
		}
		else
		{
			Debug.LogError("Attempting to show campaign results panel but active session is not a campaign stage, force quitting tournament.");
			SingletonBehaviour<TournamentManager>.Instance.OnSessionCompleted();
		}
	}

	/// <summary>
	/// Scrolls to the player's row in either the previous or the current scoreboard, matched by
	/// name. When the name is not found FindIndex gives -1, and ScrollToEntry's clamp turns that
	/// into the top of the list.
	/// </summary>
	public void ScrollToPlayer(bool lastProgress = false)
	{
		ScrollToEntry((lastProgress ? activeStage.PreviousScoreboardData : activeStage.ScoreboardData).FindIndex(a => a.Name.Equals(activeStage.PlayerScoreboardEntry.Name)));
	}

	/// <summary>
	/// Computes the content offset that centres row pos in the scroll view and tweens the content
	/// root there. With entry height 100, spacing 10, topPadding 20, view height 400 and pos 5: 5 ×
	/// 110 + 20 − 200 + 50 = 420. The result is clamped between zero and content height minus view
	/// height, so early rows stop at the top and late rows at the bottom.
	/// </summary>
	public void ScrollToEntry(int pos)
	{
		// Entry height comes from the prefab's layout element and spacing from the content root's
		// vertical layout group, so both components must be present.
		var scoreHeight = scoreEntryPrefab.GetComponent<UI.LayoutElement>().preferredHeight;
		var padding = scoreContentRoot.GetComponent<UI.VerticalLayoutGroup>().spacing;
		var clipHeight = scoreboardScrollView.sizeDelta.y;
		var maxHeight = scoreContentRoot.sizeDelta.y;

		var toScroll = pos * (scoreHeight + padding) + topPadding - clipHeight * 0.5f + scoreHeight * 0.5f;
		toScroll = Mathf.Clamp(toScroll, 0f, maxHeight - clipHeight);

		TweenTG.Tween(scoreContentRoot, RectTransformVector2.AnchoredPosition, Axis2.Y,
			scoreContentRoot.anchoredPosition.y, toScroll, -scoreboardScrollSpeed, scoreboardScrollEasing);
	}

	/// <summary>
	/// Runs each entry's hide effect forward to hide or backward to restore; the presentation wraps
	/// ChangeScoresToCurrent in these so the data swap happens while rows are hidden.
	/// </summary>
	public void TriggerAllScoresHideEffect(bool forward)
	{
		for (int i = 0; i < scoreboardEntries.Count; i++)
		{
			scoreboardEntries[i].DoHideEffect(forward);
		}
	}

	public void OnRideSuccess(float riderScore, float bullScore)
	{
		this.riderScore = riderScore;
		this.bullScore = bullScore;
	}

	/// <summary>
	/// A failed ride scores nothing for the rider; the time argument is not used here.
	/// </summary>
	public void OnRideFail(float time, float bullScore)
	{
		this.riderScore = 0f;
		this.bullScore = bullScore;
	}
	#endregion

	#region Presentation Coroutines
	/// <summary>
	/// Stops the tracked presentation if there is one and forgets it, so ShowResults never leaves
	/// two presentations running.
	/// </summary>
	void DisposePresentationCoroutine()
	{
		if (presentationCoroutine != null)
		{
			StopCoroutine(presentationCoroutine);
			presentationCoroutine = null;
		}
	}

	/// <summary>
	/// Plays the whole results sequence, where each stage waits on the previous panel's fade or
	/// tween before the next begins, so the waits below set the order the player sees. Reward
	/// granting and the retry-cost lookup start early, finish in the background, and their results
	/// are used later.
	/// </summary>
	IEnumerator PresentScoreProcess()
	{
		ResetState();

		// ensure wallet manager is up
		SingletonBehaviour<WalletManager>.AssertInstance();
		// Placeholder until the title-data lookup answers; the cost is shown with thousands
		// grouping, e.g. 2500 as 2,500 in an English culture, and anything that does not parse as
		// an int shows <ERROR>.
		retryBuyCostText.text = "<LOADING>";

		// query title data for cost and display it
		SingletonBehaviour<PlayFabManager>.Instance.GetTitleData("DefaultRetryCost", 
			(s) =>
			{
				int num;
				if (int.TryParse(s, out num))
				{
					retryBuyCostText.text = num.ToString("N0");
				}
				else
					retryBuyCostText.text = "<ERROR>";
			},
			(e) =>
			{
				retryBuyCostText.text = "<ERROR>";
			});

		// determine if win
		var wonRound = activeStage.PlayerScoreboardEntry.WonRound(activeStage.Progress);

		// A lost round shows a final score of zero even though the rider and bull clocks still
		// tick their stored values.
		var finalScore = wonRound ? riderScore + bullScore : 0f;

		// setup ui. percentage bar shown should be one based on previous control pos. transitions will run when players are stored in right places
		staticBG.gameObject.SetActive(true);
		scoreTop.gameObject.SetActive(true);
		scoreBottom.gameObject.SetActive(true);
		scoreBottomHider.gameObject.SetActive(true);
		scoreboardHolder.gameObject.SetActive(true);
		rewardPopupObject.SetActive(false);

		// bind shareable score
		facebookShareButtonContainer.SetActive(wonRound && SingletonBehaviour<FacebookManager>.Instance.IsLoggedIn);
		// Listeners are cleared first so repeated presentations do not stack share handlers; the
		// share container is only visible for a win with a Facebook login.
		facebookShareButton.onClick.RemoveAllListeners();
		if (wonRound)
		{
			// The share handler fetches the share picture's URL from PlayFab content, then prompts
			// a link share with the score and bull name; a fetch error hides the overlay, shows a
			// prompt and passes the error to PlayFabManager.
			facebookShareButton.onClick.AddListener(() =>
			{
				Debug.LogFormat("Attempting to share ride success on Facebook (score: {0}, bull: {1})", finalScore, activeStage.selectedBull.name);

				SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Show("Preparing data", () =>
				{
					SingletonBehaviour<PlayFabManager>.Instance.GetContentDownloadUrl("Icons/DefaultSharePic.png", true,
						(url) =>
						{
							SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Hide();

							// then share shareable post link
							SingletonBehaviour<FacebookManager>.Instance.PromptToShareLink(
								FacebookManager.GetAppPageLink(),
								string.Format("8 To Glory: {0} at {1}!", finalScore, activeStage.selectedBull.name),
								string.Format("I just got a score of {0} riding against {1}! Try beat my score on 8 To Glory!", finalScore, activeStage.selectedBull.name),
								url
							);
						},
						(e) =>
						{
							SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Hide();

							SimpleSingletonBehaviour<UIPrompt>.Instance.ShowGeneric("Error", "Unable to post to Facebook at this time. If this error persists, please contact the developers.", () =>
							{

							});

							// also query play fab for details
							SingletonBehaviour<PlayFabManager>.Instance.HandleError(e);
						});

				});
			});
		}

		// The board first shows the previous round and scrolls to where the player stood then; the
		// switch to current results happens after the score page.
		PopulateInitialScores();
		ScrollToPlayer(lastProgress: true);

		// determine sound to play for this position
		var position = activeStage.ScoreboardData.FindIndex(a => a.Name.Equals(activeStage.PlayerScoreboardEntry.Name));
		if(position > 6)
		{
			soundEffect = AudioManager.UI.HiScoreRankBad;
		}
		else if(position < 4)
		{
			soundEffect = AudioManager.UI.HiScoreRankTop;
		}
		else
		{
			soundEffect = AudioManager.UI.HiScoreRankMid;
		}

		// Buttons stay hidden and locked until the clocks finish ticking; Quit is only shown when
		// the stage allows quitting.
		buttonsContainerAnim.Transform.gameObject.SetActive(false);
		headerContainerAnim.Transform.gameObject.SetActive(false);

		retryButton.interactable = false;
		continueButton.interactable = false;
		quitButton.interactable = false;
		facebookShareButton.interactable = false;
		quitButton.gameObject.SetActive(activeStage.CanQuit());

		// populate score page
		headerText.text = activeStage.name.ToUpperInvariant();
		// The sub-header shows rounds one-based, e.g. Progress 0 as ROUND 1, and reads FINAL at
		// the boss instead.
		headerSubText.text = activeStage.IsAtBoss() ? "RESULTS <color=#E11E26>FINAL</color>" : string.Format("RESULTS <color=#E11E26>ROUND {0}</color>", activeStage.Progress + 1);

		var scores = new List<float>();
		scores.AddRange(activeStage.PlayerScoreboardEntry.TotalScores);

		// Four labels for the summary, the last one being FINAL.
		var labels = new List<string>();
		for(int i = 0; i < 4; i++)
		{
			if(i == 3)
			{
				labels.Add("FINAL");
			}
			else
			{
				labels.Add(string.Format("ROUND {0}", i));
			}
		}

		scoreSummary.Set(scores, labels, activeStage.Progress);

		// award ticket / money
		var hasFinishedGranting = false;
		var grantedRewards = false;
		var moneyGranted = 0;
		List<CampaignStage.RewardItemData> grantedItems = null;
		StartCoroutine(activeStage.CheckAndGrantRewards(activeStage.Progress, (granted, items, money) =>
		{
			hasFinishedGranting = true;
			grantedRewards = granted;
			moneyGranted = money;
			grantedItems = items;
		}));

		// begin hiding bg
		staticBG.FadeIn(saveTargetAlpha: true);

		// wait until bg is hidden
		while (staticBG.IsFading)
			yield return null;

		// begin showing score page
		headerFooterBars.SetActive(true);
		// Header text starts once the top bar has finished tweening, before the whole bar
		// transition ends.
		while (headerFooterBars.IsTopTweening)
			yield return null;

		// boot up score text
		headerContainerAnim.Transform.gameObject.SetActive(true);
		headerContainerAnim.StartTween(true);

		// wait for transition to finish
		while (headerFooterBars.IsTweening)
			yield return null;
		// The dynamic background opens after the bars; its top and bottom halves gate the
		// score-top fade and the bottom reveal in turn.
		scoreDynamicBG.SetActive(true);

		// fire score panels open
		while (scoreDynamicBG.IsTopTweening)
			yield return null;
		scoreTop.FadeIn(saveTargetAlpha: true);

		// play transition
		while (scoreDynamicBG.IsBtmTweening)
			yield return null;
		// The bottom panel is made opaque at once and uncovered by fading its hider out.
		scoreBottom.Group.alpha = 1f;
		scoreBottomHider.FadeOut(saveTargetAlpha: true);

		while (scoreTop.IsFading)
			yield return null;
		yield return new WaitForRealSeconds(0.4f);

		// tick both scores
		SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.HiScoreCount);
		StartCoroutine(TickClock(riderScoreClock, riderScore, clockTickTime));
		yield return new WaitForRealSeconds(clockTickTime * 0.5f);

		SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.HiScoreCount);
		StartCoroutine(TickClock(bullScoreClock, bullScore, clockTickTime));
		yield return new WaitForRealSeconds(clockTickTime * 0.5f);

		SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.HiScoreCount);
		StartCoroutine(TickClock(finalScoreClock, finalScore, clockTickTime));
		yield return new WaitForRealSeconds(clockTickTime);

		// allow for retry / continue, play buttons
		buttonsContainerAnim.Transform.gameObject.SetActive(true);
		// Buttons are unlocked only after their container tween completes.
		yield return new WaitForTween(buttonsContainerAnim.StartTween(true));

		SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.HiScoreResult);

		retryButton.interactable = true;
		continueButton.interactable = true;
		quitButton.interactable = true;
		facebookShareButton.interactable = true;

		// show summaries
		scoreSummary.Reveal();

		// wait for continue
		var timeStarted = Time.unscaledTime;

		yield return new WaitForExpression(() => !atScoreboard);

		// lock continue and share button to prevent button overkill errors
		continueButton.interactable = false;
		facebookShareButton.interactable = false;

		// fade old score page out
		scoreTop.FadeOut(saveTargetAlpha: true);
		scoreBottom.FadeOut(saveTargetAlpha: true);

		// The dynamic background closes only after both score halves have faded out.
		while (scoreTop.IsFading || scoreBottom.IsFading)
			yield return null;
		scoreDynamicBG.SetActive(false);

		while (scoreDynamicBG.IsTweening)
			yield return null;

		// switch to scoreboard
		scoreboardHolder.FadeIn(saveTargetAlpha: true);
		while (scoreboardHolder.IsFading)
			yield return null;

		// From the second round on, rows are hidden, the view scrolls to the player's current
		// position, and after the scroll wait the rows are rewritten with current results and
		// restored. In the first round the board already holds current data, so it only scrolls.
		if (activeStage.Progress > 0)
		{
			TriggerAllScoresHideEffect(forward: true);
			yield return new WaitForRealSeconds(0.25f);
			// change display to new results
			ScrollToPlayer();
			SingletonBehaviour<AudioManager>.Instance.PlayPiece(soundEffect);
			yield return new WaitForRealSeconds(scoreboardScrollSpeed + 0.25f);
			ChangeScoresToCurrent();

			// trigger scores to restore
			TriggerAllScoresHideEffect(forward: false);
		}
		else
		{
			SingletonBehaviour<AudioManager>.Instance.PlayPiece(soundEffect);
			ScrollToPlayer();
			yield return new WaitForRealSeconds(scoreboardScrollSpeed + 0.25f);
		}

		// ensure we finished granting stuff
		if (!hasFinishedGranting)
		{
			Debug.Log("Still waiting to finish item granting procedure");
			var waitingForOverlay = true;

			SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Show("Processing", () => { waitingForOverlay = false; });
			while (waitingForOverlay || !hasFinishedGranting) yield return null;

			waitingForOverlay = true;
			SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Hide(() => { waitingForOverlay = false; });
			while (waitingForOverlay) yield return null;
		}

		// display rewards
		if (grantedRewards)
		{
			yield return new WaitForRealSeconds(waitBeforeShowingRewards);

			rewardPopupObject.SetActive(true);
			rewardPopupControls.Group.alpha = 0f;
			rewardPopupBG.FadeIn(saveTargetAlpha: false);
			yield return new WaitForRealSeconds(0.5f);

			// delete popup content
			for (int i = 0; i < rewardPopupItemHolder.childCount; i++)
				Destroy(rewardPopupItemHolder.GetChild(i).gameObject);

			// pop up items
			var totalItems = 1 + (grantedItems == null ? 0 : grantedItems.Count);
			var rewardItemsCreated = new List<ResultRewardItem>();

			var moneyItem = Instantiate(rewardItemPrefab);
			moneyItem.transform.SetParent(rewardPopupItemHolder);
			moneyItem.SetAsPrizeMoney(moneyGranted);

			StartCoroutine(moneyItem.MoveIntoPosition(0, totalItems));
			rewardItemsCreated.Add(moneyItem);

			if (grantedItems != null)
			{
				for (int i = 0; i < grantedItems.Count; i++)
				{
					yield return new WaitForRealSeconds(delayBetweenShowingRewardItems);

					var newItem = Instantiate(rewardItemPrefab);
					newItem.transform.SetParent(rewardPopupItemHolder);
					newItem.SetData(grantedItems[i].itemClass, grantedItems[i].displayName, grantedItems[i].description, grantedItems[i].customData);
					StartCoroutine(newItem.MoveIntoPosition(i + 1, totalItems));

					rewardItemsCreated.Add(newItem);
				}
			}

			// wait for input
			yield return new WaitForRealSeconds(waitBeforeRewardControlsShow);

			rewardPopupControls.FadeIn(saveTargetAlpha: true);
			rewardPopupCloseButton.interactable = true;

			// The close listener only clears this local flag; all listeners are removed after the
			// press so later popups start with none.
			var waitingForInput = true;
			rewardPopupCloseButton.onClick.AddListener(() =>
			{
				SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.GenericButton);
				waitingForInput = false;
			});

			while (waitingForInput) yield return null;

			// return
			rewardPopupCloseButton.onClick.RemoveAllListeners();

			// Items animate out while the controls and background fade, and the popup object is
			// deactivated after the background's fade time.
			for (int i = 0; i < rewardItemsCreated.Count; i++)
				StartCoroutine(rewardItemsCreated[i].MoveOut());

			rewardPopupCloseButton.interactable = false;
			rewardPopupControls.FadeOut(saveTargetAlpha: true);
			rewardPopupBG.FadeOut(saveTargetAlpha: true);
			yield return new WaitForRealSeconds(rewardPopupBG.FadeTime);

			rewardPopupObject.SetActive(false);
		}
		else
		{
			Debug.Log("No items granted");
		}

		// cycle back to initial screen
		retryButton.interactable = true;
		facebookShareButton.interactable = true;
		continueButton.interactable = activeStage.CanContinue(activeStage.Progress);
		quitButton.interactable = activeStage.CanQuit();

		// Clears the handle of this finished run.
		DisposePresentationCoroutine();
	}

	/// <summary>
	/// Eases the info element's preferred height from its current value to infoElementHeight over
	/// infoElementOpenTime of unscaled time. The loop breaks once t reaches 1 without interpolating
	/// at exactly 1, so the target height is set afterwards.
	/// </summary>
	IEnumerator ShowInfoMessage(string text)
	{
		infoText.text = text;

		var curHeight = infoMessageElement.preferredHeight;
		var t = 0f;

		while (true)
		{
			infoMessageElement.preferredHeight = EasingUtility.Interpolate(curHeight, infoElementHeight, t, infoElementEasingMode);

			t += Time.unscaledDeltaTime / infoElementOpenTime;
			if (t >= 1f)
				break;

			yield return null;
		}

		infoMessageElement.preferredHeight = infoElementHeight;
	}

	/// <summary>
	/// Counts a clock from zero up to val, clamped to 0..max, in about tickTime seconds of unscaled
	/// time: with val 80 and tickTime 2 it adds 40 per second. A value of zero skips the loop. The
	/// loop exits before showing the step that passed val, so the exact value is set last with
	/// transitions switched off.
	/// </summary>
	IEnumerator TickClock(ClockUI clock, float val, float tickTime, float max = 100f)
	{
		clock.UseTransitions = true;

		val = Mathf.Clamp(val, 0f, max);

		var curVal = 0f;

		while (curVal < val)
		{
			clock.SetValue(curVal);
			yield return null;

			curVal += val / tickTime * Time.unscaledDeltaTime;
		}

		clock.UseTransitions = false;
		clock.SetValue(val);
	}

	/// <summary>
	/// Opens the retry popup with its options at zero scale. The use-card option is enabled only
	/// when a retry card is held. The back button stays locked until the popup has faded in and the
	/// three options have popped in one after another, retryItemShowTimeOffset apart.
	/// </summary>
	IEnumerator ShowRetryOptions()
	{
		retryPopup.gameObject.SetActive(true);
		retryPopup.alpha = 0f;
		retryPopup.interactable = true;

		retryUseCardRect.localScale = Vector3.zero;
		retryWatchAdRect.localScale = Vector3.zero;
		retryBuyRect.localScale = Vector3.zero;

		retryPopup.blocksRaycasts = true;
		// The IAP sub-panel is hidden each time so the popup opens on the three options.
		retryIAPPanelGroup.alpha = 0f;
		retryIAPPanelGroup.gameObject.SetActive(false);
		
		// Refreshes the shown prize money from the wallet each time the popup opens.
		retryCurrentPrizeMoneyText.OnPrizeMoneyChanged(SingletonBehaviour<WalletManager>.Instance.UserPrizeMoney);

		if (SingletonBehaviour<CardsConsumablesManager>.Instance.GotRetryCard())
		{
			retryUseCardButton.interactable = true;
			retryUseCardDisabledOverlay.SetActive(false);
		}
		else
		{
			retryUseCardButton.interactable = false;
			retryUseCardDisabledOverlay.SetActive(true);
			retryUseCardDisabledOverlayText.text = "NO CARDS LEFT";
		}

		retryBuyButton.interactable = true;

		retryPanelBackButton.interactable = false;

		yield return new WaitForTween(TweenTG.TweenTo(retryPopup, 1f, -retryFadeTime, retryFadeEasing));

		TweenTG.TweenTo(retryUseCardRect, TransformVector3.Scale, Vector3.one, -retryItemShowTime, retryItemShowEasingIn);
		yield return new WaitForRealSeconds(retryItemShowTimeOffset);

		TweenTG.TweenTo(retryWatchAdRect, TransformVector3.Scale, Vector3.one, -retryItemShowTime, retryItemShowEasingIn);
		yield return new WaitForRealSeconds(retryItemShowTimeOffset);

		TweenTG.TweenTo(retryBuyRect, TransformVector3.Scale, Vector3.one, -retryItemShowTime, retryItemShowEasingIn);
		yield return new WaitForRealSeconds(retryItemShowTime);

		retryPanelBackButton.interactable = true;
	}

	/// <summary>
	/// Raycasts and the back button are turned off first so the popup ignores input while closing;
	/// all three options shrink together, then the popup fades and is deactivated.
	/// </summary>
	IEnumerator HideRetryOptions()
	{
		retryPopup.blocksRaycasts = false;
		retryPanelBackButton.interactable = false;

		TweenTG.TweenTo(retryBuyRect, TransformVector3.Scale, Vector3.zero, -retryItemShowTime, retryItemShowEasingOut);
		TweenTG.TweenTo(retryWatchAdRect, TransformVector3.Scale, Vector3.zero, -retryItemShowTime, retryItemShowEasingOut);
		TweenTG.TweenTo(retryUseCardRect, TransformVector3.Scale, Vector3.zero, -retryItemShowTime, retryItemShowEasingOut);

		yield return new WaitForRealSeconds(retryItemShowTime);

		yield return new WaitForTween(TweenTG.TweenTo(retryPopup, 0f, -retryFadeTime, retryFadeEasing));

		retryPopup.gameObject.SetActive(false);
	}

	/// <summary>
	/// Same pattern for the IAP panel: items start at zero scale and pop in one by one after the
	/// panel fades in, and back unlocks at the end.
	/// </summary>
	IEnumerator ShowRetryIAPOptions()
	{
		retryIAPPanelGroup.gameObject.SetActive(true);
		retryIAPPanelGroup.alpha = 0f;
		retryIAPPanelGroup.blocksRaycasts = true;
		retryIAPBackButton.interactable = false;

		for (int i = 0; i < iapItems.Count; i++)
		{
			iapItems[i].transform.localScale = Vector3.zero;
		}

		yield return new WaitForTween(TweenTG.TweenTo(retryIAPPanelGroup, 1f, -retryIAPShowTime, retryIAPShowEasing));

		for (int i = 0; i < iapItems.Count; i++)
		{
			TweenTG.TweenTo(iapItems[i].transform, TransformVector3.Scale, Vector3.one, -retryIAPItemShowTime, retryIAPItemEasingIn);
			yield return new WaitForRealSeconds(retryIAPItemShowTimeOffset);
		}

		retryIAPBackButton.interactable = true;
	}

	/// <summary>
	/// Items shrink together while the panel fades out; the panel is deactivated once the fade
	/// tween completes.
	/// </summary>
	IEnumerator HideRetryIAPOptions()
	{
		retryIAPPanelGroup.blocksRaycasts = false;

		retryIAPBackButton.interactable = false;

		for (int i = 0; i < iapItems.Count; i++)
		{
			TweenTG.TweenTo(iapItems[i].transform, TransformVector3.Scale, Vector3.zero, -retryIAPItemShowTime, retryIAPItemEasingOut);
		}

		yield return new WaitForTween(TweenTG.TweenTo(retryIAPPanelGroup, 0f, -retryIAPShowTime, retryIAPShowEasing));

		retryIAPPanelGroup.gameObject.SetActive(false);
	}
	#endregion

	#region Callbacks
	/// <summary>
	/// Shared end of every successful retry path: switches to the riding mix, locks the result
	/// buttons, and restarts the active session behind the loading screen, hiding it again after
	/// the restart call.
	/// </summary>
	void RestartFromRetry()
	{
		SingletonBehaviour<AudioManager>.Instance.SetMix(AudioManager.Mix.GAMEPLAY_RIDING);

		retryButton.interactable = false;
		continueButton.interactable = false;
		quitButton.interactable = false;

		SingletonBehaviour<LoadingScreenUI>.Instance.ShowLoading(true, () =>
		{
			SingletonBehaviour<TournamentManager>.Instance.ActiveSession.RestartSession();
			SingletonBehaviour<LoadingScreenUI>.Instance.ShowLoading(false);
		});
	}

	void OnRetryButton()
	{
		SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.GenericButton);

		StartCoroutine(ShowRetryOptions());
	}

	void OnRetryPanelBackButton()
	{
		SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.GenericButton);

		StartCoroutine(HideRetryOptions());
	}

	void OnRetryIAPBackButton()
	{
		SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.GenericButton);

		StartCoroutine(HideRetryIAPOptions());
	}

	/// <summary>
	/// Buys a retry with prize money through the buyRetry cloud script. A result with a PM field
	/// passes that value to the wallet under the PM key and restarts; a Failure of
	/// InsufficientFunds opens the IAP panel instead; any other failure, or a request error, shows
	/// an error prompt whose title includes the failure value when there is one.
	/// </summary>
	void OnRetryBuyButton()
	{
		SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.GenericButton);

		SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Show("Processing", () =>
		{
			var req = new ExecuteCloudScriptRequest()
			{
				FunctionName = "buyRetry",
				FunctionParameter = new
				{
					newPrize = CloudScriptConstants.RETRY_COST
				},
				GeneratePlayStreamEvent = true
			};

			PlayFabClientAPI.ExecuteCloudScript(req, (result) =>
			{
				// The function result is serialised back to JSON so its fields can be read by
				// name.
				var json = new JSONObject(PlayFab.Json.JsonWrapper.SerializeObject(result.FunctionResult));
				if (json.HasField("PM"))
				{
					var newDict = new Dictionary<string, int>();
					newDict.Add("PM", (int)json["PM"].numericValue);
					SingletonBehaviour<WalletManager>.Instance.DeliverVirtualCurrency(newDict);

					retryPopup.interactable = false;
					SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Hide(() =>
					{
						RestartFromRetry();
					});
				}
				else
				{
					string failureValue = null;
					if(json.GetField(ref failureValue, "Failure") && failureValue == "InsufficientFunds")
					{
						SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Hide();
						Debug.Log("Insufficient money for retry buy");
						StartCoroutine(ShowRetryIAPOptions());
					}
					else
					{
						Debug.LogErrorFormat("Failed to buy retry: {0}", failureValue);
						SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Hide();
						var title = string.IsNullOrEmpty(failureValue) ? "Error" : string.Format("Error ({0})", failureValue);
						SimpleSingletonBehaviour<UIPrompt>.Instance.ShowGeneric(title, "There was an error during processing. Please try again or contact support.");
					}
				}
			}, (e) =>
			{
				SingletonBehaviour<PlayFabManager>.Instance.HandleError(e);
				SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Hide();
				
				SimpleSingletonBehaviour<UIPrompt>.Instance.ShowGeneric("Error", "There was an error during processing. Please try again or contact support.");
			});
		});
	}

	/// <summary>
	/// Popup input is locked while the ad runs; after the overlay hides, a played ad restarts the
	/// ride, otherwise an error prompt appears and input is unlocked again.
	/// </summary>
	void OnRetryWatchAdButton()
	{
		SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.GenericButton);

		retryPopup.interactable = false;

		SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Show("Processing", () =>
		{
			SingletonBehaviour<AdManager>.Instance.PlayIAPAd((didPlayAd) =>
			{
				SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Hide(() =>
				{
					if (didPlayAd)
					{
						RestartFromRetry();
					}
					else
					{
						SimpleSingletonBehaviour<UIPrompt>.Instance.ShowGeneric("Error", "Unable to process Ad. Please try again later.");
						retryPopup.interactable = true;
					}
				});
			});
		});
	}

	/// <summary>
	/// Consumes a retry card; only on success is the popup locked and the ride restarted, while a
	/// failure leaves the popup usable and shows an error.
	/// </summary>
	void OnRetryUseCardButton()
	{
		SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.GenericButton);

		SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Show("Processing", () =>
		{
			SingletonBehaviour<CardsConsumablesManager>.Instance.ConsumeRetryCard(() =>
			{
				retryPopup.interactable = false;
				SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Hide(() =>
				{
					RestartFromRetry();
				});
			}, () =>
			{
				SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Hide();
				SimpleSingletonBehaviour<UIPrompt>.Instance.ShowGeneric("Error", "There was an error during processing. Please try again or contact support.");
			});
		});
	}

	/// <summary>
	/// Two stages: a press on the score page only sets atScoreboard, and a press once it is set
	/// locks all three buttons, restores the riding mix and hands control to the session's
	/// OnSessionDone.
	/// </summary>
	void OnContinueButton()
	{
		SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.GenericButton);

		if (atScoreboard)
		{
			retryButton.interactable = false;
			continueButton.interactable = false;
			quitButton.interactable = false;

			SingletonBehaviour<AudioManager>.Instance.SetMix(AudioManager.Mix.GAMEPLAY_RIDING);
			
			SingletonBehaviour<TournamentManager>.Instance.ActiveSession.OnSessionDone();
		}
		else
			atScoreboard = true;
	}

	/// <summary>
	/// Completes the tournament session and locks the result buttons against further presses.
	/// </summary>
	void OnQuitButton()
	{
		SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.GenericButton);

		SingletonBehaviour<TournamentManager>.Instance.OnSessionCompleted();

		retryButton.interactable = false;
		continueButton.interactable = false;
		quitButton.interactable = false;
	}
	#endregion
}
