/*
 * Decides when and how ads are shown, using PlayFab for player state and Unity Ads to show them.
 * Init starts a coroutine that loads the purchase flag and last IAP view from user data, and the
 * IAP view count from the "AV" virtual currency. It then marks the manager initialized and fires
 * waiting listeners. Random ads are gated by purchase history and a time cooldown, and a server
 * call to trySubtractAdViews must succeed before one is shown. IAP ads play a rewarded video and
 * then call playIAPAd, which returns the new balance and timestamp.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Advertisements;
using PlayFab.ClientModels;
using PlayFab.Json;
using System.Collections;
using System.Collections.Generic;

using IxroNix;

public class AdManager : SingletonBehaviour<AdManager>
{
    public UtilityTG.LogObject LogObj = new UtilityTG.LogObject(Color.gray, "AdManager");

    /// <summary>
    /// Cooldown in real seconds, compared against Time.realtimeSinceStartup in CanPlayRandomAd.
    /// </summary>
    private float minSecBetweenAdViews = 180.0f;

    private Coroutine playCoroutine;

    /// <summary>
    /// Init sets this to -181, so the cooldown check passes from startup.
    /// </summary>
    private float lastAdView = 0.0f;

    /// <summary>
    /// Filled from the "AV" virtual currency at startup and replaced by the Balance field returned
    /// from playIAPAd.
    /// </summary>
    private int availableIAPAdViews = 0;
    public int AvailableIAPAdViews { get { return availableIAPAdViews; } }

    /// <summary>
    /// Stays 0 when the key is missing or its text is not a valid int, because int.TryParse writes
    /// 0 on failure.
    /// </summary>
    private int lastIAPView = 0;

    private bool userHasEverPurchasedIAP = false;
    public bool UserHasEverPurchasedIAP
    {
        get
        {
            return userHasEverPurchasedIAP;
        }
        set
        {
            userHasEverPurchasedIAP = value;
        }
    }

    public class AvailableIAPAdViewsUpdatedEvent : UnityEvent<int> { }
    private AvailableIAPAdViewsUpdatedEvent onAvailableIAPAdViewsUpdated = new AvailableIAPAdViewsUpdatedEvent();

    private bool hasFullyInitialized = false;
    private UnityEvent onHasFullyInitialized = new UnityEvent();

    public void AddOnAvailableIAPAdViewsUpdatedListener(UnityAction<int> callback)
    {
        onAvailableIAPAdViewsUpdated.AddListener(callback);
        // The new listener gets the current count at once, before any later change.
        callback(availableIAPAdViews);
    }

    public void AddOnFullyInitializedListener(UnityAction action)
    {
        if (action == null) return;

        // The event fires only once, so a listener added after initialization is run directly
        // instead of being queued.
        if (hasFullyInitialized)
        {
            action();
        }
        else
        {
            onHasFullyInitialized.AddListener(action);
        }
    }

    protected override void Init()
    {
        // Example: -180 - 1 = -181, and at time 0 the check -181 + 180 > 0 is false, so an ad is
        // allowed.
        lastAdView = -minSecBetweenAdViews - 1;

        DontDestroyOnLoad(gameObject);
        base.Init();
        StartCoroutine(Initialization());
    }

    private IEnumerator Initialization()
    {
        string hasEverPurchasedString = null;
        // The callback writes into captured locals, which are read only after this yield finishes.
        yield return SingletonBehaviour<PlayFabDataManager>.Instance.FetchUserDataValue(new string[] {
            PlayFabDataManager.USERDATAKEY_HASEVERPURCHASEDIAP,
            PlayFabDataManager.USERDATAKEY_LASTIAPVIEW
        },
        data =>
        {
            // If the key is absent, the string stays null and is judged at the end of
            // initialization.
            data.TryGetValue(PlayFabDataManager.USERDATAKEY_HASEVERPURCHASEDIAP, out hasEverPurchasedString);
            string lastIAPViewString;
            if (data.TryGetValue(PlayFabDataManager.USERDATAKEY_LASTIAPVIEW, out lastIAPViewString))
            {
                int.TryParse(lastIAPViewString, out lastIAPView);
            }
        });

        // GetUserInventory reports through callbacks, so the coroutine polls this flag each frame
        // until either callback clears it.
        bool waitingForRequest = true;
        var userInventoryRequest = new GetUserInventoryRequest();
        PlayFab.PlayFabClientAPI.GetUserInventory(userInventoryRequest,
            inventoryResult =>
            {
                waitingForRequest = false;

                // TryGetValue writes 0 when "AV" is absent, and listeners are notified only when
                // it is present.
                if (inventoryResult.VirtualCurrency.TryGetValue("AV", out availableIAPAdViews))
                {
                    onAvailableIAPAdViewsUpdated.Invoke(availableIAPAdViews);
                }
            },
            e =>
            {
                SingletonBehaviour<PlayFabManager>.Instance.HandleError(e);
                // After an error, initialization still completes with whatever values were already
                // set.
                waitingForRequest = false;
            });

        while (waitingForRequest) yield return null;

        userHasEverPurchasedIAP = UtilityTG.IsValid(hasEverPurchasedString);

        // The flag is set before Invoke, so a listener added during the invocation runs
        // immediately rather than being lost.
        hasFullyInitialized = true;
        onHasFullyInitialized.Invoke();
        LogObj.Log("UserHasEverPurchasedIAP={0}, availableIAPAdViews={1}, lastIAPView={2}", userHasEverPurchasedIAP, availableIAPAdViews, lastIAPView);
    }

    public bool CanPlayRandomAd()
    {
        if (userHasEverPurchasedIAP) return false;

        float currentTime = Time.realtimeSinceStartup;
        // Example: with lastAdView 100, at time 250 the check 280 > 250 blocks the ad, and at time
        // 281 it is allowed.
        if (lastAdView + minSecBetweenAdViews > currentTime) return false;

        return true;
    }

    public void TryPlayRandomAd(UnityAction<bool> onDone)
    {
        LogObj.Log("Attempting to play random advertisement");

        if(!CanPlayRandomAd())
        {
            onDone(false);
            return;
        }
            

        float currentTime = Time.realtimeSinceStartup;
        LogObj.Log("Last Ad View: {0}, minSec: {1}, currentTime: {2}", lastAdView, minSecBetweenAdViews, currentTime);
        // The timestamp is stored before the server call, so a refused subtraction or an unready
        // ad still starts the cooldown.
        lastAdView = currentTime;

        PlayFab.PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
        {
            FunctionName = "trySubtractAdViews",
            GeneratePlayStreamEvent = true
        }, results =>
        {
            JsonObject jsonResult = results.FunctionResult as JsonObject;
            if (jsonResult == null)
            {
                onDone(false);
                return;
            }

            // A value that is not a boolean becomes null through the as cast and counts as
            // failure, the same as false.
            bool? success = jsonResult["Success"] as bool?;
            if (!success.HasValue || !success.Value)
            {
                onDone(false);
                return;
            }

            // The ad is shown only after the server has accepted the subtraction.
            PlayUnityAdDirectly(onDone);
        },
        error =>
        {
            LogObj.LogError("Error subtracting AdViews: {0}", error.ErrorMessage);
            onDone(false);
        });
    }

    public void PlayRewardedAd(UnityAction<bool> onRewarded)
    {
        SingletonBehaviour<PlayFabManager>.Instance.EnsureLogin(() =>
        {
            // Runs only after login is ensured, and reports false without showing anything when no
            // ad is ready.
            if (!Advertisement.IsReady())
            {
                onRewarded(false);
                return;
            }

            var options = new ShowOptions();
            // Sends the PlayFab player ID with the ad request as gamerSid.
            options.gamerSid = SingletonBehaviour<PlayFabManager>.Instance.GetPlayfabPlayerID();
            options.resultCallback = results =>
            {
                // Only Finished counts as rewarded, while Failed and Skipped both report false.
                switch(results)
                {
                    case ShowResult.Failed:
                    case ShowResult.Skipped:
                        onRewarded(false);
                        break;
                    case ShowResult.Finished:
                        onRewarded(true);
                        break;
                }
            };

            Advertisement.Show("rewardedVideo", options);
        });
    }

    public void PlayIAPAd(UnityAction<bool> onDone)
    {
        // This is a local pre-check only, because the playIAPAd server result decides the real
        // outcome.
        if(availableIAPAdViews <= 0)
        {
            LogObj.LogError("Can't view IAP ad; no views left.");
            onDone(false);
            return;
        }
        
        PlayRewardedAd(didPlayAd =>
        {
            if (!didPlayAd)
            {
                onDone(false);
                return;
            }

            // The server is called only after the video reports Finished.
            PlayFab.PlayFabClientAPI.ExecuteCloudScript(new PlayFab.ClientModels.ExecuteCloudScriptRequest()
            {
                FunctionName = "playIAPAd"
            },
            cloudscriptResponse =>
            {
                // The result is serialized back to JSON text and parsed again so that its fields
                // can be read with GetField.
                JSONObject json = new JSONObject(PlayFab.Json.JsonWrapper.SerializeObject(cloudscriptResponse.FunctionResult));
                LogObj.Log("Got result from PlayIAPAd: {0}", json.ToString());

                bool success = false;
                // success stays false when the field is missing.
                json.GetField(ref success, "Success");
                if (!success)
                {
                    LogObj.LogError("Failed to play IAP Ad");
                    onDone(false);
                    return;
                }

                // When the field is missing, GetField returns false and the previous timestamp is
                // kept.
                if(!json.GetField(ref lastIAPView, "LastIAPView"))
                {
                    LogObj.LogWarning("Failed to get last IAP view timestamp from valid results");
                }

                // When Balance is missing, the old count is kept, no listener is notified, and
                // onDone still reports true.
                if(!json.GetField(ref availableIAPAdViews, "Balance"))
                {
                    LogObj.LogWarning("Failed to update available IAP views from valid results");
                }
                else
                {
                    onAvailableIAPAdViewsUpdated.Invoke(availableIAPAdViews);
                }

                onDone(true);
            },
            e =>
            {
                SingletonBehaviour<PlayFabManager>.Instance.HandleError(e);
                onDone(false);
            });
        });
    }

    private void PlayUnityAdDirectly(UnityAction<bool> onDone)
    {
        if (Advertisement.IsReady())
        {
            // The default placement is shown without a result callback, so completion is detected
            // by polling and reported as true.
            Advertisement.Show();

            StartCoroutine(WaitForUnityAd(() =>
            {
                onDone(true);
            }));
        }
        else
        {
            LogObj.Log("Failed to play Unity Ad (Ad not ready)");
            onDone(false);
        }
    }

    private IEnumerator WaitForUnityAd(UnityAction onDone)
    {
        // Checked once per frame, and onDone runs on the first frame where isShowing is false.
        while (Advertisement.isShowing)
        {
            yield return null;
        }

        onDone();
    }
}
