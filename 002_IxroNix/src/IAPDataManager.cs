/*
 * Manages IAP entries from the "Main" catalog; PricesUpdated only re-raises the base
 * collection-updated notification.
 */
using PlayFab.ClientModels;



public class IAPDataManager : PlayFabEntityDataManager<IAPDataManager, IAPData> {

	protected override string playfabCatalog {
		get {
			return "Main";
		}
	}

	public void PricesUpdated() {
		base.NotifyUpdatedCollection();
	}



}
