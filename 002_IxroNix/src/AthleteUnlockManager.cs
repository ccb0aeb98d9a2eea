using IxroNix;
using static IxroNix.UtilityTG;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using UnityEngine;

using PlayFab;
using PlayFab.ClientModels;

/// <summary>
/// Singleton that prices and unlocks athletes from the "athlete_store" PlayFab store, by prize
/// money ("PM") or through an IAP ("RM").
/// </summary>
internal class AthleteUnlockManager : SingletonBehaviour<AthleteUnlockManager> {

	/*	Used as a callback when processing an IAP purchase */
	System.Action<int, string> pendingError;
	/// <summary>
	/// Both pending callbacks are set from the caller's callbacks when a purchase starts, so IAP
	/// results reach that caller.
	/// </summary>
	System.Action pendingSuccess;

	/*	Items of the athletes store, each with its list of currency pricings */
	List<StoreItem> storeItems;

	LogObject LogObj = new LogObject (Color.blue, "AthleteUnlockManager");

	/*	Get the store data and set up the callback for IAP processing */
	protected override void Init () {
		DontDestroyOnLoad (gameObject);
		base.Init ();
		StartCoroutine (GetStoreData ());

		SingletonBehaviour<IAPManager>.Instance.OnPurchaseIFail += OnIAPPurchaseFail;
		SingletonBehaviour<IAPManager>.Instance.OnPurchased += OnIAPPurchase;
	}

	/*	Wait for PF to connect and then request store items for the Athletes Store */
	IEnumerator GetStoreData () {
		// Store items are requested only after the rider data manager stops waiting for PlayFab,
		// so the client is not asked before login.
		while (SingletonBehaviour<RiderDataManager>.Instance.WaitingForPlayfab ())
			yield return 1;

		PlayFabClientAPI.GetStoreItems (new GetStoreItemsRequest () {
			CatalogVersion = "Main",
			StoreId = "athlete_store"
		}, result => {
			// storeItems stays null until this callback runs, and the price getters below read it
			// without a null check.
			storeItems = result.Store;
			LogObj.Log ("AthleteUnlockManager got " + storeItems.Count + " store items");
		}, error => {
			LogObj.LogError ("AthleteUnlockManager error: " + error.HttpCode + " status " + error.ErrorMessage);
		});
	}

	/// <summary>
	/// Returns the "PM" price of the athlete's unlockCard item, or 0 when the item or a PM price is
	/// missing.
	/// </summary>
	public int GetStorePMPrice (AthleteEntityData athlete) {
		string itemID = athlete.unlockCard;
		for (int i = 0; i < storeItems.Count; i++) {
			if (storeItems [i].ItemId == itemID) {
				uint cost = 0;
				storeItems [i].VirtualCurrencyPrices.TryGetValue ("PM", out cost);
				return (int)cost;
			}
		}
		return 0;
	}

	/// <summary>
	/// Turns the "RM" price into a display string, and returns "PriceUnavailable" when the item is
	/// missing or its RM price is 0.
	/// </summary>
	public string GetStorePriceString (AthleteEntityData athlete) {
		string itemID = athlete.unlockCard;
		for (int i = 0; i < storeItems.Count; i++) {
			if (storeItems [i].ItemId == itemID) {
				uint cost = 0;
				storeItems [i].VirtualCurrencyPrices.TryGetValue ("RM", out cost);
				if (cost == 0) return "PriceUnavailable";
				return GetIAPPriceString ((int)cost);
			}
		}
		return "PriceUnavailable";
	}

	/// <summary>
	/// Returns the raw "RM" price (a tier code such as 10 or 1 for GetIAPobject), or 0 when it is
	/// absent.
	/// </summary>
	public int GetStorePriceInt (AthleteEntityData athlete) {
		string itemID = athlete.unlockCard;
		for (int i = 0; i < storeItems.Count; i++) {
			if (storeItems [i].ItemId == itemID) {
				uint cost = 0;
				storeItems [i].VirtualCurrencyPrices.TryGetValue ("RM", out cost);
				return (int)cost;
			}
		}
		return 0;
	}

	/* Processes the 'Buy' callback and then charges for the item
	 * Only used for PrizeMoney items */
	public void TryProcessBuy (AthleteEntityData athlete, System.Action onSuccess, System.Action<int, string> onError) {
		// Price is read before the request, and the request states it; a price of 0 is still sent
		// when no PM price is found.
		int storePrice = GetStorePMPrice (athlete);
		pendingSuccess = onSuccess;
		pendingError = onError;
		var request = new PurchaseItemRequest ();
		request.CatalogVersion = "Main";
		request.Price = storePrice;
		request.VirtualCurrency = "PM";
		request.ItemId = athlete.unlockCard;
		request.StoreId = "athlete_store";
		LogObj.Log ("PurchaseRequest! " + athlete.unlockCard);

		GenericLoadingOverlay.Instance.Show ("Processing", delegate () {
			PlayFabClientAPI.PurchaseItem (request, result => {
				/* 	We don't care about the receipt that PF gives us, because
					the CloudScript execution will give us the athlete unlocks
					again, which will update the manager. We're doing this
					so the UI updates immediately (for those with shit tons of ping) */
				var tempOverride = new Dictionary<string, int> ();
				// New balance is the local balance minus the store price, e.g. 500 - 120 = 380,
				// shown until the server values arrive.
				tempOverride.Add ("PM", SingletonBehaviour<WalletManager>.Instance.UserPrizeMoney - storePrice);
				SingletonBehaviour<WalletManager>.Instance.FakeDeliverCurrency (tempOverride);

				/* Perform the actual update */
				for (int i = 0; i < result.Items.Count; i++)
					SingletonBehaviour<CardsCollectibleManager>.Instance.InsertItem (result.Items [i]);

				onSuccess ();
				GenericLoadingOverlay.Instance.Hide ();
			}, error => {
				// Overlay is hidden before onError runs, so the error UI is not covered.
				GenericLoadingOverlay.Instance.Hide ();
				AudioManager.Instance.PlayPiece <AudioManager.UI> (AudioManager.UI.CrowdNegative, false);
				onError ((int)error.Error, error.ErrorMessage);
			});
		});
	}

	void OnIAPPurchaseFail (PurchaseFailureReason reason) {
		// Code 4 marks a store-side IAP failure, as opposed to the HTTP codes passed from the
		// CloudScript error path.
		if (pendingError != null)
			pendingError (4, reason.ToString ());
	}

	void OnIAPPurchase (IAPData data, PurchaseEventArgs e) {
		// Only purchases that carry a PlayFab token are handled here, and other IAPs are logged
		// and ignored.
		if (!string.IsNullOrEmpty (data.targetPlayFabItem)) {
			/*	The 'targetPlayFabItem' string will have our packed AthleteCard, that we then send to the
			 *	server for Validate and Inventory insert
			 */
			LogObj.Log ("Purchase successfull " + data.targetPlayFabItem);

			ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest () {
				FunctionName = "unlockAthleteWithToken",
				FunctionParameter = new { Token = data.targetPlayFabItem },
				GeneratePlayStreamEvent = true
			};
			PlayFabClientAPI.ExecuteCloudScript (request, result => {
				JSONObject json = new JSONObject (PlayFab.SimpleJson.SerializeObject (result.FunctionResult));
				// A "SUCCESS" result needs no action, and pendingSuccess runs whether the result
				// reports success or failure.
				if (json.HasField ("SUCCESS")) {
				} else if (json.HasField ("Failure")) {
					LogObj.LogError (json ["Failure"].stringValue);
				}

				if (pendingSuccess != null)
					pendingSuccess ();
			}, error => {
				if (pendingError != null)
					pendingError (error.HttpCode, error.ErrorMessage);
			});

			// Token is cleared at once, without waiting for the async CloudScript call, so one
			// purchase cannot be redeemed twice.
			data.targetPlayFabItem = string.Empty;
		} else
			LogObj.LogError ("Not our purchase");
	}

	public string GetIAPPriceString (int rmPrice) {
		IAPData iapObj = GetIAPobject (rmPrice);
		if (iapObj == null || !iapObj.allowedStore)
			return "PriceUnavailable";
		return iapObj.realMoneyCostString;
	}

	/// <summary>
	/// Maps RM price codes to IAP items: 10 is the standard unlock, 1 the discounted one; any other
	/// value gives null.
	/// </summary>
	public IAPData GetIAPobject (int rmPrice) {
		IAPData ret = null;
		if (rmPrice == 10)
			ret = SingletonBehaviour<IAPDataManager>.Instance.GetItemOfPlayfabID ("AthleteUnlockItemStandard");
		else if (rmPrice == 1)
			ret = SingletonBehaviour<IAPDataManager>.Instance.GetItemOfPlayfabID ("AthleteUnlockItemDiscounted");
		return ret;
	}

}
