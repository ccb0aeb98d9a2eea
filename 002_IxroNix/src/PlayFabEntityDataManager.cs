/*
 * Fills the base collection with PlayFab state for one entity type. LoadData marks the locally
 * loaded entries owned, and then, if a subclass names a catalog, starts LoadFromPlayFab. That
 * coroutine runs the inventory fetch alongside the catalog request. Catalog items whose ItemClass
 * equals K's type name update or create entries. The inventory coroutine waits for the catalog
 * before applying user items. Data listeners then fire, hasUpdatedPlayfab turns true and
 * PostPlayFabLoad runs. Buying goes through cloud script, and consuming goes through PlayFab's
 * ConsumeItem, both updating entries in place.
 */
using System.Collections;
using System.Collections.Generic;

using PlayFab;
using PlayFab.ClientModels;

using UnityEngine;
using UnityEngine.Events;

using IxroNix;

/// <summary>
/// K needs a parameterless constructor because ParseCatalogItem builds entries with new K(); T is
/// only passed through to EntityDataManager.
/// </summary>
public class PlayFabEntityDataManager<T, K> : EntityDataManager<T, K>
    where T : EntityDataManager<T, K>
    where K : PlayFabEntityData, new()
{

    /// <summary>
    /// Filled by SetDefaultItems, InsertItem and ParseUserItem, and rebuilt from the owned flags by
    /// GetOwnedEntities.
    /// </summary>
    protected List<K> ownedEntities;

    /// <summary>
    /// Set only at the very end of LoadFromPlayFab; it drives WaitingForPlayfab, WaitForPlayfab and
    /// the replay to late subscribers.
    /// </summary>
    private bool hasUpdatedPlayfab;

    /// <summary>
    /// Static, so it is shared by every instance of the same closed generic type.
    /// </summary>
    static System.Action<List<K>> onLoadedPlayfabData;
    public System.Action<List<K>> OnLoadedPlayfabData
    {
        get
        {
            return onLoadedPlayfabData;
        }
        set
        {
            if (value == null)
            {
                onLoadedPlayfabData = null;
                return;
            }
            var invocationList = value.GetInvocationList();

			// A longer invocation list means a handler was added with +=. If PlayFab data already
			// loaded, only that newest handler runs at once with the collection. For example, 1
			// handler plus h gives 2 entries, and h runs. A -= shrinks the list, so nothing runs.
			if (onLoadedPlayfabData == null || invocationList.Length > onLoadedPlayfabData.GetInvocationList ().Length )
            {
                if (hasUpdatedPlayfab)
                {
                    invocationList[invocationList.Length - 1].DynamicInvoke(new object[] { collection });
                }
            }

            onLoadedPlayfabData = value;
        }
    }

    static System.Action<List<K>> onLoadedPlayfabCatalog;
    public System.Action<List<K>> OnLoadedPlayfabCatalog
    {
        get
        {
            return onLoadedPlayfabCatalog;
        }
        set
        {
            if (value == null)
            {
                onLoadedPlayfabCatalog = null;
                return;
            }
            var invocationList = value.GetInvocationList();

            // Same replay as OnLoadedPlayfabData, gated on hasUpdatedPlayfab rather than on the
            // catalog flag.
            if (onLoadedPlayfabCatalog == null || invocationList.Length > onLoadedPlayfabCatalog.GetInvocationList().Length)
            {
                if (hasUpdatedPlayfab)
                {
                    invocationList[invocationList.Length - 1].DynamicInvoke(new object[] { collection });
                }
            }

            onLoadedPlayfabCatalog = value;
        }
    }

    /// <summary>
    /// An empty name keeps LoadData off the PlayFab path; a subclass returns its catalog name to
    /// enable it.
    /// </summary>
    protected virtual string playfabCatalog
    {
        get { return string.Empty; }
    }

    protected override void LoadData()
    {
        if (ownedEntities == null)
        {
            ownedEntities = new List<K>();
        }


        base.LoadData();
        // Runs after base.LoadData, so every entry present at this point counts as a default and
        // is marked owned.
        SetDefaultItems();

        if (string.IsNullOrEmpty(playfabCatalog))
        {
            base.LoadData();
        }
        else
        {
            StartCoroutine(LoadFromPlayFab());
        }
    }

    void SetDefaultItems()
    {
        for (int i = 0; i < collection.Count; i++)
        {
            //Only defaults
            collection[i].owned = true;
            ownedEntities.Add(collection[i]);
        }
    }

    public bool WaitingForPlayfab()
    {
        return !hasUpdatedPlayfab;
    }

    /// <summary>
    /// Yields once per frame until loading ends, so other coroutines can yield return it.
    /// </summary>
    public IEnumerator WaitForPlayfab()
    {
        while (!hasUpdatedPlayfab)
        {
            yield return null;
        }
    }

    void FinishedInitializing()
    {
    }


    /// <summary>
    /// Set in the catalog callback even when the list is null, so the inventory coroutine waiting
    /// on it can continue.
    /// </summary>
    bool hasUpdatedPlayFabCatalog;
    IEnumerator LoadFromPlayFab()
    {
        // Only items whose ItemClass equals this name are used; e.g. K named Car matches ItemClass
        // "Car".
        string itemClassName = typeof(K).Name;

        // Started before the catalog request so both run concurrently; UserInventoryUpdateProcess
        // itself waits for the catalog.
        TryGetUserInventory();

        yield return SingletonBehaviour<PlayFabDataManager>.Instance.EnsureCatalog(
            (List<CatalogItem> catalogItems) =>
            {
                if (catalogItems != null)
                {
                    for (int i = 0; i < catalogItems.Count; i++)
                    {
                        if (catalogItems[i].ItemClass == itemClassName)
                        {
                            ParseCatalogItem(catalogItems[i]);
                        }
                    }

                    if (OnLoadedPlayfabCatalog != null)
                    {
                        OnLoadedPlayfabCatalog(collection);
                    }
                }

                hasUpdatedPlayFabCatalog = true;
            },
            playfabCatalog
        );


        // Data listeners must see user inventory applied, so this waits for the inventory
        // coroutine's OnComplete.
        while (isGettingInventory)
        {
            yield return null;
        }

        if (OnLoadedPlayfabData != null)
        {
            OnLoadedPlayfabData(collection);
        }

        // Listeners run before this flag is set. A handler added from inside them is therefore not
        // replayed.
        hasUpdatedPlayfab = true;

        PostPlayFabLoad();
    }

    protected virtual void PostPlayFabLoad()
    {
    }

    bool isGettingInventory;

    public bool IsGettingInventory
    {
        get { return isGettingInventory; }
    }

    public bool IsUpdatingInventory()
    {
        return isGettingInventory;
    }

    void TryGetUserInventory()
    {
        // Guards against concurrent fetches; the flag is cleared only by the OnComplete callback
        // below.
        if (isGettingInventory) { return; }
        isGettingInventory = true;
        StartCoroutine(UserInventoryUpdateProcess(
           () =>
           {
               isGettingInventory = false;
           }));
    }

    IEnumerator UserInventoryUpdateProcess(System.Action OnComplete)
    {
        List<ItemInstance> userInventory = null;
        // Runs as a separate coroutine whose callback stores the list; the loops below poll for
        // it.
        StartCoroutine(SingletonBehaviour<PlayFabDataManager>.Instance.EnsureUserInventory(
            (List<ItemInstance> inventory) =>
            {
                userInventory = inventory;
            }));

        // User items are matched to collection entries by playfabID, so catalog entries must exist
        // first.
        while (!hasUpdatedPlayFabCatalog)
        {
            yield return true;
        }

        // Polls each frame until the callback has stored a list.
        while (userInventory == null)
        {
            yield return null;
        }

        UpdateUserInventory(userInventory);

        OnComplete();
    }

    /// <summary>
    /// Filters by K's type name like the catalog path; NotifyUpdatedCollection runs even when the
    /// list is null.
    /// </summary>
    protected virtual void UpdateUserInventory(List<ItemInstance> userInventory)
    {
        string itemClassName = typeof(K).Name;

        if (userInventory != null)
        {
            for (int i = 0; i < userInventory.Count; i++)
            {
                if (userInventory[i].ItemClass == itemClassName)
                {
                    ParseUserItem(userInventory[i]);
                }
            }
        }
        NotifyUpdatedCollection();
    }

    void ParseCatalogItem(CatalogItem item)
    {
        // The display name is written into "Name", replacing or adding it, so Populate receives
        // the catalog's name alongside the custom data.
        JSONObject data = new JSONObject(item.CustomData);
        if (data.HasField("Name"))
        {
            data.SetField("Name", item.DisplayName);
        }
        else
        {
            data.AddField("Name", item.DisplayName);
        }

        for (int i = 0; i < collection.Count; i++)
        {
            // Entries already loaded with this id are refreshed from the catalog item.
            if (collection[i].playfabID == item.ItemId)
            {
                collection[i].SetCatalogItem(item);
                collection[i].Populate(data);
            }
        }

        // A fresh entry is then built from the item and appended to the collection.
        K newData = new K();
        newData.SetCatalogItem(item);
        collection.Add(newData);
        newData.Populate(data);
    }

    /// <summary>
    /// purchased from store
    /// </summary>
    public void InsertItem(ItemInstance item)
    {
        // Only the first entry with the item's id is changed; owned is set only when custom data
        // has isOwned equal to "true".
        for (int i = 0; i < collection.Count; i++)
        {
            if (collection[i].playfabID == item.ItemId)
            {
                collection[i].unlocked = true;

                Dictionary<string, string> customData = item.CustomData;

                if (customData != null && customData.ContainsKey("isOwned") && customData["isOwned"] == "true")
                {
                    collection[i].owned = true;
                }

                // Adds to the existing count (3 plus 2 remaining uses gives 5), unlike
                // ParseUserItem, which replaces it. RemainingUses must have a value, since .Value
                // on an empty nullable throws InvalidOperationException.
                collection[i].count += item.RemainingUses.Value;

                collection[i].instanceID = item.ItemInstanceId;
                ownedEntities.Add(collection[i]);
                break;
            }
        }
    }

    protected virtual void ParseUserItem(ItemInstance item)
    {
        for (int i = 0; i < collection.Count; i++)
        {
            if (collection[i].playfabID == item.ItemId)
            {
                collection[i].unlocked = true;

                Dictionary<string, string> customData = item.CustomData;

                if (customData != null && customData.ContainsKey("isOwned") && customData["isOwned"] == "true")
                {
                    collection[i].owned = true;
                }

                // Without RemainingUses the previous count is kept.
                if (item.RemainingUses.HasValue)
                {
                    collection[i].count = item.RemainingUses.Value;
                }
                collection[i].instanceID = item.ItemInstanceId;
                ownedEntities.Add(collection[i]);
                break;
            }
        }
    }

    /// <summary>
    /// Returns the first match's count, or 0 when no entry has this id.
    /// </summary>
    public int GetRemainingUses(string playfabID)
    {
        for (int i = 0; i < collection.Count; i++)
        {
            if (collection[i].playfabID == playfabID)
            {
                return collection[i].count;
            }
        }

        return 0;
    }

    public K GetItemOfPlayfabID(string playfabID)
    {
        for (int i = 0; i < collection.Count; i++)
        {
            if (collection[i].playfabID == playfabID)
            {
                return collection[i];
            }
        }

        return null;
    }


    /// <summary>
    /// Returns the same list instance each call, cleared and refilled from the owned flags. A list
    /// held from an earlier call changes too.
    /// </summary>
    public virtual List<K> GetOwnedEntities()
    {
        if (ownedEntities == null)
        {
            ownedEntities = new List<K>();
        }
        ownedEntities.Clear();

        for (int i = 0; i < collection.Count; i++)
        {
            if (collection[i].owned)
            {
                ownedEntities.Add(collection[i]);
            }
        }

        return ownedEntities;
    }

    void LoadFromPlayerPrefs()
    {

    }

    void SaveToPlayerPrefs()
    {
    }

    /// <summary>
    /// Uses the entry's instanceID, so the item must have come through ParseUserItem or InsertItem.
    /// On success the count becomes the server's remaining uses; both callbacks are optional.
    /// </summary>
    public void ConsumeItem(K item, int count, UnityAction onSuccess = null, UnityAction onError = null)
    {
        PlayFabClientAPI.ConsumeItem(new ConsumeItemRequest
        {
            ItemInstanceId = item.instanceID,
            ConsumeCount = count
        },
        result =>
        {
            Debug.Log("Remaining uses: " + result.RemainingUses);
            item.count = (int)result.RemainingUses;

            if (onSuccess != null)
            {
                onSuccess.Invoke();
            }
        },
        error =>
        {
            Debug.LogFormat("Something awful happened when trying ConsumeItem {0} {1} status: {2}", item.playfabID, error.HttpCode, error.ErrorMessage);
            if (onError != null)
            {
                onError.Invoke();
            }
        }
        );
    }

    public void UpdateInventory()
    {
        // Ignored while an inventory fetch is already running.
        TryGetUserInventory();
    }




    // Buying
    public void RequestBuy(PlayFabEntityData item, System.Action OnActionSuccess, System.Action onActionFailed, System.Action OnInsufficientFunds)
    {
        // After login, a locked item calls payAndUnlockItem with its playfabID, and an unlocked
        // one calls buyUnlockedItem with its instance ID too. The three callbacks are invoked
        // without null checks.
        SingletonBehaviour<PlayFabManager>.Instance.EnsureLogin(
            () =>
            {
                ExecuteCloudScriptRequest request = null;
                if (!item.unlocked)
                {
                    request = new ExecuteCloudScriptRequest { FunctionName = "payAndUnlockItem", FunctionParameter = new { playfabID = item.playfabID }, GeneratePlayStreamEvent = true };
                }
                else
                {
                    request = new ExecuteCloudScriptRequest { FunctionName = "buyUnlockedItem", FunctionParameter = new { instanceID = item.instanceID, playfabID = item.playfabID }, GeneratePlayStreamEvent = true };
                }

                PlayFabClientAPI.ExecuteCloudScript(request,
                    (ExecuteCloudScriptResult result) =>
                    {
                        // The function result is reserialized to JSON for field lookup. A "PM"
                        // field means success, and that amount is delivered to the wallet.
                        JSONObject jResult = new JSONObject(SimpleJson.SerializeObject(result.FunctionResult));
                        if (jResult.HasField("PM"))
                        {
                            Dictionary<string, int> pmDict = new Dictionary<string, int>();
                            pmDict.Add("PM", (int)jResult["PM"].numericValue);
                            SingletonBehaviour<WalletManager>.Instance.DeliverVirtualCurrency(pmDict);  

                            item.owned = true;
                            item.unlocked = true;
                            if(collection == null) { Debug.Log("(collection == null)"); }
                            NotifyUpdatedCollection();
                            OnActionSuccess();
                        }
                        else if (jResult.HasField("Failure"))
                        {
                            if (jResult["Failure"].stringValue == "InsufficientFunds")
                            {
                                OnInsufficientFunds();
                                SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.CrowdNegative);
                            }
                            else
                            {
                                onActionFailed();
                            }
                        }
                    },
                    (PlayFabError error) =>
                    {
                        // Transport errors are only logged; none of the callbacks run.
                        Debug.Log("Error: " + error.HttpCode + " status " + error.HttpStatus);
                    }
                );
            }
        );

    }
}
