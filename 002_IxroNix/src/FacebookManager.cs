using IxroNix;
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using PlayFab;
using PlayFab.ClientModels;
using GetSocialSdk.Core;

/// <summary>
/// Persistent singleton that owns Facebook login, pulls the profile name and picture, and links the
/// account to GetSocial and PlayFab.
/// </summary>
public class FacebookManager : SingletonBehaviour<FacebookManager>
{
    public UtilityTG.LogObject LogObj = new UtilityTG.LogObject(Color.blue, "Facebook");

    public readonly static string PERMISSION_PUBLISH = "publish_actions";
    public readonly static string PERMISSION_PROFILE = "public_profile";
    public readonly static string PERMISSION_EMAIL = "email";
    public readonly static string PERMISSION_FRIENDS = "user_friends";
    /// <summary>
    /// Publish permission is left out here and requested separately through LoginForPublishing.
    /// </summary>
    private string[] requiredPermissions = new string[] { PERMISSION_PROFILE, PERMISSION_EMAIL, PERMISSION_FRIENDS };

    public AccessToken UserAccessToken { get { return AccessToken.CurrentAccessToken; } }

    // FB Data
    private string fullName = null;
    public string FullName { get { return fullName; } }
    private string profilePictureURL = null;
    public string ProfilePictureURL { get { return profilePictureURL; } }
    private Texture2D profilePicture = null;
    public Texture2D ProfilePicture { get { return profilePicture; } }
    
    // Status
    private FacebookLoginStatusChangedEvent onLoginStatusChanged = new FacebookLoginStatusChangedEvent();

    public bool IsLoggedIn { get { return FB.IsLoggedIn; } }
    
    /// <summary>
    /// Listeners added after data is fetched are invoked at once instead of being stored.
    /// </summary>
    private UnityEvent onFacebookDataDone = new UnityEvent();   // Called when all attempted to parse data is done (note: does not return success or fail), will automatically call subscribers afterwards
    /// <summary>
    /// Limits the social-panel login prompt to once per run of this manager.
    /// </summary>
    private bool hasPromptedAtSocialPanel = false;

    private bool hasFetchedData = false;
    private bool isLinkedWithPlayFab = false;
    private bool waitingForPlayFab = false;

    /// <summary>
    /// Class that may be passed to override what happens when FB is asked to display controls to the native OS, which can be important when using a dedicated server to handle FB login
    /// </summary>
    private static HideUnityDelegate pe;

    protected override void Init()
    {
        base.Init();
        // Kept across scene loads so the login state and the linking coroutines survive scene
        // changes.
        DontDestroyOnLoad(gameObject);

        LogObj.Log("Intializing...");
        // Guarded so FB.Init runs only once even if this manager is created again.
        if (!FB.IsInitialized)
        {
            FB.Init(() =>
            {
                LogObj.Log("Initialized");

                FB.ActivateApp();

                // A token restored from the last session goes straight to the post-login steps,
                // with no new login prompt.
                if (UserAccessToken != null)
                {
                    LogObj.Log("Already logged in since last session");
                    LogObj.Log("Permissions:");
                    foreach (string permission in UserAccessToken.Permissions)
                    {
                        LogObj.Log("\t{0}", permission);
                    }

                    // Collect friends list and friend data
                    StartCoroutine(PostLoginProcedure());
                }
            }, (bool gameIsShown) =>    // webserver option from login
            {
            }, null);
        }
    }

    /// <summary>
    /// Gets the Facebook app page link for this particular application (it is based on the App Id)
    /// </summary>
    /// <returns>URL to proper Facebook game appp page (if app set up properly)</returns>
    public static string GetAppPageLink()
    {
        return "https://www.facebook.com/games/?app_id=" + FacebookSettings.AppId;
    }

    public void AddOnLoginStatusListener(UnityAction<bool> func)
    {
        if (func == null)
        {
            return;
        }

        // The listener is invoked right away with the current state, so callers need no separate
        // initial check.
        onLoginStatusChanged.AddListener(func);
        func.Invoke(IsLoggedIn);
    }

    public void AddOnFacebookDataDoneListener(UnityAction func)
    {
        if (func == null)
        {
            return;
        }

        if (hasFetchedData)
        {
            // Already have the data, call it instantly
            func.Invoke();
        }
        else
        {
            onFacebookDataDone.AddListener(func);
        }
    }

    /// <summary>
    /// Initiates the Facebook login procedure, trying to log in with the minimum permission set (read only public profile, email, and friends)
    /// </summary>
    private void Login()
    {
        // Does nothing when already logged in; the post-login steps start only from the callback.
        if (!FB.IsLoggedIn)
        {
            FB.LogInWithReadPermissions(requiredPermissions, (ILoginResult result) =>
            {
                if (FB.IsLoggedIn)
                {
                    LogObj.Log("Logged in (id: {0})", UserAccessToken.UserId);
                    LogObj.Log("Permissions:");
                    foreach (string permission in UserAccessToken.Permissions)
                    {
                        LogObj.Log("\t{0}", permission);
                    }

                    // Collect friends list and friend data
                    StartCoroutine(PostLoginProcedure());
                }
                else if (result.Cancelled)
                {
                    LogObj.LogError("Failed to login (user cancelled)");
                }
                else if (!string.IsNullOrEmpty(result.Error))
                {
                    LogObj.LogError("Failed to login: {0}", result.Error);
                }
                else
                {
                    LogObj.LogError("Failed to login (unknown error): {0}", result.RawResult);
                }
            });
        }
    }

    /// <summary>
    /// Attempts to upgrade the current FB Access Token (assumed to have the normal login permissions) to include permissions to publish (and post on a user's timeline, etc)
    /// </summary>
    /// <param name="onDone">Self-explanatory (done on failure too, see debug messages) called when the permission attempt is finished</param>
    private void LoginForPublishing(UnityAction onDone)
    {
        if (!FB.IsLoggedIn)
        {
            LogObj.LogError("Attempted to login for publishing without first logging in normally.");
            return;
        }

        // If the permission is already granted, onDone runs at once without asking again.
        if (!HasPermission(PERMISSION_PUBLISH))
        {
            FB.LogInWithPublishPermissions(new string[] { PERMISSION_PUBLISH }, (ILoginResult result) =>
            {
                // On error or refusal onDone is never invoked, even though the summary says it
                // also runs on failure.
                if (!ResultHasError(result))
                {
                    LogObj.Log("Logged in for publishing (id: {0})", UserAccessToken.UserId);
                    LogObj.Log("Permissions:");
                    foreach (string permission in UserAccessToken.Permissions)
                    {
                        LogObj.Log("\t{0}", permission);
                    }

                    if (!HasPermission(PERMISSION_PUBLISH))
                    {
                        LogObj.LogError("User did not grant the app permission to publish");
                    }
                    else
                    {
                        onDone.Invoke();
                    }
                }
            });
        }
        else
        {
            onDone.Invoke();
        }
    }

    /// <summary>
    /// Fetches the name and picture URL, downloads the picture, links with GetSocial and PlayFab,
    /// then reports success or logs out.
    /// </summary>
    private IEnumerator PostLoginProcedure()
    {
        bool waitingForDisplayName = true;
        bool waitingForProfilePicture = true;

        LogObj.Log("Fetching Facebook name and display picture...");
        // Both Graph requests are in flight at once; each callback clears its own flag even on
        // error, so the loop below always ends.
        FB.API("/me/", HttpMethod.GET, (IGraphResult nameResult) =>
        {
            if (!ResultHasError(nameResult))
            {
                if (nameResult.ResultDictionary != null)
                {
                    if (Utilities.TryGetValue(nameResult.ResultDictionary, "name", out fullName))
                    {
                        LogObj.Log("Got Facebook name: {0}", fullName);
                    }
                    else
                    {
                        LogObj.LogError("Failed to find name key in response");
                    }
                }
                else
                {
                    LogObj.LogError("Failed to parse name response (no valid result data: {0})", nameResult.RawResult);
                }
            }

            waitingForDisplayName = false;
        });
        // redirect=0 makes Graph return JSON with data.url instead of the image bytes.
        FB.API("/me/picture?redirect=0&type=large", HttpMethod.GET, (IGraphResult pictureResult) =>
        {
            if (!ResultHasError(pictureResult))
            {
                if (pictureResult.ResultDictionary != null)
                {
                    Dictionary<string, object> dataDict;
                    if (Utilities.TryGetValue(pictureResult.ResultDictionary, "data", out dataDict))
                    {
                        if (Utilities.TryGetValue(dataDict, "url", out profilePictureURL))
                        {
                            LogObj.Log("Got profile picture url: {0}", profilePictureURL);
                        }
                        else
                        {
                            LogObj.LogError("Failed to find url key in response");
                        }
                    }
                    else
                    {
                        LogObj.LogError("Failed to parse data in response");
                    }
                }
                else
                {
                    LogObj.LogError("Failed to parse picture response (no valid result data: {0})", pictureResult.RawResult);
                }
            }

            waitingForProfilePicture = false;
        });

        while (waitingForDisplayName || waitingForProfilePicture)
        {
            yield return null;
        }

        if (!string.IsNullOrEmpty(profilePictureURL))
        {
            LogObj.Log("Fetching profile picture from URL...");
            WWW profilePictureFetcher = new WWW(profilePictureURL);
            yield return profilePictureFetcher;
            if (string.IsNullOrEmpty(profilePictureFetcher.error))
            {
                profilePicture = profilePictureFetcher.texture;
            }
            else
            {
                LogObj.LogError("Failed to fetch profile picture from url: {0}", profilePictureFetcher.error);
            }
        }
        else
        {
            LogObj.LogWarning("No profile picture available");
            profilePicture = null;
        }

        // GetSocial linking runs on its own and does not affect success; only the PlayFab link
        // decides the outcome.
        StartCoroutine(LinkWithGetSocial());
        yield return (LinkWithPlayFab());

        // If PlayFab linking fails, the whole login is undone, so a Facebook session never stays
        // unlinked.
        if (!isLinkedWithPlayFab)
        {
            LogObj.LogError("Failed to perform all Facebook login procedures; aborting.");
            FB.LogOut();
            onLoginStatusChanged.Invoke(false);
        }
        else
        {
            LogObj.Log("Facebook login procedure done");

            hasFetchedData = true;
            onFacebookDataDone.Invoke();
            onFacebookDataDone.RemoveAllListeners();     // Remove listeners because they are all notified (this prevents any further from triggering twice)

            // Connected with Facebook, so report achievement
            SingletonBehaviour<AchievementsManager>.Instance.ReportProgressAtomic(AchievementDefinitions.connected_facebook);

            onLoginStatusChanged.Invoke(true);
        }
    }

    private IEnumerator LinkWithGetSocial()
    {
        LogObj.Log("Linking GetSocial account with Facebook...");

        if (!GetSocial.Instance.IsInitialized)
        {
            // Wait for GetSocial initialization before trying to link it with FB
            SingletonBehaviour<GetSocialManager>.AssertInstance();
            // Real time is used so a time scale of zero cannot stall the timeout.
            float startWaitTime = Time.realtimeSinceStartup;
            while (!GetSocial.Instance.IsInitialized)
            {
                yield return null;
                // Gives up after about 10 seconds; the IsInitialized check below then skips
                // linking.
                if ((Time.realtimeSinceStartup - startWaitTime) >= 10f)
                {
                    LogObj.LogError("GetSocial failed to initialize and Facebook linking timed out.");
                    break;
                }
            }
        }

        if (GetSocial.Instance.IsInitialized)
        {
            LogObj.Log("Adding GetSocial user identity");
            var facebookIdentity = UserIdentity.CreateFacebookIdentity(UserAccessToken.TokenString);
            GetSocial.Instance.CurrentUser.AddUserIdentity(facebookIdentity, addResult =>
            {
                LogObj.Log("Succesfully linked GetSocial and Facebook accounts.");
            }, errStr =>
            {
                LogObj.LogError("Failed to link GetSocial with Facebook account: {0}", errStr);
            },
            (currentUser, remoteUser, resolveAction) =>     // Currently, just default to restoring GetSocial to the remote, since piggy backing on FB for GetSocial is just for friends anyway
            {
                LogObj.Log("Facebook account already linked to a GetSocial account. Restoring the GetSocial user to the remote.");
                // Always keeps the remote GetSocial user, so local GetSocial data gives way to the
                // account already tied to Facebook.
                resolveAction(CurrentUser.AddIdentityConflictResolutionStrategy.Remote);
            });

            // Starts true, so if there is no Facebook name the first wait loop never ends and the
            // avatar is never set.
            bool waiting = true;

            // Link data from FB to GetSocial
            if (!string.IsNullOrEmpty(fullName))
            {
                waiting = true;
                LogObj.Log("Setting GetSocial display name and profile picture to match Facebook data...");
                GetSocial.Instance.CurrentUser.SetDisplayName(fullName, () =>
                {
                    waiting = false;
                    LogObj.Log("Succesfully set GetSocial display name.");
                }, displayNameError =>
                {
                    waiting = false;
                    LogObj.LogError("Failed to set GetSocial display name to {0}: {1}", fullName, displayNameError);
                });
            }
            else
            {
                LogObj.LogWarning("No Facebook name detected.");
            }

            while (waiting)
            {
                yield return null;
            }

            if (!string.IsNullOrEmpty(profilePictureURL))
            {
                waiting = true;
                GetSocial.Instance.CurrentUser.SetAvatarUrl(profilePictureURL, () =>
                {
                    waiting = false;
                    LogObj.Log("Succesfully set GetSocial avatar.");
                }, avatarError =>
                {
                    waiting = false;
                    LogObj.LogError("Failed to set GetSocial avatar: {0}", avatarError);
                });
            }
            else
            {
                LogObj.LogWarning("No Facebook profile picture URL detected.");
            }

            while (waiting)
            {
                yield return null;
            }
        }
        else
        {
            LogObj.LogError("GetSocial is not initialized so can not link with Facebook.");
        }
    }

    private IEnumerator LinkWithPlayFab()
    {
        // Cleared first so a failed earlier attempt is not taken as success.
        isLinkedWithPlayFab = false;
        bool waiting = true;

        LogObj.Log("Linking PlayFab account with Facebook...");
        LinkFacebookAccountRequest request = new LinkFacebookAccountRequest();
        request.AccessToken = UserAccessToken.TokenString;

        // Each pass tries one link; only an AccountAlreadyLinked error whose unlink succeeds
        // leaves waiting true and leads to another pass.
        while (waiting)
        {
            bool processing = true;
            // Reset on every pass, so the one-unlink guard holds only within a single pass.
            bool triedLinkingOnce = false;

            PlayFabClientAPI.LinkFacebookAccount(request, (LinkFacebookAccountResult playFabResult) =>
            {
                processing = false;
                waiting = false;

                isLinkedWithPlayFab = true;
                LogObj.Log("Succesfully linked PlayFab and Facebook accounts.");
            }, e =>
            {
                // Automatically try to unlink PlayFab's previous Facebook account (if user is OK with this)
                if (e.Error == PlayFabErrorCode.AccountAlreadyLinked && !triedLinkingOnce)
                {
                    triedLinkingOnce = true;

                    LogObj.LogWarning("Another account already linked to current PlayFab account, attempting to unlink...");
                    UnlinkFacebookAccountRequest unlinkRequest = new UnlinkFacebookAccountRequest();
                    PlayFabClientAPI.UnlinkFacebookAccount(unlinkRequest, (UnlinkFacebookAccountResult unlinkResult) =>
                    {
                        // waiting stays true here so the outer loop tries the link again after the
                        // unlink.
                        processing = false;

                        LogObj.Log("Successfully unlinked previous Facebook account. Will retry to link with PlayFab...");
                    }, e2 =>
                    {
                        processing = false;
                        waiting = false;

                        LogObj.LogError("Failed to unlink Facebook account from PlayFab: {0} {1}", e2.Error, e2.ErrorMessage);
                    });
                }
                else if (e.Error == PlayFabErrorCode.LinkedAccountAlreadyClaimed)
                {
                    processing = false;
                    waiting = false;

                    LogObj.LogError("Failed to login; account already linked to another PlayFab user.");
                    // Delayed by half a second before the prompt is shown.
                    StartCoroutine(UtilityTG.DelayedInvoke(0.5f, () => { SimpleSingletonBehaviour<UIPrompt>.Instance.ShowGeneric("Error: Facebook Login", "Your Facebook account is already linked to a different user/device. Please contact support for further help.", null); }));
                }
                else
                {
                    processing = false;
                    waiting = false;

                    LogObj.LogError("Failed to link Facebook to PlayFab: {0} ({1})", e.ErrorMessage, e.Error);
                }

            }, null);

            // PlayFab async API

            while (processing)
            {
                yield return null;
            }
        }

        // Update the PlayFab user name to the Facebook user given name to match user data
        UpdateUserTitleDisplayNameRequest updateNameRequest = new UpdateUserTitleDisplayNameRequest();
        // Set even if linking failed; the caller still checks isLinkedWithPlayFab afterwards.
        updateNameRequest.DisplayName = ConstructPlayFabDisplayName();
        waiting = true;
        LogObj.Log("Updating PlayFab name to {0}", updateNameRequest.DisplayName);
        PlayFabClientAPI.UpdateUserTitleDisplayName(updateNameRequest, (UpdateUserTitleDisplayNameResult updateNameResult) =>
        {
            LogObj.Log("Updated PlayFab display name");
            waiting = false;
        }, (PlayFabError e) =>
        {
            LogObj.LogError("Failed to update PlayFab display name: {0} {1}", e.Error, e.ErrorMessage);
            waiting = false;
        }, null);
        while (waiting)
        {
            yield return null;
        }

        // FB login data can now be stored in playfab
        LogObj.Log("Setting PlayFab Facebook name user data value.");
        // Stores the Facebook name as public user data; fullName may be null if the Graph name
        // lookup failed.
        yield return SingletonBehaviour<PlayFabDataManager>.Instance.SetUserDataValue(PlayFabDataManager.USERDATAKEY_FACEBOOKNAME, fullName, UserDataPermission.Public, (PlayFabError error) =>
        {
            LogObj.LogError("Failed to set PlayFab Facebook name: {0} {1}", error.Error, error.ErrorMessage);
        });
    }

    /// <summary>
    /// Builds the PlayFab display name from the first 4 characters of the PlayFab ID followed by at most 21 characters of the Facebook name
    /// </summary>
    public string ConstructPlayFabDisplayName()
    {
        // Example: PlayFab ID "ABCD1234" and name "Jordan Reyes" give "ABCDJordan Reyes"; at most
        // 25 characters in all.
        string playfabDisplayName = string.Empty;
        string playerName = fullName ?? string.Empty;
        string playfabID = SingletonBehaviour<PlayFabManager>.Instance.GetPlayfabPlayerID();

        // Assumes the PlayFab ID has at least 4 characters; a shorter one throws.
        playfabDisplayName = playfabID.Substring(0, 4);
        if (playerName.Length > 21)
        {
            playerName = playerName.Substring(0, 21);
        }
        playfabDisplayName += playerName;

        return playfabDisplayName;
    }

    /// <summary>
    /// Checks if an attempted result for an action actually succeeded, and if not, debug logs the reason
    /// </summary>
    /// <param name="result">Action result data</param>
    /// <returns>True if error occured, False if everything is OK (could simply mean operation cancelled by user, e.g. decided to not perform action)</returns>
    public bool ResultHasError(IResult result)
    {
        // A null result counts as success, so callers may go on to read a response that is not
        // there.
        if (result == null)
        {
            LogObj.Log("Facebook result was empty; assumed to be ok");
            return false;
        }

        // A cancel counts as an error, so success branches never run after a user cancel.
        if (result.Cancelled)
        {
            LogObj.LogWarning("Failed API call (user cancelled)");
            return true;
        }
        if (!string.IsNullOrEmpty(result.Error))   // Note: General Facebook 'server' error check
        {
            LogObj.LogError("Failed to perform API call: {0} ({1})", result.Error, result.RawResult);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Dumps data in an IResult to Debug Log for testing
    /// </summary>
    /// <param name="result">Facebook result container to dump</param>
    public void DumpResult(IResult result)
    {
        LogObj.Log("IResult DUMP: Type: '{0}', Cancelled? {1}, Error: '{2}'", result.GetType(), result.Cancelled, result.Error);
        LogObj.Log("\tRaw: {0}", result.RawResult);
        if (result.ResultDictionary != null)
        {
            foreach (KeyValuePair<string, object> pair in result.ResultDictionary)
            {
                LogObj.Log("\tDictionary {0} => {1}", pair.Key, pair.Value);
            }
        }
        else
        {
            LogObj.Log("\tDictionary = null");
        }
    }

    /// <summary>
    /// Shows a generic modal prompt explaining to the user Facebook-specific logins are available, they can choose to log in from it... it then simply calls the normal login function
    /// </summary>
    public void PromptForLoginFromSocial()
    {
        // Prompts at most once per run; after that the user must log in with the on-screen
        // buttons.
        if (!FB.IsLoggedIn)
        {
            if (!hasPromptedAtSocialPanel)
            {
                hasPromptedAtSocialPanel = true;
                SimpleSingletonBehaviour<UIPrompt>.Instance.ShowFacebookPrompt(() =>
                {
                    LogObj.Log("User chose to attempt to login (pressed Login button)");
                    Login();
                }, () =>
                {
                    LogObj.Log("User chose not to login at this moment (pressed X at dialog)");
                });
            }
            else
            {
                LogObj.LogWarning("Already shown login prompt once (but user is still not logged in). User will have to manually login with available buttons.");
            }
        }
        else
        {
            LogObj.Log("No need to show login prompt; already logged in as {0}", UserAccessToken.UserId);
        }
    }

    /// <summary>
    /// Checks if the current FB Access Token has a given permission (note: cached; Facebook has no way to get the list of permissions associated with a token, apparently (to my knowledge)).
    /// </summary>
    /// <param name="permission">Permission, can be anything from a basic email access to more specific something like running ads manager, or permission to publish on behalf of a user</param>
    /// <returns>True if Access Token has the requested permission, False if not (caller is responsible for handling this case to e.g. prompt re-login for extended permissions)</returns>
    public bool HasPermission(string permission)
    {
        if (UserAccessToken == null)
        {
            return false;
        }

        // Reads the permission list cached in the current token, which may lag behind changes made
        // on Facebook.
        foreach (string ownedPermission in UserAccessToken.Permissions)
        {
            if (ownedPermission == permission)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Shows a normal Facebook UI prompt that allows the user to share a webpage/webtarget to a WALL POST... NOT A GROUP
    /// </summary>
    /// <param name="shareUrl">URL that the post will link to</param>
    /// <param name="title">Custom post title (if none is set, uses meta data of the URL</param>
    /// <param name="description">Custom post description (if none is set, uses meta data of the URL)</param>
    /// <param name="photoUrl">URL to a photo resource that will appear with the post (if none is set, uses a default image)</param>
    public void PromptToShareLink(string shareUrl, string title, string description, string photoUrl)
    {
        LogObj.Log("Attempting to share link: {0}, {1}, {2}, {3}", shareUrl, title, description, photoUrl);
        // Empty strings become null URIs so Facebook falls back to the page metadata or a default
        // image.
        FB.ShareLink(string.IsNullOrEmpty(shareUrl) ? null : new System.Uri(shareUrl), title, description, string.IsNullOrEmpty(photoUrl) ? null : new System.Uri(photoUrl), (IShareResult result) =>
        {
            if (!ResultHasError(result))
            {
                DumpResult(result);
                LogObj.Log("Succesfully shared link: {0}", result.PostId);
            }
        });
    }

    /// <summary>
    /// Obsolete function that retrieves a list of friends from FB
    /// </summary>
    /// <param name="onDone">Action to perform upon completion (or failure), given the friends list if it worked (null if either unauthenticated, or process failed)</param>
    [System.Obsolete("This function is fully functional, however Facebook friends are automatically fetched by PlayFab, so this method is superfluous.")]
    public void GetFriendsList(UnityAction<List<FriendData>> onDone)
    {
        if (!FB.IsLoggedIn || !HasPermission(PERMISSION_FRIENDS))
        {
            LogObj.LogError("Failed to get Friends List; not logged in or missing permission");
            onDone(null);
            return;
        }

        FB.API("/me/friends", HttpMethod.GET, (IGraphResult result) =>
        {
            if (ResultHasError(result))     // If there was a problem
            {
                onDone(null);
            }
            else        // If everything went OK
            {
                LogObj.Log("Got friend list!");

                if (result.ResultDictionary != null)
                {
                    if (result.ResultDictionary.ContainsKey("data"))
                    {
                        List<object> dataList = result.ResultDictionary["data"] as List<object>;
                        if (dataList != null)
                        {
                            List<FriendData> friendDatas = new List<FriendData>();
                            for (int i = 0; i < dataList.Count; ++i)
                            {
                                Dictionary<string, object> friendDict = dataList[i] as Dictionary<string, object>;
                                if (friendDict != null)
                                {
                                    string name, id;
                                    Utilities.TryGetValue(friendDict, "name", out name);
                                    Utilities.TryGetValue(friendDict, "id", out id);
                                    // Entries missing a name or an id are skipped, so the list may
                                    // be shorter than the response.
                                    if (name != null && id != null)
                                    {
                                        friendDatas.Add(new FriendData(name, id));
                                    }
                                    else
                                    {
                                        LogObj.LogWarning("Missing parameters in friend data {0}, skipping...", i);
                                    }
                                }
                                else
                                {
                                    LogObj.LogError("Failed to parse friend data ({0})", dataList[i].ToString());
                                }
                            }

                            onDone(friendDatas);
                        }
                        else
                        {
                            LogObj.LogError("Failed to parse result data as list ({0})", result.ResultDictionary["data"]);
                            onDone(null);
                        }
                    }
                    else
                    {
                        LogObj.LogError("Failed to parse results (no data given in dictionary)");
                        onDone(null);
                    }
                }
                else
                {
                    LogObj.LogError("Failed to parse results (no dictionary given)");
                    onDone(null);
                }
            }
        });
    }

    public class FacebookLoginStatusChangedEvent : UnityEvent<bool> { }

    public struct FriendData
    {
        public string fullName;
        public string facebookId;

        public FriendData(string name, string id)
        {
            fullName = name;
            facebookId = id;
        }
    }
}
