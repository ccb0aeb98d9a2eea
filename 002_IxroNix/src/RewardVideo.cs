/*
 * Holds one reward video's catalog data, read from a JSON object in Populate, and fetches its
 * thumbnail on demand. The properties expose the parsed fields read-only. HasExpired checks the
 * optional expiry against local time. GetTextureAsync first resolves the thumbnail key to a
 * download URL through the PlayFabManager singleton, then downloads the texture and caches it on
 * the instance.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class RewardVideo : PlayFabEntityData
{
    private int videoID;
    private string displayName;
    private string contentKey;
    private string thumbnailKey;
    /// <summary>
    /// Null when the source has no Expiry field, and such a video never counts as expired.
    /// </summary>
    private DateTime? expiry;
    private string clickURL;
    private int duration;
    private Texture2D thumbnailTexture;

    public int VideoID
    {
        get
        {
            return videoID;
        }
    }

    public string DisplayName
    {
        get
        {
            return displayName;
        }
    }

    public string ContentKey
    {
        get
        {
            return contentKey;
        }
    }

    public string ThumbnailKey
    {
        get
        {
            return thumbnailKey;
        }
    }

    public DateTime? Expiry
    {
        get
        {
            return expiry;
        }
    }

    public string ClickURL
    {
        get
        {
            return clickURL;
        }
    }

    public int Duration
    {
        get
        {
            return duration;
        }
    }

    public bool HasExpired()
    {
        // DateTime.Now is local time, so the parsed Expiry is compared as a local time. A null
        // expiry makes the first operand false.
        return expiry.HasValue && System.DateTime.Now > expiry;
    }

    /// <summary>
    /// On a cache hit the callback runs at once. Otherwise it runs after two chained asynchronous
    /// steps, a URL lookup and then the download. The texture is stored, so calls made after the
    /// download finishes skip both steps.
    /// </summary>
    public void GetTextureAsync(UnityAction<Texture2D> onHasTexture)
    {
        if (thumbnailTexture == null)
        {
            Debug.LogFormat("Attempting to fetch thumbnail for video {0}", displayName);
            SingletonBehaviour<PlayFabManager>.Instance.GetContentDownloadUrl(thumbnailKey, true, (string s) =>
            {
                Debug.LogFormat("Got content download URL for video thumbnail {0}", displayName);
                SingletonBehaviour<PlayFabManager>.Instance.DownloadFromContentStorage(s, (WWW w) => {
                    thumbnailTexture = (w.texture);
                    onHasTexture(thumbnailTexture);
                });
            });
        }
        else
        {
            onHasTexture(thumbnailTexture);
        }
    }

    public override void Populate(JSONObject source)
    {
        base.Populate(source);
        // VideoID and Duration fall back to 0 when their fields are missing.
        source.GetField(ref videoID, "VideoID", 0);
        source.GetField(ref displayName, "Name");
        source.GetField(ref contentKey, "ContentKey");
        source.GetField(ref thumbnailKey, "Thumbnail");
        source.GetField(ref duration, "Duration", 0);

        // Reset first so that repopulating from a source without Expiry clears an old value.
        // DateTime.Parse throws FormatException on an unparseable string.
        expiry = null;
        if (source.HasField("Expiry"))
        {
            expiry = DateTime.Parse(source["Expiry"].stringValue);
        }

        clickURL = source.HasField("ClickUrl") ? source["ClickUrl"].stringValue : null;
    }
}
