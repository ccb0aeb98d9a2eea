/*
 * Downloads a list of asset bundles from PlayFab and keeps them loaded for the lifetime of the
 * app. It then answers asset lookups by name, serving them from the bundles or falling back to
 * Resources. The startup chain runs coroutines and callbacks in this order: Init, LoginToPlayFab,
 * GetBundelDataFromPlayFab, GetDownloadLink, one URL request per entry, the cache check,
 * DownloadAndCacheBundel for each entry in turn, BuildAssetBundleDatabase, and finally
 * InitComplete. Progress and errors reach the UI through messagesText and the registered window
 * objects. The getters share the texture and sprite pools and the name database, and they need
 * BuildAssetBundleDatabase to have run before bundle assets can be found.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.IO;

public class AssetBundleManager : SingletonBehaviour<AssetBundleManager>
{
    /// <summary>
    /// Pairs the full asset path, as the bundle reports it, with the bundle that holds it.
    /// LoadAsset needs both.
    /// </summary>
    public class AssetBundelPathData
    {
        public string fullpathName;
        public AssetBundle assetBundle;
    }

    /// <summary>
    /// Describes one bundle entry from the title-data JSON. The url field starts empty and is
    /// filled by the URL request. The hashCode together with the url selects the cached version.
    /// The size is in megabytes and is summed into the download-size text.
    /// </summary>
    public class AssetBundelPlayfabData
    {
        public string name;
        public string contentKey;
        public string url;
        public string publicName = "Collectible Cards";
        public int version = 1;
        public Hash128 hashCode;
        public float size = 0;
    }

    /// <summary>
    /// Scratch strings shared by every getter call. Each lookup overwrites them, so they hold only
    /// the last requested name.
    /// </summary>
    string toLowerCase = string.Empty;
    string messagesText = string.Empty;

    public IxroNix.UtilityTG.LogObject LogObj = new IxroNix.UtilityTG.LogObject(Color.magenta, "AssetBundleManager");

    /// <summary>
    /// Bundles in download order. The database builds from this list, and OnDestroy and CleanCache
    /// unload from it.
    /// </summary>
    List<AssetBundle> assetBundelList;

    /// <summary>
    /// Maps a trimmed lowercase asset name to its path and bundle. Only BuildAssetBundleDatabase
    /// fills it.
    /// </summary>
    Dictionary<string, AssetBundelPathData> assetBundleContentDatabase;
    /// <summary>
    /// The sprite and bull/rider texture getters cache their results here. Materials, GameObjects
    /// and generic assets are reloaded on each call.
    /// </summary>
    Dictionary<string, Texture> texturePooling;
    Dictionary<string, Sprite> spritePooling;

    AssetBundelPlayfabData[] assetBundelPlayfabData;
    WWW www;

    bool needDownloadNewAssetBundle;
    bool showDebugoutput;
    bool downloading;
    bool editoreMode;
    bool assetBundelLoaded;
    bool init;

    bool debugdownload;

    /// <summary>
    /// Index of the entry DownloadAndCacheBundel is loading. It advances by one per finished
    /// download and returns to 0 after the last one.
    /// </summary>
    int currentAssetDownloading;

    GameObject downloadeWindow;
    GameObject startBtn;
    GameObject errorWindow;
    GameObject aliveWindow;

    /// <summary>
    /// Returns the negation of forceLoadFromUnityAsset. With that field at its default of false,
    /// this returns true.
    /// </summary>
    public bool dontLoadTextureFromAssetbundel
    {
        get
        {
            if (forceLoadFromUnityAsset)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }

    float timeoutTime;
    float timeoutWaitTime = 8;

    /// <summary>
    /// Runs its setup only while init is false. CleanCache clears init and calls this method again
    /// to restart the whole chain.
    /// </summary>
    protected override void Init()
    {
        if (showDebugoutput)
        {
            UnityEngine.Debug.Log("Running Init");
        }

        if (showDebugoutput)
        {
            UnityEngine.Debug.Log(getVersion);
        }

        if (!init)
        {
            assetBundelList = new List<AssetBundle>();
            assetBundleContentDatabase = new Dictionary<string, AssetBundelPathData>();

            texturePooling = new Dictionary<string, Texture>(250);
            spritePooling = new Dictionary<string, Sprite>(350);

            needDownloadNewAssetBundle = false;
            currentAssetDownloading = 0;

            // Keeps the manager, along with its bundles and pools, alive across the scene change
            // that InitComplete triggers.
            DontDestroyOnLoad(this);

            messagesText = "Checking for updates";

            timeoutTime = Time.time + timeoutWaitTime;
            // Login happens first because the bundle list comes from PlayFab title data.
            StartCoroutine(LoginToPlayFab());
        }
    }

    /// <summary>
    /// If a cache check has already found missing bundles, the window is shown as soon as it is
    /// registered. This covers windows registered after the check ran.
    /// </summary>
    public void setdownloadWindow(GameObject dwindow)
    {
        downloadeWindow = dwindow;
        if (needDownloadNewAssetBundle)
        {
            ShowDownloadWindow();
        }
    }

    public void setStartBtn(GameObject btn)
    {
        startBtn = btn;
    }

    public void setErrorWindow(GameObject btn)
    {
        errorWindow = btn;
    }

    public void setAliveWindow(GameObject btn)
    {
        aliveWindow = btn;
    }

    /// <summary>
    /// Ends the startup chain. When a download was needed, it shows the start button and hides the
    /// alive window. Otherwise it leaves the "LoadAssetbundle" scene for "Main_8toGlory", and does
    /// nothing if a different scene is loaded.
    /// </summary>
    void InitComplete()
    { 
        init = true;
        messagesText = "You are up to date";

        if (needDownloadNewAssetBundle)
        {
            if (startBtn != null)
            {
                startBtn.SetActive(true);
            }

            if (aliveWindow != null)
            {
                aliveWindow.SetActive(false);
            }
        }
        else
        {
            if (Application.loadedLevelName == "LoadAssetbundle")
            {
                Application.LoadLevel("Main_8toGlory");
            }
        }
    }

    public void GetDownloadLink()
    {
        GetDownloadLink(string.Empty);
    }

    /// <summary>
    /// Builds four fixed entries and skips both the title-data request and the URL requests, going
    /// straight to the cache check. Only when debugdownload is set do the entries get URLs,
    /// replacement hashes and a size of 1.5 MB each.
    /// </summary>
    public void GetDownloadLinkDebug()
    {
        assetBundelPlayfabData = new AssetBundelPlayfabData[4];

        AssetBundelPlayfabData test = new AssetBundelPlayfabData();
        test.name = "01";
        test.contentKey = "AssetBundleTEST2/121/Android/bulls";
        test.hashCode = Hash128.Parse("22d43cf9b1a98b4aa7c9ece3d794aa27");
        test.publicName = "Riders";
        assetBundelPlayfabData[0] = test;

        AssetBundelPlayfabData test2 = new AssetBundelPlayfabData();
        test2.name = "02";
        test2.contentKey = "AssetBundleTEST2/121/Android/02";
        test2.hashCode = Hash128.Parse("4fa37a1ede08907022a478f3b17c8718");
        assetBundelPlayfabData[1] = test2;

        AssetBundelPlayfabData test3 = new AssetBundelPlayfabData();
        test3.name = "03";
        test3.contentKey = "AssetBundleTEST2/121/Android/03";
        test3.hashCode = Hash128.Parse("2c2e5ab66a3c174f814299fba8017715");
        test3.publicName = "Bulls";
        assetBundelPlayfabData[2] = test3;

        AssetBundelPlayfabData test4 = new AssetBundelPlayfabData();
        test4.name = "gui";
        test4.contentKey = "AssetBundleTEST2/121/Android/gui";
        test4.hashCode = Hash128.Parse("0be4e2989b12053523eea52e554ee8b9");
        test4.publicName = "NEW GUI";
        assetBundelPlayfabData[3] = test4;

        if (debugdownload)
        {
            test.url = "http://dev.example/dltest/8toglorytest/bullstexture";
            test2.url = "http://dev.example/dltest/8toglorytest/collectiblecards";
            test3.url = "http://dev.example/dltest/8toglorytest/riderandbullthumbnails";
            test4.url = "http://dev.example/dltest/8toglorytest/ui";

            test.hashCode = Hash128.Parse("133e5c316da42180e6962deb68a00224");
            test2.hashCode = Hash128.Parse("b7e7e8ea5dd92d9f12d1b52a5ba24c75");
            test3.hashCode = Hash128.Parse("46c2563561389f996885e6bb9339c263");
            test4.hashCode = Hash128.Parse("648dd81dee0124ec8dba1b536b54e805");

            test.size = 1.50f;
            test2.size = 1.50f;
            test3.size = 1.50f;
            test4.size = 1.50f;
        }

        StartCacheCheckForAssetBundleCache();
    }

    public string versionTextOverride = "Android129";

    public bool overrideVersionText = false;

    /// <summary>
    /// Expects a JSON array with one object per bundle. Each object needs name, publicName,
    /// contentKey, version and hashCode, and may include size. An empty or null key means there are
    /// no bundles, so startup finishes without downloading.
    /// </summary>
    public void GetDownloadLink(string key)
    {
        if (showDebugoutput)
        {
            UnityEngine.Debug.Log("GetDownloadLink" + key);
        }

        if (!string.IsNullOrEmpty(key))
        {
            JSONObject inlis = new JSONObject(key);
            assetBundelPlayfabData = new AssetBundelPlayfabData[inlis.Count];
            for (int i = 0; i < inlis.Count; i++)
            {
                assetBundelPlayfabData[i] = new AssetBundelPlayfabData();

                assetBundelPlayfabData[i].name = inlis[i]["name"].stringValue;
                assetBundelPlayfabData[i].publicName = inlis[i]["publicName"].stringValue;

                assetBundelPlayfabData[i].contentKey = inlis[i]["contentKey"].stringValue;
                // The version is truncated to an int, and hashCode must parse as a Hash128 string.
                assetBundelPlayfabData[i].version = (int)inlis[i]["version"].numericValue;
                assetBundelPlayfabData[i].hashCode = Hash128.Parse(inlis[i]["hashCode"].stringValue);
                // Starting every url empty lets waitForAllURLFromPlayfab count an entry only once
                // its request has filled it.
                assetBundelPlayfabData[i].url = string.Empty;
                if (inlis[i].HasField("size"))
                {
                    assetBundelPlayfabData[i].size = inlis[i]["size"].numericValue;
                }

                if (showDebugoutput)
                {
                    Debug.Log(assetBundelPlayfabData[i].contentKey);
                }
            }

            GetDownloadAllLinkFromPlayfab();
        }
        else
        {
            InitComplete();
        }
    }

    /// <summary>
    /// Fires every URL request at once and then starts a single coroutine that waits for all of
    /// them to finish.
    /// </summary>
    void GetDownloadAllLinkFromPlayfab()
    {
        for (int i = 0; i < assetBundelPlayfabData.Length; i++)
        {
            StartCoroutine(getUrlFromPlayFab(i));
        }

        StartCoroutine(waitForAllURLFromPlayfab());
    }

    /// <summary>
    /// Polls once per frame until every entry has a URL. It has no timeout; a failed request shows
    /// the error window and stops it.
    /// </summary>
    IEnumerator waitForAllURLFromPlayfab()
    {
        int nrOfCompliotedUrl = 0;
        // With zero entries the loop is skipped and the cache check runs at once.
        while (nrOfCompliotedUrl < assetBundelPlayfabData.Length)
        {
            // Recounts from zero on each frame because the requests finish in any order.
            nrOfCompliotedUrl = 0;
            for (int i = 0; i < assetBundelPlayfabData.Length; i++)
            {
                if (!string.IsNullOrEmpty(assetBundelPlayfabData[i].url))
                {
                    nrOfCompliotedUrl++;
                }
            }

            messagesText = "Checking content " + nrOfCompliotedUrl + " of " + assetBundelPlayfabData.Length;
            yield return null;
        }

        if (showDebugoutput)
        {
            UnityEngine.Debug.Log("nrOfCompliotedUrl " + nrOfCompliotedUrl);
        }

        StartCacheCheckForAssetBundleCache();
    }

    /// <summary>
    /// Requests the download URL for entry nr and yields each frame until the success callback sets
    /// done. On failure done is never set, so the coroutine ends only through StopAllCoroutines.
    /// </summary>
    IEnumerator getUrlFromPlayFab(int nr)
    {
        bool done = false;
        // The lambdas capture nr, so each reply writes into its own entry.
        SingletonBehaviour<PlayFabManager>.Instance.GetContentDownloadUrl(assetBundelPlayfabData[nr].contentKey, true, (s) =>
        {
            if (showDebugoutput)
            {
                UnityEngine.Debug.Log("GEt url from playfab: " + assetBundelPlayfabData[nr].contentKey + " : " + s.ToString());
            }

            assetBundelPlayfabData[nr].url = s.ToString();
            done = true;
        }, (error) =>
        {
            // Ends the wait for every URL; the error window's retry starts the check again.
            ShowErrorScreen(error.ErrorMessage);
            StopAllCoroutines();
        });

        while (!done)
        {
            yield return null;
        }
    }

    public void NoBundelFromPlayfab()
    {
        if (showDebugoutput)
        {
            UnityEngine.Debug.Log("NoBundelFromPlayfab");
        }

        InitComplete();
    }

    /// <summary>
    /// When the title-data request fails, startup finishes as if there were no bundles. The
    /// title-data key is the platform-plus-version string from getVersion.
    /// </summary>
    void GetBundelDataFromPlayFab()
    {
        if (showDebugoutput)
        {
            UnityEngine.Debug.Log("GetAssetBundlesDataFromPlayfab");
        }
        if (debugdownload)
        {
            GetDownloadLinkDebug();
            return;
        }

        SingletonBehaviour<PlayFabManager>.Instance.EnsureLogin(() =>
        {
            if (showDebugoutput)
            {
                UnityEngine.Debug.Log("WE are loggend in to playfab");
            }
            SingletonBehaviour<PlayFabManager>.Instance.GetTitleData(getVersion, (s) =>
            {
                GetDownloadLink(s);

            }, (PlayFab.PlayFabError n) =>
            {
                NoBundelFromPlayfab();
            });
        });
    }

    /// <summary>
    /// Marks a download as needed if any entry's url and hash pair is not in Unity's cache, and
    /// adds that entry's size to mbToDownload. When everything is cached and nothing is loaded yet,
    /// it loads right away. Otherwise it shows the download window and leaves the start of the
    /// download to a caller of StartDownloadAndLoadAssetBundle.
    /// </summary>
    public void StartCacheCheckForAssetBundleCache()
    {
        if (showDebugoutput)
        {
            UnityEngine.Debug.Log("StartCheckOfAssetBundlesCache");
        }

        // Cleared before the scan so only the current entries decide whether a download is needed.
        needDownloadNewAssetBundle = false;

        bool iscached = false;
        for (int i = 0; i < assetBundelPlayfabData.Length; i++)
        {
            try
            {
                // The url must already be set. It and the hash together form the cache key that
                // LoadFromCacheOrDownload later uses.
                iscached = Caching.IsVersionCached(assetBundelPlayfabData[i].url, assetBundelPlayfabData[i].hashCode);
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.Log("Exception caught StartCheckOfAssetBundlesCache " + e.ToString());
            }

            if (showDebugoutput)
            {
                UnityEngine.Debug.Log(i + ": IsVersionCached: " + assetBundelPlayfabData[i].name + " - " + iscached);
            }

            if (!iscached)
            {
                needDownloadNewAssetBundle = true;
                mbToDownload += assetBundelPlayfabData[i].size;
            }
        }

        if (needDownloadNewAssetBundle)
        {
            ShowDownloadWindow();
        }

        if (!assetBundelLoaded && !needDownloadNewAssetBundle)
        {
            StartDownloadAndLoadAssetBundle();
        }
    }

    public void StartDownloadAndLoadAssetBundle()
    {
        if (showDebugoutput)
        {
            UnityEngine.Debug.Log("DownloadAssetBundleAndLoad");
        }
        StartCoroutine(DownloadAndCacheBundel());
    }

    float mbToDownload = 0;

    public void ShowDownloadWindow()
    {
        messagesText = string.Empty;

        if (showDebugoutput)
        {
            UnityEngine.Debug.Log("ShowDownloadWindow");
        }

        if (downloadeWindow != null)
        {
            downloadeWindow.SetActive(true);
            if (aliveWindow != null)
            {
                aliveWindow.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Replaces a null or empty message with "Undefined" before showing the error.
    /// </summary>
    public void ShowErrorScreen(string msg)
    {
        if (string.IsNullOrEmpty(msg))
        {
            msg = "Undefined";
        }

        showErrorWindow(msg);
    }

    public void ShowErrorScreenNoConnection()
    {
        showErrorWindow("Can't connect to the internet. Check your connection and try again.");
    }

    /// <summary>
    /// Hides the download and alive windows and shows the error window. The text reaches the UI
    /// through GetDownloadText.
    /// </summary>
    public void showErrorWindow(string msg)
    {
        if (downloadeWindow != null)
        {
            downloadeWindow.SetActive(false);
        }
        if (errorWindow != null)
        {
            errorWindow.SetActive(true);
        }

        messagesText = "Error: " + msg;
        if (aliveWindow != null)
        {
            aliveWindow.SetActive(false);
        }
    }

    /// <summary>
    /// Destroying this component runs OnDestroy, which unloads every bundle and its loaded objects.
    /// </summary>
    public void ReStartAssetBundelLevel()
    {
        Destroy(SingletonBehaviour<PlayFabManager>.Instance);
        Destroy(this);
    }

    /// <summary>
    /// Reports the active request's progress from 0 to 1. Between requests and after completion it
    /// returns 0.
    /// </summary>
    public float GetDownloadProcent
    {
        get
        {
            if (downloading && www != null && !www.isDone)
            {
                return www.progress;
            }

            return 0;
        }
    }

    public string GetDownloadText
    {
        get
        {
            return messagesText;
        }
    }

    /// <summary>
    /// With mbToDownload at 6, the text ends with "download size 6.00 Mb".
    /// </summary>
    public string GetDownloadSizeText
    {
        get
        {
            return "NEW CONTENT AVAILABLE\n\ndownload size " + mbToDownload.ToString("f2") + " Mb";
        }
    }

    /// <summary>
    /// Removes the dots from the app version and puts the platform name in front. For example,
    /// version "1.2.9" on Android gives "Android129". When overrideVersionText is set,
    /// versionTextOverride is returned instead.
    /// </summary>
    public string getVersion
    {
        get
        {
            string version = Application.version;
            version = version.Replace(".", string.Empty);
            version = Application.platform + version;
            if (overrideVersionText)
            {
                return versionTextOverride;
            }
            return version;
        }
    }

    /// <summary>
    /// Loads one entry per run, either from the cache or from its url. It then starts a fresh
    /// coroutine for the next index, so the bundles load strictly one after another. After the last
    /// one it builds the name database.
    /// </summary>
    IEnumerator DownloadAndCacheBundel()
    {
        if (showDebugoutput)
        {
            UnityEngine.Debug.Log("DownloadAndCache");
        }

        // LoadFromCacheOrDownload needs the cache system to be ready.
        while (!Caching.ready)
        {
            yield return null;
        }

        downloading = true;
        if (needDownloadNewAssetBundle)
        {
            messagesText = "Downloading " + assetBundelPlayfabData[currentAssetDownloading].publicName + " " + (currentAssetDownloading + 1) + " of " + assetBundelPlayfabData.Length;
        }

        // The using block disposes the request once its bundle has been taken. The bundle stays
        // loaded through assetBundelList.
        using (www = WWW.LoadFromCacheOrDownload(assetBundelPlayfabData[currentAssetDownloading].url, assetBundelPlayfabData[currentAssetDownloading].hashCode))
        {
            yield return www;

            if (www.error != null)
            {
                ShowErrorScreen(www.error);
                // Throwing ends this coroutine, so no further entries load.
                // currentAssetDownloading stays on the failed index, which means the next run
                // retries that same entry.
                throw new System.Exception("WWW download had an error:" + www.error);
            }

            assetBundelList.Add(www.assetBundle);
            if (showDebugoutput)
            {
                if (www.assetBundle == null)
                {
                    UnityEngine.Debug.Log("bundle is null");
                }
                else
                {
                    UnityEngine.Debug.Log("bundle " + www.assetBundle.name + " is loaded");
                }
            }
        }

        downloading = false;
        if (currentAssetDownloading < assetBundelPlayfabData.Length - 1)
        {
            if (showDebugoutput)
            {
                UnityEngine.Debug.Log("Downlaoding next" + currentAssetDownloading);
            }
            currentAssetDownloading++;

            StartCoroutine(DownloadAndCacheBundel());
        }
        else
        {
            // Resetting the index makes a later run begin from the first entry. That is also why
            // the completion message reads "1 of N".
            currentAssetDownloading = 0;
            assetBundelLoaded = true;
            messagesText = "Downloading " + (currentAssetDownloading + 1) + " of " + assetBundelPlayfabData.Length + " complete";
            ShowDownloadWindow();
            BuildAssetBundleDatabase();
        }
    }

    /// <summary>
    /// Accepts only the first atlas and ignores any later call. Sprites are keyed by their
    /// lowercase name, and on a duplicate name the first sprite is kept and a warning is logged.
    /// </summary>
    public void setResourcesSpriteAtlas (ResourcesSpriteAtlas rsa)
    {
        if (resourcesSpriteAtlas != null)
        {
            return;
        }
        resourcesSpriteAtlas = rsa;
        for (int i = 0; i < resourcesSpriteAtlas.uiSprites.Length; i++)
        {
            if (!spritePooling.ContainsKey(resourcesSpriteAtlas.uiSprites[i].name.ToLower()))
            {
                spritePooling.Add(resourcesSpriteAtlas.uiSprites[i].name.ToLower(), resourcesSpriteAtlas.uiSprites[i]);
            }
            else
            {
                UnityEngine.Debug.LogWarning("Already exist sprite + " + resourcesSpriteAtlas.uiSprites[i].name.ToLower());
            }
        }
    }

    /// <summary>
    /// Adds every asset name from every loaded bundle to the database under a short key.
    /// Dictionary.Add throws if two assets reduce to the same key.
    /// </summary>
    void BuildAssetBundleDatabase()
    {
        if (showDebugoutput)
        {
            UnityEngine.Debug.Log("LoadAssetBundle size" + assetBundelList.Count);
        }
        for (int i = 0; i < assetBundelList.Count; i++)
        {
            if (showDebugoutput)
            {
                UnityEngine.Debug.Log("Bundel " + i);
            }
            for (int d = 0; d < assetBundelList[i].GetAllAssetNames().Length; d++)
            {
                string assetKey = assetBundelList[i].GetAllAssetNames()[d];
                // Bull texture keys keep only the file name, with "tex_" changed to "bull_" and
                // "_4k" removed. For example, ".../textures/bulls/tex_red_4k.png" becomes
                // "bull_red".
                if (assetKey.Contains("textures/bulls"))
                {
                    assetKey = Path.GetFileNameWithoutExtension(assetKey);
                    assetKey = assetKey.Replace("tex_", "bull_");
                    assetKey = assetKey.Replace("_4k", string.Empty);
                    if (showDebugoutput) {
	                        UnityEngine.Debug.Log("trimassetpath :" + assetKey);
                    }
                }
                else if (assetKey.Contains("textures/rider"))
                {
                    assetKey = Path.GetFileNameWithoutExtension(assetKey);
                    assetKey = assetKey.Replace("tex_", "rider_");
                    if (showDebugoutput) {
	                        UnityEngine.Debug.Log("trimassetpath :" + assetKey);
                    }
                }
                else
                {
                    // Other assets keep their folder path below the resources root but lose the
                    // extension. For example, "assets/assetbundle/resources/ui/icon.png" becomes
                    // "ui/icon", which matches a Resources.Load-style path.
                    assetKey = assetKey.Replace("assets/assetbundle/resources/", string.Empty);
                    assetKey = Path.ChangeExtension(assetKey, null);
                }

                AssetBundelPathData abd = new AssetBundelPathData();
                abd.fullpathName = assetBundelList[i].GetAllAssetNames()[d];
                abd.assetBundle = assetBundelList[i];
                assetBundleContentDatabase.Add(assetKey, abd);
                if (showDebugoutput)
                {
                    UnityEngine.Debug.Log("Added to AssetBundleDatabase : " + assetKey);
                }
            }
        }

        InitComplete();
    }

    /// <summary>
    /// WaitForLogin is yielded to, so the bundle request runs only after that wait has finished.
    /// </summary>
    IEnumerator LoginToPlayFab()
    {
        if (showDebugoutput)
        {
            UnityEngine.Debug.Log("LoginToPlayFab");
        }

        yield return SingletonBehaviour<PlayFabManager>.Instance.WaitForLogin();

        if (showDebugoutput)
        {
            UnityEngine.Debug.Log("LoginToPlayFab DONE");
        }
        messagesText = "Connect to server";
        GetBundelDataFromPlayFab();
    }

    /// <summary>
    /// Passing true to Unload also destroys the objects already loaded from each bundle, including
    /// those held in the pools.
    /// </summary>
    void OnDestroy()
    {
        if (showDebugoutput)
        {
            UnityEngine.Debug.Log("OnDestroy");
        }

        for (int i = 0; i < assetBundelList.Count; i++)
        {
            assetBundelList[i].Unload(true);
        }
        assetBundelPlayfabData = null;
        assetBundelList.Clear();
        assetBundleContentDatabase.Clear();
    }

    /// <summary>
    /// Clears Unity's whole bundle cache as well as this manager's state. It then reruns Init,
    /// which logs in, checks and downloads again. The texture and sprite pools are left untouched.
    /// </summary>
    public void CleanCache()
    {
        if (showDebugoutput)
        {
            UnityEngine.Debug.Log("CleanCache");
        }

        for (int i = 0; i < assetBundelList.Count; i++)
        {
            if (assetBundelList[i] != null)
            {
                assetBundelList[i].Unload(true);
            }
        }
        assetBundelPlayfabData = null;
        assetBundelList.Clear();
        assetBundleContentDatabase.Clear();
        init = false;
        Caching.CleanCache();
        Init();
    }

    /// <summary>
    /// Destroys every pooled object before clearing the pools. This includes the atlas sprites
    /// added by setResourcesSpriteAtlas.
    /// </summary>
    public void ClearPoolingList()
    {
        foreach (KeyValuePair<string, Texture> tp in texturePooling)
        {
            Destroy(tp.Value);
        }
        foreach (KeyValuePair<string, Sprite> sp in spritePooling)
        {
            Destroy(sp.Value);
        }

        texturePooling.Clear();
        spritePooling.Clear();
    }
    
    /// <summary>
    /// Lookups are by exact key, so callers must pass the lowercased, trimmed form built in
    /// BuildAssetBundleDatabase.
    /// </summary>
    public bool FindAssetInBundel(string asset)
    {
        if (assetBundleContentDatabase.ContainsKey(asset))
        {
            if (showDebugoutput) {
                UnityEngine.Debug.Log("findAssetBundel found " + asset);
            }
            return true;
        }

        if (showDebugoutput) {
                UnityEngine.Debug.Log("findAssetBundel NOT found " + asset);
        }
        return false;
    }

    ResourcesSpriteAtlas resourcesSpriteAtlas;

    string nopatch = string.Empty;

    /// <summary>
    /// Checks the pool first, then the bundle database. Next it tries the bare file name in the
    /// pool, so "ui/icons/star" can match an atlas sprite keyed "star". The last resort is
    /// Resources.Load with the original casing.
    /// </summary>
    public Sprite GetSpriteAsset(string asset)
    {
        if (string.IsNullOrEmpty(asset))
        { 
            return null;
        }

        nopatch = string.Empty;
        toLowerCase = string.Empty;
        toLowerCase = asset.ToLower();

        if (spritePooling.ContainsKey(toLowerCase))
        {
            if (showDebugoutput)
            {
                UnityEngine.Debug.Log("pooling Sprite :  " + toLowerCase);
            }
            return spritePooling[toLowerCase];
        }

        if (FindAssetInBundel(toLowerCase))
        {
            if (showDebugoutput)
            {
                UnityEngine.Debug.Log("Loading Sprite :  " + toLowerCase);
            }
            spritePooling.Add(toLowerCase, (Sprite)assetBundleContentDatabase[toLowerCase].assetBundle.LoadAsset(assetBundleContentDatabase[toLowerCase].fullpathName, typeof(Sprite)));
            return spritePooling[toLowerCase];
        }
        else
        {
            if (showDebugoutput)
            {
                UnityEngine.Debug.Log("Cant find in assetBundleContentDatabase Sprite " + toLowerCase);
            }

            nopatch = Path.GetFileNameWithoutExtension(toLowerCase);
            if (spritePooling.ContainsKey(nopatch))
            {
                if (showDebugoutput)
                {
                    UnityEngine.Debug.Log("pooling Sprite :  " + nopatch);
                }
                return spritePooling[nopatch];
            }
            else
            {
                // The result is stored under the lowercase key even when it is null, so a later
                // call returns the pooled value without loading again.
                spritePooling.Add(toLowerCase, Resources.Load<Sprite>(asset));
                return spritePooling[toLowerCase];
            }
        }
    }

    /// <summary>
    /// Uses the pool, then the bundle database, then Resources, like GetSpriteAsset but without the
    /// file-name step. It shares texturePooling with GetRiderTexture, so one name resolves to one
    /// cached texture through either getter.
    /// </summary>
    public Texture GetBullTexture(string asset)
    {
        if (showDebugoutput)
        {
            UnityEngine.Debug.Log("Loading GetBullTexture :  " + asset);
        }

        if (string.IsNullOrEmpty(asset))
        {
            return null;
        }

        toLowerCase = string.Empty;
        toLowerCase = asset.ToLower();

        if (texturePooling.ContainsKey(toLowerCase))
        {
            if (showDebugoutput)
            {
                UnityEngine.Debug.Log("pooling BullTexture :  " + toLowerCase);
            }
            return texturePooling[toLowerCase];
        }

        if (FindAssetInBundel(toLowerCase))
        {
            if (showDebugoutput)
            {
                UnityEngine.Debug.Log("Loading Texture :  " + toLowerCase);
            }
            texturePooling.Add(toLowerCase, (Texture)assetBundleContentDatabase[toLowerCase].assetBundle.LoadAsset(assetBundleContentDatabase[toLowerCase].fullpathName, typeof(Texture)));
            return texturePooling[toLowerCase];
        }
        else
        {
            if (showDebugoutput)
            {
                UnityEngine.Debug.Log("Cant find in assetBundleContentDatabase Texture " + toLowerCase);
            }
            // Whatever Resources.Load returns, null included, is pooled under the lowercase key.
            texturePooling.Add(toLowerCase, Resources.Load<Texture>(asset));
            return texturePooling[toLowerCase];
        }
    }

    public Texture GetRiderTexture(string asset)
    {
        if (showDebugoutput)
        {
            UnityEngine.Debug.Log("Loading GetRiderTexture :  " + asset);
        }

        if (string.IsNullOrEmpty(asset))
        { 
            return null;
        }

        toLowerCase = string.Empty;
        toLowerCase = asset.ToLower();

        if (texturePooling.ContainsKey(toLowerCase))
        {
            if (showDebugoutput)
            {
                UnityEngine.Debug.Log("pooling BullTexture :  " + toLowerCase);
            }
            return texturePooling[toLowerCase];
        }

        if (FindAssetInBundel(toLowerCase))
        {
            if (showDebugoutput)
            {
                UnityEngine.Debug.Log("Loading Texture :  " + toLowerCase);
            }
            texturePooling.Add(toLowerCase, (Texture)assetBundleContentDatabase[toLowerCase].assetBundle.LoadAsset(assetBundleContentDatabase[toLowerCase].fullpathName, typeof(Texture)));
            return texturePooling[toLowerCase];
        }
        else
        {
            if (showDebugoutput)
            {
                UnityEngine.Debug.Log("Cant find in assetBundleContentDatabase Texture " + toLowerCase);
            }
            texturePooling.Add(toLowerCase, Resources.Load<Texture>(asset));
            return texturePooling[toLowerCase];
        }
    }

    /// <summary>
    /// Nothing is pooled here, so each call loads the material again from the bundle or from
    /// Resources.
    /// </summary>
    public Material GetMaterialAsset(string asset)
    {
        if (string.IsNullOrEmpty(asset))
        {
            return null;
        }

        toLowerCase = string.Empty;
        toLowerCase = asset.ToLower();

        if (FindAssetInBundel(toLowerCase))
        {
            if (showDebugoutput)
            {
                UnityEngine.Debug.Log("Loading Material :  " + toLowerCase);
            }

            return (Material)assetBundleContentDatabase[toLowerCase].assetBundle.LoadAsset(assetBundleContentDatabase[toLowerCase].fullpathName, typeof(Material));
        }
        else
        {
            if (showDebugoutput)
            {
                UnityEngine.Debug.Log("Cant find in assetBundleContentDatabase Material " + toLowerCase);
            }
            return Resources.Load<Material>(asset);
        }
        
    }

    bool forceLoadFromUnityAsset = false;

    /// <summary>
    /// Resolves the name the same way as GetMaterialAsset: bundle database first, then
    /// Resources.Load with the original casing, with no pooling.
    /// </summary>
    public GameObject GetGameObjectAsset(string asset)
    {
        if (string.IsNullOrEmpty(asset))
        {
            return null;
        }

        toLowerCase = string.Empty;
        toLowerCase = asset.ToLower();

        if (FindAssetInBundel(toLowerCase))
        {
            if (showDebugoutput)
            {
                UnityEngine.Debug.Log("Loading GameObject :  " + toLowerCase);
            }
            return (GameObject)assetBundleContentDatabase[toLowerCase].assetBundle.LoadAsset(assetBundleContentDatabase[toLowerCase].fullpathName, typeof(GameObject));
        }
        else
        {
            if (showDebugoutput)
            {
                UnityEngine.Debug.Log("Cant find in assetBundleContentDatabase GameObject " + toLowerCase);
            }
            return Resources.Load<GameObject>(asset);
        }
    }

    bool dontLoadMaterials = true;

    /// <summary>
    /// The bundle's LoadAsset is asked for type T. When the name is not in the database and
    /// Resources also returns null, an error is logged and null is returned.
    /// </summary>
    public T GetGenericAsset<T>(string asset) where T : Object
    {
        if (string.IsNullOrEmpty(asset))
        {
            return null;
        }

        toLowerCase = string.Empty;
        toLowerCase = asset.ToLower();

        if (FindAssetInBundel(toLowerCase))
        {
            if (showDebugoutput)
            {
                UnityEngine.Debug.Log("Loading GetGenericAsset :  " + toLowerCase);
            }

            return (T)assetBundleContentDatabase[toLowerCase].assetBundle.LoadAsset(assetBundleContentDatabase[toLowerCase].fullpathName, typeof(T));
        }
        else
        {
            if (showDebugoutput)
            {
                UnityEngine.Debug.Log("Cant find in assetBundleContentDatabase GetGenericAsset " + toLowerCase);
            }

            T rt = Resources.Load<T>(asset);
            if (rt == null)
            {
                UnityEngine.Debug.LogError("Can't load asset with path " + asset + ", check if its correct?", this);
            }
            return rt;
        }
    }
}
