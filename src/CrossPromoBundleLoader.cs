/*
 * Keeps one persistent loader that chooses the cross-promo asset bundle from an editor file,
 * streaming assets, cloud storage or a dev server according to loadType, and makes it
 * currentBundle. Start calls LoadBundle, and remote settings updates set the version and enabled
 * flags and may start LoadCloudStorage. That coroutine waits for popups and other downloads, then
 * fetches a versioned bundle through Unity's cache, falling back to the last stored version and
 * then to the default bundle, and reports each outcome to analytics. Every successful path ends in
 * SetLocalBundle, which swaps the bundle, can build the canvas and panel, raises
 * localBundleSetEvent and downloads missing promo videos. PlayerPrefs carries the versions and the
 * panel and no-ads flags across sessions.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Analytics;
using System.IO;

public class CrossPromoBundleLoader : MonoBehaviour
{
    /// <summary>
    /// Parameterless callback type used for localBundleSetEvent.
    /// </summary>
    public delegate void CrossPromoEvent();

    /// <summary>
    /// Read by LoadBundle to pick a source; FullURL and ManifestURL use cloudStorageURL only for
    /// cloudStorage and localNetworkURL for every other value.
    /// </summary>
    public enum LoadType
    {
        directLocalAssets,            // An asset bundle file inside the project folder
        cloudStorage,                 // content fetched from a remote cloud hosted promotion repository
        directLocalStreamingAssets,   // fetched from local bundled files
        localNetwork                  // For developing content locally
    }

    public enum Buckets
    {
        prod,
        dev
    }

    /// <summary>
    /// Used both as a URL path segment and as the value compared with the stored plugin version, so
    /// changing it clears cached bundles on the next cloud load.
    /// </summary>
    public static string pluginVersion = "2017.4b";

    /// <summary>
    /// PlayerPrefs keys: the bundle version read before cloud loads and written after a successful
    /// one, and the plugin version written when the cache is cleared.
    /// </summary>
    public static string lastSuccessfulBundleVersionKey = "CrossPromoVersion";
    public static string lastSuccessfulPluginVersionKey = "CrossPromoPluginVersion";

    public static CrossPromoBundleLoader inst;

    [Tooltip("Where are we getting the Promo bundle from. Local Editor | Veltenor Website | Default bundle in streaming assets")]
    public LoadType loadType;
    public Buckets cloudBucket = Buckets.prod;

    [Header("Should we generate canvas/popup instances?")]
    public bool generateCrossPromoGameObjects = false;

    [Header("Where to grab the ASSET binary from")]
    public string directLocalAssetsURL = "promobundle";
    public string cloudStorageURL = "{VELTENOR WEBSITE}";
    public string localNetworkURL = "http://10.1.4.49:8080";

    [Header("Asset Bundle Name")]
    public string bundleName = "crosspromo";

    public event CrossPromoEvent localBundleSetEvent;

    [Header("To load the panel and/or canvas from binary, assign them here")]
    public GameObject panelPrefab;
    public GameObject canvasPrefab;

    /// <summary>
    /// Stays 1 until remote settings arrive; it is compared with the stored version to decide
    /// whether to clear the cache.
    /// </summary>
    int remoteVersion = 1;
    bool crossPromoEnabled = true;
    /// <summary>
    /// Mirrored into the "CrossPromoPanel" PlayerPref, which the startup popup script reads.
    /// </summary>
    private bool crossPromoPanel = false;

    internal DebugLogging logging = new DebugLogging(DebugLogging.DebugTypes.None);

    [Header("Override to use static icon")]
    public bool forceStaticIcon = false;

    /// <summary>
    /// True while LoadCloudStorage holds a request; it makes other loads wait and makes
    /// CanShowPopups return false.
    /// </summary>
    bool isBusyUpdatingAssetBundle = false;

    [System.NonSerialized]
    public AssetBundle currentBundle = null;

    /// <summary>
    /// Assigned in Awake; the URL and path methods depend on it.
    /// </summary>
    string platformName;

    /// <summary>
    /// Created once and reused, so later bundles only add a new panel under the same canvas.
    /// </summary>
    GameObject canvasObj = null;

    /// <summary>
    /// Makes GetVideos calls run one after another instead of downloading the same files in
    /// parallel.
    /// </summary>
    private bool gettingVideos = false;

    // based on level load type, determine URL string
    public string FullURL()
    {
        // Example for cloudStorage with the prod bucket:
        // cloudStorageURL/prod/2017.4b/Android/crosspromo; the enum is appended by name.
        string url;
        if (loadType == LoadType.cloudStorage)
            url = cloudStorageURL + "/" + cloudBucket + "/" + UnityWebRequest.EscapeURL(pluginVersion) + "/" + UnityWebRequest.EscapeURL(platformName) + "/" + bundleName;
        else
            url = localNetworkURL + "/" + UnityWebRequest.EscapeURL(pluginVersion) + "/" + UnityWebRequest.EscapeURL(platformName) + "/" + bundleName;
        return url;
    }


    public string VideoURL(string videoFilename)
    {
        // Always points at cloud storage and the bucket, whatever loadType is, and has no platform
        // segment; the file name is appended unescaped.
        return cloudStorageURL + "/" + cloudBucket + "/" + UnityWebRequest.EscapeURL(pluginVersion) + "/" + videoFilename;
    }

    public string VideoFileLocation(string videoFilename)
    {
        // With an empty name this yields the persistentDataPath folder followed by "/", which
        // IsInVideoFolder uses as its base.
        return Application.persistentDataPath + "/" + videoFilename;
    }

    private bool IsInVideoFolder(string filePath)
    {
        try
        {
            // Both paths are expanded with GetFullPath so ".." segments collapse before comparing;
            // the trailing separator stops a sibling folder whose name starts with the same text
            // from passing, and the length check rejects the folder itself.
            string basePath = Path.GetFullPath(VideoFileLocation(string.Empty));
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) && !basePath.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(filePath);
            return fullPath.Length > basePath.Length && fullPath.StartsWith(basePath, System.StringComparison.Ordinal);
        }
        catch (System.Exception)
        {
            // Any path that GetFullPath cannot resolve counts as outside the folder.
            return false;
        }
    }

    public string ManifestURL()
    {
        string url;
        // Same prefix as FullURL but with the platform name repeated as the last segment, e.g.
        // .../2017.4b/Android/Android.
        if (loadType == LoadType.cloudStorage)
            url = cloudStorageURL + "/" + cloudBucket + "/" + UnityWebRequest.EscapeURL(pluginVersion) + "/" + UnityWebRequest.EscapeURL(platformName) + "/" + UnityWebRequest.EscapeURL(platformName);
        else
            url = localNetworkURL + "/" + UnityWebRequest.EscapeURL(pluginVersion) + "/" + UnityWebRequest.EscapeURL(platformName) + "/" + UnityWebRequest.EscapeURL(platformName);
        return url;
    }

    void Awake()
    {
        // The first instance survives scene loads; later duplicates destroy their own GameObject
        // and return before touching any shared settings.
        if (inst == null)
        {
            inst = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(this.gameObject);
            return;
        }

        // Bundles stored in Unity's cache are kept compressed.
        Caching.compressionEnabled = true;

        // Used as a URL segment and as the StreamingAssets subfolder of the default bundle.
        platformName = "Android";
    }

    void Start()
    {
        LoadBundle();
    }

    void LoadBundle()
    {
        switch (loadType)
        {
            // === From binary files inside the project folder in Unity Editor ===
            case LoadType.directLocalAssets:

                LoadLocally();

                break;

            // === from Cloud Storage URL
            case LoadType.cloudStorage:

                // A stored version above 0 starts a cloud download of that version; otherwise the
                // bundle shipped in StreamingAssets is used until remote settings supply a
                // version.
                int lastSuccessfulVersion = PlayerPrefs.GetInt(lastSuccessfulBundleVersionKey, 0);
                if (lastSuccessfulVersion > 0)
                {
                    logging.Log("[CROSSPROMO] Loading from Cloud storage.");

                    StartCoroutine(LoadCloudStorage(FullURL(), lastSuccessfulVersion));
                }
                else
                {
                    logging.Log("[CROSSPROMO] Loading default bundle.");

                    LoadDefaultBundle();
                }
                // Removing before adding keeps a single subscription if LoadBundle runs again.
                RemoteSettings.Updated -= SetVersionRemoteSetting;
                RemoteSettings.Updated += SetVersionRemoteSetting;

                break;

            case LoadType.directLocalStreamingAssets:

                // This source only listens for the enable flags, never for a version, so it never
                // downloads anything.
                RemoteSettings.Updated -= SetEnabledRemoteSettings;
                RemoteSettings.Updated += SetEnabledRemoteSettings;
                LoadDefaultBundle();

                break;

            case LoadType.localNetwork:

                // The default bundle is shown first; a later remote version then triggers a
                // download from localNetworkURL through FullURL.
                LoadDefaultBundle();
                RemoteSettings.Updated -= SetVersionRemoteSetting;
                RemoteSettings.Updated += SetVersionRemoteSetting;

                break;
        }
    }

    void LoadLocally()
    {
        // A relative path resolved against the process working directory.
        string bundleAtPath = "Assets/AssetBundles/Editor/" + directLocalAssetsURL;
        AssetBundle bundle = AssetBundle.LoadFromFile(bundleAtPath);
        if (bundle == null)
        {
            Debug.LogError("[CROSSPROMO] Missing bundleAtPath: " + bundleAtPath);
            return;
        }

        SetLocalBundle(bundle);
    }


    /// <summary>
    /// Runs after a cache check and a wait, then downloads or loads from cache the bundle for
    /// _version; isBusyUpdatingAssetBundle is held from the request until every exit.
    /// </summary>
    IEnumerator LoadCloudStorage(string _URL, int _version)
    {
        WaitForSeconds delay = new WaitForSeconds(0.3f);

        // clear the cache if the key values have changed
        string lastSuccessfulPluginVersion = PlayerPrefs.GetString(lastSuccessfulPluginVersionKey, string.Empty);
        int lastSuccessfulVersion = PlayerPrefs.GetInt(lastSuccessfulBundleVersionKey, 0);

        // A different plugin version clears every cached copy of bundleName; otherwise the cache
        // is cleared when the stored version is below remoteVersion, e.g. stored 3 and remote 4
        // clears, stored 4 and remote 4 keeps.
        if (lastSuccessfulPluginVersion != pluginVersion)
        {
            logging.Log("[CROSSPROMO] Remote plugin version is higher, clearing cache...");
            Caching.ClearAllCachedVersions(bundleName);
            PlayerPrefs.SetString(lastSuccessfulPluginVersionKey, pluginVersion);
        }
        else if (lastSuccessfulVersion < remoteVersion)
        {
            logging.Log("[CROSSPROMO] Remote bundle version is higher, clearing cache...");
            Caching.ClearAllCachedVersions(bundleName);
        }

        logging.Log("[CROSSPROMO] Checking/waiting for any existing popups or assetbundle downloads...");

        // don't download the bundle if one is already being downloaded, or one is currently being shown
        if (isBusyUpdatingAssetBundle || CrossPromoPopUp.instance != null)
        {
            // Polls every 0.3 s; an existing popup whose type is none does not block.
            while (isBusyUpdatingAssetBundle || (CrossPromoPopUp.instance != null && CrossPromoPopUp.instance.currentPopupType != CrossPromoPopUp.PopupTypes.None))
            {
                logging.Log("[CROSSPROMO] ...waiting for popup / other download to complete... isBusyUpdatingAssetBundle = '" + isBusyUpdatingAssetBundle + "', CrossPromoPopup.instance = '" + (CrossPromoPopUp.instance != null) + "'");
                yield return delay;
            }
        }

        logging.Log("[CROSSPROMO] ...no other active popup / download, waiting for Caching.ready...");

        // wait until Caching ready before sending web-request for AssetBundle
        while (!Caching.ready || isBusyUpdatingAssetBundle)
            yield return delay;

        logging.Log("[CROSSPROMO] ...Caching is ready, sending web request.");

        // Set only after all waiting, so the wait loop above cannot block on this run's own flag.
        isBusyUpdatingAssetBundle = true;

        // send web request

        using (UnityWebRequest www = UnityWebRequest.GetAssetBundle(_URL, (uint)_version, 0))
        {
            logging.Log("[CROSSPROMO] Sending web request: '" + _URL + "', version " + _version);

            yield return www.SendWebRequest();

            // Actually unload the bundle that was already being set.
            if (currentBundle != null)
                currentBundle.Unload(true);

            AssetBundle loadedAssetBundle = null;

            Dictionary<string, object> customEventDict = new Dictionary<string, object>();

            if (!string.IsNullOrEmpty(www.error))
            {
                int latestVersion = PlayerPrefs.GetInt(lastSuccessfulBundleVersionKey, 0);

                logging.Log("[CROSSPROMO] WWW error, trying to grab the last cached version ('" + latestVersion + "')...");

                // SEGMENT Lite: Error loading file, trying one last time from cache
                UnityWebRequest oldBundle = UnityWebRequest.GetAssetBundle(_URL, (uint)latestVersion, 0);
                yield return oldBundle.SendWebRequest();

                if (string.IsNullOrEmpty(oldBundle.error))
                {
                    logging.Log("[CROSSPROMO] ...opened old version ok, using that one.");

                    loadedAssetBundle = DownloadHandlerAssetBundle.GetContent(oldBundle);
                    oldBundle.Dispose();

                    customEventDict.Add("Error", "Not downloaded (bundle possibly not uploaded / mirrored?), using previously downloaded bundle");
                    customEventDict.Add("ErrorMessage", www.error);

                    Analytics.CustomEvent("CrossPromoWarning", customEventDict);
                }
                else
                {
                    logging.Log("[CROSSPROMO] ...error opening old version, using default bundle.\nwww.Error: '" + www.error + "'\noldBundle.Error: '" + oldBundle.error + "'");

                    // The default path clears the busy flag and exits early, so SetLocalBundle is
                    // never reached with a null bundle from this branch.
                    LoadDefaultBundle();

                    customEventDict.Add("Error", "Not downloaded and no cached bundle found");
                    customEventDict.Add("ErrorMessage", www.error);
                    customEventDict.Add("OldBundleErrorMessage", oldBundle.error);

                    Analytics.CustomEvent("CrossPromoFailure", customEventDict);
                    oldBundle.Dispose();

                    isBusyUpdatingAssetBundle = false;

                    yield break;
                }
            }
            else
            {
                // the bundle has been returned from Cache/Downloaded
                loadedAssetBundle = DownloadHandlerAssetBundle.GetContent(www);

                // Sent on every successful request, whether it was served from cache or
                // downloaded.
                customEventDict.Add("LastSuccessfulVersion", lastSuccessfulVersion);
                customEventDict.Add("RemoteVersion", remoteVersion);
                customEventDict.Add("Success", "Using Cached version");

                Analytics.CustomEvent("CrossPromoSuccess", customEventDict);

                PlayerPrefs.SetInt(lastSuccessfulBundleVersionKey, _version);

                logging.Log("[CROSSPROMO] Opened bundle ok, checking lastSuccessfulVersion '" + lastSuccessfulVersion + "' against remote version '" + remoteVersion + "'");
            }

            // finalise bundle
            SetLocalBundle(loadedAssetBundle);
        }

        isBusyUpdatingAssetBundle = false;
    }

    /// <summary>
    /// If a bundle is already current it only raises localBundleSetEvent; otherwise it loads
    /// StreamingAssets/Android/crosspromo and installs it.
    /// </summary>
    void LoadDefaultBundle()
    {
        // for now, just use the already loaded bundle for local assets
        if (IsBundleLoaded())
        {
            if (localBundleSetEvent != null)
                localBundleSetEvent();

            return;
        }

        string bundlePath = System.IO.Path.Combine(Application.streamingAssetsPath, platformName);
        bundlePath = System.IO.Path.Combine(bundlePath, bundleName);

        AssetBundle bundle = AssetBundle.LoadFromFile(bundlePath);
        if (bundle != null)
        {
            logging.Log("[CROSSPROMO] Loaded default bundle from '" + bundlePath + "', setting local bundle now.");
            SetLocalBundle(bundle);
        }
        else
        {
            logging.LogError("[CROSSPROMO] Missing Default Bundle At Path: " + bundlePath);
        }
    }

    void SetEnabledRemoteSettings()
    {
        // The panel is on only when the remote flag is true and no-ads has not been bought; saving
        // it lets the next startup read it without waiting for remote settings.
        crossPromoEnabled = RemoteSettings.GetBool("CrossPromoEnabled", true);

        crossPromoPanel = RemoteSettings.GetBool("CrossPromoPanel", false) &&
                        PlayerPrefs.GetInt("CrossPromoNoAdsPurchased", 0) == 0;

        PlayerPrefs.SetInt("CrossPromoPanel", crossPromoPanel ? 1 : 0);
        PlayerPrefs.Save();
    }

    void SetVersionRemoteSetting()
    {
        // Missing keys give 0 here, which takes the default-bundle branch below.
        remoteVersion = RemoteSettings.GetInt("CrossPromoBundleVersion");

        SetEnabledRemoteSettings();

        logging.Log("[CROSSPROMO] Remote Settings updated, crossPromoEnabled = '" + crossPromoEnabled + "', remoteVersion = '" + remoteVersion);

        // While disabled, no load starts and the current bundle stays in place.
        if (!crossPromoEnabled)
            return;

        // only load the bundle if the version is valid, else fallback to default bundle
        if (remoteVersion == 0)
        {
            LoadDefaultBundle();
        }
        else
        {
            StartCoroutine(LoadCloudStorage(FullURL(), remoteVersion));
        }
    }

    /// <summary>
    /// Logs a warning whenever it returns false.
    /// </summary>
    public bool IsBundleLoaded()
    {
        if (currentBundle != null)
        {
            return true;
        }
        else
        {
            Debug.LogWarning("No Cross Promo Bundle Cached or Downloaded: Ignoring");
            return false;
        }
    }

    public bool IsCrossPromoEnabled()
    {
        return crossPromoEnabled;
    }

    /// <summary>
    /// Needs a bundle, the enabled flag and no download in progress; the startup script polls it
    /// every frame.
    /// </summary>
    public bool CanShowPopups()
    {
        logging.Log("[CROSSPROMO] CanShowPopups(): currentBundle = " + currentBundle + ", crossPromoEnabled = " + crossPromoEnabled + ", isBusyUpdatingAssetBundle = '" + isBusyUpdatingAssetBundle + "'");
        return currentBundle != null &&
                crossPromoEnabled &&
                !isBusyUpdatingAssetBundle;
    }

    /// <summary>
    /// Runs from the inspector context menu; it clears the whole Unity cache and, on success,
    /// stores -1 so the next cloudStorage start takes the default-bundle path.
    /// </summary>
    [ContextMenu("Clear Bundle Cache")]
    void ClearBundleCache()
    {
        if (Caching.ClearCache())
            PlayerPrefs.SetInt(lastSuccessfulBundleVersionKey, -1);
    }

    /// <summary>
    /// Does nothing for the bundle already current, which avoids a second panel and a repeated
    /// event; otherwise it unloads the old bundle, assigns, rebuilds objects, raises the event and
    /// starts the video download, in that order.
    /// </summary>
    void SetLocalBundle(AssetBundle _bundle)
    {
        if (currentBundle != _bundle)
        {
            if (currentBundle != null)
                currentBundle.Unload(true);

            currentBundle = _bundle;

            if (generateCrossPromoGameObjects)
            {
                if (CrossPromoPopUp.instance != null)
                {
                    // The popup from the old bundle is destroyed and the static reference cleared
                    // at once, since Destroy takes effect only at the end of the frame.
                    Destroy(CrossPromoPopUp.instance.gameObject);
                    CrossPromoPopUp.instance = null;
                }

                // canvasObj is a cached reference to the top-level CanvasInstance gameobject
                if (canvasObj == null)
                {
                    // Inspector prefabs win over the bundle assets "CrossPromoCanvas" and
                    // "PNL_CrossPromo".
                    GameObject cvsPrefab = canvasPrefab != null
                                ? canvasPrefab
                                :  currentBundle.LoadAsset<GameObject>("CrossPromoCanvas");

                    canvasObj = Instantiate(cvsPrefab) as GameObject;
                    // Added right after instantiation so its Awake adjusts the canvas for tall
                    // screens before it is shown.
                    canvasObj.AddComponent<CrossPromoiPhoneXAdjustment>();
                    DontDestroyOnLoad(canvasObj);
                }

                GameObject pnlPrefab = panelPrefab != null
                        ? panelPrefab
                        : currentBundle.LoadAsset<GameObject>("PNL_CrossPromo");

                Instantiate(pnlPrefab, canvasObj.transform);
            }

            // Raised before the videos download, so subscribers cannot assume the video files
            // exist yet.
            if (localBundleSetEvent != null)
                localBundleSetEvent();

            /*
             *   After the asset bundle is loaded, lets see if we can grab our video clips for our promo.
            */
            PromoDataObject promoData = currentBundle.LoadAsset<PromoDataObject>("PromoData");
            // PromoData reaches the popup only after the download pass ends.
            StartCoroutine(GetVideos(promoData, () =>
            {
                UpdateBundleInfo(promoData);
            }));

        }
    }

    /// <summary>
    /// Without a popup instance the data is dropped.
    /// </summary>
    private void UpdateBundleInfo(PromoDataObject promoData)
    {
        if (CrossPromoPopUp.instance != null)
        {
            CrossPromoPopUp.instance.UpdateBundleInfo(promoData);
        }
        
    }

    /*
     * Try and get our video clips if we haven't already
     */
    public IEnumerator GetVideos(PromoDataObject promoData, System.Action onComplete)
    {
        // Waits frame by frame while another call is running, then claims the flag.
        while (gettingVideos)
        {
            yield return null;
        }

        gettingVideos = true;
        for(int i = 0; i < promoData.adInfo.objects.Count; i++)
        {
            // Downloads only entries that have a name and no file yet; names that resolve outside
            // persistentDataPath are logged and skipped, and failed downloads are only logged, so
            // they are retried on a later call.
            if (!System.IO.File.Exists(VideoFileLocation(promoData.adInfo.objects[i].videoClipName)) && !string.IsNullOrEmpty(promoData.adInfo.objects[i].videoClipName))
            {
                if (!IsInVideoFolder(VideoFileLocation(promoData.adInfo.objects[i].videoClipName)))
                {
                    Debug.LogError("[CROSSPROMO] Invalid video file name: " + promoData.adInfo.objects[i].videoClipName);
                    continue;
                }
                string url = VideoURL(promoData.adInfo.objects[i].videoClipName);
                using (WWW www = new WWW(url))
                {
                    yield return www;
                    if (www.error != null)
                    {
                        Debug.LogError(www.error);
                    }
                    else
                    {
                        SaveVideo(promoData.adInfo.objects[i].videoClipName, www.bytes);
                    }
                }
            }
        }
       

        // Runs even when some downloads failed.
        if (onComplete != null)
		    onComplete();

        gettingVideos = false;
    }

    /*
     *  Takes a byteArray and a file name, and saves it to our persistent data folder
     */
    public bool SaveVideo(string fileName, byte[] byteArray)
    {
        try
        {
            // Checked again here because this method is public and can be called with any name.
            if (!IsInVideoFolder(VideoFileLocation(fileName)))
            {
                Debug.LogError("[CROSSPROMO] Invalid video file name: " + fileName);
                return false;
            }

            // FileMode.Create overwrites an existing file of the same name.
            using (FileStream fs = new FileStream(VideoFileLocation(fileName), FileMode.Create, FileAccess.Write))
            {
                fs.Write(byteArray, 0, byteArray.Length);
            }
            return true;
        }
        catch (System.Exception ex)
        {
     
            Debug.LogException(ex);
            return false;
        }
    }

    /// <summary>
    /// Takes effect the next time SetEnabledRemoteSettings runs, which then turns crossPromoPanel
    /// off.
    /// </summary>
    public static void NoAdsPurchased()
    {
        PlayerPrefs.SetInt("CrossPromoNoAdsPurchased", 1);
        PlayerPrefs.Save();
    }
}
