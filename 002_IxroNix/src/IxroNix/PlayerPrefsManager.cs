/*
 * Flushes PlayerPrefs to disk every 30 seconds, and also when the object is destroyed, the app
 * quits, pauses or loses focus. A static isShuttingDown flag is set while the app is going away
 * and cleared on resume or refocus.
 */
using System.Collections;
using UnityEngine;

namespace IxroNix
{
	public class PlayerPrefsManager : SingletonBehaviour<PlayerPrefsManager>
	{
		public static bool isShuttingDown;

		protected override void Init()
		{
			DontDestroyOnLoad(this);

			StartCoroutine(CheckHashTable());
		}

		IEnumerator CheckHashTable()
		{
			// The loop runs for the object's lifetime, waiting first, so the first flush happens
			// 30 seconds after Init.
			while (gameObject != null)
			{
				yield return new WaitForSeconds(30f);
				CheckHashTableProcedure();
			}
		}

		private void OnDestroy()
		{
			isShuttingDown = true;
			CheckHashTableProcedure();
		}

		private void OnApplicationQuit()
		{
			isShuttingDown = true;
			CheckHashTableProcedure();
		}

		private void OnApplicationPause(bool pauseStatus)
		{
			// Pausing is treated like shutdown and flushes; resuming clears the flag.
			if (pauseStatus)
			{
				isShuttingDown = true;
				CheckHashTableProcedure();
			}
			else
			{
				isShuttingDown = false;
			}
		}

		private void OnApplicationFocus(bool focusStatus)
		{
			if (!focusStatus)
			{
				isShuttingDown = true;
				CheckHashTableProcedure();
			}
			else
			{
				isShuttingDown = false;
			}
		}

		private void CheckHashTableProcedure()
		{
			PlayerPrefs.Flush();
		}
	}
}
