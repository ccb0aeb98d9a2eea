/*
 * Persistent singleton that adds a GooglePlayServicesManager to its own GameObject and reads the
 * local user from Unity's Social API. It subscribes to GameControl state changes and attempts a
 * login the first time the game enters the main menu.
 */
using UnityEngine;

using IxroNix;
using static IxroNix.UtilityTG;

public class SocialManager : SingletonBehaviour<SocialManager>
{
	private bool hasAttemptedLogin = false;
	public LogObject LogObj = new LogObject(new Color(1f, 0.50f, 0f, 1f), "SocialManager");

	public UnityEngine.SocialPlatforms.ILocalUser LocalUser
	{
		get { return Social.localUser; }
	}

	public bool IsLoggedIn
	{
		get { return LocalUser   != null && LocalUser.authenticated; }
	}

	protected override void Init()
	{
		base.Init();

		DontDestroyOnLoad(gameObject);

		GooglePlayServicesManager gpServices = gameObject.AddComponent<GooglePlayServicesManager>();
		gpServices.Init();

		GameControl.Instance.OnChangedState += OnChangedGameState;
	}

	private void OnChangedGameState(GameState state)
	{
		if (state == GameState.MainMenu && !hasAttemptedLogin)
		{
			DoLogin();
		}
	}

	public void DoLogin()
	{
		// The flag is set before any check, so even a failed attempt stops later automatic
		// attempts, while direct calls still work.
		hasAttemptedLogin = true;

		LogObj.Log("Social Manager is attempting to login to social services");

		if (Social.localUser == null)
		{
			LogObj.LogError("Social Local User not set (no subsystem has initialized it yet).");
			return;
		}
	}
}
