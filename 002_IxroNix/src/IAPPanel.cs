/*
 * Shows the shop overlay with three tabs (IAP items, cards, redeem) and runs the purchase flows
 * for its IAP items. OnIAPData builds the item rows from the IAP manager's item list. A click
 * either plays a rewarded ad and reports it to a PlayFab cloud script, or starts a store purchase
 * whose outcome comes back through the PurchaseComplete and PurchaseFailed events. The
 * pendingTransaction flag spans the time from a store tap until validation or failure, and a
 * generic loading overlay covers each step. When opened through OpenPanel, the panel hides its top
 * bar and background and closes itself after an ad reward.
 */
using System.Collections.Generic;
using IxroNix;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Purchasing;

using PlayFab;
using PlayFab.ClientModels;

public class IAPPanel : BasePanelUI {

    public enum ShopPanelState
    {
        IAP,
        cards,
        Redeem
    }

    /// <summary>
    /// Set to whichever instance ran Awake last, giving other code a static handle to the shop.
    /// </summary>
    public static IAPPanel currentIAPPanel;

    /// <summary>
    /// Pool of item rows. Element 0 is the template that OnIAPData clones, so the list must hold at
    /// least one row when the pool has to grow.
    /// </summary>
    public List<IAPSelectable> selectables;

    CanvasGroup canvasGroup;

    public GameObject topPanel;
    public Button activeBackButton;
    public Button IAPButton;
    public Button cardButton;
    public Button redeemButton;
    public Outline IAPButtonOutline;
    public Outline cardButtonOutline;
    public Outline redeemButtonOutline;
    public Sprite activeButtonSprite;
    public Sprite idleButtonSprite;

    public GameObject iapPanel;
    public GameObject cardsPanel;
    public BasePanelUI redeemPanel;

    ShopPanelState currentState;
    public GameObject backGround;

    bool pendingTransaction; // a single transaction is in progress
    bool isLoading;
    /// <summary>
    /// True while the panel was opened via OpenPanel. It hides the top panel and background on
    /// show, and lets CloseActiveIAPPanel and an ad reward close the panel.
    /// </summary>
    bool openedManually;

	void Awake () {
        currentIAPPanel = this;
		BackButton.onClick.AddListener(FinishShowPanel);

        canvasGroup = GetComponent<CanvasGroup>();
        // The panel starts hidden. Awake keeps running after the deactivation, so the listeners
        // below are still registered.
        gameObject.SetActive(false);
        activeBackButton.gameObject.SetActive(false);
        activeBackButton.onClick.AddListener(CloseActiveIAPPanel);

        // Registered here so that item data, purchase success and purchase failure reach this
        // panel even while it is hidden.
        SingletonBehaviour<IAPManager>.Instance.AddOnValidItemsBuiltListener(OnIAPData);
        SingletonBehaviour<IAPManager>.Instance.OnPurchased += PurchaseComplete;
        SingletonBehaviour<IAPManager>.Instance.OnPurchaseIFail += PurchaseFailed;

        IAPButton.onClick.AddListener(() => SwitchState(ShopPanelState.IAP));
        cardButton.onClick.AddListener(() => SwitchState(ShopPanelState.cards));
        redeemButton.onClick.AddListener(() => SwitchState(ShopPanelState.Redeem));

        // Cards is the tab shown first.
        SwitchState(ShopPanelState.cards);
	}

    /// <summary>
    /// Always hides the back button, but fades the panel out only when it was opened via OpenPanel,
    /// and then clears that flag.
    /// </summary>
    private void CloseActiveIAPPanel()
    {
        if (openedManually)
        {
            FinishShowPanel();
            openedManually = false;
        }
        activeBackButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Ignored while isLoading is set. Otherwise the selected tab button gets the active sprite,
    /// white text and a black outline, and the others get the idle sprite, black text and a white
    /// outline. Only the matching content object stays active.
    /// </summary>
    public void SwitchState(ShopPanelState newPanelState) {
        if (isLoading) {
            return;
        }

        currentState = newPanelState;

        IAPButton.GetComponent<Image>().sprite = newPanelState == ShopPanelState.IAP ? activeButtonSprite : idleButtonSprite;
        cardButton.GetComponent<Image>().sprite = newPanelState == ShopPanelState.cards ? activeButtonSprite : idleButtonSprite;
        redeemButton.GetComponent<Image>().sprite = newPanelState == ShopPanelState.Redeem ? activeButtonSprite : idleButtonSprite;

        IAPButton.GetComponentInChildren<Text>().color = newPanelState == ShopPanelState.IAP ? Color.white : Color.black;
        cardButton.GetComponentInChildren<Text>().color = newPanelState == ShopPanelState.cards ? Color.white : Color.black;
        redeemButton.GetComponentInChildren<Text>().color = newPanelState == ShopPanelState.Redeem ? Color.white : Color.black;

        // fukken ugly
        redeemButtonOutline.effectColor = newPanelState == ShopPanelState.Redeem ? Color.black : Color.white;
        cardButtonOutline.effectColor = newPanelState == ShopPanelState.cards ? Color.black : Color.white;
        IAPButtonOutline.effectColor = newPanelState == ShopPanelState.IAP ? Color.black : Color.white;

        // hide all then show the selected
        iapPanel.SetActive(newPanelState == ShopPanelState.IAP);
        cardsPanel.SetActive(newPanelState == ShopPanelState.cards);
        redeemPanel.SetActive(newPanelState == ShopPanelState.Redeem);
    }

    /// <summary>
    /// The flag is set before SetActive so that it is already in place whenever StartShowPanel
    /// reads it to hide the top panel and background.
    /// </summary>
    public void OpenPanel(ShopPanelState panelType)
    {
        openedManually = true;
        SetActive(true);
        SwitchState(panelType);
    }

    protected override void OnTweenInBegin ()
    {
        base.OnTweenInBegin();
        StartShowPanel();
    }

    /// <summary>
    /// Fades in over 0.2 seconds, with alpha following the tween value. Input is enabled at once
    /// rather than after the fade.
    /// </summary>
    void StartShowPanel ()
    {
        topPanel.SetActive(!openedManually);
        backGround.SetActive(!openedManually);
        SingletonBehaviour<TweenTGManager>.Instance.StartTween(0.2f, f => { canvasGroup.alpha = f; });
        canvasGroup.blocksRaycasts = true;
        canvasGroup.interactable = true;
    }

    /// <summary>
    /// Starts the fade-out before the base class handles its own tween-out.
    /// </summary>
    protected override void OnTweenOutBegin ()
    {
        FinishShowPanel();
        base.OnTweenOutBegin();
    }

    /// <summary>
    /// Fades out over 0.2 seconds with alpha at 1 - f. Raycasts and interaction are blocked
    /// immediately so no tap lands during the fade. When the tween completes, both the panel state
    /// and the GameObject are deactivated. The step callback fetches the CanvasGroup again if the
    /// field is null.
    /// </summary>
    void FinishShowPanel () {        
        SingletonBehaviour<TweenTGManager>.Instance.StartTween(0.2f, f => {
            if (canvasGroup == null)
                canvasGroup = GetComponent<CanvasGroup>();
            canvasGroup.alpha = 1f - f;
        }, () => {
            SetActive(false);
            gameObject.SetActive(false);
        });
        canvasGroup.blocksRaycasts = false;
        canvasGroup.interactable = false;
    }

    /// <summary>
    /// Makes two passes with the same filter: entries with allowedStore whose type is AD or STORE.
    /// The first pass counts them and resizes the row pool; the second binds rows in order, so
    /// selectableIndex never exceeds the pool size. Example: with 6 entries, 4 qualifying and 2
    /// rows, two clones are added and rows 0 to 3 are bound. The two filters must stay identical,
    /// or the second pass can index past the pool.
    /// </summary>
    void OnIAPData(List<IAPData> dataList) {

        int validIAPCount = 0;
        for (int i = 0; i < dataList.Count; i++) {
            if (dataList[i].allowedStore) {
                if (dataList[i].type == IAPData.IAPType.AD || dataList[i].type == IAPData.IAPType.STORE)
                    validIAPCount++;
            }
        }

        if (selectables.Count < validIAPCount) {
            while (selectables.Count < validIAPCount) {
                // New rows are clones of the first row, placed under the same parent. Passing
                // false keeps the clone's local layout values instead of preserving its world
                // position.
                GameObject selectable = Instantiate(selectables[0].gameObject);
                selectable.transform.SetParent(selectables[0].transform.parent, false);
                selectables.Add(selectable.GetComponent<IAPSelectable>());
            }
        } else if (selectables.Count > validIAPCount) {
            // Excess rows are destroyed from the end, so the indices of the remaining rows stay
            // the same.
            while (selectables.Count > validIAPCount) {
                Destroy(selectables[selectables.Count - 1].gameObject);
                selectables.RemoveAt(selectables.Count - 1);
            }
        }
        
        int selectableIndex = 0;
        for (int i = 0; i < dataList.Count; i++) {
            if (dataList[i].allowedStore) {
                    if (dataList[i].type == IAPData.IAPType.AD || dataList[i].type == IAPData.IAPType.STORE)
                {
                    // Each bound row forwards its clicks to OnClickedSelectable.
                    selectables[selectableIndex].OnClicked = OnClickedSelectable;
                    selectables[selectableIndex].SetStats(dataList[i]);
                    selectableIndex++;
                }
            }
        }
    }

    /// <summary>
    /// For ad items, the overlay is shown, the ad plays in its shown callback, and the overlay is
    /// hidden before the result is handled, so WatchAd can show it again for the reward step. For
    /// store items, a second tap while pendingTransaction is set is dropped. The flag is raised
    /// before the purchase starts and cleared only in PurchaseComplete's callbacks or in
    /// PurchaseFailed. Other item types get only the click sound.
    /// </summary>
    void OnClickedSelectable(IAPSelectable selectable) {
        Debug.LogFormat("Clicked IAP item {0}", selectable.data.playfabID);
        SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.GenericButton);
        if (selectable.data.type == IAPData.IAPType.AD) {
            SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Show("Processing", () => {
                SingletonBehaviour<AdManager>.Instance.PlayIAPAd(didPlayAd => {
                    SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Hide(() => { // ugly callback but seems to work
                        if (didPlayAd) {
                            WatchAd(selectable.data);
                        } else {
                            SimpleSingletonBehaviour<UIPrompt>.Instance.ShowGeneric("Error",
                                "Unable to process Ad. Please try again later.");
                        }
                    });
                });
            });
        } else if (selectable.data.type == IAPData.IAPType.STORE) {
            if (pendingTransaction) {
                return;
            }

            pendingTransaction = true;
            SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Show("Processing", () => {
                SingletonBehaviour<IAPManager>.Instance.Purchase(selectable.data);
            });
        }
    }

    /// <summary>
    /// Ignores purchase events when no purchase was started from this panel. The flag stays set
    /// through PlayFab validation, so this panel starts no second purchase until one of the two
    /// callbacks hides the overlay and clears it. On success the wallet is reloaded from PlayFab.
    /// </summary>
    void PurchaseComplete(IAPData data, PurchaseEventArgs e) {
        if (!pendingTransaction) {
            return;
        }
        
        Debug.LogFormat("Successfully purchased IAP item {0}", data.playfabID);
        SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.SetText("Verifying purchase");
        SingletonBehaviour<IAPManager>.Instance.ValidatePurchaseForPlayFab(data, e.purchasedProduct, () => {
            // Player got the item.
            Debug.LogFormat("Succesfully validated purchase");
            SingletonBehaviour<WalletManager>.Instance.TryLoadDataFromPlayfab();
            SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Hide();
            pendingTransaction = false;
        }, () => {
            // Purchase failed or couldn't be validated. 
            SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Hide();
            SimpleSingletonBehaviour<UIPrompt>.Instance.ShowGeneric("Error", 
                "There was an error validating your purchase. Please restart the app or contact support.");
            pendingTransaction = false;
        });
    }

    /// <summary>
    /// Uses the same guard as PurchaseComplete. A user cancel is only logged, and any other reason
    /// shows an error prompt. In both cases the overlay is hidden and the flag cleared.
    /// </summary>
    void PurchaseFailed(PurchaseFailureReason reason) {
        if (!pendingTransaction) {
            return;
        }
        
        SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Hide();
        if (reason != PurchaseFailureReason.UserCancelled) {
            Debug.LogErrorFormat("Error purchasing IAP: {0} (Unknown might mean that the system is not initialized or the item is not for sale).", reason);
            SimpleSingletonBehaviour<UIPrompt>.Instance.ShowGeneric("Error", 
                "There was an error purchasing Prize Money (no real money has been drawn). Please try again or contact support.");
        } else {
            Debug.Log("User cancelled purchase");
        }
        pendingTransaction = false;
    }

    /// <summary>
    /// Makes sure the player is logged in, then reports the ad view to the reportIAPAdView cloud
    /// script with the item's PlayFab ID. A result with a PM field delivers that amount as PM
    /// currency (cast to int, so 12.0 becomes 12), closes a manually opened panel and plays the
    /// coin sound. A Failure field is only logged. The overlay is hidden on every outcome: result,
    /// API error or failed login.
    /// </summary>
    void WatchAd(IAPData data) {
        SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Show("Processing", () => {
            SingletonBehaviour<PlayFabManager>.Instance.EnsureLogin(() => {
                var request = new ExecuteCloudScriptRequest {
                    FunctionName = "reportIAPAdView",
                    FunctionParameter = new CloudScriptParameter<string>(data.playfabID),
                    GeneratePlayStreamEvent = true
                };
                PlayFabClientAPI.ExecuteCloudScript(request, (ExecuteCloudScriptResult result) => {
                    // FunctionResult is serialized back to JSON text so that JSONObject's field
                    // lookups can read it.
                    var jsonObject = new JSONObject(PlayFab.SimpleJson.SerializeObject(result.FunctionResult));

                    if (jsonObject.HasField("PM")) {
                        var currencyDict = new Dictionary<string, int>();
                        currencyDict.Add("PM", (int)jsonObject["PM"].numericValue);
                        SingletonBehaviour<WalletManager>.Instance.DeliverVirtualCurrency(currencyDict);

                        if (openedManually)
                        {
                            FinishShowPanel();
                            openedManually = false;
                        }

                        SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.Effect.CoinReward);
                    } else if (jsonObject.HasField("Failure")) {
                        Debug.Log(jsonObject["Failure"].stringValue);
                    }
                    SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Hide();
                }, (PlayFabError error) => {
                    SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Hide();
                }, null);
            }, e => {
                SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Hide();
            });
        });
    }
}
