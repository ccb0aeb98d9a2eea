/*
 * Displays one shop item row and forwards its button clicks to the OnClicked handler set by its
 * owner. SetStats fills the title, description, reward, icon and price from an IAPData. For ad
 * items it also subscribes to the ad manager's view count and enables the button only while views
 * remain. A version counter makes listeners from earlier SetStats calls ignore later updates once
 * the row is rebound.
 */
using IxroNix;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Globalization;

public class IAPSelectable : MonoBehaviour {

    public Button button;
    public Text titleText;
    public Text descriptionText;
    public Text buttonText;
    public Text PMrewardText;
    public Text RMpriceText;
    public Text bonusText;
    public Image iconImage;
    public GameObject prizeMoneyIcon;
    public GameObject noAdViewsLeftOverlay;
    public GameObject bonusRoot;

    public Action<IAPSelectable> OnClicked;

    public Color rmPrizeColor;

    [NonSerialized]
    public IAPData data;

    /// <summary>
    /// Incremented by each SetStats; an ad listener acts only while its captured copy still equals
    /// this value. Example: binding twice gives 1 then 2, so the first listener returns early.
    /// </summary>
    private int adListenerVersion;

    private void Awake()
    {
        if (button == null) {
            button = GetComponent<Button>();
        }
        button.onClick.AddListener(OnSelect);
    }

    private void OnSelect()
    {
        OnClicked(this);
    }

    public void SetStats(IAPData data) {
        this.data = data;
        adListenerVersion++;
        int listenerVersion = adListenerVersion;

        titleText.text = data.name.ToUpper();
        descriptionText.text = data.description.ToUpper();
        // N0 with the en-US culture gives comma grouping and no decimals, so 12500 shows as 12,500
        // whatever the device locale.
        PMrewardText.text = data.prizeMoneyReward.ToString("N0", CultureInfo.GetCultureInfo("en-US"));

        bonusRoot.SetActive(false);

        Sprite iconSprite = null;
        // Icons load from UI/Shop/ in the asset bundles. A missing name or sprite leaves the image
        // without a sprite and fully transparent.
        if (!string.IsNullOrEmpty(data.iconImage)) {
            iconSprite = SingletonBehaviour<AssetBundleManager>.Instance.GetSpriteAsset("UI/Shop/" + data.iconImage);
        }
        if (iconSprite != null) {
            iconImage.sprite = iconSprite;
            iconImage.color = Color.white;
        } else {
            iconImage.sprite = null;
            iconImage.color = Color.clear;
        }

        if (noAdViewsLeftOverlay != null) {
            noAdViewsLeftOverlay.SetActive(false);
        }

        button.interactable = true;
        if (data.type == IAPData.IAPType.AD) {
            RMpriceText.text = string.Format("FOR <color={0}>FREE</color>", rmPrizeColor.ToHex());
            buttonText.text = "WATCH";
            if (noAdViewsLeftOverlay != null) {
                noAdViewsLeftOverlay.SetActive(true); // otherwise wont get called if this item is first to activate
            }
            button.interactable = false; // ok to set this right away as it will be updated in next listener call
            SingletonBehaviour<AdManager>.Instance.AddOnAvailableIAPAdViewsUpdatedListener(views => {
                // this == null uses Unity's check for a destroyed object, which covers rows the
                // shop removed after the listener was added.
                if (this == null || listenerVersion != adListenerVersion) {
                    return;
                }
                if (SingletonBehaviour<AdManager>.Instance.AvailableIAPAdViews > 0) {
                    if (noAdViewsLeftOverlay != null) {
                        noAdViewsLeftOverlay.SetActive(false);
                    }
                    button.interactable = true;
                } else {
                    if (noAdViewsLeftOverlay != null) {
                        noAdViewsLeftOverlay.SetActive(true);
                    }
                    button.interactable = false;
                }
            });
        } else {
            RMpriceText.text = string.Format("FOR <color={0}>{1}</color>", rmPrizeColor.ToHex(), data.realMoneyCostString);
            buttonText.text = "BUY";
            // A bonus badge shows only for modifiers above 1. At 10 and above the value is rounded
            // to a 0.5 step, below that to a 0.1 step.
            if (data.valueModifier > 1f) {
                bonusRoot.SetActive(true);
                bonusText.text = string.Format("{0}x", (data.valueModifier >= 10f) ? data.valueModifier.RoundToNearest(0.5f) : data.valueModifier.RoundToNearest(0.1f));
            }
        }
    }
}
