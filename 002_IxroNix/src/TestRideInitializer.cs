/*
 * Starts a test ride directly in a tournament session. It builds a TournamentSession with one
 * preselected rider and one preselected bull, applies gameplay settings and switches the game
 * state. The session is handed to TournamentManager only when the switch to TournamentSession is
 * reported, which is why the handler is subscribed before SwitchGameState.
 */
using System.Collections.Generic;
using UnityEngine;
using IxroNix;

public class TestRideInitializer : MonoBehaviour
{
	const int DEFAULT_BULL = 2;
	const int DEFAULT_RIDER = 1;
	/// <summary>
	/// A negative id, such as the default -1, falls back to DEFAULT_RIDER or DEFAULT_BULL.
	/// </summary>
	public int rider = -1;
	public int bull = -1;
	public GameplaySettings gameplaySettings;

	private TournamentSession testTournament;

	void Start()
	{
		StartGame(bull, rider, gameplaySettings);
	}

	public void StartGame(int bullID, int riderID, GameplaySettings gsp)
	{
		GameControl.Instance.SetMainScene("Main_VanMode");

		testTournament = new TournamentSession("VanModeArena");
		testTournament.bullSelectionMode = TournamentSession.SelectionMode.preselected;
		testTournament.riderSelectionMode = TournamentSession.SelectionMode.preselected;


		List<RiderStats> Riders= new List<RiderStats>();
		Riders.Add(RiderDataManager.Instance.GetEntityByID((riderID < 0)? DEFAULT_RIDER: riderID));
		testTournament.SetRiderPool(Riders);
		// Each pool holds a single entry, so the selected rider is the same object that is in the
		// pool.
		testTournament.SetSelectedRider(Riders[0]);

		List<BullStats> Bulls = new List<BullStats>();
		Bulls.Add(BullsDataManager.Instance.GetEntityByID((bullID < 0)? DEFAULT_BULL : bullID));
		testTournament.SetBullPool(Bulls);
		testTournament.SetSelectedBull(Bulls[0]);

		// When no settings are given, the predefined gameplay settings asset is loaded through
		// ResourceManager instead.
		if(gsp != null){

			testTournament.SetGameplaySettings(gsp);

		}else{
			
			// Gameplay Setting
			testTournament.SetGameplaySettings(ResourceManager.Instance.LoadAsset<GameplaySettings>(ResourceManager.PredefinedAsset.SETTINGS_GAMEPLAY)); // default testing GO

		}

		// Start Session
		GameControl.Instance.OnChangedState += OnChangedGameState;
		GameControl.Instance.SwitchGameState(GameState.TournamentSession);
	}

	void OnDestroy()
	{
		// Unsubscribing stops a destroyed initializer from receiving state changes.
		GameControl.Instance.OnChangedState -= OnChangedGameState;
	}

	private void OnChangedGameState(GameState state)
	{
		if (state == GameState.TournamentSession)
		{
			TournamentManager.Instance.PrepareTournamentSession(testTournament);
		}
	}
}
