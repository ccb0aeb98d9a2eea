/*
 * Shows a purchase offer for an athlete the player does not own and sends the buy request through
 * AthleteUnlockManager. SetStats has to run before the buy button is pressed, because the click
 * passes the stored stats to TryProcessBuy. While the request is pending, a loading CanvasGroup
 * fades in and blocks input, and the success or failure callback fades it out again. Success
 * notifies OnNotifyStableView, plays a rider or bull sound plus crowd cheer, and hides the panel.
 * An insufficient-funds failure swaps the buy panel for a prompt whose button opens the IAP shop.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StableViewBuyPanel : BasePanelUI
{
    public GameObject BuyPanel;
    public Text buyPrice;
    public Text notPurchasableText;
    public Button buyButton;
    public GameObject insufficientFunds;
    public Button insufficientButton;
    public CanvasGroup loadingPanel;

    public CollectibleCardElementUI cardElement;

    private AthleteEntityData stats;
    private Action<AthleteEntityData, Action, Action, Action> buyProcess;

    public Action OnNotifyStableView;

    void Start()
    {
        buyButton.onClick.AddListener(OnClickedBuyButton);
        insufficientButton.onClick.AddListener(GetMoreFunds);
    }

    void GetMoreFunds()
    {
        // The buy panel is restored before the shop opens, so coming back shows the price again.
        insufficientFunds.gameObject.SetActive(false);
        BuyPanel.SetActive(true);
        IAPPanel.currentIAPPanel.OpenPanel(IAPPanel.ShopPanelState.IAP);
    }

    public void SetStats(AthleteEntityData stats)
    {
        insufficientFunds.SetActive(false);
        this.stats = stats;

        // For an owned athlete the panel is hidden and none of the price setup below runs.
        if (stats.isAthleteOwned())
        {
            SetActive(false);
            return;
        }
        SetActive(true);
        // Resets the loading overlay to invisible and non-blocking in case an earlier purchase
        // left it showing.
        loadingPanel.alpha = 0f;
        loadingPanel.blocksRaycasts = false;
        loadingPanel.interactable = false;
        BuyPanel.SetActive(true);

        // Set PM Buy value
       string text = string.Empty;
        int pmPrice = SingletonBehaviour<AthleteUnlockManager>.Instance.GetStorePMPrice(stats);
        // A price of zero or below hides the buy button and shows the message, and the same text
        // also goes into buyPrice.
        if (pmPrice <= 0)
        {
            text = "Not Purchasable";
            Debug.Log("Not Purchasable");
            buyButton.gameObject.SetActive(false);
            notPurchasableText.text = text;
            notPurchasableText.gameObject.SetActive(true);
        }
        else
        {
            buyButton.gameObject.SetActive(true);
            notPurchasableText.gameObject.SetActive(false);
            // "N0" adds group separators and no decimals, so 12500 becomes "12,500" under an en-US
            // culture, and any "$" is stripped out.
            text = pmPrice.ToString("N0").Replace("$", string.Empty);
        }

        buyPrice.text = text;
    }

    public void SetupBuyPanel(Action<AthleteEntityData, Action, Action, Action> buyProcess)
    {
        this.buyProcess = buyProcess;
    }

    private void OnClickedBuyButton()
    {
        SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.GenericButton);

        SingletonBehaviour<AthleteUnlockManager>.Instance.TryProcessBuy(stats, OnBuyAthleteSuccess, OnBuyAthleteFailure);
        StartLoadingPanel();
    }

    private void OnBuyAthleteSuccess()
    {
        OnBuySuccess();
    }

    private void OnBuyAthleteFailure(int code, string reason)
    {
        Debug.Log("Failed to buy athlete, " + code + " " + reason);
        // Only code 1059 switches to the insufficient-funds prompt. Every failure, including that
        // one, then runs OnBuyFailure, which fades the overlay out.
        if (code == 1059)
        {
            OnBuyFailureInsufficientFunds();
        }
        OnBuyFailure();
    }

    private void StartLoadingPanel()
    {
        SingletonBehaviour<IxroNix.TweenTGManager>.Instance.StartTween(0.2f,
            f =>
            {
                // Alpha follows the tween progress from 0 to 1 over 0.2 seconds, but input
                // blocking takes effect at once rather than after the fade.
                loadingPanel.alpha = f;
            });
        loadingPanel.blocksRaycasts = true;
        loadingPanel.interactable = true;
    }

    private void FinishLoadingPanel()
    {
        SingletonBehaviour<IxroNix.TweenTGManager>.Instance.StartTween(0.2f,
        f =>
        {
            // Mirrors StartLoadingPanel: alpha goes from 1 to 0 while blocking is removed
            // immediately.
            loadingPanel.alpha = 1f - f;
        });
        loadingPanel.blocksRaycasts = false;
        loadingPanel.interactable = false;
    }

    private void OnBuySuccess()
    {
        FinishLoadingPanel();

        if (OnNotifyStableView != null)
        {
            // Listeners run before the panel hides itself, so the stable view can refresh for the
            // newly owned athlete.
            OnNotifyStableView();
        }


        if (stats.athleteType == AthleteEntityData.AthleteType.rider)
        {
            SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.Effect.RIDER_CHEER);
        }
        else
        {
            // Every athlete type other than rider gets the bull roar.
            SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.Effect.BULL_ROAR);
        }

        SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.Effect.CROWD_CHEER);

        Debug.Log("OnBuySuccess");
        SetActive(false);
    }

    private void OnBuyFailure()
    {
        FinishLoadingPanel();
        Debug.Log("OnBuyFailure");
    }

    private void OnBuyFailureInsufficientFunds()
    {
        FinishLoadingPanel();
        insufficientFunds.SetActive(true);
        BuyPanel.SetActive(false);
        Debug.Log("OnBuyFailureInsufficientFunds");
    }
}
