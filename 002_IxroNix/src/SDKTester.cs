/*
 * Manual test hooks for third-party SDKs: PlayFab, Helpshift, GetSocial and Facebook. Each public
 * method logs an attempt, calls the SDK, and reports the outcome only through Unity console logs.
 * The two Google Play methods only log a warning. Facebook_Login relies on Facebook_Init having
 * completed first.
 */
using System.Collections.Generic;
using UnityEngine;

using Facebook.Unity;

using GetSocialSdk.Core;

using Helpshift;

using PlayFab;
using PlayFab.ClientModels;

public class SDKTester : MonoBehaviour {
    /// <summary>
    /// Failure callback passed to the PlayFab login; logs the error message PlayFab returns.
    /// </summary>
    void PlayFab_AccountOrSevicesFailure(PlayFabError e) {
        Debug.LogErrorFormat("Failed PlayFab_Login(): {0}", e.ErrorMessage);
    }

    void PlayFab_AccountSuccess() {
        Debug.Log("Success PlayFab_Login()");
    }

    public void PlayFab_Login() {
		// The title ID is set before the manager's login call so the request goes to that PlayFab
		// title.
		PlayFabSettings.TitleId = "YOUR_TITLE_ID";

		Debug.Log("Attempting PlayFab_Login()");

        SingletonBehaviour<PlayFabManager>.Instance.Login(PlayFab_AccountSuccess, PlayFab_AccountOrSevicesFailure);
    }

    public void PlayFab_SendEvent() {
        Debug.Log("Attempting PlayFab_SendEvent()");

        JSONObject body = new JSONObject();
        // Payload carries one string field, sent under the event name sdktest_send_event.
        body.AddField("SDKTest", "Testing SDK integration");

		SingletonBehaviour<PlayFabManager>.Instance.SendPlayfabEvent("sdktest_send_event", body);
	}

	public void GooglePlay_Init() {
        Debug.LogWarning("Google Play Services disabled for now.");
	}

	public void GooglePlay_Login() {
        Debug.LogWarning("Google Play Services disabled for now.");
	}

	public void Helpshift_Init() {
        Debug.Log("Attempting Helpshift_Init()");

		HelpshiftSdk helpshift = HelpshiftSdk.getInstance();
		// install runs before setUserIdentifier so the identifier is set on an installed SDK
		// instance.
		helpshift.install();
		helpshift.setUserIdentifier("SDKTest");
	}

	public void Helpshift_Show() {
        Debug.Log("Attempting Helpshift_Show()");

        HelpshiftSdk.getInstance().showFAQs();
	}

	public void GetSocial_Init() {
        Debug.Log("Attempting GetSocial_Init()");

        // The first delegate runs on success and the second on failure; both only log.
        GetSocial.Instance.Init(
			delegate() {
                Debug.Log("Success GetSocial_Init()");				
            },
			delegate() {
				Debug.LogError("Failed GetSocial_Init()");				
			}
		);
	}

	public void Facebook_Init() {
        Debug.Log("Attempting Facebook_Init()");

		FB.Init(
			delegate() {
				Debug.Log("Success Facebook_Init()");
			}
		);
	}

	public void Facebook_Login() {
        Debug.Log("Attempting Facebook_Login()");

        // Requests read access to public profile, email and friend list.
        List<string> permissions = new List<string>() { "public_profile", "email", "user_friends" };

        // Checks run in order: null result, error string, cancellation, then a non-empty raw
        // result as success; anything else is logged as an empty response.
        FB.LogInWithReadPermissions(permissions, (ILoginResult result) => {
			if (result == null) {
                Debug.LogErrorFormat("Failed Facebook_Login(): null result");
				return;
			}
			
			if (!string.IsNullOrEmpty(result.Error)) {
                Debug.LogErrorFormat("Failed Facebook_Login(): {0}", result.Error);
                return;
            } 

            if (result.Cancelled) {
                Debug.LogErrorFormat("Failed/Cancelled Facebook_Login(): {0}", result.RawResult);
                return;
            }
			
			if (!string.IsNullOrEmpty(result.RawResult)) {
                Debug.LogFormat("Success Facebook_Init(): {0}", result.RawResult);
                return;
            }

            Debug.LogErrorFormat("Failed Facebook_Login(): Empty response");
        });
	}

	public void Facebook_Logout() {
        Debug.Log("Attempting Facebook_Logout()");

        FB.LogOut();
	}
}
