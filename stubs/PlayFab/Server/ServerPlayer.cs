// Part of the PlayFab stand-in (the game's server): one player's account, held in memory.
using System.Collections.Generic;
using PlayFab.ClientModels;

namespace PlayFab
{
    internal class ServerPlayer
    {
        public string PlayFabId;
        public string CustomId;
        public string DisplayName;
        public string FacebookToken;
        public bool StarterPackGranted;
        public bool TutorialRewardGranted;
        /// <summary>Successful rides in a row, as reportRide sees them.</summary>
        public int RideStreak;
        public readonly Dictionary<string, string> UserData = new Dictionary<string, string>();
        public readonly Dictionary<string, int> Statistics = new Dictionary<string, int>();
        public readonly Dictionary<string, int> VirtualCurrency = new Dictionary<string, int>();
        public readonly List<ServerItemInstance> Inventory = new List<ServerItemInstance>();

        public ServerItemInstance FindInstance(string itemInstanceId)
        {
            return Inventory.Find(i => i.ItemInstanceId == itemInstanceId);
        }

        public int Balance(string currency)
        {
            int balance;
            VirtualCurrency.TryGetValue(currency, out balance);
            return balance;
        }

        public void SetUserData(string key, string value)
        {
            if (value == null) UserData.Remove(key);
            else UserData[key] = value;
        }
    }

    internal class ServerItemInstance
    {
        public string ItemId;
        public string ItemInstanceId;
        public string ItemClass;
        public string DisplayName;
        public string CatalogVersion;
        public int? RemainingUses;
        public Dictionary<string, string> CustomData;

        /// <summary>
        /// The client copy leaves CatalogVersion unset, unlike PlayFab, whose inventory answers
        /// give each item instance the catalog version it was granted from.
        /// </summary>
        public ItemInstance ToClient()
        {
            return new ItemInstance
            {
                ItemId = ItemId,
                ItemInstanceId = ItemInstanceId,
                ItemClass = ItemClass,
                DisplayName = DisplayName,
                RemainingUses = RemainingUses,
                CustomData = CustomData == null ? null : new Dictionary<string, string>(CustomData)
            };
        }
    }
}
