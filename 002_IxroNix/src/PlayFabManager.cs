using System;
using System.Collections;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;

/// <summary>
/// Logs this device in to PlayFab and wraps the calls that need a session: title data, content
/// storage and PlayStream events. The first caller starts the login; callers that come while it
/// runs are queued and all run once it succeeds.
/// </summary>
public class PlayFabManager : SingletonBehaviour<PlayFabManager>
{
    /// <summary>
    /// PlayerPrefs key holding every PlayFab ID this device has logged in as, comma separated;
    /// support reads it to find the player's earlier accounts.
    /// </summary>
    private static readonly string PREFKEY_PREVIOUSPLAYFABUSERIDS = "previousPlayfabUserIDs";

    private string playfabPlayerID;
    private bool loggingIn = false;
    private Action OnLoggedIn;
    private Action<PlayFabError> OnLoginFailed;

    protected override void Init()
    {
        base.Init();
        DontDestroyOnLoad(gameObject);
    }

    #region Login
    /// <summary>
    /// Runs onLoggedIn at once when a session exists, otherwise after the login; onError runs if
    /// the login fails.
    /// </summary>
    public void EnsureLogin(Action onLoggedIn, Action<PlayFabError> onError = null)
    {
        if (playfabPlayerID != null && PlayFabClientAPI.IsClientLoggedIn())
        {
            onLoggedIn();
        }
        else
        {
            Login(onLoggedIn, onError);
        }
    }

    /// <summary>
    /// Ends when a login attempt has finished, whether it succeeded or not.
    /// </summary>
    public IEnumerator WaitForLogin()
    {
        bool waiting = true;
        EnsureLogin(delegate ()
        {
            waiting = false;
        },
        delegate (PlayFabError e)
        {
            waiting = false;
        });
        while (waiting) yield return null;
    }

    /// <summary>
    /// Logs in with this device's id, creating the account on first use. The title id is the one
    /// already set in PlayFabSettings, else the one in the PlayFabDataBaseSettings asset. A call
    /// during a running login only queues its callbacks.
    /// </summary>
    public void Login(Action onSuccess, Action<PlayFabError> onFailure)
    {
        OnLoggedIn += onSuccess;
        OnLoginFailed += onFailure;
        if (loggingIn) return;
        loggingIn = true;

        if (string.IsNullOrEmpty(PlayFabSettings.TitleId))
        {
            PlayFabDataBaseSettings settings = Resources.Load<PlayFabDataBaseSettings>("PlayFabDataBaseSettings");
            if (settings != null) PlayFabSettings.TitleId = settings.TitleID;
        }

        PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest()
        {
            TitleId = PlayFabSettings.TitleId,
            CustomId = SystemInfo.deviceUniqueIdentifier,
            CreateAccount = true
        },
        delegate (LoginResult result)
        {
            playfabPlayerID = result.PlayFabId;
            Debug.LogFormat("Logged in to PlayFab as {0}{1}", playfabPlayerID, result.NewlyCreated ? " (new account)" : string.Empty);
            RememberPlayfabPlayerID(playfabPlayerID);
            // The queue is taken before the callbacks run, so a callback may queue anew.
            Action onLoggedIn = OnLoggedIn;
            ClearLoginQueue();
            if (onLoggedIn != null) onLoggedIn();
        },
        delegate (PlayFabError error)
        {
            HandleError(error);
            Action<PlayFabError> onLoginFailed = OnLoginFailed;
            ClearLoginQueue();
            if (onLoginFailed != null) onLoginFailed(error);
        });
    }

    private void ClearLoginQueue()
    {
        OnLoggedIn = null;
        OnLoginFailed = null;
        loggingIn = false;
    }

    private void RememberPlayfabPlayerID(string id)
    {
        string stored = IxroNix.PlayerPrefs.GetString(PREFKEY_PREVIOUSPLAYFABUSERIDS);
        List<string> ids = string.IsNullOrEmpty(stored) ? new List<string>() : new List<string>(stored.Split(','));
        if (!ids.Contains(id))
        {
            ids.Add(id);
            IxroNix.PlayerPrefs.SetString(PREFKEY_PREVIOUSPLAYFABUSERIDS, string.Join(",", ids.ToArray()));
        }
    }

    /// <summary>
    /// Null until the first login succeeds.
    /// </summary>
    public string GetPlayfabPlayerID()
    {
        return playfabPlayerID;
    }

    /// <summary>
    /// The id support tools know the player by: the PlayFab ID.
    /// </summary>
    public string GetPlayfabPlayerProfile()
    {
        return playfabPlayerID;
    }
    #endregion

    #region Title and content
    /// <summary>
    /// Delivers the title data value of key, or null when the title has none.
    /// </summary>
    public void GetTitleData(string key, Action<string> onValue, Action<PlayFabError> onError)
    {
        EnsureLogin(delegate ()
        {
            PlayFabClientAPI.GetTitleData(new GetTitleDataRequest()
            {
                Keys = new List<string>() { key }
            },
            delegate (GetTitleDataResult result)
            {
                string value = null;
                result.Data.TryGetValue(key, out value);
                onValue(value);
            },
            onError);
        },
        onError);
    }

    /// <summary>
    /// Without onError a failure is only logged, and onUrl is never called.
    /// </summary>
    public void GetContentDownloadUrl(string key, bool thruCDN, Action<string> onUrl, Action<PlayFabError> onError = null)
    {
        Action<PlayFabError> failed = delegate (PlayFabError e)
        {
            if (onError != null) onError(e);
            else HandleError(e);
        };
        EnsureLogin(delegate ()
        {
            PlayFabClientAPI.GetContentDownloadUrl(new GetContentDownloadUrlRequest()
            {
                Key = key,
                ThruCDN = thruCDN
            },
            delegate (GetContentDownloadUrlResult result)
            {
                onUrl(result.URL);
            },
            failed);
        },
        onError);
    }

    /// <summary>
    /// Downloads url and hands over the finished request; its error field tells of a failure.
    /// </summary>
    public void DownloadFromContentStorage(string url, Action<WWW> onDone)
    {
        StartCoroutine(Download(url, onDone));
    }

    private IEnumerator Download(string url, Action<WWW> onDone)
    {
        WWW www = new WWW(url);
        yield return www;
        onDone(www);
    }
    #endregion

    /// <summary>
    /// Writes a PlayStream event with the fields of body.
    /// </summary>
    public void SendPlayfabEvent(string eventName, JSONObject body)
    {
        EnsureLogin(delegate ()
        {
            PlayFabClientAPI.WritePlayerEvent(new WriteClientPlayerEventRequest()
            {
                EventName = eventName,
                Body = JsonWrapper.DeserializeObject<Dictionary<string, object>>(body.ToString())
            },
            null,
            delegate (PlayFabError e)
            {
                HandleError(e);
            });
        });
    }

    public void HandleError(PlayFabError error, ErrorCallback extraCallback = null)
    {
        Debug.LogError("[PlayFabManager Error] (" + error.Error + ") " + error.ErrorMessage);
        if (extraCallback != null) extraCallback(error);
    }
}
