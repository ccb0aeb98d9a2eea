// Part of the PlayFab stand-in (the game's server): the state behind PlayFabClientAPI — the title
// read from title.json and the players of this run, held in memory — and the rules shared by its
// calls (granting items, statistics, leaderboards).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PlayFab.ClientModels;

namespace PlayFab
{
    public static class PlayFabServer
    {
        public const string TitleEnvironmentVariable = "IXRONIX_PLAYFAB_TITLE";

        static string titleFilePath;
        static ServerTitle title;
        static readonly List<ServerPlayer> players = new List<ServerPlayer>();
        static readonly HashSet<string> redeemedCoupons = new HashSet<string>();
        static long nextId;

        /// <summary>The player whose session the client holds; null before a login.</summary>
        internal static ServerPlayer LoggedIn;

        /// <summary>
        /// The title data file. Unless set, the environment variable IXRONIX_PLAYFAB_TITLE names
        /// it, else it is title.json beside the stand-in's assembly. Setting it reloads the title.
        /// </summary>
        public static string TitleFilePath
        {
            get
            {
                if (titleFilePath != null) return titleFilePath;
                string fromEnvironment = Environment.GetEnvironmentVariable(TitleEnvironmentVariable);
                if (!string.IsNullOrEmpty(fromEnvironment)) return fromEnvironment;
                return Path.Combine(Path.GetDirectoryName(typeof(PlayFabServer).Assembly.Location), "title.json");
            }
            set
            {
                titleFilePath = value;
                title = null;
            }
        }

        /// <summary>Forgets every player, session and redeemed coupon; the title is read again on next use.</summary>
        public static void Reset()
        {
            players.Clear();
            redeemedCoupons.Clear();
            LoggedIn = null;
            nextId = 0;
            title = null;
        }

        internal static ServerTitle Title
        {
            get
            {
                if (title == null) title = ServerTitle.Load(TitleFilePath);
                return title;
            }
        }

        internal static List<ServerPlayer> Players
        {
            get { return players; }
        }

        /// <summary>Content storage: the folder "content" beside the title data file.</summary>
        internal static string ContentFolder
        {
            get { return Path.Combine(Path.GetDirectoryName(Path.GetFullPath(TitleFilePath)), "content"); }
        }

        internal static string NewId()
        {
            return (0x1D0000000000 + ++nextId).ToString("X16");
        }

        internal static ServerPlayer CreatePlayer(string customId)
        {
            var player = new ServerPlayer { PlayFabId = NewId(), CustomId = customId };
            foreach (var currency in Title.VirtualCurrencies) player.VirtualCurrency[currency.Key] = currency.Value;
            players.Add(player);
            return player;
        }

        /// <summary>A coupon code can be redeemed once in the title; false if it already was.</summary>
        internal static bool RedeemCouponOnce(string code)
        {
            return redeemedCoupons.Add(code);
        }

        internal static ServerCatalogItem RequireItem(string catalogVersion, string itemId)
        {
            ServerCatalogItem item = Title.FindItem(catalogVersion, itemId);
            if (item == null) throw new PlayFabServerException(PlayFabErrorCode.ItemNotFound, "Item not found in catalog " + catalogVersion + ": " + itemId);
            return item;
        }

        /// <summary>
        /// Grants an item: a consumable adds its uses to the instance the player holds (or starts
        /// one), anything else is a new instance; a bundle also grants its items and currencies.
        /// Returns the granted instances as they stand afterwards.
        /// </summary>
        internal static List<ItemInstance> Grant(ServerPlayer player, ServerCatalogItem item)
        {
            var granted = new List<ItemInstance>();
            GrantInto(player, item, granted);
            return granted;
        }

        internal static List<ItemInstance> Grant(ServerPlayer player, IEnumerable<string> itemIds)
        {
            var granted = new List<ItemInstance>();
            foreach (string itemId in itemIds) GrantInto(player, RequireItem("Main", itemId), granted);
            return granted;
        }

        static void GrantInto(ServerPlayer player, ServerCatalogItem item, List<ItemInstance> granted)
        {
            ServerItemInstance instance = null;
            if (item.UsageCount.HasValue)
                instance = player.Inventory.Find(i => i.ItemId == item.ItemId && i.CatalogVersion == item.CatalogVersion && i.RemainingUses.HasValue);
            if (instance != null)
            {
                instance.RemainingUses += item.UsageCount.Value;
            }
            else
            {
                instance = new ServerItemInstance
                {
                    ItemId = item.ItemId,
                    ItemInstanceId = NewId(),
                    ItemClass = item.ItemClass,
                    DisplayName = item.DisplayName,
                    CatalogVersion = item.CatalogVersion,
                    RemainingUses = item.UsageCount
                };
                player.Inventory.Add(instance);
            }
            granted.Add(instance.ToClient());
            if (item.Bundle == null) return;
            if (item.Bundle.BundledItems != null)
                foreach (string bundled in item.Bundle.BundledItems) GrantInto(player, RequireItem(item.CatalogVersion, bundled), granted);
            if (item.Bundle.BundledVirtualCurrencies != null)
                foreach (var currency in item.Bundle.BundledVirtualCurrencies) AddCurrency(player, currency.Key, (int)currency.Value);
        }

        /// <summary>Takes uses from an instance; one with no uses left (or none at all) leaves the inventory.</summary>
        internal static int Consume(ServerPlayer player, ServerItemInstance instance, int count)
        {
            if (instance.RemainingUses.HasValue)
            {
                if (count <= 0 || instance.RemainingUses.Value < count)
                    throw new PlayFabServerException(PlayFabErrorCode.NoRemainingUses, "Not enough uses left on item instance " + instance.ItemInstanceId);
                instance.RemainingUses -= count;
            }
            if (!instance.RemainingUses.HasValue || instance.RemainingUses.Value <= 0) player.Inventory.Remove(instance);
            return instance.RemainingUses ?? 0;
        }

        internal static void AddCurrency(ServerPlayer player, string currency, int amount)
        {
            player.VirtualCurrency[currency] = player.Balance(currency) + amount;
        }

        internal static void Pay(ServerPlayer player, string currency, int price)
        {
            if (player.Balance(currency) < price)
                throw new PlayFabServerException(PlayFabErrorCode.InsufficientFunds, "Insufficient " + currency + " funds: " + player.Balance(currency) + " < " + price);
            AddCurrency(player, currency, -price);
        }

        /// <summary>
        /// Updates a statistic and its "_weekly" and "_season" versions; with keepMax the new value
        /// replaces the old only if higher, otherwise it is added.
        /// </summary>
        internal static void UpdateStatistic(ServerPlayer player, string name, int value, bool keepMax)
        {
            foreach (string statistic in new[] { name, name + "_weekly", name + "_season" })
            {
                int current;
                bool had = player.Statistics.TryGetValue(statistic, out current);
                player.Statistics[statistic] = keepMax ? (had ? Math.Max(current, value) : value) : current + value;
            }
        }

        /// <summary>The given players holding the statistic, highest value first (ties: earlier player first).</summary>
        internal static List<PlayerLeaderboardEntry> Rank(string statistic, IEnumerable<ServerPlayer> among)
        {
            return among.Where(p => p.Statistics.ContainsKey(statistic))
                .OrderByDescending(p => p.Statistics[statistic])
                .Select((p, i) => new PlayerLeaderboardEntry { PlayFabId = p.PlayFabId, DisplayName = p.DisplayName, StatValue = p.Statistics[statistic], Position = i })
                .ToList();
        }
    }

    /// <summary>A call the server refuses; the client answers it through the error callback.</summary>
    internal class PlayFabServerException : Exception
    {
        public readonly PlayFabErrorCode Code;

        public PlayFabServerException(PlayFabErrorCode code, string message) : base(message)
        {
            Code = code;
        }

        public PlayFabError ToError()
        {
            bool unauthorized = Code == PlayFabErrorCode.NotAuthenticated;
            return new PlayFabError
            {
                HttpCode = unauthorized ? 401 : 400,
                HttpStatus = unauthorized ? "Unauthorized" : "BadRequest",
                Error = Code,
                ErrorMessage = Message
            };
        }
    }
}
