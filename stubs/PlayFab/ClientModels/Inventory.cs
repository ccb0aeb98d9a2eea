// Stands in for the PlayFab client SDK's inventory models: inventory, consuming, containers and
// coupons.
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public class GetUserInventoryRequest
    {
    }

    public class GetUserInventoryResult
    {
        public List<ItemInstance> Inventory;
        public Dictionary<string, int> VirtualCurrency;
    }

    /// <summary>
    /// Unlike the SDK's ItemInstance, this has no CatalogVersion, purchase date or expiration.
    /// </summary>
    public class ItemInstance
    {
        public string ItemId;
        public string ItemInstanceId;
        public string ItemClass;
        public string DisplayName;
        public int? RemainingUses;
        public Dictionary<string, string> CustomData;
    }

    public class ConsumeItemRequest
    {
        public string ItemInstanceId;
        public int ConsumeCount;
    }

    public class ConsumeItemResult
    {
        public int RemainingUses;
    }

    public class UnlockContainerInstanceRequest
    {
        public string CatalogVersion;
        public string ContainerItemInstanceId;
    }

    public class UnlockContainerItemResult
    {
        public List<ItemInstance> GrantedItems;
    }

    public class RedeemCouponRequest
    {
        public string CouponCode;
    }

    public class RedeemCouponResult
    {
        public List<ItemInstance> GrantedItems;
    }
}
