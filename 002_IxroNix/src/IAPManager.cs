/*
 * Connects a PlayFab catalog of IAPData items to Unity Purchasing. When IAPDataManager reports
 * that the catalog has loaded, STORE items are registered as consumable products and Unity
 * Purchasing is initialized with this object as its listener. Whether initialization succeeds or
 * fails, the list of usable items is built, priced from store metadata, given value modifiers and
 * sorted, and then handed once to any waiting listeners. Purchase starts a transaction, and Unity
 * Purchasing reports the result through ProcessPurchase or OnPurchaseFailed, which call the
 * persistent callbacks and then the one-shot next-purchase events. ValidatePurchaseForPlayFab is a
 * separate step that parses a Google Play receipt and asks PlayFab to validate it.
 */
using PlayFab;
using PlayFab.ClientModels;
using System.Collections.Generic;
using IxroNix;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;

public class IAPManager : SingletonBehaviour<IAPManager>, IStoreListener
{
	public UtilityTG.LogObject LogObj = new UtilityTG.LogObject(Color.blue, "IAPManager");
	/// <summary>
	/// Both store references stay null until OnInitialized runs, and IsInitialized and every
	/// product lookup depend on them.
	/// </summary>
	private IStoreController storeController;
	private IExtensionProvider storeExtensionProvider;

	/// <summary>
	/// ProcessPurchase maps a purchased product id back to an entry in this catalog list.
	/// </summary>
	private List<IAPData> playFabIAPItems;
	/// <summary>
	/// Stays null until the first build, and AddOnValidItemsBuiltListener uses that null to decide
	/// whether to queue a listener or call it at once.
	/// </summary>
	private List<IAPData> validIAPItems;

	private OnValidItemsBuiltEvent onValidItemsBuiltEvent = new OnValidItemsBuiltEvent();

	private System.Action<IAPData, PurchaseEventArgs> onPurchased;
	private System.Action<PurchaseFailureReason> onPurchaseFail;

	public class IAPSuccessEvent : UnityEvent<IAPData, PurchaseEventArgs> { }
	public class IAPFailEvent : UnityEvent<PurchaseFailureReason> { }

	/// <summary>
	/// One-shot events: all listeners are removed right after the next success or failure fires,
	/// while OnPurchased and OnPurchaseIFail stay set.
	/// </summary>
	private IAPSuccessEvent onNextIAP_Success = new IAPSuccessEvent();
	private IAPFailEvent onNextIAP_Fail = new IAPFailEvent();

	public System.Action<IAPData, PurchaseEventArgs> OnPurchased { get { return onPurchased; } set { onPurchased = value; } }
	public System.Action<PurchaseFailureReason> OnPurchaseIFail { get { return onPurchaseFail; } set { onPurchaseFail = value; } }
	public IAPSuccessEvent OnNextIAP_Success { get { return onNextIAP_Success; } }
	public IAPFailEvent OnNextIAP_Fail { get { return onNextIAP_Fail; } }

	protected override void Init()
	{
		DontDestroyOnLoad(gameObject);
		// Loading the catalog drives store setup, so InitializeBuilder runs each time this event
		// is raised.
		SingletonBehaviour<IAPDataManager>.Instance.OnLoadedPlayfabCatalog += InitializeBuilder;
	}

	public void AddOnValidItemsBuiltListener(UnityAction<List<IAPData>> func)
	{
		if (func == null) { return; }
		// After a build, a late subscriber gets the current list immediately and is not stored, so
		// a later rebuild does not call it again.
		if (validIAPItems != null) { func(validIAPItems); } else { onValidItemsBuiltEvent.AddListener(func); }
	}

	private void BuildListOfValidIAPItems()
	{
		if (storeController == null) { LogObj.LogError("Store controller is null; IAP items will not appear."); }

		// Replaced on every build rather than appended to.
		validIAPItems = new List<IAPData>();

		for (int i = 0; i < playFabIAPItems.Count; ++i)
		{
			IAPData current = playFabIAPItems[i];

			// AD items were never registered as store products in InitializeBuilder, so they skip
			// the store lookup and are always kept.
			if (current.type == IAPData.IAPType.AD)
			{
				validIAPItems.Add(current);
				continue;
			}

			// When initialization has failed and there is no controller, every non-AD item takes
			// the warning branch and the list ends up holding only AD items.
			if (current.allowedStore && storeController != null)
			{
				Product product = storeController.products.WithID(current.catalogItem.ItemId);
				if (product != null && product.metadata != null)
				{
					validIAPItems.Add(current);
				}
				else
				{
					LogObj.LogWarning("PlayFab IAP item '{0}' was not found in the store controller products and will not be used.", current.catalogItem.ItemId);
				}
			}
			else
			{
				LogObj.LogWarning("Item {0} is not valid for platform.", current.catalogItem.ItemId);
			}
		}

		if (storeController != null)
		{
			// This reverse check only logs; it does not change the list.
			foreach (var product in storeController.products.all)
			{
				int ind = validIAPItems.FindIndex(a => a.catalogItem.ItemId == product.definition.id);
				if (ind < 0)
				{
					LogObj.LogWarning("Store controller contains item {0} that is not found in PlayFab (will not be used).", product.definition.id);
				}
			}
		}

		LogObj.Log("Built valid IAP items list ({0} items)", validIAPItems.Count);

		// -1 means no priced STORE item has been seen yet, and the first one seeds both minima.
		decimal minValueCost = new decimal(-1);
		int prizeMoneyCostAtLower = -1;

		for (int i = 0; i < validIAPItems.Count; ++i)
		{
			if (storeController != null)
			{
				Product p = storeController.products.WithID(validIAPItems[i].catalogItem.ItemId);
				if (p != null && p.metadata != null)
				{
					validIAPItems[i].localizedRealMoneyCostValue = p.metadata.localizedPrice;
					validIAPItems[i].realMoneyCostString = p.metadata.localizedPrice.ToString("F2") + " " + p.metadata.isoCurrencyCode;

					// Only concerned with comparing the value of IAPs that will actually give the user money
					if (validIAPItems[i].type == IAPData.IAPType.STORE)
					{
						if (minValueCost < 0)
						{
							minValueCost = validIAPItems[i].localizedRealMoneyCostValue;
							prizeMoneyCostAtLower = validIAPItems[i].prizeMoneyReward;
						}
						else
						{
							// The two minima are tracked separately, so the baseline pairs the
							// lowest price with the lowest reward among priced STORE items, even
							// when they come from different items.
							minValueCost = System.Math.Min(minValueCost, validIAPItems[i].localizedRealMoneyCostValue);
							prizeMoneyCostAtLower = System.Math.Min(prizeMoneyCostAtLower, validIAPItems[i].prizeMoneyReward);
						}
					}
				}
			}

			LogObj.Log("[{0}] {1}", i, validIAPItems[i].catalogItem.ItemId);
		}


		// If no STORE item got a price, minValueCost is still -1 and no valueModifier is set.
		if (minValueCost > 0)
		{
			float valuePerDollarAtLower = (float)((decimal)prizeMoneyCostAtLower / minValueCost);

			for (int i = 0; i < validIAPItems.Count; ++i)
			{
				if (validIAPItems[i].type != IAPData.IAPType.STORE)
				{
					continue; // Skip values for non store items
				}

				if (validIAPItems[i].localizedRealMoneyCostValue > 0)
				{
					float valuePerDollarCurrent = (float)((decimal)validIAPItems[i].prizeMoneyReward / validIAPItems[i].localizedRealMoneyCostValue);
					// Worked example: a baseline of 100 reward at 0.99 gives 101.01 per unit, and
					// an item with 600 at 4.99 gives 120.24, so value is about 1.19. A value below
					// 1 means less reward per unit than the baseline.
					float value = valuePerDollarCurrent / valuePerDollarAtLower;

					validIAPItems[i].valueModifier = value;
					LogObj.Log("{0} ({1} / {2}) / ({3} / {4}) = {5}", validIAPItems[i].playfabID, validIAPItems[i].prizeMoneyReward, validIAPItems[i].localizedRealMoneyCostValue, prizeMoneyCostAtLower, minValueCost, value);

					if (value < 1)
					{
						LogObj.LogWarning("Value for {0} is worse than baseline (value = {1})", validIAPItems[i].playfabID, value);
					}
				}
				else
				{
					LogObj.LogWarning("Invalid real money cost: {0} => {1}", validIAPItems[i].playfabID, validIAPItems[i].localizedRealMoneyCostValue);
				}
			}
		}
		else
		{
			LogObj.LogError("Lowest price invalid ({0})", minValueCost);
		}

		// Items are sorted by their type enum and then by order. Sorting happens after pricing, so
		// the indices logged above belong to the unsorted list.
		validIAPItems.Sort((a, b) =>
		{
			if (a.type != b.type)
			{
				return a.type.CompareTo(b.type);
			}
			else
			{
				return a.order.CompareTo(b.order);
			}
		});

		// The event is invoked and then cleared, so each listener queued before the build hears
		// about it exactly once.
		onValidItemsBuiltEvent.Invoke(validIAPItems);
		onValidItemsBuiltEvent.RemoveAllListeners();
	}

	private void InitializeBuilder(List<IAPData> iaps)
	{
		playFabIAPItems = iaps;

		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

		for (int i = 0; i < iaps.Count; ++i)
		{
			if (iaps[i].type == IAPData.IAPType.STORE)
			{
				// Only STORE items are registered, and all of them as consumables.
				builder.AddProduct(iaps[i].catalogItem.ItemId, ProductType.Consumable);
			}
		}

		// Initialization is asynchronous, and its result comes back through OnInitialized or
		// OnInitializeFailed.
		UnityPurchasing.Initialize(this, builder);
	}

	private bool IsInitialized()
	{
		// Both fields are assigned together in OnInitialized.
		return storeController != null && storeExtensionProvider != null;
	}

	public void Purchase(IAPData iap, UnityAction onInitiateError = null)
	{
		// This method only starts a purchase. The outcome arrives later through ProcessPurchase or
		// OnPurchaseFailed. onInitiateError runs synchronously when the store is not initialized
		// or the product is missing or unavailable.
		LogObj.Log("Attempting to purchase IAP item: {0}", iap.catalogItem.ItemId);

		if (IsInitialized())
		{
			Product product = storeController.products.WithID(iap.catalogItem.ItemId);

			if (product != null && product.availableToPurchase)
			{
				LogObj.Log("Purchasing product {0}", product.definition.id);
				storeController.InitiatePurchase(product);
			}
			else
			{
				LogObj.LogError("Failed to purchase {0}, product not found in the current accepted list", iap.catalogItem.ItemId);
				if (onInitiateError != null)
				{
					onInitiateError();
				}
			}
		}
		else
		{
			LogObj.LogError("Failed to purchase item {0}, IAP system not initialized", iap.catalogItem.ItemId);
			Debug.Log("BuyProductID FAIL. Not initialized.");
			if (onInitiateError != null)
			{
				onInitiateError();
			}
		}
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.LogError("Initialization failed with error " + error);
		// The list is still built so that queued listeners are released, although it holds only AD
		// items.
		BuildListOfValidIAPItems();
		SingletonBehaviour<IAPDataManager>.Instance.PricesUpdated();
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		// Only the first matching catalog entry is used. If nothing matches, no callbacks run, but
		// Complete is still returned.
		for (int i = 0; i < playFabIAPItems.Count; ++i)
		{
			if (playFabIAPItems[i].catalogItem.ItemId == e.purchasedProduct.definition.id)
			{
				onPurchased(playFabIAPItems[i], e);

				onNextIAP_Success.Invoke(playFabIAPItems[i], e);
				onNextIAP_Success.RemoveAllListeners();
				break;
			}
		}

		// Complete tells Unity Purchasing that the transaction is finished, so it is not
		// redelivered as pending.
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
	{
		Debug.Log("Purchase of " + i.definition.id + " failed with error " + p);

		// The persistent failure callback runs before the one-shot listeners.
		onPurchaseFail(p);

		onNextIAP_Fail.Invoke(p);
		onNextIAP_Fail.RemoveAllListeners();
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		storeController = controller;
		storeExtensionProvider = extensions;
		BuildListOfValidIAPItems();
		SingletonBehaviour<IAPDataManager>.Instance.PricesUpdated();
	}

	public void ValidatePurchaseForPlayFab(IAPData data, Product purchaseResult, UnityAction onSuccess, UnityAction onError)
	{
		// A missing receipt is rejected before any login attempt.
		if (purchaseResult == null || purchaseResult.hasReceipt == false || string.IsNullOrEmpty(purchaseResult.receipt))
		{
			LogObj.LogError("Invalid purchase result");
			if (onError != null)
			{
				onError();
			}
			return;
		}

		LogObj.Log("Full receipt string: {0}", purchaseResult.receipt);

		// Ensure we are logged in.
		SingletonBehaviour<PlayFabManager>.Instance.EnsureLogin(() =>
		{
			// Get top-level receipt. Validate required fields.
			ReceiptData topLevels = JsonUtility.FromJson<ReceiptData>(purchaseResult.receipt);

			if (topLevels == null || !topLevels.IsValid())
			{
				LogObj.LogError("Invalid receipt data ({0})", purchaseResult.receipt);
				if (onError != null)
				{
					onError();
				}
				return;
			}

			LogObj.Log("Got receipt json: {0}", topLevels.ToString());

			string isoCurrencyCode = purchaseResult.metadata.isoCurrencyCode;
			decimal price = purchaseResult.metadata.localizedPrice;
			// price × 1000 × 0.1 equals price × 100, truncated by the int cast, so 4.99 becomes
			// 499, which is the price in minor units for PlayFab.
			int purchasePrice = (int)(price * new decimal(1000) * new decimal(0.1));

			LogObj.Log("Currency data: code={0}, price={1}, pfPrice={2}", isoCurrencyCode, price, purchasePrice);

			// Get payload. Validate required fields.
			ReceiptPayloadGooglePlay payloadData = JsonUtility.FromJson<ReceiptPayloadGooglePlay>(topLevels.Payload);

			if (payloadData == null || !payloadData.IsValid())
			{
				LogObj.LogError("Failed to parse payload as data");
				if (onError != null)
				{
					onError();
				}
				return;
			}

			LogObj.Log("Got Google Play receipt data: {0}", payloadData.ToString());

			ValidateGooglePlayPurchaseRequest request = new ValidateGooglePlayPurchaseRequest()
			{
				ReceiptJson = payloadData.json,
				Signature = payloadData.signature,
				PurchasePrice = (uint)purchasePrice,
				CurrencyCode = isoCurrencyCode,
			};

			PlayFabClientAPI.ValidateGooglePlayPurchase(request,
				(validateResult) =>
				{

					// OnPostValidateSuccess runs only when an onSuccess callback was supplied.
					if (onSuccess != null)
					{
						onSuccess();

						OnPostValidateSuccess();
					}
				},
				(e) =>
				{
					SingletonBehaviour<PlayFabManager>.Instance.HandleError(e);
					if (onError != null)
					{
						onError();
					}
				});
		}, (e) =>
		{
			SingletonBehaviour<PlayFabManager>.Instance.HandleError(e);
			if (onError != null)
			{
				onError();
			}
		});
	}


	/// <summary>
	/// JsonUtility fills these public fields by matching their names against the receipt's
	/// top-level JSON keys.
	/// </summary>
	public class ReceiptData
	{
		public string Store;
		public string TransactionID;
		public string Payload;


		public bool IsValid()
		{
			return Store.IsValid() && TransactionID.IsValid() && Payload.IsValid();
		}


		public override string ToString()
		{
			return string.Format("Store={0}, TransactionID={1}, Payload={2})", Store, TransactionID, Payload);
		}
	}


	/// <summary>
	/// These field names match the keys inside the nested Payload JSON.
	/// </summary>
	public class ReceiptPayloadGooglePlay
	{
		public string json;
		public string signature;


		public bool IsValid()
		{
			return json.IsValid() && signature.IsValid();
		}


		public override string ToString()
		{
			return string.Format("(json={0}, signature={1})", json, signature);
		}
	}


	private class OnValidItemsBuiltEvent : UnityEvent<List<IAPData>> { }


	private void OnPostValidateSuccess()
	{
		LogObj.Log("Running post validate success");

		// The first purchase is recorded only once. The local flag is set immediately while the
		// server write runs as a coroutine.
		if (SingletonBehaviour<AdManager>.Instance.UserHasEverPurchasedIAP == false)
		{
			StartCoroutine(SingletonBehaviour<PlayFabDataManager>.Instance.SetUserDataValue(PlayFabDataManager.USERDATAKEY_HASEVERPURCHASEDIAP, true, UserDataPermission.Private));
			SingletonBehaviour<AdManager>.Instance.UserHasEverPurchasedIAP = true;
		}
	}
}
