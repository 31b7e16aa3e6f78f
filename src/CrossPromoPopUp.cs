/*
 * Shows cross-promotion popups in three layouts: three banners, one panel, or a small icon. They
 * are built from promo entries in the asset bundle that CrossPromoBundleLoader holds. Awake loads
 * the PromoData asset and waits for the loader's video coroutine, and UpdateBundleInfo then
 * attaches tracking codes from a CSV and drops entries that cannot be shown. Each Show method
 * picks entries by weight, loads their assets by name, records them and wires buttons to open a
 * tracking link. ClosePopup hides every window and unloads what was recorded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;

public class CrossPromoPopUp : MonoBehaviour
{
    [SerializeField] public MediaPlayerCtrl mediaPlayerCtrl;

    [Header("Triple Window")]
    [SerializeField] private GameObject tripleWindow;

    [SerializeField] private Image[] tripleImages;

    [Header("Panel Window")]
    [SerializeField] private GameObject panelWindow;

    [SerializeField] private Image panelImage;
    [SerializeField] private Button panelButton;


    [Header("Icon Window")] [SerializeField]
    private GameObject iconWindow;

    [SerializeField] private GameObject staticIconPanel; //when not using gifs or lottie, set this gameObject active
    [SerializeField] private GameObject animatedIconPanel;

    [SerializeField] private Text[] gameNameTextFields;
    [SerializeField] private Image iconImage;

    [SerializeField] private AnimateTexture animatedImage;

    [SerializeField] private VideoPlayer videoPlayer;

    [SerializeField] private Button iconButton;

    private PromoDataObject gameDataObj;

    /// <summary>
    /// Each sprite or animated texture that a Show method loads from the bundle is added here, and
    /// ClosePopup unloads and clears them.
    /// </summary>
    private List<Object> loadedObjects = new List<Object>();

    /// <summary>
    /// Set by the latest Awake without checking for an existing instance.
    /// </summary>
    public static CrossPromoPopUp instance = null;

    public PopupTypes currentPopupType { get; private set; }

    public enum PopupTypes
    {
        None,
        TripleWindow,
        PanelWindow,
        Icon
    }

    public enum PromoCSVFormat
    {
        AppleID,
        AndroidBundleID,
        iOSBundleID,
        BannerTexture,
        PanelTexture,
        IconTexture,
        iOSSupported,
        AndroidSupported,
        Force
    }

    private void Awake()
    {
        instance = this;

        // UI buttons only get clicks when an EventSystem exists, so one is created with a
        // standalone input module if the scene has none.
        if (EventSystem.current == null)
        {
            GameObject eventSystem = new GameObject();
            eventSystem.AddComponent<EventSystem>();
            eventSystem.AddComponent<StandaloneInputModule>();
        }

        if (CrossPromoBundleLoader.inst != null && CrossPromoBundleLoader.inst.currentBundle != null)
        {
            PromoDataObject promoData = CrossPromoBundleLoader.inst.currentBundle.LoadAsset<PromoDataObject>("PromoData");
            // UpdateBundleInfo runs only when the GetVideos coroutine invokes this callback, so
            // the Show methods depend on that having happened.
            StartCoroutine(CrossPromoBundleLoader.inst.GetVideos(promoData, () =>
            {
                UpdateBundleInfo(promoData);
            }));
        }

        currentPopupType = PopupTypes.None;
    }

    /// <summary>
    /// Edits the given PromoDataObject in place, so the reset code tables and removed entries stay
    /// on that object.
    /// </summary>
    public void UpdateBundleInfo(PromoDataObject _dataObj)
    {
        gameDataObj = _dataObj;


        TextAsset tenjinCSV = CrossPromoBundleLoader.inst.currentBundle.LoadAsset<TextAsset>("TenjinCodesAndroid.csv");

        // Each entry gets a fresh empty table first, so the ContainsKey check below works even
        // without a CSV.
        for (int j = 0; j < gameDataObj.adInfo.objects.Count; j++)
        {
            gameDataObj.adInfo.objects[j].tenjinCodes = new Dictionary<string, string>();
        }

        if (tenjinCSV)
        {
            // The header lists promo iOS bundle IDs from column 1 on, and each later row starts
            // with the identifier of a showing app followed by its code for each promo. Example:
            // header "id,com.a,com.b" and row "com.host,X1,Y2" give the entry with iOSBundleID
            // com.a the code X1 under key com.host.
            var matrix = tenjinCSV.text.Trim().Split('\n');
            var theColumns = matrix[0].Trim().Split(',');
            for (int i = 1; i < matrix.Length; i++)
            {
                var rows = matrix[i].Trim().Split(',');
                var id = rows[0];
                for (int j = 1; j < rows.Length; j++)
                {
                    var column = theColumns[j];
                    for (int k = 0; k < gameDataObj.adInfo.objects.Count; k++)
                    {
                        if (gameDataObj.adInfo.objects[k].iOSBundleID == column)
                        {
                            // If a row ID repeats under the same column, Dictionary.Add throws.
                            gameDataObj.adInfo.objects[k].tenjinCodes.Add(id, rows[j].Trim());
                        }
                    }
                }
            }
        }
        else
        {
            // Without the CSV every table stays empty, so the filter below removes every entry.
            Debug.LogError("Tenjin codes not found! All titles will be disabled");
        }

        // The loop bound follows count, which RemoveAt decrements.
        int size = gameDataObj.adInfo.count;

        for (int i = 0; i < size; i++)
        {
            // An entry is dropped if it promotes the running app or lacks Android support. It is
            // also dropped if it has no non-empty code for this app, or names a video whose file
            // does not exist.
            if ((Application.identifier == gameDataObj.adInfo.objects[i].GetPlatformDependantBundleID() ||
                 !gameDataObj.adInfo.objects[i].GetPlatformSupport()) ||
                (!gameDataObj.adInfo.objects[i].tenjinCodes.ContainsKey(Application.identifier) ||
                 string.IsNullOrEmpty(gameDataObj.adInfo.objects[i].tenjinCodes[Application.identifier])) ||
                (!string.IsNullOrEmpty(gameDataObj.adInfo.objects[i].videoClipName) && !gameDataObj.adInfo.objects[i].IsVideoAvailable()))
            {
                // RemoveAt rescales the remaining weights to total 100, and size and i step back
                // so the entry that shifted into slot i is checked next.
                gameDataObj.adInfo.RemoveAt(i);
                size--;
                i--;
            }
        }
    }

    public void ShowSmallIcon()
    {
        if (CrossPromoBundleLoader.inst.CanShowPopups() == false)
        {
            return;
        }

        int selectedIndex = 0;
        PromoData selectedPromo = null;

        try
        {
            // Returns the forced option when one is set; otherwise a roll that passes every weight
            // gives index -1.
            selectedPromo = gameDataObj.adInfo.GetRandom(out selectedIndex);
        }
        catch (System.IndexOutOfRangeException e)
        {
            Debug.LogException(e);
            return;
        }

        if (selectedIndex < 0)
        {
            Debug.LogError("No ad to show selected");
            Analytics.CustomEvent("Cross Promo No ad to show");
            return;
        }

        iconWindow.SetActive(true);
        currentPopupType = PopupTypes.Icon;

        // The static sprite is used when forcing is on or the entry has neither an animated
        // texture nor a video. The animated texture is used when there is no video. Otherwise the
        // video path runs, but only if both videoPlayer and animatedImage are assigned.
        if (CrossPromoBundleLoader.inst.forceStaticIcon ||
            (string.IsNullOrEmpty(selectedPromo.animatedIconTexture) && string.IsNullOrEmpty(selectedPromo.videoClipName)))
        {
            //use static icon (sprite)

            Sprite spriteToAssign =
                CrossPromoBundleLoader.inst.currentBundle.LoadAsset<Sprite>(selectedPromo.smallIconSprite);
            loadedObjects.Add(spriteToAssign);

            if (animatedImage != null)
            {
                animatedImage.Disable();
            }

            //active static image
            if (iconImage != null)
            {
                iconImage.sprite = spriteToAssign;
                iconImage.color = Color.white;
                iconImage.enabled = true;
            }

            //set all static panels to be active
            if (staticIconPanel != null)
            {
                staticIconPanel.SetActive(true);
            }
            
            if (animatedIconPanel != null)
            {
                animatedIconPanel.SetActive(false);
            }
        }
        else if (string.IsNullOrEmpty(selectedPromo.videoClipName))
        {
            //use lottie icon (animatedTexture)

            AnimatedTextureData animatedData =
                CrossPromoBundleLoader.inst.currentBundle.LoadAsset<AnimatedTextureData>(selectedPromo.animatedIconTexture);
            loadedObjects.Add(animatedData);

            //activate animated image
            if (animatedImage != null)
            {
                animatedImage.InitTextureData(animatedData);
                animatedImage.Enable();
            }

            //disable static image
            if (iconImage != null)
            {
                iconImage.enabled = false;
            }

            //set all animated panels to be active
            if (staticIconPanel != null)
            {
                staticIconPanel.SetActive(false);
            }

            if (animatedIconPanel != null)
            {
                animatedIconPanel.SetActive(true);
            }
        }
        else if (videoPlayer != null && animatedImage != null)
        {
            //disable animated texture (not used for videos)
            animatedImage.Disable();
            
            animatedImage.Image.enabled = true;
            animatedImage.Image.color = Color.white;

            // The panels switch only once the first frame is ready, and the handler unsubscribes
            // itself so it runs once per load.
            mediaPlayerCtrl.OnVideoFirstFrameReady += ShowAnimatedIconPanel;

            // The loader's file path is turned into a file URL for the media player.
            string fileLocation = "file://" + CrossPromoBundleLoader.inst.VideoFileLocation(selectedPromo.videoClipName);
            mediaPlayerCtrl.Load(fileLocation);
            mediaPlayerCtrl.m_bLoop = true;
        }

        //assign texts
        if (gameNameTextFields != null)
        {
            for (int i = 0; i < gameNameTextFields.Length; i++)
            {
                gameNameTextFields[i].text = selectedPromo.appName;
            }
        }

        // Clearing first keeps repeated shows from stacking handlers; the code is looked up at
        // click time from the captured entry.
        iconButton.onClick.RemoveAllListeners();
        iconButton.onClick.AddListener(delegate { OpenTenjin(selectedPromo.tenjinCodes[Application.identifier]); });
    }

    //when video is prepared and ready, show animated icon
    void ShowAnimatedIconPanel()
    {
        //disable static image
        if (iconImage != null)
        {
            iconImage.enabled = false;
        }

        //set all static panels to be inactive
        if (staticIconPanel != null)
        {
            staticIconPanel.SetActive(false);
        }

        if (animatedIconPanel != null)
        {
            animatedIconPanel.SetActive(true);
        }

        mediaPlayerCtrl.OnVideoFirstFrameReady -= ShowAnimatedIconPanel;
    }

    public void ShowSmallIcon(Vector2 _position)
    {
        RectTransform rt = iconWindow.GetComponent<RectTransform>();

        rt.anchoredPosition = _position;

        ShowSmallIcon();
    }

    public void ShowSmallIcon(Vector2 _position, Vector3 _scale)
    {
        RectTransform rt = iconWindow.GetComponent<RectTransform>();
        // Sets the scale here, then the position overload moves the window and shows the icon.
        rt.localScale = _scale;

        ShowSmallIcon(_position);
    }

    public void RemoveSmallIcon(System.Action onIconRemove)
    {
        // With a forced static icon nothing plays, so the window closes at once; otherwise the
        // coroutine first waits for playback to stop.
        if (CrossPromoBundleLoader.inst.forceStaticIcon == true)
        {
            if (staticIconPanel != null)
            {
                iconWindow.SetActive(false);
            }

            ClosePopup();

            if (onIconRemove != null)
            {
                onIconRemove();
            }
        }
        else
        {
            StartCoroutine(RemoveIconWhenVideoStopped(onIconRemove));
        }
    }

    /// <summary>
    /// Clears the shown texture and stops both players, then yields until videoPlayer stops. It
    /// closes the popup a frame later and runs the callback one frame after that.
    /// </summary>
    IEnumerator RemoveIconWhenVideoStopped(System.Action onIconRemove)
    {
        animatedImage.Image.enabled = false;
        animatedImage.Image.texture = null;

        videoPlayer.Stop();
        mediaPlayerCtrl.Stop();

        // The do-while yields at least one frame even if playback had already stopped.
        do
        {
            yield return null;
        } while (videoPlayer.isPlaying == true);

        yield return null;

        iconWindow.SetActive(false);
        ClosePopup();

        yield return null;

        if (onIconRemove != null)
        {
            onIconRemove();
        }
    }


    public void ShowPromoPanel()
    {
        if (CrossPromoBundleLoader.inst.CanShowPopups() == false)
        {
            return;
        }

        int selectedIndex = 0;
        PromoData selectedPromo = null;

        try
        {
            selectedPromo = gameDataObj.adInfo.GetRandom(out selectedIndex);
        }
        catch (System.IndexOutOfRangeException e)
        {
            Debug.LogException(e);
            return;
        }

        if (selectedIndex < 0)
        {
            Debug.LogError("No ad to show selected");
            Analytics.CustomEvent("Cross Promo No ad to show");
            return;
        }

        panelWindow.SetActive(true);
        currentPopupType = PopupTypes.PanelWindow;

        Sprite spriteToAssign = CrossPromoBundleLoader.inst.currentBundle.LoadAsset<Sprite>(selectedPromo.promoPanelSprite);
        loadedObjects.Add(spriteToAssign);

        { //set banner

            panelImage.sprite = spriteToAssign;
            panelImage.color = Color.white;
        }

        panelButton.onClick.RemoveAllListeners();
        panelButton.onClick.AddListener(delegate { OpenTenjin(selectedPromo.tenjinCodes[Application.identifier]); });
    }

    public void ShowMultiPromoBanners()
    {

        if (CrossPromoBundleLoader.inst.CanShowPopups() == false)
        {
            return;
        }
        
        // Each banner slot needs its own entry, so with fewer entries nothing is shown.
        if (gameDataObj.adInfo.count < tripleImages.Length)
        {
            //do not show popup if we have nothing to show yet
            return;
        }

        List<PromoData> selectedAds = new List<PromoData>();
        List<int> selectedIndices = new List<int>();

        int iterations = 0;

        while (selectedAds.Count < tripleImages.Length)
        {
            int selectedIndex = 0;
            PromoData selectedPromo;

            // Indices already chosen are left out of the roll, and the forced option is ignored so
            // one forced entry cannot fill every slot.
            selectedPromo = gameDataObj.adInfo.GetRandom(out selectedIndex, true, selectedIndices.ToArray());

            if (selectedIndex < 0)
            {
                Debug.LogError("No ad to show selected");
                Analytics.CustomEvent("Cross Promo No ad to show");
                return;
            }

            if (!selectedAds.Contains(selectedPromo))
            {
                selectedAds.Add(selectedPromo);
                selectedIndices.Add(selectedIndex);
            }

            iterations++;
            // The loop gives up after 51 attempts; the count check below then returns without
            // showing anything.
            if (iterations > 50)
            {
                break;
            }
        }

        if (selectedAds.Count != tripleImages.Length)
        {
            return;
        }

        tripleWindow.SetActive(true);
        currentPopupType = PopupTypes.TripleWindow;


        for (int i = 0; i < tripleImages.Length; i++)
        {
            Button button = tripleImages[i].GetComponent<Button>();
            button.onClick.RemoveAllListeners();

            // Copied into a local for each iteration, so each button's closure keeps its own entry
            // and not the shared loop index.
            PromoData bannerPromo = selectedAds[i];
            button.onClick.AddListener(delegate { OpenTenjin(bannerPromo.tenjinCodes[Application.identifier]); });

            Sprite spriteToAssign = CrossPromoBundleLoader.inst.currentBundle.LoadAsset<Sprite>(selectedAds[i].bannerSprite);
            loadedObjects.Add(spriteToAssign);

            { //set banner

                tripleImages[i].sprite = spriteToAssign;
                tripleImages[i].color = Color.white;
            }
        }
    }

    public void ClosePopup()
    {
        tripleWindow.SetActive(false);
        panelWindow.SetActive(false);
        iconWindow.SetActive(false);
        currentPopupType = PopupTypes.None;

        panelImage.sprite = null;
        iconImage.sprite = null;

        for (int i = 0; i < tripleImages.Length; i++)
        {
            tripleImages[i].sprite = null;
        }

        videoPlayer.clip = null;

        //remove all link references to previously loaded textures so they can be unloaded upon clearing memory
        int loadedObjectsCount = loadedObjects.Count;
        // Walks backward so RemoveAt never shifts an entry not yet visited.
        for (int i = loadedObjectsCount - 1; i >= 0; i--)
        {
            Resources.UnloadAsset(loadedObjects[i]);
            loadedObjects.RemoveAt(i);
        }

        // After the explicit unloads, this releases assets that the cleared sprite and clip
        // references no longer hold.
        Resources.UnloadUnusedAssets();

        for (int i = 0; i < 8; i++)
        {
            System.GC.Collect();
        }
    }

    private void OpenAppsflyer(string _appleID, string _androidID, PopupTypes _popupType)
    {
        // The placeholders become the escaped product name as campaign, the popup type name as ad
        // set, and the Android ID as app ID.
        string AF_String = @"https://app.appsflyer.com/{APPID}?pid=CrossPromo&c={CAMPAIGN}&af_adset={ADSET}";
        AF_String = AF_String.Replace("{CAMPAIGN}", UnityWebRequest.EscapeURL(Application.productName));
        AF_String = AF_String.Replace("{ADSET}", _popupType.ToString());
        AF_String = AF_String.Replace("{APPID}", _androidID);

        Application.OpenURL(AF_String);
    }

    void OpenTenjin(string _tenjinCode)
    {
        string url = @"https://track.tenjin.io/v0/click/" + _tenjinCode;

        string advId = null;
        string err = null;

        // The id comes back later, so the link is opened from the callback.
        bool success = Application.RequestAdvertisingIdentifierAsync((string advertisingId, bool trackingEnabled, string error) =>
        {
            advId = advertisingId;
            err = error;

            // The ID is added as a query parameter, and the link opens with whatever ID the
            // callback supplies.
            url = url + "?advertisting_id=" + advId;
            Debug.Log("Opening cross promo URL: " + url);
            Application.OpenURL(url);
        });

        // When the request is not supported the call returns false, and the link opens without an
        // ID.
        if (!success)
        {
            Debug.Log("Opening cross promo URL: " + url);

            Application.OpenURL(url);
        }
    }
}
