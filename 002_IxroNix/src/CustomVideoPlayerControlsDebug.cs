/*
 * Writes the video's resolution, player state, audio volume and mute state, seek position,
 * duration and seek percent into debug text fields every frame. Each text is filled only when its
 * field is assigned, and nothing is written while no video instance is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomVideoPlayerControlsDebug : CustomVideoPlayerControls
{
    [SerializeField] Text vidResolutionText;
    [SerializeField] Text vidStatusText;
    [SerializeField] Text vidAudioText;
    [SerializeField] Text vidSeekText;
	
    public void Update()
    {
        if(videoInstance == null)
        {
            return;
        }

        if(vidResolutionText != null)
        {
            vidResolutionText.text = "res: " + videoInstance.MediaPlayerScript.GetVideoWidth() + "x" + videoInstance.MediaPlayerScript.GetVideoHeight();
        }

        if(vidStatusText != null)
        {
            vidStatusText.text = "Status: " + VideoInstance.MediaPlayerScript.GetCurrentState().ToString();
        }

        if(vidAudioText != null)
        {
            // The muted text is the negation of IsAudioEnabled, so enabled audio shows "muted:
            // False".
            vidAudioText.text = "Audio: " + SingletonBehaviour<CustomVideoPlayerManager>.Instance.AudioVolume + " (muted: " + !SingletonBehaviour<CustomVideoPlayerManager>.Instance.IsAudioEnabled + ")";
        }

        if (vidSeekText != null)
        {
            vidSeekText.text = 
                "SeekPos: " + videoInstance.MediaPlayerScript.GetSeekPosition() 
                + ", duration: " + videoInstance.MediaPlayerScript.GetDuration()
                + ", SeekPercent: " + videoInstance.MediaPlayerScript.GetCurrentSeekPercent();
        }
    }
}
