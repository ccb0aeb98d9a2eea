// Stands in for the PlayFab client SDK's API: each call is answered on a later frame (never inside
// the call) by the in-memory server in Server/, from the state of the logged-in player.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        public static bool IsClientLoggedIn()
        {
            return PlayFabServer.LoggedIn != null;
        }

        /// <summary>Finds the player of this custom id (or creates it when CreateAccount is set) and opens its session.</summary>
        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(false, player =>
            {
                string titleId = string.IsNullOrEmpty(request.TitleId) ? PlayFabSettings.TitleId : request.TitleId;
                string ownTitleId = PlayFabServer.Title.TitleId;
                // When the server's own title id is empty, any title id passes, even an empty one,
                // whereas the SDK fails a login that has no title id.
                if (!string.IsNullOrEmpty(ownTitleId) && titleId != ownTitleId) throw Fail(PlayFabErrorCode.InvalidTitleId, "Invalid title id: " + titleId);
                if (string.IsNullOrEmpty(request.CustomId)) throw Fail(PlayFabErrorCode.InvalidParams, "CustomId is required");
                ServerPlayer found = PlayFabServer.Players.Find(p => p.CustomId == request.CustomId);
                bool created = found == null;
                if (created)
                {
                    if (request.CreateAccount != true) throw Fail(PlayFabErrorCode.AccountNotFound, "User not found");
                    found = PlayFabServer.CreatePlayer(request.CustomId);
                }
                PlayFabServer.LoggedIn = found;
                return new LoginResult { PlayFabId = found.PlayFabId, NewlyCreated = created };
            }, resultCallback, errorCallback);
        }

        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(true, player =>
            {
                // Logs stays empty because nothing here collects the script's log output, unlike
                // the SDK, where it holds the script's log lines; GeneratePlayStreamEvent is
                // ignored.
                var result = new ExecuteCloudScriptResult { Logs = new List<LogStatement>() };
                try
                {
                    JObject args = request.FunctionParameter == null ? new JObject() : JObject.FromObject(request.FunctionParameter);
                    // The result crosses the wire as JSON, as from the real server.
                    result.FunctionResult = SimpleJson.DeserializeObject(SimpleJson.SerializeObject(TitleCloudScript.Run(player, request.FunctionName, args)));
                }
                catch (MissingMethodException e)
                {
                    result.Error = new ScriptExecutionError { Error = "CloudScriptNotFound", Message = e.Message };
                }
                catch (Exception e)
                {
                    // A function that fails reports it in the result; the call itself succeeds.
                    result.Error = new ScriptExecutionError { Error = "JavascriptException", Message = e.Message, StackTrace = e.StackTrace };
                }
                return result;
            }, resultCallback, errorCallback);
        }

        public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(true, player =>
            {
                List<ServerCatalogItem> catalog;
                PlayFabServer.Title.Catalogs.TryGetValue(request.CatalogVersion ?? "Main", out catalog);
                return new GetCatalogItemsResult { Catalog = catalog == null ? new List<CatalogItem>() : catalog.Select(i => i.ToClient()).ToList() };
            }, resultCallback, errorCallback);
        }

        public static void GetStoreItems(GetStoreItemsRequest request, Action<GetStoreItemsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(true, player => new GetStoreItemsResult
            {
                Store = FindStore(request.StoreId).Select(s => new StoreItem { ItemId = s.ItemId, VirtualCurrencyPrices = s.VirtualCurrencyPrices == null ? null : new Dictionary<string, uint>(s.VirtualCurrencyPrices) }).ToList()
            }, resultCallback, errorCallback);
        }

        /// <summary>Buys an item at its store price (or catalog price without a store) and grants it, a bundle with its contents.</summary>
        public static void PurchaseItem(PurchaseItemRequest request, Action<PurchaseItemResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(true, player =>
            {
                ServerCatalogItem item = PlayFabServer.RequireItem(request.CatalogVersion ?? "Main", request.ItemId);
                Dictionary<string, uint> prices = item.VirtualCurrencyPrices;
                if (!string.IsNullOrEmpty(request.StoreId))
                {
                    StoreItem storeItem = FindStore(request.StoreId).Find(s => s.ItemId == request.ItemId);
                    if (storeItem == null) throw Fail(PlayFabErrorCode.ItemNotFound, "Item " + request.ItemId + " is not in store " + request.StoreId);
                    prices = storeItem.VirtualCurrencyPrices;
                }
                uint price;
                if (prices == null || request.VirtualCurrency == null || !prices.TryGetValue(request.VirtualCurrency, out price))
                    throw Fail(PlayFabErrorCode.WrongVirtualCurrency, "Item " + request.ItemId + " has no price in " + request.VirtualCurrency);
                if (request.Price != price) throw Fail(PlayFabErrorCode.WrongPrice, "Price given " + request.Price + ", item price " + price);
                PlayFabServer.Pay(player, request.VirtualCurrency, (int)price);
                return new PurchaseItemResult { Items = PlayFabServer.Grant(player, item) };
            }, resultCallback, errorCallback);
        }

        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(true, player => new GetUserInventoryResult
            {
                Inventory = player.Inventory.Select(i => i.ToClient()).ToList(),
                VirtualCurrency = new Dictionary<string, int>(player.VirtualCurrency)
            }, resultCallback, errorCallback);
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(true, player => new GetUserDataResult
            {
                Data = player.UserData.Where(d => request.Keys == null || request.Keys.Contains(d.Key))
                    .ToDictionary(d => d.Key, d => new UserDataRecord { Value = d.Value })
            }, resultCallback, errorCallback);
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(true, player =>
            {
                if (request.Data != null)
                    foreach (var entry in request.Data) player.SetUserData(entry.Key, entry.Value);
                return new UpdateUserDataResult();
            }, resultCallback, errorCallback);
        }

        /// <summary>Takes uses from an owned instance; it leaves the inventory at 0.</summary>
        public static void ConsumeItem(ConsumeItemRequest request, Action<ConsumeItemResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(true, player =>
            {
                ServerItemInstance instance = RequireInstance(player, request.ItemInstanceId, PlayFabErrorCode.ItemNotOwned);
                if (!instance.RemainingUses.HasValue) throw Fail(PlayFabErrorCode.NoRemainingUses, "Item instance " + instance.ItemInstanceId + " is not consumable");
                return new ConsumeItemResult { RemainingUses = PlayFabServer.Consume(player, instance, request.ConsumeCount) };
            }, resultCallback, errorCallback);
        }

        /// <summary>Opens an owned container: takes one use (or the instance) and grants its contents.</summary>
        public static void UnlockContainerInstance(UnlockContainerInstanceRequest request, Action<UnlockContainerItemResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(true, player =>
            {
                ServerItemInstance instance = RequireInstance(player, request.ContainerItemInstanceId, PlayFabErrorCode.ContainerNotOwned);
                ServerCatalogItem container = PlayFabServer.Title.FindItem(instance.CatalogVersion, instance.ItemId);
                if (container == null || container.Contents == null) throw Fail(PlayFabErrorCode.InvalidContainerItem, "Item " + instance.ItemId + " is not a container");
                PlayFabServer.Consume(player, instance, instance.RemainingUses.HasValue ? 1 : 0);
                return new UnlockContainerItemResult { GrantedItems = container.Contents.SelectMany(id => PlayFabServer.Grant(player, PlayFabServer.RequireItem(container.CatalogVersion, id))).ToList() };
            }, resultCallback, errorCallback);
        }

        /// <summary>Grants a coupon's items; each code works once.</summary>
        public static void RedeemCoupon(RedeemCouponRequest request, Action<RedeemCouponResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(true, player =>
            {
                List<string> itemIds;
                if (request.CouponCode == null || !PlayFabServer.Title.Coupons.TryGetValue(request.CouponCode, out itemIds))
                    throw Fail(PlayFabErrorCode.CouponCodeNotFound, "Coupon code not found");
                if (!PlayFabServer.RedeemCouponOnce(request.CouponCode)) throw Fail(PlayFabErrorCode.CouponAlreadyRedeemed, "Coupon already redeemed");
                return new RedeemCouponResult { GrantedItems = PlayFabServer.Grant(player, itemIds) };
            }, resultCallback, errorCallback);
        }

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(true, player => new GetTitleDataResult
            {
                Data = PlayFabServer.Title.TitleData.Where(d => request.Keys == null || request.Keys.Contains(d.Key)).ToDictionary(d => d.Key, d => d.Value)
            }, resultCallback, errorCallback);
        }

        public static void GetTitleNews(GetTitleNewsRequest request, Action<GetTitleNewsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(true, player => new GetTitleNewsResult
            {
                News = PlayFabServer.Title.News.Take(request.Count ?? 10).Select(n => new TitleNewsItem { NewsId = n.NewsId, Title = n.Title, Body = n.Body }).ToList()
            }, resultCallback, errorCallback);
        }

        /// <summary>A file:// URL to the key's file in the content folder beside title.json; FileNotFound if there is none.</summary>
        public static void GetContentDownloadUrl(GetContentDownloadUrlRequest request, Action<GetContentDownloadUrlResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(true, player =>
            {
                // ThruCDN is ignored here; the SDK's server answers with an HTTP URL either way.
                string path = Path.Combine(PlayFabServer.ContentFolder, request.Key ?? string.Empty);
                if (!File.Exists(path)) throw Fail(PlayFabErrorCode.FileNotFound, "No content under key " + request.Key);
                return new GetContentDownloadUrlResult { URL = new Uri(Path.GetFullPath(path)).AbsoluteUri };
            }, resultCallback, errorCallback);
        }

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(true, player => new GetLeaderboardResult
            {
                Leaderboard = PlayFabServer.Rank(request.StatisticName, PlayFabServer.Players).Skip(request.StartPosition).Take(request.MaxResultsCount ?? 10).ToList()
            }, resultCallback, errorCallback);
        }

        /// <summary>The player and its friends; no friends exist on this server, so only the player (if it has the statistic).</summary>
        public static void GetFriendLeaderboard(GetFriendLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(true, player => new GetLeaderboardResult
            {
                Leaderboard = PlayFabServer.Rank(request.StatisticName, new[] { player }).Skip(request.StartPosition).Take(request.MaxResultsCount ?? 10).ToList()
            }, resultCallback, errorCallback);
        }

        /// <summary>A window of the ranking centred on the player; a player without the statistic is placed last with 0.</summary>
        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(true, player =>
            {
                ServerPlayer target = request.PlayFabId == null ? player : PlayFabServer.Players.Find(p => p.PlayFabId == request.PlayFabId);
                if (target == null) throw Fail(PlayFabErrorCode.AccountNotFound, "Player not found: " + request.PlayFabId);
                List<PlayerLeaderboardEntry> ranking = PlayFabServer.Rank(request.StatisticName, PlayFabServer.Players);
                int index = ranking.FindIndex(e => e.PlayFabId == target.PlayFabId);
                if (index < 0)
                {
                    index = ranking.Count;
                    ranking.Add(new PlayerLeaderboardEntry { PlayFabId = target.PlayFabId, DisplayName = target.DisplayName, StatValue = 0, Position = index });
                }
                int count = request.MaxResultsCount ?? 10;
                int start = Math.Max(0, Math.Min(index - (count - 1) / 2, ranking.Count - count));
                return new GetLeaderboardAroundPlayerResult { Leaderboard = ranking.Skip(start).Take(count).ToList() };
            }, resultCallback, errorCallback);
        }

        public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(true, player =>
            {
                // Any non-empty token links, because nothing asks Facebook whose account it is, as
                // PlayFab's server does; so one Facebook account counts as claimed only through an
                // identical token string.
                if (string.IsNullOrEmpty(request.AccessToken)) throw Fail(PlayFabErrorCode.InvalidParams, "AccessToken is required");
                if (player.FacebookToken != null) throw Fail(PlayFabErrorCode.AccountAlreadyLinked, "A Facebook account is already linked to this player");
                if (PlayFabServer.Players.Any(p => p.FacebookToken == request.AccessToken))
                    throw Fail(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "This Facebook account is linked to another player");
                player.FacebookToken = request.AccessToken;
                Debug.Log("[PlayFab] Facebook account linked to " + player.PlayFabId);
                return new LinkFacebookAccountResult();
            }, resultCallback, errorCallback);
        }

        public static void UnlinkFacebookAccount(UnlinkFacebookAccountRequest request, Action<UnlinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(true, player =>
            {
                if (player.FacebookToken == null) throw Fail(PlayFabErrorCode.AccountNotLinked, "No Facebook account is linked to this player");
                player.FacebookToken = null;
                Debug.Log("[PlayFab] Facebook account unlinked from " + player.PlayFabId);
                return new UnlinkFacebookAccountResult();
            }, resultCallback, errorCallback);
        }

        /// <summary>Display names are 3 to 25 characters long.</summary>
        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(true, player =>
            {
                // Only the length is checked; PlayFab's server also refuses a name another player
                // already uses (NameNotAvailable), which this one accepts.
                if (request.DisplayName == null || request.DisplayName.Length < 3 || request.DisplayName.Length > 25)
                    throw Fail(PlayFabErrorCode.InvalidParams, "DisplayName must be 3 to 25 characters");
                player.DisplayName = request.DisplayName;
                return new UpdateUserTitleDisplayNameResult();
            }, resultCallback, errorCallback);
        }

        /// <summary>Logs a PlayStream event.</summary>
        public static void WritePlayerEvent(WriteClientPlayerEventRequest request, Action<WriteEventResponse> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(true, player =>
            {
                if (string.IsNullOrEmpty(request.EventName)) throw Fail(PlayFabErrorCode.InvalidParams, "EventName is required");
                Debug.Log("[PlayFab] event " + request.EventName + " " + SimpleJson.SerializeObject(request.Body));
                // The event goes only to the Unity log, and the response carries no EventId,
                // unlike the SDK's.
                return new WriteEventResponse();
            }, resultCallback, errorCallback);
        }

        /// <summary>No receipt validates here: no store issues real ones, so every call fails.</summary>
        public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer<ValidateGooglePlayPurchaseResult>(true, player =>
            {
                throw Fail(PlayFabErrorCode.InvalidReceipt, "Receipt is not valid");
            }, resultCallback, errorCallback);
        }

        static List<StoreItem> FindStore(string storeId)
        {
            List<StoreItem> store;
            if (storeId == null || !PlayFabServer.Title.Stores.TryGetValue(storeId, out store)) throw Fail(PlayFabErrorCode.StoreNotFound, "Store not found: " + storeId);
            return store;
        }

        static ServerItemInstance RequireInstance(ServerPlayer player, string itemInstanceId, PlayFabErrorCode code)
        {
            ServerItemInstance instance = player.FindInstance(itemInstanceId);
            if (instance == null) throw Fail(code, "Item instance not owned: " + itemInstanceId);
            return instance;
        }

        static PlayFabServerException Fail(PlayFabErrorCode code, string message)
        {
            return new PlayFabServerException(code, message);
        }

        /// <summary>
        /// Serves the request on the next frame, then calls back with its result or error.
        /// Exceptions from the callbacks are logged, as the SDK does.
        /// </summary>
        static void Answer<TResult>(bool needsLogin, Func<ServerPlayer, TResult> serve, Action<TResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            // The customData argument of each method never reaches here, so it is not handed back
            // with results or errors as the SDK does.
            EngineHost.Later(delegate
            {
                TResult result = default(TResult);
                PlayFabError error = null;
                try
                {
                    if (needsLogin && PlayFabServer.LoggedIn == null) throw Fail(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
                    result = serve(PlayFabServer.LoggedIn);
                }
                catch (PlayFabServerException e)
                {
                    error = e.ToError();
                }
                catch (Exception e)
                {
                    Debug.LogError("[PlayFab] server failure: " + e);
                    error = Fail(PlayFabErrorCode.InternalServerError, e.Message).ToError();
                }
                try
                {
                    if (error == null)
                    {
                        if (resultCallback != null) resultCallback(result);
                    }
                    else if (errorCallback != null) errorCallback(error);
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                }
            });
        }
    }
}
