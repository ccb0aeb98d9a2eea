/*
 * Redeems a coupon code through PlayFab when the panel's button is clicked and reports the outcome
 * in a text field. The coroutine shows a loading overlay and waits for its callback, sends the
 * redeem request, and then waits for either result callback. On success it asks five inventory
 * managers to reload and waits until none of them is still fetching before printing the granted
 * item names. On error it maps the PlayFab code to a message and hides the overlay at once.
 * Opening the panel again clears both the field and the message.
 */
using System.Collections;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;

public class RedeemPanel : BasePanelUI {
    [SerializeField] private Button redeemButton = null;
    [SerializeField] private InputField couponField = null;
    [SerializeField] private Text infoFieldText = null;
    [SerializeField] private Color successColor;
    [SerializeField] private Color errorColor;

    /// <summary>
    /// Runs across frames: the callbacks set the captured flags waiting and gotError, and the while
    /// loops poll them once per frame.
    /// </summary>
    private IEnumerator RedeemCoroutine() {
        // An empty code never reaches the server or the overlay.
        if (string.IsNullOrEmpty(couponField.text)) {
            //No Text was entered
            infoFieldText.text = "No coupon code entered";
            infoFieldText.color = errorColor;
        } else {
            //Booting the Loading Window
            bool waiting = true;
            SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Show("Redeeming coupon", delegate {
                waiting = false;
            });
            // The request is sent only after the overlay reports it has finished showing.
            while (waiting) {
                yield return null;
            }
            //Redeeming the coupon
            waiting = true;
            bool gotError = false;
            RedeemCouponRequest request = new RedeemCouponRequest();
            request.CouponCode = couponField.text;
            List<ItemInstance> grantedItemsList = new List<ItemInstance>();
            PlayFabClientAPI.RedeemCoupon(request, delegate (RedeemCouponResult redeemResult) {
                grantedItemsList = redeemResult.GrantedItems;
                waiting = false;
            }, delegate (PlayFabError e) {
                // The error goes to the shared handler first, and the panel then writes its own
                // message.
                SingletonBehaviour<PlayFabManager>.Instance.HandleError(e, null);
                //If 1226 return Coupon has already been redeemed. if 1016 invalid one.
                if (e.Error == PlayFabErrorCode.CouponAlreadyRedeemed) {
                    infoFieldText.text = "Coupon has already been redeemed.";
                    infoFieldText.color = errorColor;
                } else if (e.Error == PlayFabErrorCode.CouponCodeNotFound) {
                    infoFieldText.text = "Invalid coupon code entered.";
                    infoFieldText.color = errorColor;
                } else {
                    infoFieldText.text = "An unknown error occurred. Please try again later.";
                    infoFieldText.color = errorColor;
                }
                // The overlay is hidden here because after an error the coroutine exits without
                // reaching the final Hide.
                SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Hide(null);
                waiting = false;
                gotError = true;
            }, null);
            while (waiting) {
                yield return null;
            }

            if (gotError) {
                yield break;
            }
            //Update the Inventory
            SingletonBehaviour<RiderDataManager>.Instance.UpdateInventory();
            SingletonBehaviour<BullsDataManager>.Instance.UpdateInventory();
            SingletonBehaviour<CardsActionManager>.Instance.UpdateInventory();
            SingletonBehaviour<CardsCollectibleManager>.Instance.UpdateInventory();
            SingletonBehaviour<CardsConsumablesManager>.Instance.UpdateInventory();
            //Gather Data
            string grantedItems = string.Empty;
            // Names are joined with commas, with "and" before the last one: one item gives "A",
            // two give "A, and B", three give "A, B, and C".
            for (int i = 0; i < grantedItemsList.Count; i++) {
                string name = grantedItemsList[i].DisplayName;
                // An item without a display name is listed by its ItemId and logged as a warning.
                if (string.IsNullOrEmpty(name)) {
                    name = grantedItemsList[i].ItemId;
                    Debug.LogWarningFormat("No display name for granted item {0}", name);
                }
                if (grantedItemsList.Count > 1) {
                    if (i < grantedItemsList.Count - 1) {
                        grantedItems += name + ", ";
                    } else {
                        grantedItems += "and " + name;
                    }
                } else {
                    grantedItems += name;
                }
            }
            SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.SetText("Reloading data");
            // Each loop yields one frame at a time until that manager's fetch ends; the managers
            // are checked in the order they were asked to update.
            while (SingletonBehaviour<RiderDataManager>.Instance.IsGettingInventory) {
                yield return null;
            }
            while (SingletonBehaviour<BullsDataManager>.Instance.IsGettingInventory) {
                yield return null;
            }
            while (SingletonBehaviour<CardsActionManager>.Instance.IsGettingInventory) {
                yield return null;
            }
            while (SingletonBehaviour<CardsCollectibleManager>.Instance.IsGettingInventory) {
                yield return null;
            }
            while (SingletonBehaviour<CardsConsumablesManager>.Instance.IsGettingInventory) {
                yield return null;
            }
            infoFieldText.text = string.Format("Redeemed {0}!", grantedItems);
            infoFieldText.color = successColor;
            SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Hide(null);
        }
    }

    /// <summary>
    /// Clearing the listeners first leaves exactly one click listener, and each click starts a new
    /// RedeemCoroutine.
    /// </summary>
    private void Start() {
        redeemButton.onClick.RemoveAllListeners();
        redeemButton.onClick.AddListener(() => StartCoroutine(RedeemCoroutine()));
    }

    /// <summary>
    /// Opening the panel wipes the previous message and code; closing it leaves them as they are.
    /// </summary>
    public override void SetActive(bool active) {
        base.SetActive(active);
        if (active) {
            infoFieldText.text = string.Empty;
            couponField.text = string.Empty;
        }
    }
}
