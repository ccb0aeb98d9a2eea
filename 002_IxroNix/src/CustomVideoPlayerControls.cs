/*
 * Forwards play, stop, pause and audio commands to the CustomVideoPlayerManager singleton, so they
 * act on the manager's video rather than on videoInstance. The videoInstance field is held here
 * for subclasses, which read the media player through it each frame.
 */
using UnityEngine;

/// <summary>
/// Common controls for a video player
/// </summary>
public class CustomVideoPlayerControls : MonoBehaviour
{
    /// <summary>
    /// Assigned from outside through VideoInstance; none of the commands below read it.
    /// </summary>
    protected CustomVideoPlayerInstance videoInstance;

    public CustomVideoPlayerInstance VideoInstance
    {
        get { return videoInstance; }
        set { videoInstance = value; }
    }

    public void Play()
    {
        SingletonBehaviour<CustomVideoPlayerManager>.Instance.PlayVideo();
    }

    public void Stop()
    {
        SingletonBehaviour<CustomVideoPlayerManager>.Instance.StopVideo();
    }

    public void SetPaused(bool ShouldPause)
    {
        SingletonBehaviour<CustomVideoPlayerManager>.Instance.Pause(ShouldPause);
    }

    public void Mute()
    {
        SingletonBehaviour<CustomVideoPlayerManager>.Instance.MuteAudio();
    }

    public void Unmute()
    {
        SingletonBehaviour<CustomVideoPlayerManager>.Instance.UnmuteAudio();
    }

    public void ToggleAudio()
    {
        SingletonBehaviour<CustomVideoPlayerManager>.Instance.ToggleAudio();
    }

    public void SetAudioEnabled(bool IsEnabled)
    {
        SingletonBehaviour<CustomVideoPlayerManager>.Instance.SetAudioEnabled(IsEnabled);
    }
}
