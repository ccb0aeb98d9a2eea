/*
 * Displays one reward video entry with its title, its mm:ss duration, a thumbnail and a play
 * button that is enabled or greyed out according to ownership. Setup stores the video, gives each
 * grayscale graphic its own material copy, applies the locked or unlocked state and requests the
 * thumbnail asynchronously. Clicking play starts a coroutine that fetches a download URL from
 * PlayFabManager and then plays it fullscreen through CustomVideoPlayerManager. The coroutine
 * switches the audio mix and the loading overlay as playback starts, ends or fails.
 */
using PlayFab;
using PlayFab.ClientModels;
using System.Collections;
using System.Collections.Generic;
using IxroNix;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class VideoDisplayItemUI : MonoBehaviour
{
    [SerializeField]
    private Text titleText;
    [SerializeField]
    private Text durationText;
    [SerializeField]
    private Image thumbnail;
    [SerializeField]
    private AspectRatioFitter thumbnailFitter;
    [SerializeField]
    private Button playButton;
    [SerializeField]
    private GameObject playIcon;
    [SerializeField]
    private GameObject lockIcon;

    private RewardVideo videoData;

    /// <summary>
    /// True from the URL request until playback starts or fails, and a second click during that
    /// time exits the coroutine at once.
    /// </summary>
    public bool isLoadingVideo = false;

    /// <summary>
    /// These graphics use materials that expose a _Grayscale float, which SetState drives.
    /// </summary>
    [SerializeField]
    private List<Graphic> grayscaleObjects = new List<Graphic>();

    public void Setup(RewardVideo videoItem)
    {
        if (videoItem == null)
        {
            Debug.LogError("Attempted to setup video display item without valid video data");
            return;
        }
        videoData = videoItem;

        for (int i = 0; i < grayscaleObjects.Count; i++)
        {
            // Copying the material means that setting _Grayscale on this item does not change
            // other items that share the original material.
            grayscaleObjects[i].material = new Material(grayscaleObjects[i].material);
        }
        SetState(videoItem.owned);

        thumbnail.gameObject.SetActive(false);
        titleText.text = videoItem.DisplayName;
        // For example, a Duration of 125 gives 2 minutes and 5 seconds, shown as 02:05.
        int minutes = Mathf.FloorToInt(videoItem.Duration / 60F);
        int seconds = videoItem.Duration % 60;
        durationText.text = string.Format("{0:00}:{1:00}", minutes, seconds);

        // The thumbnail stays hidden until the texture arrives; the fitter's ratio is width over
        // height, so 1280 by 720 gives about 1.78.
        videoItem.GetTextureAsync((Texture2D texture) =>
        {
            Debug.LogFormat("Got thumbnail texture for video {0}", videoItem.DisplayName);
            thumbnail.gameObject.SetActive(true);
            thumbnail.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            thumbnailFitter.aspectRatio = (float)texture.width / (float)texture.height;
        });
    }

    /// <summary>
    /// Locked items get _Grayscale 1, a disabled button and the lock icon, and only unlocked items
    /// attach PlayVideo to the button.
    /// </summary>
    private void SetState(bool unlocked)
    {
        for(int i = 0; i < grayscaleObjects.Count; i++)
        {
            grayscaleObjects[i].material.SetFloat("_Grayscale", unlocked ? 0.0f : 1.0f);
        }

        playButton.interactable = unlocked;

        if(unlocked)
        {
            playIcon.gameObject.SetActive(true);
            lockIcon.gameObject.SetActive(false);

            playButton.onClick.AddListener(PlayVideo);
        } else
        {
            playIcon.gameObject.SetActive(false);
            lockIcon.gameObject.SetActive(true);
        }
    }

    private void PlayVideo()
    {
        if(videoData == null)
        {
            Debug.LogError("Attempted to play video display item created without valid video data");
            return;
        }

        StartCoroutine(PlayVideoCoroutine());
    }

    IEnumerator PlayVideoCoroutine()
    {
        if (isLoadingVideo)
		{
            yield break;
		}

        isLoadingVideo = true;

        SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Show("Fetching video data", null);

        string videoURL = null;

        bool waiting = true;

        // Both callbacks clear waiting; an error leaves videoURL null.
        SingletonBehaviour<PlayFabManager>.Instance.GetContentDownloadUrl(videoData.ContentKey, true, (url) =>
        {
            videoURL = url;
            waiting = false;
        }, (error) =>
        {
            Debug.LogErrorFormat("Error getting video download url: {0} {1}", error.Error, error.ErrorMessage);
            waiting = false;
        });

        while (waiting)
        {
            yield return null;
        }

        // An error callback leaves the URL null, so this path hides the loading overlay and ends
        // the coroutine.
        if (string.IsNullOrEmpty(videoURL))
        {
            SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Hide(null);
            isLoadingVideo = false;
            yield break;
        }

        SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.SetText("Loading video");

        waiting = true;

        // The started, ended and error callbacks all clear waiting, so the loop below ends when
        // playback starts, not when it finishes; the click callback only logs.
        SingletonBehaviour<CustomVideoPlayerManager>.Instance.PlayFullscreenVideo(videoURL, true, CustomVideoPlayerManager.EVideoType.Reward, () => 
        {
            Debug.LogFormat("Clicked video {0}", videoData.DisplayName);
        }, () => 
        {
            Debug.LogFormat("Ended video {0}", videoData.DisplayName);
            SingletonBehaviour<AudioManager>.Instance.SetMix(AudioManager.Mix.MAIN_MENU, 1.0f);
            waiting = false;
        }, () =>
        {
            // Mutes audio during playback and hides the overlay, and the ended and error callbacks
            // restore the main menu mix.
            Debug.LogFormat("Started video {0}", videoData.DisplayName);
            SingletonBehaviour<AudioManager>.Instance.SetMix(AudioManager.Mix.MUTE, 1.0f);
            waiting = false;
            SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Hide(null);
        }, (error) =>
        {
            Debug.LogErrorFormat("Video playback error: {0} {1}", videoData.DisplayName, error);
            SingletonBehaviour<AudioManager>.Instance.SetMix(AudioManager.Mix.MAIN_MENU, 1.0f);
            SimpleSingletonBehaviour<GenericLoadingOverlay>.Instance.Hide(null);
            waiting = false;
        }); 

        while (waiting)
        {
            yield return null;
        }
        // Cleared once playback has started or failed, which lets another play request proceed.
        isLoadingVideo = false;
    }
}
