/*
 * Widens a progress bar each frame to the played fraction of the video by setting the bar's right
 * anchor to seek position over duration.
 */
using UnityEngine;

public class CustomVideoPlayerControlsAd : CustomVideoPlayerControls
{
    [SerializeField] RectTransform progressBar;

    int _seekPos = -1;
    int _vidDuration = -1;
    float _progress = 0;
    Vector2 _anchor;

    void Update()
    {
        // Set progress bar scale etc
        if (progressBar != null)
        {
            _seekPos = videoInstance.MediaPlayerScript.GetSeekPosition();
            _vidDuration = videoInstance.MediaPlayerScript.GetDuration();

            // A zero duration is skipped to avoid dividing by zero. For example, seek 15000 of
            // 60000 gives anchorMax.x 0.25.
            if (_vidDuration != 0)
            {
                _progress = ((float)_seekPos / (float)_vidDuration);
                _anchor.x = _progress;
                _anchor.y = 1.0f;
                progressBar.anchorMax = _anchor;
            }
        }
    }
}
