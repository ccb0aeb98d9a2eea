/*
 * Chooses the live arena camera from tournament session state changes and drives that camera with
 * the bull every frame. SetInitialState must run for the rack before the cameras are used: it
 * gathers the assigned cameras and sets each one up with the rack. SetActiveCamera tells every
 * camera whether it is the live one, so only one runs at a time.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraCoordinator : MonoBehaviour
{
    public ArenaCamera penCamera;
    public ArenaCamera groundCamera;
    public ArenaCamera farCamera;
    public IntroCamera introCamera;
    [SerializeField]
    private BoxCollider groundBounds;

    private ArenaCamera activeCamera;
    private BullRack activeRack;
    private BullController bull;

    private List<ArenaCamera> allCameras = new List<ArenaCamera>(6);
    public BoxCollider GroundBounds
    {
        get
        {
            return groundBounds;
        }
    }

    public ArenaCamera ActiveCamera
    {
        get
        {
            return activeCamera;
        }
    }

    private void Start()
    {
        // The event is static, so OnDestroy removes the handler to stop calls reaching a destroyed
        // coordinator.
        TournamentSession.OnChangedSessionState += OnChangedSessionState;
    }

    private void AddCamera(ArenaCamera ac)
    {
        if(ac!=null)
            allCameras.Add(ac);
    }

    private void OnDestroy()
    {
        TournamentSession.OnChangedSessionState -= OnChangedSessionState;
    }

    /// <summary>
    /// States not handled below leave the current camera live.
    /// </summary>
    private void OnChangedSessionState(TournamentSession.SessionState NewState)
    {
        // Looked up on the first state change and then kept; Update does nothing until the bull is
        // found.
        if (bull == null)
            bull = FindObjectOfType<BullController>();
        
        if (NewState == TournamentSession.SessionState.Intro)
        {
            if (introCamera == null)
            {
                // With no intro camera, the intro is reported complete at once so the session
                // moves on.
                SingletonBehaviour<TournamentManager>.Instance.ActiveSession.CompletedIntro();
            }
            else
            {
                SetActiveCamera(introCamera);
            }
        }
        else if(NewState == TournamentSession.SessionState.CountDown || NewState == TournamentSession.SessionState.TutorialBalance)
        {
            SetActiveCamera(penCamera);
        }
        else if (NewState == TournamentSession.SessionState.BullRiding || NewState == TournamentSession.SessionState.BullRelease)
        {
            SetActiveCamera(groundCamera);
        }
        else if (NewState == TournamentSession.SessionState.ResultSuccess)
        {
            SetActiveCamera(farCamera);
        }
    }

    private void SetActiveCamera(ArenaCamera newCamera)
    {
        // Repeat calls are ignored, which also makes SetActiveCamera(null) do nothing when no
        // camera is active yet.
        if (newCamera == activeCamera) return;
        
        activeCamera = newCamera;

        // Only the optional intro camera is null-checked here; any other missing camera field throws.
        penCamera.SetActiveAndStartCamera(newCamera == penCamera);
        groundCamera.SetActiveAndStartCamera(newCamera == groundCamera);
        farCamera.SetActiveAndStartCamera(newCamera == farCamera);
        if (introCamera != null)
            introCamera.SetActiveAndStartCamera(newCamera == introCamera);
    }

    public void SetInitialState(BullRack rack)
    {
        activeRack = rack;
        // Deactivates any live camera before setup; activeCamera stays null until the next state
        // change picks one.
        SetActiveCamera(null);

        allCameras.Clear();
        AddCamera(penCamera);
        AddCamera(groundCamera);
        AddCamera(farCamera);
        AddCamera(introCamera);
        
        // Each camera receives the rack through Setup before its Initialize runs;
        // FollowCamera.Initialize reads bullRack.Spawn.
        for (int i=0; i<allCameras.Count; ++i)
        {
            allCameras[i].Setup(rack, this);
            allCameras[i].Initialize();            
        }
    }

    public void GotoFarCamera()
    {
        SetActiveCamera(farCamera);
    }

    private void Update()
    {
        if (activeCamera != null && bull != null)
        {
            activeCamera.UpdateCamera(bull);
        }
    }
}
