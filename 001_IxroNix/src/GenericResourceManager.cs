/*
 * A singleton that loads assets from Resources, either by a path or by a key that subclasses map
 * to a path in predefinedPaths. Synchronous loads return the asset, or null after logging an
 * error. Asynchronous loads start a coroutine on this behaviour that waits for the ResourceRequest
 * and then calls the callback with the result cast to T.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GenericResourceManager<U, K> : SingletonBehaviour<U> where U : GenericResourceManager<U, K>
{
    /// <summary>
    /// Filled by subclasses. Keys with no entry log an error; the synchronous load then returns
    /// null, and the asynchronous load never calls its callback.
    /// </summary>
    protected Dictionary<K, string> predefinedPaths = new Dictionary<K, string>();

    public T LoadAsset<T>(string path) where T : UnityEngine.Object
    {
        T asset = Resources.Load<T>(path);
        if (asset == null) Debug.LogError("Can't load asset with path " + path + ", check if its correct?", this);
        return asset;
    }
    public T LoadAsset<T>(K asset) where T : UnityEngine.Object
    {
        if (predefinedPaths.ContainsKey(asset) == false)
        {
            Debug.LogError("Path not defined for PredefinedAsset " + asset, this);
            return null;
        }
        return LoadAsset<T>(predefinedPaths[asset]);
    }
    public void LoadAssetAsync<T>(string path, Action<T> onCompletion) where T : UnityEngine.Object
    {
        ResourceRequest rr = Resources.LoadAsync<T>(path);
        if (rr == null) Debug.LogError("Can't load asset with path " + path + ", check if its correct?", this);
        // The callback runs on a later frame, and only while this behaviour keeps running
        // coroutines.
        StartCoroutine(DoResourceRequestWait(rr, onCompletion));
    }
    public void LoadAssetAsync<T>(K asset, Action<T> onCompletion) where T : UnityEngine.Object
    {
        if (predefinedPaths.ContainsKey(asset) == false)
        {
            Debug.LogError("Path not defined for PredefinedAsset " + asset, this);
            return;
        }
        LoadAssetAsync<T>(predefinedPaths[asset], onCompletion);
    }
    IEnumerator DoResourceRequestWait<T>(ResourceRequest rr, Action<T> onCompleltion) where T : UnityEngine.Object
    {
        yield return rr;
        // The cast with as gives null when the asset is missing or is not a T, so the callback
        // must handle null.
        onCompleltion(rr.asset as T);
    }
}
