/*
 * Runs one tournament session at a time. PrepareTournamentSession stores and prepares the session,
 * then WaitForSession shows the loading screen and waits for a bull, a rider and preparation. It
 * then loads the arena and starts the session. On completion, the arena is unloaded and the game
 * restarted behind the loading screen, with an ad attempt first outside the tutorial. Ride results
 * go to a PlayFab cloud script.
 */
using UnityEngine;
using PlayFab;
using System.Collections;
using PlayFab.ClientModels;

public class TournamentManager : SingletonBehaviour<TournamentManager>
{
	private TournamentSession activeSession;
    public bool isStartingSession = false;

    public TournamentSession ActiveSession {get{return activeSession;}}
    /// <summary>
    /// Both stage checks read the active session, so one must be set before they are used.
    /// </summary>
    public bool IsCampaignStage {get{return activeSession.CurrentSessionType == TournamentSession.SessionType.CAMPAIGN;}}
	public bool IsTutorialStage {get{return activeSession.CurrentSessionType == TournamentSession.SessionType.TUTORIAL;}}

    protected override void Init()
	{
		Object.DontDestroyOnLoad (this);
	}

    private IEnumerator WaitForSession()
    {
        LoadingScreenUI.Instance.ShowLoading(true);
        // Polls each frame until bull and rider are set and Prepare has run.
        while (activeSession.selectedBull == null || activeSession.selectedRider == null || !activeSession.HasPrepared)
        {
            yield return 1;
        }
        // The load callback clears isStartingSession, which ends the next wait loop.
        StartCoroutine(activeSession.StartLoadingArena(() =>
        {
            isStartingSession = false;
        }));
        while (isStartingSession)
        {
            yield return 1;
        }
        GameControl.Instance.SwitchGameState(GameState.TournamentSession);
        activeSession.StartSession(OnSessionCompleted);
        yield return new WaitForRealSeconds(0.5f);
        LoadingScreenUI.Instance.ShowLoading(false);
    }

    public void OnSessionCompleted()
    {
        SlowMoManager.Instance.SetDefaults();
		if (activeSession.CurrentSessionType == TournamentSession.SessionType.TUTORIAL) {
			// The arena is unloaded and the session cleared only after the loading screen is up,
			// so the teardown stays hidden.
			LoadingScreenUI.Instance.ShowLoading (true, delegate {
				activeSession.UnloadArena();
				activeSession = null;
				GameControl.Instance.Restart(() =>
					{
						LoadingScreenUI.Instance.ShowLoading(false);
					});
			});
		} else 
		{		
		        LoadingScreenUI.Instance.ShowLoading(true, delegate {
					// The ad result is ignored; teardown runs whether or not an ad played.
					AdManager.Instance.TryPlayRandomAd(delegate(bool didPlayAd) {
						activeSession.UnloadArena();
						activeSession = null;
						GameControl.Instance.Restart(() =>
							{
								LoadingScreenUI.Instance.ShowLoading(false);
							});
						});
		        	});
		}				
    }

	public void PrepareTournamentSession (TournamentSession session)
	{
        // Set before the coroutine starts, so its second wait loop holds until the arena has
        // loaded.
        isStartingSession = true;
        activeSession = session;
        activeSession.Prepare();
        StartCoroutine(WaitForSession());
	}

    public void ReportSessionRide(TournamentSession sessionRide, float bullScore, float riderScore, float rideTime)
    {
        try
        {
            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest
            {
	            FunctionName = "reportRide",
	            FunctionParameter = new
	            {
		            bullName = sessionRide.selectedBull.playfabID, 
		            riderName = sessionRide.selectedRider.playfabID, 
		            bullScore = bullScore, 
		            riderScore = riderScore, 
		            rideTime = rideTime
	            },
	            GeneratePlayStreamEvent = true
            };
            // Success needs no handling and failures are only logged. Exceptions raised while
            // building the request, such as from a session without a selected bull, are caught
            // below.
            PlayFabClientAPI.ExecuteCloudScript(request, (ExecuteCloudScriptResult result) =>
            {
            }, (PlayFabError error) =>
            {
                Debug.LogError("Something awful happened when trying to open reporting ride:| :| " + error.HttpCode + " status: " + error.ErrorMessage);
            });
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.GetType() + ": " + e.Message);
        }
    }
}
