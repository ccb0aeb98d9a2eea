// Stands in for MediaPlayerCtrl, the video plug-in component that plays a file or stream onto a texture.
// It decodes nothing: Load makes the file ready on a later frame (first-frame event, then play if
// m_bAutoPlay); Play, Pause, Stop and SeekTo move its state and position; while playing the position
// advances with the game clock and at the end the state becomes END and OnEnd is raised. An empty file
// name fails to open. Every loaded file is taken to be durationMs long and videoWidth x videoHeight
// pixels (stored fields), since no file is read. Positions are in milliseconds.
using UnityEngine;
using UnityEngine.Events;

public class MediaPlayerCtrl : MonoBehaviour
{
    public enum MEDIAPLAYER_STATE { NOT_READY, READY, END, PLAYING, PAUSED, STOPPED, ERROR }

    public enum MEDIAPLAYER_ERROR { MEDIA_ERROR_UNKNOWN }

    public enum MEDIAPLAYER_ERROR_IO
    {
        IO_ERROR_OPEN_FILE,
        IO_ERROR_STREAM_INFO,
        IO_ERROR_NO_VIDEO,
        IO_ERROR_CONVERSION_CONTEXT,
        IO_ERROR_UNSUPPORTED_CODEC,
        IO_ERROR_OPEN_CODEC,
        IO_ERROR_DECODE_FRAME,
        IO_ERROR_READ_FRAME,
        IO_ERROR_UNKNOWN,
    }

    public class SimpleEvent : UnityEvent { }
    public class VideoError : UnityEvent<MEDIAPLAYER_ERROR, MEDIAPLAYER_ERROR> { }
    public class VideoErrorIO : UnityEvent<MEDIAPLAYER_ERROR_IO> { }

    public bool m_bAutoPlay = true;
    public int durationMs = 30000;
    public int videoWidth = 1280;
    public int videoHeight = 720;

    public VideoError OnVideoError = new VideoError();
    public VideoErrorIO OnVideoErrorGeneric = new VideoErrorIO();
    public SimpleEvent OnVideoFirstFrameReady = new SimpleEvent();
    public SimpleEvent OnEnd = new SimpleEvent();

    MEDIAPLAYER_STATE state = MEDIAPLAYER_STATE.NOT_READY;
    float positionMs;
    int loads;

    bool IsLoaded { get { return state != MEDIAPLAYER_STATE.NOT_READY && state != MEDIAPLAYER_STATE.ERROR; } }

    public void Load(string strFileName)
    {
        Debug.Log("[MediaPlayerCtrl] Load " + strFileName);
        state = MEDIAPLAYER_STATE.NOT_READY;
        positionMs = 0f;
        int load = ++loads;
        EngineHost.Later(() =>
        {
            // Skipped when the component is gone or another file was loaded meanwhile.
            if (this == null || load != loads) return;
            if (string.IsNullOrEmpty(strFileName))
            {
                state = MEDIAPLAYER_STATE.ERROR;
                OnVideoErrorGeneric.Invoke(MEDIAPLAYER_ERROR_IO.IO_ERROR_OPEN_FILE);
                return;
            }
            state = MEDIAPLAYER_STATE.READY;
            OnVideoFirstFrameReady.Invoke();
            if (m_bAutoPlay) Play();
        });
    }

    /// <summary>Plays from the current position, or from the start after the end or a stop.</summary>
    public void Play()
    {
        if (!IsLoaded) return;
        if (state == MEDIAPLAYER_STATE.END || state == MEDIAPLAYER_STATE.STOPPED) positionMs = 0f;
        state = MEDIAPLAYER_STATE.PLAYING;
    }

    public void Pause()
    {
        if (state == MEDIAPLAYER_STATE.PLAYING) state = MEDIAPLAYER_STATE.PAUSED;
    }

    public void Stop()
    {
        if (!IsLoaded) return;
        state = MEDIAPLAYER_STATE.STOPPED;
        positionMs = 0f;
    }

    public void SeekTo(int positionMs)
    {
        if (!IsLoaded) return;
        this.positionMs = Mathf.Clamp(positionMs, 0, durationMs);
    }

    /// <summary>Nothing is heard, so there is no volume to set.</summary>
    public void SetVolume(float volume)
    {
    }

    public MEDIAPLAYER_STATE GetCurrentState()
    {
        return state;
    }

    public int GetDuration()
    {
        return IsLoaded ? durationMs : 0;
    }

    public int GetSeekPosition()
    {
        return (int)positionMs;
    }

    /// <summary>How much of the file is buffered, in percent: all of it once loaded.</summary>
    public int GetCurrentSeekPercent()
    {
        return IsLoaded ? 100 : 0;
    }

    public int GetVideoWidth()
    {
        return IsLoaded ? videoWidth : 0;
    }

    public int GetVideoHeight()
    {
        return IsLoaded ? videoHeight : 0;
    }

    void Update()
    {
        if (state != MEDIAPLAYER_STATE.PLAYING) return;
        positionMs += Time.deltaTime * 1000f;
        if (positionMs >= durationMs)
        {
            positionMs = durationMs;
            state = MEDIAPLAYER_STATE.END;
            OnEnd.Invoke();
        }
    }
}
