/*
 * Loads the "cardpack_store" items and sells them for the "PM" virtual currency. Start launches
 * GetShopData, which hides the content behind a loading overlay, waits for PlayFab login and for
 * StoreItemDataManager, then fetches the store and binds each item to the CardPackShopElement with
 * the same ID. Each element's buy press comes back to OnBuyPress, which sends a purchase request
 * while the overlay is shown. On success it plays sounds and asks BoosterOpener to look for new
 * packs; an insufficient-funds error opens a panel that offers the in-app purchase screen.
 */
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Collections;
using System.Collections.Generic;
using IxroNix;
using static IxroNix.UtilityTG;
using UnityEngine;
using UnityEngine.UI;

public class CardShopPanel : BasePanelUI
{
    public List<CardPackShopElement> cardOptionButtons;
    public GameObject content;
    public GameObject successPanel;
    public Text successText;
    public Button successButton;
    public GameObject insufficientFundsPanel;
    public Button insufficientFundsYesButton;
    public Button insufficientFundsNoButton;

    LogObject LogObj = new LogObject(Color.blue, "CardShopPanel");

    void Start()
    {
        StartCoroutine(GetShopData());

        //Success Panel
        successPanel.SetActive(false);
        successButton.onClick.AddListener(StopShowingSuccesPanel);

        //Insufficient Funds
        insufficientFundsYesButton.onClick.AddListener(OpenIAPPanel);
        insufficientFundsYesButton.onClick.AddListener(CloseInsufficientFundsPanel);
        insufficientFundsNoButton.onClick.AddListener(CloseInsufficientFundsPanel);
        insufficientFundsPanel.SetActive(false);
    }

    void CloseInsufficientFundsPanel()
    {
        insufficientFundsPanel.SetActive(false);
    }

    void ShowInsufficientFundsPanel()
    {
        insufficientFundsPanel.SetActive(true);
    }

    void OpenIAPPanel()
    {
        IAPPanel.currentIAPPanel.SwitchState(IAPPanel.ShopPanelState.IAP);
    }
    IEnumerator GetShopData()
    {
        content.SetActive(false);

        LogObj.Log("Waiting for PlayFabManager");
        bool waiting = true;
        // The loop below holds the coroutine until the overlay reports through this callback that
        // it has been shown.
        SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Show("Processing", delegate
        {
            waiting = false;
        });
        while (waiting)
            yield return null;

        // Yielding any object Unity does not treat specially resumes the coroutine on the next
        // frame.
        yield return 1;

        yield return SingletonBehaviour<PlayFabManager>.Instance.WaitForLogin();

        LogObj.Log("Waiting for StoreItemDataManager");
        while (SingletonBehaviour<StoreItemDataManager>.Instance.WaitingForPlayfab())
        {
            yield return 1;
        }

        LogObj.Log("Waiting for GetStoreItems");
        var cardItemsRequest = new GetStoreItemsRequest()
        {
            CatalogVersion = "Main",
            StoreId = "cardpack_store"
        };

        // On failure the content stays hidden and only the overlay is removed.
        PlayFabClientAPI.GetStoreItems(cardItemsRequest, result =>
        {
            List<StoreItem> cardStoreItems = result.Store;
            ProcessStoreItems(cardStoreItems);
            content.SetActive(true);
            SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Hide();
            LogObj.Log("We got " + cardStoreItems.Count + " store items");
        }, (error) => {
            SingletonBehaviour<PlayFabManager>.Instance.HandleError(error);
            LogObj.Log("CardShopPanel error: " + error.HttpCode + " status " + error.ErrorMessage);
            SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Hide();
        });
    }

    void ProcessStoreItems(List<StoreItem> storeItems)
    {
        // A null or empty list returns before any button gets its buy callback.
        if (storeItems == null || storeItems.Count <= 0)
            return;

        // The callback is assigned before the ID check, so every button gets it even when no store
        // item shares its storeItemID; only the first matching item is applied.
        for (int i = 0; i < cardOptionButtons.Count; i++)
        {
            cardOptionButtons[i].OnBuyPress = OnBuyPress;

            for (int j = 0; j < storeItems.Count; j++)
            {
                if (cardOptionButtons[i].storeItemID == storeItems[j].ItemId)
                {
                    cardOptionButtons[i].SetData(storeItems[j]);
                    break;
                }
            }
        }
    }

    void OnBuyPress(CardPackShopElement shopElement)
    {
        var request = new PurchaseItemRequest();
        request.CatalogVersion = "Main";
        uint cost = 0;
        shopElement.item.VirtualCurrencyPrices.TryGetValue("PM", out cost);
        // The price sent is whatever the element's item lists under "PM", or 0 if it has none,
        // cast from uint to int.
        request.Price = (int)cost;
        request.VirtualCurrency = "PM";
        request.ItemId = shopElement.item.ItemId;
        request.StoreId = "cardpack_store";

        LogObj.Log("PurchaseRequest! " + shopElement.item.ItemId);

        SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Show("Processing", () =>
        {
            // The purchase is only sent once the overlay's shown callback fires.
            PlayFabClientAPI.PurchaseItem(request,
            (result) =>
            {
                ShowSuccessfullTransaction(shopElement.titleText.text);
                BoosterOpener.activeOpener.TryCheckForBoosterpacks();
                SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Hide();
            },
            (error) =>
            {
                SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Hide();
                SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.CrowdNegative);
                // Only InsufficientFunds gets a visible response; any other error is just logged
                // after the sound.
                if (error.Error == PlayFabErrorCode.InsufficientFunds)
                {
                    ShowInsufficientFundsPanel();
                }
                else
                {
                    LogObj.LogError(error.HttpCode + " status " + error.ErrorMessage + " log ");
                }
            });
        });
    }

    void ShowSuccessfullTransaction(string name)
    {
        // Plays the cheer effect followed by the success UI sound.
        SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.Effect.Wham_Cheer);
        SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.AffirmSuccess);
    }

    void StopShowingSuccesPanel()
    {
        successPanel.SetActive(false);
    }
}
