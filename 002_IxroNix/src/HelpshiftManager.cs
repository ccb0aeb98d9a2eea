/*
 * Starts the Helpshift SDK, keeps it across scenes, tags the user with the player's PlayFab
 * profile, and opens the FAQ or conversation screens. SendPlayfabID runs as a coroutine from Init
 * and sets the user identifier only after PlayFabManager reports login.
 */
using PlayFab.ClientModels;
using IxroNix;
using UnityEngine;

public class HelpshiftManager : SingletonBehaviour<HelpshiftManager>
{
	private Helpshift.HelpshiftSdk help;
	private string apiKey = "YOUR_HELPSHIFT_API_KEY";
	private string domainName = "support.example";
	private string appID = "YOUR_HELPSHIFT_APP_ID";

	public System.Action OnNewMessage;

	protected override void Init()
	{
		DontDestroyOnLoad(this);
		help = Helpshift.HelpshiftSdk.getInstance();
 		help.install();
		StartCoroutine(SendPlayfabID());
	}

	public void didReceiveNotificationCount(string count) {
		Debug.Log("Notification async count : " + count);
	}

	public void LeaveBreadCrumb(string breadcrumb)
	{
		if(help!=null)
		 help.leaveBreadCrumb(breadcrumb);
	}
	private System.Collections.IEnumerator  SendPlayfabID() {
		yield return SingletonBehaviour<PlayFabManager>.Instance.WaitForLogin();
		help.setUserIdentifier(SingletonBehaviour<PlayFabManager>.Instance.GetPlayfabPlayerProfile());
	}

	private System.Collections.IEnumerator WaitForNotification()
	{
		while(true)
		{
			// Polls once per second; OnNewMessage fires on every poll where the unread count is
			// above zero.
			if ((help != null) && (help.getNotificationCount (true) > 0)) {
				OnNewMessage ();
				Debug.Log ("Notificated!");
			}
			yield return new WaitForSeconds (1.0f);
		}
	}
	public void OnFAQ()
	{
		// Any stored previous PlayFab user IDs are attached as a breadcrumb before the screen
		// opens, and the FAQ press is sent as a PlayFab event.
		string previousPlayfabIDs = IxroNix.PlayerPrefs.GetString("previousPlayfabUserIDs");
		if(!string.IsNullOrEmpty(previousPlayfabIDs))
			LeaveBreadCrumb(previousPlayfabIDs);
		SingletonBehaviour<PlayFabManager>.Instance.SendPlayfabEvent("helpshift_press_faq", new JSONObject());
		help.showFAQs();
	}

	public void OnContact()
	{
		string previousPlayfabIDs = IxroNix.PlayerPrefs.GetString("previousPlayfabUserIDs");
		if(!string.IsNullOrEmpty(previousPlayfabIDs))
			LeaveBreadCrumb(previousPlayfabIDs);
		help.showConversation();
	}

}
