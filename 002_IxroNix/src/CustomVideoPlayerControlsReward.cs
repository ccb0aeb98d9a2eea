/*
 * Each frame fills a buffer bar from the player's seek percent and moves a scrub slider to seek
 * position over duration. Moving the slider seeks the video. The slider handle is set only while
 * it is not being dragged, so playback does not override a drag in progress.
 */
using UnityEngine;

public class CustomVideoPlayerControlsReward : CustomVideoPlayerControls
{
    [SerializeField] RectTransform bufferBar;
    [SerializeField] CustomVideoProgressSlider progressSlider;

    int _seekPos = -1;
    int _vidDuration = -1;
    int _seekPercent = -1;

    float _progress = 0;
    int _scrubPos = 0;

    Vector2 _bufferAnchor;

    /// <summary>
    /// Takes a disabled flag, such as a mute toggle's state, and passes its inverse on.
    /// </summary>
    public void SetAudioEnabledInverse(bool IsDisabled)
    {
        SetAudioEnabled(!IsDisabled);
    }

    void Update()
    {
        _seekPos = videoInstance.MediaPlayerScript.GetSeekPosition();
        _vidDuration = videoInstance.MediaPlayerScript.GetDuration();
        if(_vidDuration != 0)
        {
            _progress = ((float)_seekPos / (float)_vidDuration);
        }
        else
        {
            _progress = 0.0f;
        }

        // Update bufferbar progress
        if (bufferBar != null)
        {
            _seekPercent = videoInstance.MediaPlayerScript.GetCurrentSeekPercent();
            // A negative seek percent empties the bar. For example, 40 gives anchorMax.x 0.4.
            if(_seekPercent >= 0)
            {
                _bufferAnchor.x = (float)_seekPercent / 100.0f;
                _bufferAnchor.y = 1.0f;
            }
            else
            {
                _bufferAnchor.x = 0.0f;
                _bufferAnchor.y = 1.0f;
            }

            
            bufferBar.anchorMax = _bufferAnchor;
        }

        // Update the slider handle position
        if (progressSlider != null && !progressSlider.IsInDrag)
        {
            progressSlider.SetValueWithoutCallbacks(_progress);
        }
    }

    public void OnProgressSliderChanged(float newValue)
    {
        // The newvalue of slider is from 0.0f - 1.0f
        // Video duration is in milliseconds
        if (newValue >= 0.0f && newValue <= 1.0f)
        {
            // Uses the duration read in the last Update. For example, 0.25 of a 60000 ms video
            // seeks to 15000.
            _scrubPos = Mathf.RoundToInt(newValue * _vidDuration);
            Debug.Log("Scrubbing to " + _scrubPos + " of " + _vidDuration);
            videoInstance.MediaPlayerScript.SeekTo(_scrubPos);
        }
    }
}
