/*
 * Persistent component that polls the PlayFab login state every 5 seconds and logs it.
 * loggedInOnce is static, so the logged-out message appears only after some instance has seen a
 * login.
 */
using PlayFab;
using UnityEngine;
using System.Collections;

public class PlayFabConnectionManager : SingletonBehaviour<PlayFabConnectionManager> 
{
	private static bool loggedInOnce = false;
	protected override void Init()
    {
		DontDestroyOnLoad(gameObject);
		StartCoroutine(CheckConnection());
		base.Init();
    }
	
	
	private IEnumerator CheckConnection()
	{
		while (true)
		{
			yield return new WaitForSeconds(5);
            if (!PlayFabClientAPI.IsClientLoggedIn())
            {
                if (loggedInOnce) Debug.Log("Client stopped being logged in");
            }
            else
            {
                Debug.Log("Client is logged in");
                loggedInOnce = true;
            }
		}
	}
}
