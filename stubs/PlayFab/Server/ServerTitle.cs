// Part of the PlayFab stand-in (the game's server): the title's data as read from title.json —
// catalogs, stores, title data, news, coupons, currencies and the grants its rules hand out.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;

// The fields are filled from title.json by Newtonsoft.Json.
#pragma warning disable 0649

namespace PlayFab
{
    internal class ServerTitle
    {
        public string TitleId;
        public Dictionary<string, List<ServerCatalogItem>> Catalogs = new Dictionary<string, List<ServerCatalogItem>>();
        public Dictionary<string, List<StoreItem>> Stores = new Dictionary<string, List<StoreItem>>();
        public Dictionary<string, string> TitleData = new Dictionary<string, string>();
        public List<TitleNewsItem> News = new List<TitleNewsItem>();
        /// <summary>Coupon code to the ItemIds it grants (catalog "Main"); each code redeems once.</summary>
        public Dictionary<string, List<string>> Coupons = new Dictionary<string, List<string>>();
        /// <summary>The virtual currencies and the balance a new player starts with.</summary>
        public Dictionary<string, int> VirtualCurrencies = new Dictionary<string, int>();
        /// <summary>ItemIds (catalog "Main") the CheckStarterPack rule grants once per player.</summary>
        public List<string> StarterPack = new List<string>();
        /// <summary>ItemIds (catalog "Main") the grantTutorialReward rule grants once per player.</summary>
        public List<string> TutorialReward = new List<string>();
        /// <summary>User data the CheckDefaultPlayerData rule writes where the key is missing.</summary>
        public Dictionary<string, string> DefaultUserData = new Dictionary<string, string>();

        public static ServerTitle Load(string path)
        {
            if (!File.Exists(path))
                throw new FileNotFoundException("PlayFab stand-in: title data file not found (set PlayFabServer.TitleFilePath or " + PlayFabServer.TitleEnvironmentVariable + ")", path);
            ServerTitle title = JsonConvert.DeserializeObject<ServerTitle>(File.ReadAllText(path));
            foreach (var catalog in title.Catalogs)
                foreach (var item in catalog.Value) item.CatalogVersion = catalog.Key;
            return title;
        }

        public ServerCatalogItem FindItem(string catalogVersion, string itemId)
        {
            List<ServerCatalogItem> catalog;
            if (catalogVersion == null || !Catalogs.TryGetValue(catalogVersion, out catalog)) return null;
            return catalog.Find(i => i.ItemId == itemId);
        }
    }

    internal class ServerCatalogItem
    {
        public string ItemId;
        public string ItemClass;
        public string DisplayName;
        public string Description;
        /// <summary>A JSON object, or a string holding one.</summary>
        public JToken CustomData;
        public Dictionary<string, uint> VirtualCurrencyPrices;
        public CatalogItemBundleInfo Bundle;
        /// <summary>For a container: the ItemIds granted when it is unlocked.</summary>
        public List<string> Contents;
        /// <summary>Uses per grant; a consumable item stacks its uses on the one instance a player holds.</summary>
        public int? UsageCount;
        [JsonIgnore] public string CatalogVersion;

        public string CustomDataText
        {
            get
            {
                if (CustomData == null || CustomData.Type == JTokenType.Null) return null;
                return CustomData.Type == JTokenType.String ? (string)CustomData : CustomData.ToString(Formatting.None);
            }
        }

        public CatalogItem ToClient()
        {
            return new CatalogItem
            {
                ItemId = ItemId,
                ItemClass = ItemClass,
                DisplayName = DisplayName,
                Description = Description,
                CustomData = CustomDataText,
                VirtualCurrencyPrices = VirtualCurrencyPrices == null ? null : new Dictionary<string, uint>(VirtualCurrencyPrices),
                Bundle = Bundle == null ? null : new CatalogItemBundleInfo
                {
                    BundledItems = Bundle.BundledItems == null ? null : new List<string>(Bundle.BundledItems),
                    BundledVirtualCurrencies = Bundle.BundledVirtualCurrencies == null ? null : new Dictionary<string, uint>(Bundle.BundledVirtualCurrencies)
                }
            };
        }
    }
}
