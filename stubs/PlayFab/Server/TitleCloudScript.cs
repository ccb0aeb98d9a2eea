// Part of the PlayFab stand-in (the game's server): the title's cloud script functions. They are
// the title's own server rules, not rebuilt: each answers with the fields its caller reads,
// worked out from the player's state and the title data.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;

namespace PlayFab
{
    internal static class TitleCloudScript
    {
        /// <summary>
        /// Runs a function; its return value goes to the client as JSON (null: nothing). An unknown
        /// name throws MissingMethodException.
        /// </summary>
        public static object Run(ServerPlayer player, string functionName, JObject args)
        {
            ServerTitle title = PlayFabServer.Title;
            switch (functionName)
            {
                case "CheckStarterPack":
                    if (!player.StarterPackGranted)
                    {
                        PlayFabServer.Grant(player, title.StarterPack);
                        player.StarterPackGranted = true;
                    }
                    return null;
                case "CheckDefaultPlayerData":
                    foreach (var entry in title.DefaultUserData)
                        if (!player.UserData.ContainsKey(entry.Key)) player.SetUserData(entry.Key, entry.Value);
                    return null;
                case "grantTutorialReward":
                    if (!player.TutorialRewardGranted)
                    {
                        PlayFabServer.Grant(player, title.TutorialReward);
                        player.TutorialRewardGranted = true;
                    }
                    return null;
                case "reportRide":
                    // A ride of the full eight seconds extends the streak; the best streak is the TotalStreak statistic.
                    player.RideStreak = (float)args["rideTime"] >= 8f ? player.RideStreak + 1 : 0;
                    PlayFabServer.UpdateStatistic(player, "TotalStreak", player.RideStreak, true);
                    return null;
                case "addPrizeMoney":
                {
                    int amount = (int?)args["addChars"] ?? (int?)args["PrizeMoney"] ?? 0;
                    PlayFabServer.AddCurrency(player, "PM", amount);
                    PlayFabServer.UpdateStatistic(player, "TotalPM", amount, false);
                    return PrizeMoney(player);
                }
                case "grantCampaignItemsAndProceed":
                    return GrantCampaignItems(player, (string)args["itemID"], (int)args["newCampaignProgress"]);
                case "buyRetry":
                {
                    // The parameter names the title data key holding the price.
                    string price;
                    int cost;
                    if (!title.TitleData.TryGetValue((string)args["newPrize"] ?? string.Empty, out price) || !int.TryParse(price, out cost))
                        return Failure("InvalidPrice");
                    return PayPrizeMoney(player, cost);
                }
                case "trySubtractAdViews":
                    return new { Success = TryTakeAdView(player) };
                case "playIAPAd":
                {
                    bool success = TryTakeAdView(player);
                    int lastView = (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
                    if (success) player.SetUserData("LastIAPView", lastView.ToString());
                    return new { Success = success, LastIAPView = lastView, Balance = player.Balance("AV") };
                }
                case "reportIAPAdView":
                {
                    // The reward is the prize money bundled with the watched IAP item.
                    ServerCatalogItem item = title.FindItem("Main", (string)args["value"]);
                    uint reward;
                    if (item == null || item.Bundle == null || item.Bundle.BundledVirtualCurrencies == null || !item.Bundle.BundledVirtualCurrencies.TryGetValue("PM", out reward))
                        return Failure("ItemNotFound");
                    PlayFabServer.AddCurrency(player, "PM", (int)reward);
                    return PrizeMoney(player);
                }
                case "requestCardSetReward":
                {
                    // A set whose cards are all owned grants its reward card (the first bundled item) once.
                    ServerCatalogItem set = PlayFabServer.RequireItem("Main", (string)args["id"]);
                    JToken cards = JObject.Parse(set.CustomDataText ?? "{}")["Cards"];
                    bool complete = cards != null && cards.All(c => Owns(player, (string)c));
                    string reward = set.Bundle != null && set.Bundle.BundledItems != null && set.Bundle.BundledItems.Count > 0 ? set.Bundle.BundledItems[0] : null;
                    if (!complete || reward == null) return Failure("SetIncomplete");
                    if (!Owns(player, reward)) PlayFabServer.Grant(player, PlayFabServer.RequireItem("Main", reward));
                    return null;
                }
                case "reportKeepItems":
                    PlayFabServer.UpdateStatistic(player, "TotalCards", args["instances"].Count(), false);
                    return null;
                case "sellBackItems":
                {
                    // Each sold card gives back one use of its instance for the card's catalog PM price.
                    foreach (JToken instanceId in args["instances"])
                    {
                        ServerItemInstance instance = player.FindInstance((string)instanceId);
                        if (instance == null) continue;
                        ServerCatalogItem card = title.FindItem(instance.CatalogVersion, instance.ItemId);
                        uint price = 0;
                        if (card != null && card.VirtualCurrencyPrices != null) card.VirtualCurrencyPrices.TryGetValue("PM", out price);
                        PlayFabServer.Consume(player, instance, instance.RemainingUses.HasValue ? 1 : 0);
                        PlayFabServer.AddCurrency(player, "PM", (int)price);
                    }
                    return PrizeMoney(player);
                }
                case "reportGamePoints":
                    PlayFabServer.UpdateStatistic(player, "GamePoints", (int)args["Score"], true);
                    return null;
                case "payAndUnlockItem":
                case "buyUnlockedItem":
                {
                    ServerCatalogItem item = PlayFabServer.RequireItem("Main", (string)args["playfabID"]);
                    uint price = 0;
                    if (item.VirtualCurrencyPrices != null) item.VirtualCurrencyPrices.TryGetValue("PM", out price);
                    if (player.Balance("PM") < price) return Failure("InsufficientFunds");
                    ServerItemInstance instance = functionName == "buyUnlockedItem" ? player.FindInstance((string)args["instanceID"]) : null;
                    if (instance == null)
                    {
                        PlayFabServer.Grant(player, item);
                        instance = player.Inventory.Last(i => i.ItemId == item.ItemId);
                    }
                    PlayFabServer.Pay(player, "PM", (int)price);
                    if (instance.CustomData == null) instance.CustomData = new Dictionary<string, string>();
                    instance.CustomData["isOwned"] = "true";
                    return PrizeMoney(player);
                }
                case "unlockAthleteWithToken":
                    // Tokens come from validated store receipts, and no receipt validates here.
                    return Failure("InvalidToken");
            }
            throw new MissingMethodException("No function named " + functionName + " was found to execute");
        }

        static object GrantCampaignItems(ServerPlayer player, string itemId, int newCampaignProgress)
        {
            player.SetUserData("CampaignStageProgress", newCampaignProgress.ToString());
            if (string.IsNullOrEmpty(itemId)) return new { NoItems = true };
            ServerCatalogItem item = PlayFabServer.Title.FindItem("Main", itemId);
            if (item == null) return Failure("ItemNotFound");
            ItemInstance granted = PlayFabServer.Grant(player, item)[0];
            return new
            {
                granted.ItemId,
                granted.ItemInstanceId,
                granted.ItemClass,
                granted.DisplayName,
                granted.RemainingUses,
                item.Description,
                CustomData = item.CustomDataText
            };
        }

        static bool TryTakeAdView(ServerPlayer player)
        {
            if (player.Balance("AV") <= 0) return false;
            PlayFabServer.AddCurrency(player, "AV", -1);
            return true;
        }

        static object PayPrizeMoney(ServerPlayer player, int cost)
        {
            if (player.Balance("PM") < cost) return Failure("InsufficientFunds");
            PlayFabServer.Pay(player, "PM", cost);
            return PrizeMoney(player);
        }

        static bool Owns(ServerPlayer player, string itemId)
        {
            return player.Inventory.Any(i => i.ItemId == itemId && (!i.RemainingUses.HasValue || i.RemainingUses.Value > 0));
        }

        static object PrizeMoney(ServerPlayer player)
        {
            return new { PM = player.Balance("PM") };
        }

        static object Failure(string reason)
        {
            return new { Failure = reason };
        }
    }
}
