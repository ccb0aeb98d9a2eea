using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

using IxroNix;

/// <summary>
/// Primary gameobject that will persist across each scene in the game
/// Add components here that need to live across the entirety of the game
/// such as persistent sound effects and the active player
/// </summary>
public class GameControl : GenericGameControl<GameControl, GameState> {
	private string mainScene;

	//=============================
	/// Behavior
	//=============================
	protected override void Init() {
		// Keeps this object alive across scene loads, so Restart can finish its load coroutine.
		DontDestroyOnLoad(this);

		// Created now even though it is used later, so Restart can call SetDefaults.
		SingletonBehaviour<SlowMoManager>.AssertInstance(); //Still init it


		// Subscribed before the first switch so the Preloading change is logged too.
		OnChangedState += (GameState newstate) => {
			SingletonBehaviour<HelpshiftManager>.Instance.LeaveBreadCrumb("Changed GameControl:" + newstate.ToString());
		};
		SwitchGameState(GameState.Preloading);
	}

	public void SetMainScene(string sceneName) {
		mainScene = sceneName;
	}

	/// <summary>
	/// Preloading is set after the load completes and before onDone, because the chained delegates
	/// run in the order they were added.
	/// </summary>
	public void Restart(System.Action onDone) {
		SlowMoManager.Instance.SetDefaults();
		StartCoroutine(LoadMainScene(new System.Action(() => { SwitchGameState(GameState.Preloading); }) + onDone));
	}
	IEnumerator LoadMainScene(System.Action onDone) {
		// mainScene must be set through SetMainScene before Restart is called.
		AsyncOperation sceneLoad = SceneManager.LoadSceneAsync(mainScene);

		while (!sceneLoad.isDone) {
			yield return null;
		}

		if (onDone != null) {
			onDone();
		}
	}

	public override void SwitchGameState(GameState newState) {
		base.SwitchGameState(newState);
	}
}
