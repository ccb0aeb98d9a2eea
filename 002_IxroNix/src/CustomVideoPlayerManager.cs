using UnityEngine;
using UnityEngine.Events;
using System;
using System.Net;

// Wrapper component that handles instantiation/destruction of video player instances.
// Meant to be used as a singleton but works standalone as well
public class CustomVideoPlayerManager : SingletonBehaviour<CustomVideoPlayerManager>
{
    // Video playback control types
    public enum EVideoType
    {
        Generic,
        DebugControlsEnabled,
        Ad,
        Reward,
    }

    // Error data struct providing some extra information about failed video playback attempts
    public struct VideoPlayerErrorStruct
    {
        public bool IsIOError;
        public MediaPlayerCtrl.MEDIAPLAYER_ERROR_IO ErrorIO;
        public MediaPlayerCtrl.MEDIAPLAYER_ERROR ErrorOther;
        public MediaPlayerCtrl.MEDIAPLAYER_ERROR ErrorOtherExtra;

        public VideoPlayerErrorStruct(bool IsIOError, MediaPlayerCtrl.MEDIAPLAYER_ERROR_IO ErrorIO, MediaPlayerCtrl.MEDIAPLAYER_ERROR ErrorOther, MediaPlayerCtrl.MEDIAPLAYER_ERROR ErrorOtherExtra)
        {
            this.IsIOError = IsIOError;
            this.ErrorIO = ErrorIO;
            this.ErrorOther = ErrorOther;
            this.ErrorOtherExtra = ErrorOtherExtra;
        }

        public override string ToString()
        {
            return string.Format("IO? {0}, IO: {1}, Other: {2}, Extra: {3}", IsIOError, ErrorIO, ErrorOther, ErrorOtherExtra);
        }
    }

    // vars

    // Default prefab for a new video player instance. Should be a canvas that renders on screen camera
    [SerializeField]
    private CustomVideoPlayerInstance videoPlayerPrefab;

    // Prefab containing debug video control ui
    [SerializeField]
    private CustomVideoPlayerControls videoControlsDebug;

    // Prefab containing ad video control ui
    [SerializeField]
    private CustomVideoPlayerControls videoControlsAd;

    // Prefab containing reward video control ui
    [SerializeField]
    private CustomVideoPlayerControls videoControlsReward;

    // instantiated video player instance prefab
    private CustomVideoPlayerInstance videoPlayerInstance;

    // instantiated control prefab
    private CustomVideoPlayerControls activeControls;

    // whether to display a ready event next frame
    private bool hasQueuedFirstFrameEvent = false;

    // kind of video controls to use
    private EVideoType activeVideoType = EVideoType.Generic;

    // can be used to check if the active video is of a certain type
    public EVideoType ActiveVideoType { get { return activeVideoType; } }

    // whether the video is currently being destroyed
    private bool isDestroyingVideoPlayer = false;

    // event that is called when video playback started
    private MediaPlayerCtrl.SimpleEvent onVideoStartEvent = new MediaPlayerCtrl.SimpleEvent();

    // event that is called when video playback completed
    private MediaPlayerCtrl.SimpleEvent onVideoEndEvent = new MediaPlayerCtrl.SimpleEvent();

    [Serializable]
    public class VideoErrorEvent : UnityEvent<VideoPlayerErrorStruct>
    {
        // dummy
    }

    // event that is called when video playback failed
    private VideoErrorEvent onVideoErrorEvent = new VideoErrorEvent();

    // event that is called when video is clicked
    private UnityEvent onVideoClickedEvent = new UnityEvent();

    // whether the video player has audio
    private bool isAudioEnabled = true;

    public bool IsAudioEnabled
    {
        get { return isAudioEnabled; }
        set { isAudioEnabled = value; }
    }

    // override audio volume
    private float audioVolume = 1f;

    public float AudioVolume
    {
        get { return audioVolume; }
        set { audioVolume = value; }
    }

    // returns whether the video player is in the PAUSED state
    public bool IsPaused
    {
        get { return videoPlayerInstance != null && videoPlayerInstance.MediaPlayerScript.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PAUSED; }
    }

    // width/height of currently active streamed video
    // will only update while video is playing
    private int _width;
    private int _height;
    private float _aspect;
    private int lastWidth = -1;
    private int lastHeight = -1;
    // request timeout in milliseconds
    private int webCheckTimeout = 5000;

    public int WebCheckTimeout
    {
        get { return webCheckTimeout; }
        set { webCheckTimeout = value; }
    }

    // functions

    // Play a video in fullscreen mode, destroying any previously active playback instance
    public void PlayFullscreenVideo(string URL, bool autoPlay, EVideoType controlType, UnityAction VideoClickedCallback, UnityAction VideoEndCallback, UnityAction VideoStartCallback, UnityAction<VideoPlayerErrorStruct> VideoErrorCallback)
    {
        Debug.Log("[CustomVideoPlayerManager] starting to play video " + URL);

        // check for a valid player prefab
        if (videoPlayerPrefab != null)
        {
            // destroy active video instance (if any)
            DestroyVideoPlayerInstance();

            // instantiate new video player instance and keep it invisible until it is ready. @see ShowVideoInstance
            videoPlayerInstance = Instantiate(videoPlayerPrefab);
            // The alpha is raised again in ShowVideoInstance once the first frame is queued, so
            // the half-loaded player is never seen.
            videoPlayerInstance.TopCanvasGroup.alpha = 0f;


            // whether to auto play video after it's ready for playback
            videoPlayerInstance.MediaPlayerScript.m_bAutoPlay = autoPlay;

            // clear out any old subscribed callbacks
            onVideoClickedEvent.RemoveAllListeners();
            onVideoStartEvent.RemoveAllListeners();
            onVideoEndEvent.RemoveAllListeners();
            onVideoErrorEvent.RemoveAllListeners();

            // subscribe callbacks for interactions
            videoPlayerInstance.OnVideoClicked.AddListener(OnVideoClicked);

            if (VideoClickedCallback != null)
            {
                onVideoClickedEvent.AddListener(VideoClickedCallback);
            }

            if (VideoStartCallback != null)
            {
                onVideoStartEvent.AddListener(VideoStartCallback);
            }

            if (VideoEndCallback != null)
            {
                onVideoEndEvent.AddListener(VideoEndCallback);
            }

            if (VideoErrorCallback != null)
            {
                onVideoErrorEvent.AddListener(VideoErrorCallback);
            }

            // subscribe callbacks for video events
            videoPlayerInstance.MediaPlayerScript.OnVideoError.AddListener(OnVideoErrorOther);
            videoPlayerInstance.MediaPlayerScript.OnVideoErrorGeneric.AddListener(OnVideoErrorIO);
            videoPlayerInstance.MediaPlayerScript.OnVideoFirstFrameReady.AddListener(OnVideoReadyFirstFrame);

            // The end handler runs half a second after playback ends; StopVideo skips this delay
            // and ends at once.
            CustomVideoPlayerInstance endedInstance = videoPlayerInstance;
            videoPlayerInstance.MediaPlayerScript.OnEnd.AddListener(() =>
            {
                StartCoroutine(IxroNix.UtilityTG.DelayedInvoke(0.5f, () => { if (videoPlayerInstance == endedInstance) { OnVideoEnd(); } }));
            });

            // store control type for later use
            activeVideoType = controlType;

            // load video source to player
            videoPlayerInstance.MediaPlayerScript.Load(URL);
        }
        else
        {
            // missing references
            Debug.LogError("Custom Video Player prefabs not set correctly!");

            // With no prefab the caller still gets its end callback, so flows waiting on the video
            // don't hang.
            if (VideoEndCallback != null)
            {
                VideoEndCallback.Invoke();
            }
        }
    }

    // plays the video
    public void PlayVideo()
    {
        if (videoPlayerInstance != null)
        {
            videoPlayerInstance.MediaPlayerScript.Play();
        }
    }

    // stops the video
    public void StopVideo()
    {
        if (videoPlayerInstance != null)
        {
            videoPlayerInstance.MediaPlayerScript.Stop();
            // Stop does not raise OnEnd here, so the end path is driven by hand; callers get the
            // end callback straight away.
            OnVideoEnd();
        }
    }

    // pauses the video
    public void Pause(bool shouldPause)
    {
        if (videoPlayerInstance != null)
        {
            if (shouldPause)
            {
                videoPlayerInstance.MediaPlayerScript.Pause();
            }
            else
            {
                videoPlayerInstance.MediaPlayerScript.Play();
            }
        }
    }

    // mutes the audio, if the video has any
    public void MuteAudio()
    {
        IsAudioEnabled = false;
        // The stored volume is re-applied so the mute flag takes effect; nothing reaches the
        // player while no instance exists.
        SetVolume(AudioVolume);
    }

    // unmutes the audio, if the video has any
    public void UnmuteAudio()
    {
        IsAudioEnabled = true;
        SetVolume(AudioVolume);
    }

    // toggles the audio, if the video has any
    public void ToggleAudio()
    {
        IsAudioEnabled = !IsAudioEnabled;
        SetVolume(AudioVolume);
    }

    // sets the audio to enabled/disabled
    public void SetAudioEnabled(bool IsEnabled)
    {
        IsAudioEnabled = IsEnabled;
        SetVolume(AudioVolume);
    }

    // sets the audio volume
    public void SetVolume(float VolumeLevel)
    {
        // The volume is always stored, so a later instance receives it once it is ready.
        AudioVolume = VolumeLevel;

        if (videoPlayerInstance != null)
        {
            // Muting sends zero to the player but keeps AudioVolume, so unmuting restores the
            // earlier level.
            videoPlayerInstance.MediaPlayerScript.SetVolume(IsAudioEnabled ? AudioVolume : 0f);
        }
    }

    // called when video finishes playback
    private void OnVideoEnd()
    {
        // Destroy starts a slide-out first; the end callbacks fire before the object is really
        // gone.
        Debug.Log("Video ended, destroying");

        // destroy video player instance
        DestroyVideoPlayerInstance();

        // notify callbacks
        onVideoEndEvent.Invoke();
    }

    // called when video playback encouters an error
    private void OnVideoErrorIO(MediaPlayerCtrl.MEDIAPLAYER_ERROR_IO error)
    {
        string message = "Video playback error occurred: " + error;

        switch (error)
        {
            case MediaPlayerCtrl.MEDIAPLAYER_ERROR_IO.IO_ERROR_OPEN_FILE:
                message += " (check that the file/url is valid and exists)"; break;
            case MediaPlayerCtrl.MEDIAPLAYER_ERROR_IO.IO_ERROR_STREAM_INFO:
                message += " (check that the file is a valid video/audio file)"; break;
            case MediaPlayerCtrl.MEDIAPLAYER_ERROR_IO.IO_ERROR_NO_VIDEO:
                message += " (check that a video stream is embedded in the file)"; break;
            case MediaPlayerCtrl.MEDIAPLAYER_ERROR_IO.IO_ERROR_CONVERSION_CONTEXT:
                message += " (failed to acquire conversion context for input/output)"; break;
            case MediaPlayerCtrl.MEDIAPLAYER_ERROR_IO.IO_ERROR_UNSUPPORTED_CODEC:
                message += " (check that the file is of a valid format, e.g. h264/mp4)"; break;
            case MediaPlayerCtrl.MEDIAPLAYER_ERROR_IO.IO_ERROR_OPEN_CODEC:
                message += " (failed to open codec. Check that the codec is supported)"; break;
            case MediaPlayerCtrl.MEDIAPLAYER_ERROR_IO.IO_ERROR_DECODE_FRAME:
                message += " (failed to decode current frame)"; break;
            case MediaPlayerCtrl.MEDIAPLAYER_ERROR_IO.IO_ERROR_READ_FRAME:
                message += " (failed to read frame, unexpected end of file?)"; break;
        }

        Debug.LogError(message);

        // IO errors tear down the player, while OnVideoErrorOther only reports and leaves the
        // instance alive.
        DestroyVideoPlayerInstance();
        // Non-IO fields are set to MEDIA_ERROR_UNKNOWN since only the IO code is known here.
        onVideoErrorEvent.Invoke(new VideoPlayerErrorStruct(true, error, MediaPlayerCtrl.MEDIAPLAYER_ERROR.MEDIA_ERROR_UNKNOWN, MediaPlayerCtrl.MEDIAPLAYER_ERROR.MEDIA_ERROR_UNKNOWN));
    }

    private void OnVideoErrorOther(MediaPlayerCtrl.MEDIAPLAYER_ERROR errorCode, MediaPlayerCtrl.MEDIAPLAYER_ERROR errorCodeExtra)
    {
        Debug.Log("Video playback error occurred, code: " + errorCode + " " + errorCodeExtra);

        onVideoErrorEvent.Invoke(new VideoPlayerErrorStruct(false, MediaPlayerCtrl.MEDIAPLAYER_ERROR_IO.IO_ERROR_UNKNOWN, errorCode, errorCodeExtra));
    }

    // called when a video is ready/interacted with/started playback
    private void OnVideoReadyFirstFrame()
    {
        // The event may come from a non-main thread, so the work is deferred to Update through
        // this flag.
        hasQueuedFirstFrameEvent = true;
    }

    // destroys the active video player instance
    private void DestroyVideoPlayerInstance()
    {
        // The flag blocks a second slide-out while one runs; a call during that time is ignored.
        if (videoPlayerInstance != null && isDestroyingVideoPlayer == false)
        {
            CustomVideoPlayerInstance instanceToDestroy = videoPlayerInstance;
            instanceToDestroy.SlideEffect.OnSlideOutDone.AddListener(() =>
            {
                Destroy(instanceToDestroy.gameObject);
                // The field is only cleared if no newer instance replaced it during the slide-out.
                if (videoPlayerInstance == instanceToDestroy)
                {
                    videoPlayerInstance = null;
                }
                isDestroyingVideoPlayer = false;
            });
            instanceToDestroy.SlideEffect.SlideOut();
            // Resetting the last size forces Update to reapply the aspect for the next video.
            lastWidth = -1;
            lastHeight = -1;
            // Set after SlideOut starts, so a slide-out that completed at once would leave the
            // flag stuck true.
            isDestroyingVideoPlayer = true;
        }
    }

    // displays an active video player instance after it is ready for display (has queued up first frame/is not being destroyed)
    private void ShowVideoInstance()
    {
        // fit to canvas and scale
        RectTransform trans = videoPlayerInstance.transform as RectTransform;
        if (trans == null)
        {
            Debug.LogError("Failed to get video player instance transform. Is it attached to the Canvas?");
            return;
        }

        // Stretch anchors with zero offsets make the player fill its parent canvas.
        trans.anchorMin = new Vector2(0, 0);
        trans.anchorMax = new Vector2(1, 1);
        trans.pivot = new Vector2(0.5f, 0.5f);
        trans.anchoredPosition3D = new Vector3(0, 0, 0);
        trans.offsetMin = new Vector2(0f, 0f);
        trans.offsetMax = new Vector2(0, 0);
        trans.localScale = new Vector3(1, 1, 1);

        videoPlayerInstance.TopCanvasGroup.alpha = 1f;
        // The slide starts from off-screen, so showing the alpha first does not flash the centred
        // picture.
        videoPlayerInstance.SlideEffect.SlideIn();
    }

    // creates an instance of a video player controls prefab of the desired type
    private void CreateControls(EVideoType VideoType)
    {
        if (videoPlayerInstance == null)
        {
            Debug.LogError("Cannot create video controls for an invalid video instance.");
            return;
        }

        // destroy old controls
        if (activeControls != null)
        {
            Destroy(activeControls);
            activeControls = null;
        }

        switch (VideoType)
        {
            // Generic videos get no controls; the null check below ends the method.
            case EVideoType.Generic:
                activeControls = null;
                Debug.Log("Created no video controls.");
                break;
            case EVideoType.DebugControlsEnabled:
                activeControls = Instantiate(videoControlsDebug);
                break;
            case EVideoType.Ad:
                activeControls = Instantiate(videoControlsAd);
                break;
            case EVideoType.Reward:
                activeControls = Instantiate(videoControlsReward);
                break;
            default:
                activeControls = null;
                Debug.LogError("Invalid video control type.");
                return;
        }

        // nothing to do
        if (activeControls == null)
        {
            return;
        }

        // fit to canvas and scale
        // attach to UI video player
        activeControls.transform.SetParent(videoPlayerInstance.transform);

        RectTransform trans = activeControls.transform as RectTransform;
        if (trans == null)
        {
            Debug.LogError("Failed to attach video player controls to canvas.");
            Destroy(trans);
            return;
        }

        trans.anchorMin = new Vector2(0, 0);
        trans.anchorMax = new Vector2(1, 1);
        trans.pivot = new Vector2(0.5f, 0.5f);
        trans.anchoredPosition3D = new Vector3(0, 0, 0);
        trans.offsetMin = new Vector2(0f, 0f);
        trans.offsetMax = new Vector2(0, 0);
        trans.localScale = new Vector3(1, 1, 1);

        // The controls act on this instance rather than on the manager.
        activeControls.VideoInstance = videoPlayerInstance;

        Debug.Log("Created video controls of type " + VideoType.ToString());
    }


    // simple web request data pass state
    public class WebRequestState
    {
        public WebRequest webRequest;
        public WebResponse webResponse;
        public string errorMessage;
        public bool timedOut;

        public WebRequestState()
        {
            webRequest = null;
            webResponse = null;
            errorMessage = null;
            timedOut = false;
        }
    }

    /// <summary>
    /// Showing, control creation and the start callback happen here in that order, so callbacks see
    /// the controls already built.
    /// </summary>
    private void Update()
    {
        if (hasQueuedFirstFrameEvent)
        {
            hasQueuedFirstFrameEvent = false;

            Debug.Log("Video ready, creating controls.");

            SetVolume(AudioVolume);

            ShowVideoInstance();

            // create controls now that the video is ready
            CreateControls(ActiveVideoType);

            // notify the callbacks
            onVideoStartEvent.Invoke();
        }

        // Nothing below runs without a live player; this also covers a frame with no video loaded.
        if (videoPlayerInstance == null || videoPlayerInstance.MediaPlayerScript == null)
        {
            return;
        }

        if (videoPlayerInstance.MediaPlayerScript.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING ||
            videoPlayerInstance.MediaPlayerScript.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.READY)
        {
            // find out video width/height
            _width = videoPlayerInstance.MediaPlayerScript.GetVideoWidth();
            _height = videoPlayerInstance.MediaPlayerScript.GetVideoHeight();

            // The aspect is only pushed when the size changes, e.g. 1280x720 gives 1.777.
            if (_width != lastWidth || _height != lastHeight)
            {
                // only proceed if height is known, default aspect will use default aspect ratio which is defined in the aspect fitter prefab
                if (_height > 0)
                {
                    lastWidth = _width;
                    lastHeight = _height;
                    _aspect = (float)lastWidth / (float)lastHeight;

                    // apply calculated aspect to have an accurate video representation
                    videoPlayerInstance.AspectFitter.aspectRatio = _aspect;

                    Debug.Log("Updated video aspect to " + _aspect + " (" + lastWidth + "x" + lastHeight + ")");
                }
            }
        }
    }

    // called when a video is clicked/tapped
    private void OnVideoClicked()
    {
        onVideoClickedEvent.Invoke();
    }


}
