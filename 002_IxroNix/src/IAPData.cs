using IxroNix;
using UnityEngine;
using PlayFab.ClientModels;


public class IAPData : PlayFabEntityData {
	public enum IAPType {
		UNDEFINED = 0,
		AD,
		STORE,
		UNLOCK
	}
	public enum IAPStore {
		UNDEFINED = 0,
		ANDROID,
		IOS
	}

	public IAPType type;
	public bool allowedStore;
	public int prizeMoneyReward;
	public string realMoneyCostString;
	public decimal localizedRealMoneyCostValue = 0;
	public int order;
	public string iconImage;

	public float valueModifier;
	public int playfabRMCost;
	public string targetPlayFabItem;


	public override void SetCatalogItem (CatalogItem item)
	{
		base.SetCatalogItem (item);

		var source = new JSONObject(item.CustomData);
		//Get info from customdata
		UtilityTG.ParseAndAssignEnum (ref type, source ["Type"].stringValue);
		source.GetField (ref order, "Order");
		source.GetField (ref iconImage, "IconImage");

		IAPStore store = IAPStore.UNDEFINED;
#if UNITY_ANDROID
		store = IAPStore.ANDROID;
#endif
#if UNITY_IOS
		store = IAPStore.IOS;
#endif

		if (source ["Platforms"].IsArray) {
			for (int i = 0; i < source ["Platforms"].Count; i++) {
				if (string.Equals(source ["Platforms"] [i].stringValue, store.ToString(), System.StringComparison.OrdinalIgnoreCase)) {
					allowedStore = true;
					break;
				}
			}
		} else {
			Debug.LogError ("Platforms of " + name + " does not have Platforms array in primarycatalog. Catalog DOES NOT have native price set for the platform!");
		}
		if (type == IAPType.AD) {
			allowedStore = true;
			Debug.LogError ("AD REMOVED. NOT IMPLEMENTED");
		}



		//IAP sets customdata prizemoneyreward to nothing. Replace it if it exists.
		CatalogItemBundleInfo bundle = item.Bundle;
		var bundledCurrencies = bundle != null ? bundle.BundledVirtualCurrencies : null;
		if (bundledCurrencies != null && bundledCurrencies.ContainsKey("PM")) {
			prizeMoneyReward = (int)bundledCurrencies ["PM"];
		}

		localizedRealMoneyCostValue = new decimal (0);

		valueModifier = 1f;

		//Get rm cost, playfab prices are already modified by buyitem func
		playfabRMCost = 0; 
		uint realCost = 0;
		if (item.VirtualCurrencyPrices != null) {
			item.VirtualCurrencyPrices.TryGetValue ("RM", out realCost);
			playfabRMCost = (int)realCost;
		}}
}
