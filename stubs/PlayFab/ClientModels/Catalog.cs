// Stands in for the PlayFab client SDK's catalog, store and purchase models.
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public class GetCatalogItemsRequest
    {
        public string CatalogVersion;
    }

    public class GetCatalogItemsResult
    {
        public List<CatalogItem> Catalog;
    }

    /// <summary>
    /// Unlike the SDK's CatalogItem, this has no Consumable, Container or Tags fields, so uses and
    /// container contents can't be read from it.
    /// </summary>
    public class CatalogItem
    {
        public string ItemId;
        public string ItemClass;
        public string DisplayName;
        public string Description;
        /// <summary>The item's custom data: a JSON string.</summary>
        public string CustomData;
        public Dictionary<string, uint> VirtualCurrencyPrices;
        public CatalogItemBundleInfo Bundle;
    }

    public class CatalogItemBundleInfo
    {
        public List<string> BundledItems;
        public Dictionary<string, uint> BundledVirtualCurrencies;
    }

    public class GetStoreItemsRequest
    {
        public string CatalogVersion;
        public string StoreId;
    }

    public class GetStoreItemsResult
    {
        public List<StoreItem> Store;
    }

    public class StoreItem
    {
        public string ItemId;
        public Dictionary<string, uint> VirtualCurrencyPrices;
    }

    public class PurchaseItemRequest
    {
        public string CatalogVersion;
        public string StoreId;
        public string ItemId;
        public string VirtualCurrency;
        public int Price;
    }

    public class PurchaseItemResult
    {
        public List<ItemInstance> Items;
    }
}
