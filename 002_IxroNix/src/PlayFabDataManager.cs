/*
 * Wraps PlayFab client calls for user data, catalog, cloud script and inventory in coroutines and
 * callbacks that wait on login. On Init it runs two cloud scripts, CheckStarterPack and
 * CheckDefaultPlayerData, and guards each with a flag plus a pending Action that queues callers
 * until the script answers. Catalog, cloud script and inventory requests go through
 * EnsureStartPack, so they run only after the starter pack check; user data reads and writes wait
 * only for PlayFabManager.EnsureLogin. The coroutines spin on a local waiting flag that the
 * callbacks clear, and errors are logged by HandleError and passed to an optional ErrorCallback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Events;
using IxroNix;

class PlayFabDataManager : SingletonBehaviour<PlayFabDataManager>
{
    #region UserData keys
    /// <summary>
    /// Keys of PlayFab user data entries; GetSocialManager, for one, stores its referral history
    /// under USERDATAKEY_REFERRALDATA.
    /// </summary>
    public static readonly string USERDATAKEY_CAMPAIGNPROGRESS = "CampaignProgress";
    public static readonly string USERDATAKEY_CAMPAIGNSTAGEPROGRESS = "CampaignStageProgress";
    public static readonly string USERDATAKEY_FACEBOOKNAME = "FacebookName";
    public static readonly string USERDATAKEY_ACHIEVEMENTPROGRESS = "AchievementProgress";
    public static readonly string USERDATAKEY_HASEVERPURCHASEDIAP = "HasEverPurchasedIAP";
    public static readonly string USERDATAKEY_LASTIAPVIEW = "LastIAPView";
    public static readonly string USERDATAKEY_REFERRALDATA = "ReferralData";
    #endregion

    /// <summary>
    /// Both checks start at once, neither waits for the other, and each goes through PlayFabManager
    /// login first.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        CheckStarterPack();
        CheckDefaultUserData();
    }

    #region StarterPack Data
    /// <summary>
    /// Callers wait until the CheckStarterPack cloud script has answered; a failed login or call is
    /// logged and lets them go on, and the next session checks again.
    /// </summary>
    private bool ensuredStarterPack = false;
    /// <summary>
    /// Callers queued here by EnsureStartPack before the check finishes; OnSuccess invokes them.
    /// </summary>
    private Action OnEnsureStarterPack;
    private void CheckStarterPack()
    {
        // Runs the queued callers, then sets the flag. It is called on success, on a script call
        // error and on login failure alike, so a failed check still releases its waiters.
        Action OnSuccess = delegate ()
        {
            if (OnEnsureStarterPack != null)
            {
                OnEnsureStarterPack();
            }
            ensuredStarterPack = true;
        };

        PlayFabManager.Instance.EnsureLogin(delegate ()
        {
            ExecuteCloudScriptRequest cloudScriptRequest = new ExecuteCloudScriptRequest()
            {
                FunctionName = "CheckStarterPack",
                GeneratePlayStreamEvent = true
            };
            PlayFabClientAPI.ExecuteCloudScript(cloudScriptRequest,
                delegate (ExecuteCloudScriptResult callback)
                {
                    OnSuccess();
                },
                delegate (PlayFabError error)
                {
                    // The error is only logged, with no extra callback, and the flow continues as
                    // if the script had succeeded.
                    HandleError(error, null);
                    OnSuccess();
                });
        },
        delegate (PlayFabError error)
        {
            OnSuccess();
        });
    }

    /// <summary>
    /// Runs onEnsure at once if the check has finished, otherwise queues it; e.g. a catalog request
    /// made right after startup waits for CheckStarterPack's answer.
    /// </summary>
    private void EnsureStartPack(Action onEnsure)
    {
        if (ensuredStarterPack) onEnsure();
        else OnEnsureStarterPack += onEnsure;
    }
    #endregion

    #region DefaultUserData
    private bool ensuredDefaultUserData = false;
    private Action OnEnsureDefaultUserData;
    /// <summary>
    /// Unlike the starter pack check, OnSuccess runs only when the script returns without a script
    /// error. On a script error or an API error the details are logged and queued callers stay
    /// waiting.
    /// </summary>
    private void CheckDefaultUserData()
    {
        Action OnSuccess = delegate ()
        {
            if (OnEnsureDefaultUserData != null)
            {
                OnEnsureDefaultUserData();
            }
            ensuredDefaultUserData = true;
        };
        PlayFabManager.Instance.EnsureLogin(delegate ()
        {
            ExecuteCloudScriptRequest cloudScriptRequest = new ExecuteCloudScriptRequest()
            {
                FunctionName = "CheckDefaultPlayerData",
                GeneratePlayStreamEvent = true
            };
            PlayFabClientAPI.ExecuteCloudScript(cloudScriptRequest,
                delegate (ExecuteCloudScriptResult result)
                {
                    // ExecuteCloudScript reports errors thrown inside the script through
                    // result.Error while still calling the success callback, so this case is
                    // checked here; the error, message, stack trace and each script log line are
                    // printed.
                    if (result.Error != null)
                    {
                        Debug.LogErrorFormat("Ensured default user data ({0}, {1}, {2})",
                            result.Error.Error, result.Error.Message, result.Error.StackTrace);
                        List<LogStatement> logStatements = result.Logs;
                        for (int l = 0; l < logStatements.Count; l++)
                        {
                            Debug.LogFormat("\t[{0}] {1}", logStatements[l].Level, logStatements[l].Message);
                        }
                    }
                    else
                    {
                        OnSuccess();
                    }
                },
                delegate (PlayFabError error)
                {
                    Debug.LogErrorFormat("Error occurred: {0}", error.ErrorMessage);
                });
        });
    }

    private void EnsureDefaultUserData(Action onEnsure)
    {
        if (ensuredDefaultUserData) onEnsure();
        else OnEnsureDefaultUserData += onEnsure;
    }
    #endregion

    /// <summary>
    /// On error the wait flag is cleared, so the coroutine ends without calling onDone.
    /// </summary>
    public IEnumerator FetchUserDataValue(string[] keys, Action<Dictionary<string, string>> onDone, ErrorCallback onError = null)
    {
        bool waiting = true;
        PlayFabManager.Instance.EnsureLogin(delegate ()
        {
            PlayFabClientAPI.GetUserData(new GetUserDataRequest()
            {
                Keys = new List<string>(keys)
            },
            delegate (GetUserDataResult result)
            {
                // Flattens PlayFab's UserDataRecord values to plain strings; a requested key with
                // no stored value is absent, which is why GetSocialManager reads it with
                // TryGetValue. onDone runs before waiting is cleared, so its work is finished when
                // the caller's yield resumes.
                Dictionary<string, string> data = new Dictionary<string, string>();
                foreach (var kvp in result.Data) data.Add(kvp.Key, kvp.Value.Value);
                onDone(data);
                waiting = false;
            },
            delegate (PlayFabError error)
            {
                HandleError(error, onError);
                waiting = false;
            });
        },
        delegate (PlayFabError e)
        {
            HandleError(e, onError);
            waiting = false;
        });
        while (waiting) yield return null;
    }


    public IEnumerator FetchUserDataValue_Int(string[] keys, System.Action<Dictionary<string, int>> onDone, ErrorCallback onError = null)
    {
        var data = new Dictionary<string, int>();
        // The nested yield waits for the string fetch. Values that fail int.TryParse become 0;
        // e.g. "12" gives 12, while "abc" or "" give 0. onDone runs even after an error, then with
        // an empty dictionary, because only the success callback fills data.
        yield return FetchUserDataValue(keys,
            delegate (Dictionary<string, string> fetchedData)
            {
                int parseResult = 0;
                foreach (var kvp in fetchedData)
                {
                    parseResult = 0;
                    int.TryParse(kvp.Value, out parseResult);
                    data.Add(kvp.Key, parseResult);
                }
            },
            delegate (PlayFabError e)
            {
                HandleError(e, onError);
            });
        onDone(data);
    }

    /// <summary>
    /// Writes a single key with value.ToString() as its text, so T must render the stored form
    /// itself, e.g. the JSON string GetSocialManager passes. Permission defaults to Private.
    /// </summary>
    public IEnumerator SetUserDataValue<T>(string key, T value, UserDataPermission permission = UserDataPermission.Private, ErrorCallback onError = null)
    {
        bool waiting = true;
        PlayFabManager.Instance.EnsureLogin(delegate ()
        {
            UpdateUserDataRequest request = new UpdateUserDataRequest();
            request.Data = new Dictionary<string, string>();
            request.Data.Add(key, value.ToString());
            request.Permission = permission;
            PlayFabClientAPI.UpdateUserData(request,
            delegate (UpdateUserDataResult result)
            {
                waiting = false;
            },
            delegate (PlayFabError e2)
            {
                HandleError(e2, onError);
                waiting = false;
            });
        },
        delegate (PlayFabError e)
        {
            HandleError(e, onError);
            waiting = false;
        });
        while (waiting) yield return null;
    }

    /// <summary>
    /// Waits for the starter pack before fetching the catalog. On error the coroutine ends without calling deliver.
    /// </summary>
    public IEnumerator EnsureCatalog(Action<List<CatalogItem>> deliver, string catalogName, ErrorCallback onError = null)
    {
        // The request is issued from the starter pack callback, so it goes out only after
        // CheckStarterPack's login attempt and script call have finished; yield return 1 just
        // waits a frame per loop.
        bool waiting = true;
        EnsureStartPack(delegate ()
        {
            PlayFabClientAPI.GetCatalogItems(new GetCatalogItemsRequest()
            {
                CatalogVersion = catalogName
            },
            delegate (GetCatalogItemsResult catalogItemsResult)
            {
                deliver(catalogItemsResult.Catalog);
                waiting = false;
            },
            delegate (PlayFabError error)
            {
                HandleError(error, onError);
                waiting = false;
            });
        });
        while (waiting) yield return 1;
    }


    /// <summary>
    /// Not a coroutine. onResult gets FunctionResult cast to string, so the script must return a
    /// string or null; API failures go to onError with the HTTP code and message, while errors
    /// thrown inside the script arrive through the result callback.
    /// </summary>
    public void EnsureCloudScriptExecution(string scriptName, object parameters, Action<string> onResult, Action<int, string> onError)
    {
        EnsureStartPack(delegate ()
        {
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
            {
                FunctionName = scriptName,
                FunctionParameter = parameters
            },
            delegate (ExecuteCloudScriptResult result)
            {
                onResult((string)result.FunctionResult);
            },
            delegate (PlayFabError error)
            {
                onError(error.HttpCode, error.ErrorMessage);
            });
        });
    }

    /// <summary>
    /// True while a GetUserInventory request is in flight; overlapping EnsureUserInventory calls
    /// then only subscribe to OnUserInventoryUpdate instead of sending another request.
    /// </summary>
    public bool UserInventoryUpdating = false;
    private Action<List<ItemInstance>> OnUserInventoryUpdate;
    public IEnumerator EnsureUserInventory(Action<List<ItemInstance>> deliver, ErrorCallback onError = null)
    {
        bool waiting = true;
        EnsureStartPack(delegate ()
        {
            // Each caller adds its deliver plus a closure that clears its own waiting flag; e.g.
            // two calls in the same frame share one request, and both are released when it
            // returns.
            OnUserInventoryUpdate += deliver;
            OnUserInventoryUpdate += delegate (List<ItemInstance> delivery)
            {
                waiting = false;
            };
            if (!UserInventoryUpdating)
            {
                UserInventoryUpdating = true;
                GetUserInventoryRequest request = new GetUserInventoryRequest();
                PlayFabClientAPI.GetUserInventory(request,
                delegate (GetUserInventoryResult inventoryResult)
                {
                    List<ItemInstance> inventory = inventoryResult.Inventory;
                    // The whole subscriber list is invoked and then cleared, so each deliver runs
                    // for one response only; the virtual currency balances go to WalletManager
                    // after the subscribers have run.
                    if (OnUserInventoryUpdate != null)
                    {
                        OnUserInventoryUpdate(inventory);
                    }
                    WalletManager.Instance.DeliverVirtualCurrency(inventoryResult.VirtualCurrency);
                    OnUserInventoryUpdate = null;
                    UserInventoryUpdating = false;
                },
                delegate (PlayFabError error)
                {
                    // On failure the flag is cleared so later calls start a fresh request;
                    // every subscriber stays queued for it.
                    UserInventoryUpdating = false;
                    waiting = false;
                    HandleError(error, onError);
                });
            }
        });
        while (waiting) yield return 1;
    }

    /// <summary>
    /// Logs the error code and message, then forwards the error to extraCallback when one is given.
    /// </summary>
    public void HandleError(PlayFabError error, ErrorCallback extraCallback)
    {
        Debug.LogError("[PlayFabdataManager Error] (" + error.Error + ") " + error.ErrorMessage);
        if (extraCallback != null) extraCallback(error);
    }

    /// <summary>
    /// Fetches the whole "Main" catalog and returns items in the order of IDs, with null for any ID
    /// not found; e.g. IDs [a, x, b] with x missing gives [itemA, null, itemB]. A duplicated ID
    /// yields its item twice, an empty list gives an empty result, and unlike EnsureCatalog this
    /// call does not wait on the starter pack check.
    /// </summary>
    public void GetCatalogItemsByIDs(List<string> IDs, Action<List<CatalogItem>> onDone, ErrorCallback onError = null)
    {
        PlayFabClientAPI.GetCatalogItems(new GetCatalogItemsRequest()
        {
            CatalogVersion = "Main"
        },
        delegate (GetCatalogItemsResult result)
        {
            List<CatalogItem> catalogList = result.Catalog;
            List<CatalogItem> returnList = new List<CatalogItem>();
            for (int i = 0; i < IDs.Count; i++)
            {
                bool found = false;
                for (int j = 0; j < catalogList.Count; j++)
                {
                    if (catalogList[j].ItemId == IDs[i])
                    {
                        found = true;
                        returnList.Add(catalogList[j]);
                        break;
                    }
                }
                if (!found) returnList.Add(null);
            }
            onDone(returnList);
        },
        delegate (PlayFabError e)
        {
            HandleError(e, onError);
        });
    }
}
