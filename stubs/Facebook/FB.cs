// Stands in for the Facebook SDK for Unity (Facebook.Unity.FB); sign-in and sharing are not rebuilt.
// Init succeeds; a login answers as one local test user with an access token; Graph calls answer with
// that user's data; the share dialog shows nothing and answers success. Answers arrive on a later frame
// and every call is logged with the prefix "[Facebook]".
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    /// <summary>
    /// Only GET exists here; the SDK's HttpMethod also has POST and DELETE.
    /// </summary>
    public enum HttpMethod { GET }

    public static class FB
    {
        // The one local test user every login answers as.
        const string TestUserId = "100000000000001";
        const string TestUserName = "Local Test User";

        static int logins;
        static int posts;

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        /// <summary>
        /// onHideUnity and authResponse are ignored here and no app id is read, unlike the SDK,
        /// which calls onHideUnity whenever its overlay hides or shows the game.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            Debug.Log("[Facebook] Init");
            EngineHost.Later(() =>
            {
                IsInitialized = true;
                if (onInitComplete != null) onInitComplete();
            });
        }

        /// <summary>
        /// Only logs here; the SDK sends an app-activation event to Facebook.
        /// </summary>
        public static void ActivateApp()
        {
            Debug.Log("[Facebook] ActivateApp");
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            LogIn(permissions, callback);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            LogIn(permissions, callback);
        }

        /// <summary>The new token keeps the permissions granted before and adds the ones asked for.</summary>
        static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            var asked = new List<string>(permissions);
            Debug.Log("[Facebook] LogIn with permissions: " + string.Join(", ", asked.ToArray()));
            EngineHost.Later(() =>
            {
                var granted = new List<string>();
                if (AccessToken.CurrentAccessToken != null) granted.AddRange(AccessToken.CurrentAccessToken.Permissions);
                foreach (string permission in asked)
                {
                    if (!granted.Contains(permission)) granted.Add(permission);
                }
                logins++;
                var token = new AccessToken("local-test-token-" + logins, TestUserId, granted);
                AccessToken.CurrentAccessToken = token;
                long expiration = (long)(DateTime.UtcNow.AddDays(60) - new DateTime(1970, 1, 1)).TotalSeconds;
                Answer(callback, new ResultContainer(new Dictionary<string, object>
                {
                    { "user_id", token.UserId },
                    { "access_token", token.TokenString },
                    { "granted_permissions", string.Join(",", granted.ToArray()) },
                    { "expiration_timestamp", expiration.ToString() },
                }));
            });
        }

        public static void LogOut()
        {
            Debug.Log("[Facebook] LogOut");
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>Answers "/me" (id, name), "/me/picture" (data.url) and "/me/friends" (no friends) for the
        /// logged-in test user; anything else, or no login, answers with an error.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            Debug.Log("[Facebook] API " + method + " " + query);
            EngineHost.Later(() =>
            {
                if (!IsLoggedIn)
                {
                    Answer(callback, new ResultContainer("An active access token must be used to query information about the current user."));
                    return;
                }
                // Anything after '?' is dropped and the method is never checked, so a fields list
                // does not narrow the answer, unlike the Graph API, which returns only the fields
                // asked for.
                string path = query.Split('?')[0].TrimEnd('/');
                if (path == "/me")
                {
                    Answer(callback, new ResultContainer(new Dictionary<string, object> { { "id", TestUserId }, { "name", TestUserName } }));
                }
                else if (path == "/me/picture")
                {
                    var data = new Dictionary<string, object> { { "url", "https://graph.facebook.com/" + TestUserId + "/picture?type=large" } };
                    Answer(callback, new ResultContainer(new Dictionary<string, object> { { "data", data } }));
                }
                else if (path == "/me/friends")
                {
                    Answer(callback, new ResultContainer(new Dictionary<string, object> { { "data", new List<object>() } }));
                }
                else
                {
                    Answer(callback, new ResultContainer("Unknown path components: " + path));
                }
            });
        }

        public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, Uri photoURL, FacebookDelegate<IShareResult> callback)
        {
            Debug.Log("[Facebook] ShareLink " + contentURL + " \"" + contentTitle + "\"");
            EngineHost.Later(() =>
            {
                posts++;
                Answer(callback, new ResultContainer(new Dictionary<string, object> { { "postId", TestUserId + "_" + posts } }));
            });
        }

        static void Answer<T>(FacebookDelegate<T> callback, T result) where T : IResult
        {
            if (callback != null) callback(result);
        }
    }
}
