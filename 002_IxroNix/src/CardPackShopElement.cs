/*
 * Drives one card-pack button in the shop. SetData fills the price and title text from a store
 * item. A click plays a short scale bounce and then passes the element to the OnBuyPress callback
 * that its owner assigns. For the three booster IDs, the title and description come from the
 * booster pack table; for any other ID, only the title is filled, from the general store item
 * table.
 */
using PlayFab;
using PlayFab.ClientModels;
using System;
using IxroNix;
using UnityEngine;
using UnityEngine.UI;

public class CardPackShopElement : MonoBehaviour
{
    public Text titleText;
    public Text descriptionText;
    public Text priceText;
    public string storeItemID;
    public StoreItem item;

    Button mainButton;

    public Action<CardPackShopElement> OnBuyPress;

    public void Start()
    {
        // Requires a Button on the same GameObject, and the click is only wired once Start has
        // run.
        mainButton = GetComponent<Button>();
        mainButton.onClick.AddListener(OnButtonClick);
    }

    void OnButtonClick()
    {
        SmallBounce();
        if (OnBuyPress != null)
        {
            OnBuyPress(this);
        }
    }

    protected void SmallBounce()
    {
        // Scales up from 1 to 1.14 over 0.2 s; only when that tween completes does a second 0.2 s
        // tween scale back to 1, both with OutBounce easing.
        SingletonBehaviour<TweenTGManager>.Instance.StartTween(.2f, delegate (float f)
            {
                this.transform.localScale = EasingUtility.Interpolate(1.0f,1.14f, f, Easing.Mode.OutBounce) * Vector3.one;
            }, delegate {
                SingletonBehaviour<TweenTGManager>.Instance.StartTween(.2f, delegate (float f)
                {
                    this.transform.localScale = EasingUtility.Interpolate(1.14f, 1.0f, f, Easing.Mode.OutBounce) * Vector3.one;
                });
            });
    }

    public void SetData(StoreItem item)
    {
        this.item = item;
        uint cost = 0;
        // TryGetValue leaves cost at 0 when the item has no "PM" price, so such items show "0".
        item.VirtualCurrencyPrices.TryGetValue("PM", out cost);
        priceText.text = cost.ToString();

        if (item.ItemId == "booster_basic" || item.ItemId == "booster_rider" || item.ItemId == "booster_bull")
        {
            var data = SingletonBehaviour<BoosterPackManager>.Instance.GetItemOfPlayfabID(item.ItemId);
            titleText.text = data.name;
            descriptionText.text = data.description;
        }
        else
        {
            var data = SingletonBehaviour<StoreItemDataManager>.Instance.GetItemOfPlayfabID(item.ItemId);
            if (data == null)
            {
                // Returns after the price is already set, so the title keeps its previous text on
                // this path.
                Debug.LogError(item.ItemId + " is null");
                return;
            }
            titleText.text = data.name;
        }
    }
}
