/*
 * Runs the character and torch store: it fills a snapping horizontal scroll list with one item per
 * character or torch. Each snap change calls UpdateStoreUI, which caches the shown item in
 * currentCharacter or currentTorch and chooses which buy, rent, VIP, equip or equipped button to
 * show. Ad and rental rewards unlock items through SaveData and equip them with SelectCharacter;
 * in-app purchases equip through SelectCharacter in the purchase callback. currentStoreState
 * decides whether scroll indices refer to characters or torches. Rentals store an expiry time in
 * PlayerPrefs that Update checks every frame, locking the item again once it passes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UI_Store : MonoBehaviour {

    // Private
    [Header("Transform Hookups")]
    [SerializeField]
    Transform charactersParent;

    [Header("Scroll Snapper")]
    [SerializeField]
    HorizontalScrollSnap scrollSnap;

    [Header("UI Hookup")]
    [SerializeField]
    Text characterNameText;
    [SerializeField]
    GameObject rarityCommon;
    [SerializeField]
    GameObject rarityRare;
    [SerializeField]
    GameObject rarityLegendary;
    [SerializeField]
    GameObject rarityVIP;
    [SerializeField]
    GameObject rarityHalloween;

    [Header("Buttons")]
    [SerializeField]
    Button buyButtonCoins;
    [SerializeField]
    Button buyButtonIAP;
    [SerializeField]
    Button buyButtonAds;
    [SerializeField]
    Button equipButton;
    [SerializeField]
    Button equipedButton;
    [SerializeField]
    Button charactersButton;
    [SerializeField]
    Button torchesButton;
    [SerializeField]
    Button unlockAtButton;
    [SerializeField]
    Button rentButton;
    [SerializeField]
    Button vipButton;

    [Header("Text")]
    [SerializeField]
    Text adsCurrentText;
    [SerializeField]
    Text adsTargetText;
    [SerializeField]
    Text coinCostText;
    [SerializeField]
    Text iapCostText;
    [SerializeField]
    Text unlockAtText;
    [SerializeField]
    Text rentCooldownText;

    /// <summary>
    /// These hold the item UpdateStoreUI last showed for each tab, or the saved selection filled in
    /// by SetCurrentCharacter; buttons, purchases and the rent check act on these rather than on
    /// the equipped item.
    /// </summary>
    CharacterLoaderScriptable currentCharacter;
    TorchLoadScriptable currentTorch;

    /// <summary>
    /// Picks which data set scroll indices refer to; SpawnAllCharacters and SpawnAllTorches set it,
    /// and SwitchStoreState casts an int to it.
    /// </summary>
    StoreState currentStoreState;
    /// <summary>
    /// This is read from remote settings in Awake, defaulting to false; while it is false the IAP
    /// buy button stays hidden for every item.
    /// </summary>
    bool enableIAP;
    /// <summary>
    /// While this is true, items sold by subscription are left out of the scroll list.
    /// </summary>
    bool storeSubDeactivate;

    /// <summary>
    /// Holds the spawned store item objects; an empty list tells OnEnable that the store has not
    /// been built yet.
    /// </summary>
    List<GameObject> activeObjects = new List<GameObject>();

    /// <summary>
    /// Rent length in seconds; Awake replaces this 60 with the remote RentCooldown value, which
    /// falls back to 600.
    /// </summary>
    double rentCooldown = 60;

    TimeSpan rentTimeSpanCharacter;
    TimeSpan rentTimeSpanTorch;

    // Set up scroll events and get remote variables
    private void Awake()
    {
        // Every snap change redraws the panel for the new index.
        scrollSnap.OnValueChange += UpdateStoreUI;
        UpdateRemoteVariables();
        storeSubDeactivate = true;
    }

    private void UpdateRemoteVariables()
    {
        rentCooldown = RemoteSettingsHandler.GetFloat(RemoteSettingsHandler.RentCooldown, 600);
        enableIAP = RemoteSettingsHandler.GetBool(RemoteSettingsHandler.EnableIAP, false);
    }

    //-------------------------------------------------------------------
    //--------------------------- INITIALIZATION ------------------------
    //-------------------------------------------------------------------
    #region Initialization

    // Spawns / Selects Character and Spawns Characters
    private void OnEnable()
    {
        UIManager.Instance.Toggle3DCamera(true);
        OwlLogic.Instance.ToggleOwlState(false);

        // A non-empty list means items from an earlier visit are still present, so only the tab
        // highlight and scroll position are restored; on the first visit the characters are
        // spawned and StartScroll waits a frame before scrolling to the saved index.
        if (activeObjects.Count > 0)
        {
            int index = 0;

            // Depending on the store state, restore that selections marker
            switch (currentStoreState)
            {
                case StoreState.Characters:
                    charactersButton.animator.Play("Selected_OnIdle", 0, 0f);
                    charactersButton.animator.SetBool("Selected", true);
                    index = SaveData.GetCurrentCharacterIndex();
                    break;

                case StoreState.Torches:
                    torchesButton.animator.Play("Selected_OnIdle", 0, 0f);
                    torchesButton.animator.SetBool("Selected", true);
                    index = SaveData.GetCurrentTorchIndex();
                    break;
            }

            UpdateStoreUI(index);
            scrollSnap.SetToTargetPos(index);
        }
        else
        {
            SpawnAllCharacters();
            int index = SaveData.GetCurrentCharacterIndex();
            StartCoroutine(StartScroll(index));
        }

        // A pending store-snap flag overrides the position with the bat character's index and is
        // cleared so this happens once.
        if (SaveData.GetStoreSnapRequired())
        {
            StartCoroutine(StartScroll(DataManager.characterIDs["character_bat"]));
            SaveData.SetStoreSnapRequired(false);
        }

        CheckForSubscriptions();
    }

    private void OnDisable()
    {
        UIManager.Instance.Toggle3DCamera(false);
    }

    public void CheckForSubscriptions()
    {
        // SetCurrentCharacter makes sure both current fields are non-null before they are read
        // below.
        SetCurrentCharacter();

        // With a subscription active, every subscription character and torch is unlocked; without
        // one, a subscription item held in the current fields is locked again and the default
        // character or torch is equipped in its place.
        if (GameManager.IsSubscriptionActive)
        {
            // Unlock items
            foreach (var character in DataManager.characterData)
            {
                if (character.Value.purchaseType == PurchaseType.Subscription)
                    SaveData.UnlockCharacter(character.Value.store_id);
            }

            foreach (var torch in DataManager.torchData)
            {
                if (torch.Value.purchaseType == PurchaseType.Subscription)
                    SaveData.UnlockTorch(torch.Value.store_id);
            }
        }
        else
        {
            // Check current character and torch
            if (currentCharacter.purchaseType == PurchaseType.Subscription)
            {
                SaveData.LockCharacter(currentCharacter.store_id);
                SelectCharacter("character_default");
            }

            if (currentTorch.purchaseType == PurchaseType.Subscription)
            {
                SaveData.LockTorch(currentTorch.store_id);
                // The static SelectCharacter routes by id, so torch_default lands in its torch
                // branch because it does not contain the text char.
                SelectCharacter("torch_default");
            }
        }
    }

    // Spawns / Populates All characters Character
    public void SpawnAllCharacters()
    {
        currentStoreState = StoreState.Characters;

        // The loop index i is the position in DataManager.characterStrings and is passed to
        // InitCharacter; names containing Power Practical are never spawned, and subscription
        // items are skipped while storeSubDeactivate is true.
        for (int i = 0; i < DataManager.characterData.Count; i++)
        {
            if (!DataManager.characterData[DataManager.characterStrings[i]].characterName.Contains("Power Practical"))
            {
                if (DataManager.characterData[DataManager.characterStrings[i]].purchaseType == PurchaseType.Subscription && storeSubDeactivate)
                    continue;

                GameObject g = Instantiate(DesignManager.Instance.characterItemPrefab);
                // Passing false to SetParent keeps the prefab's local layout under the scroll
                // content instead of preserving its world position.
                g.transform.SetParent(charactersParent, false);

                g.GetComponent<CharacterStoreItem>().InitCharacter(i);
                g.transform.SetAsLastSibling();

                activeObjects.Add(g);
            }
        }

        // The snapper and ScrollShrink are refreshed only after every item exists, so they see the
        // full child list.
        scrollSnap.RefreshItemList();
        scrollSnap.GetComponent<ScrollShrink>().Initialize();
    }

    // Called by any scroll and sets UI depending on first index
    public void UpdateStoreUI(int _index)
    {
        //Display info about selected character
        if (currentStoreState == StoreState.Characters)
            currentCharacter = DataManager.characterData[DataManager.characterStrings[_index]];
        else if (currentStoreState == StoreState.Torches)
            currentTorch = DataManager.torchData[DataManager.torchStrings[_index]];

        // _index is used directly as a position in characterStrings or torchStrings, so it has to
        // be an in-range data index; the chosen item is cached for the later button actions.
        bool charStore = currentStoreState == StoreState.Characters;

        // Set Name
        characterNameText.text = LocManager.instance.Get(charStore ? currentCharacter.locID : currentTorch.locID);

        // Set rarity
        CharacterRarity rarity = charStore ? currentCharacter.characterRarity : currentTorch.torchRarity;

        // Only one rarity badge is active, or none if the rarity is not one of these five.
        rarityCommon.SetActive(rarity == CharacterRarity.Common);
        rarityRare.SetActive(rarity == CharacterRarity.Rare);
        rarityLegendary.SetActive(rarity == CharacterRarity.Legendary);
        rarityVIP.SetActive(rarity == CharacterRarity.VIP);
        rarityHalloween.SetActive(rarity == CharacterRarity.Halloween);

        AudioController.Play("UI_Tick");

        // The countdown text is cleared here; CheckRentedCharacter writes it again each frame
        // while a rental of the shown item is running.
        rentCooldownText.text = string.Empty;

        string character_id = charStore ? currentCharacter.store_id : currentTorch.store_id;
        string current_id = charStore ? SaveData.GetCurrentCharacterString() : SaveData.GetCurrentTorchString();

        // Comparing the shown item's store id with the equipped id picks the mode: the equipped
        // item shows only the Equipped button.
        if (character_id == current_id)
        {
            // Hides all buttons and shows equiped button
            unlockAtButton.gameObject.SetActive(false);
            buyButtonAds.gameObject.SetActive(false);
            buyButtonIAP.gameObject.SetActive(false);
            buyButtonCoins.gameObject.SetActive(false);
            equipButton.gameObject.SetActive(false);
            rentButton.gameObject.SetActive(false);
            vipButton.gameObject.SetActive(false);
            equipedButton.gameObject.SetActive(true);
        }
        else
        {
            bool unlocked = charStore ? currentCharacter.lockState == CharacterLockState.Unlocked : currentTorch.lockState == CharacterLockState.Unlocked;
            PurchaseType purchaseType = charStore ? currentCharacter.purchaseType : currentTorch.purchaseType;

            bool sub = purchaseType == PurchaseType.Subscription;
            bool iap = purchaseType == PurchaseType.IAP;

            // For other items, the buttons follow lock state and purchase type. For example, a
            // locked item that is neither subscription nor IAP, with IAP disabled and no ad ready,
            // shows only the unlock-at button. A locked subscription item shows only VIP, and any
            // unlocked item shows only Equip. The ad and coin buy buttons stay hidden in this
            // view.
            buyButtonAds.gameObject.SetActive(false);
            buyButtonIAP.gameObject.SetActive(!unlocked && enableIAP && !sub);
            buyButtonCoins.gameObject.SetActive(false);
            // Renting needs a Heyzap incentivized ad to be available at the moment the panel is
            // redrawn.
            rentButton.gameObject.SetActive(!unlocked && Heyzap.HZIncentivizedAd.IsAvailable() && !sub);
            unlockAtButton.gameObject.SetActive(!unlocked && !sub && !iap);
            equipButton.gameObject.SetActive(unlocked);

            equipedButton.gameObject.SetActive(false);
            vipButton.gameObject.SetActive(!unlocked && sub);

            SetButtonTexts(purchaseType, charStore);
        }
    }

    private void SetButtonTexts(PurchaseType _type, bool isCharStore)
    {
        CharacterRarity rarity = isCharStore ? currentCharacter.characterRarity : currentTorch.torchRarity;
        // The IAP product id is ghostpop_ plus the store id, the same form PurchaseIAP buys, so
        // the price shown belongs to the product bought.
        iapCostText.text = IAPManager.GetCostText(isCharStore ? "ghostpop_" + currentCharacter.store_id : "ghostpop_" + currentTorch.store_id);

        string item_id = (currentStoreState == StoreState.Characters) ? currentCharacter.store_id : currentTorch.store_id;

        if (isCharStore)
        {
            // The unlock-at label is rewritten only for locked items that are neither subscription
            // nor IAP; otherwise it keeps its previous text.
            if (SaveData.IsCharacterUnlocked(item_id) == CharacterLockState.Locked && currentCharacter.purchaseType != PurchaseType.Subscription && currentCharacter.purchaseType != PurchaseType.IAP)
            {
                // Sets text depending on type of unlock
                string unlockText = LocManager.instance.Get(LocIDs.Unlock_Distance);
                // For example, if the milestone for this id is 500, each # in the localized text
                // becomes 500.
                unlockText = unlockText.Replace("#", DataManager.charMilestones[item_id].ToString());
                unlockAtText.text = unlockText;
            }
        }
        else
        {
            if (SaveData.IsTorchUnlocked(item_id) == CharacterLockState.Locked && currentTorch.purchaseType != PurchaseType.Subscription && currentTorch.purchaseType != PurchaseType.IAP)
            {
                // Sets text depending on type of unlock
                string unlockText = LocManager.instance.Get(LocIDs.Unlock_Distance);
                unlockText = unlockText.Replace("#", DataManager.charMilestones[item_id].ToString());
                unlockAtText.text = unlockText;
            }
        }
    }
    #endregion

    //-------------------------------------------------------------------
    //--------------------------- CHARACTER OPERATIONS ------------------------
    //-------------------------------------------------------------------
    #region Character Operations
    // Sets active characters and "visits" the characters and sets the current character index
    public void SelectCharacter()
    {
        // The snapper's current index is taken as the data index for the active tab and saved with
        // its id string, then the panel is redrawn so the item shows as equipped.
        int index = scrollSnap.GetCurrentIndex();

        switch (currentStoreState)
        {
            case StoreState.Characters:
                SaveData.SetCurrentCharacterString(DataManager.characterStrings[index]);
                SaveData.SetCurrentCharacterIndex(index);
                break;

            case StoreState.Torches:
                SaveData.SetCurrentTorchString(DataManager.torchStrings[index]);
                SaveData.SetCurrentTorchIndex(index);
                break;
        }

        UpdateStoreUI(index);
    }

    // Select Character from an ID string
    public static void SelectCharacter(string _id)
    {
        // Routing is by substring: ids containing char go to characters, others containing torch
        // go to torches, and anything else is ignored. Only a character change respawns the menu
        // character. Being static, this touches no store UI, so callers redraw it themselves.
        if (_id.Contains("char"))
        {
            SaveData.SetCurrentCharacterString(_id);
            SaveData.SetCurrentCharacterIndex(DataManager.characterIDs[_id]);
            UICharacterSpawner.Instance.PopulateCharacter();
        }
        else if (_id.Contains("torch"))
        {
            SaveData.SetCurrentTorchString(_id);
            SaveData.SetCurrentTorchIndex(DataManager.torchIDs[_id]);
        }
    }

    // Select chracter with an index
    public void SelectCharacter(int index)
    {
        // This works like the parameterless overload, but with an index the caller captured, as
        // PurchaseIAP does before the purchase returns.
        switch (currentStoreState)
        {
            case StoreState.Characters:
                SaveData.SetCurrentCharacterString(DataManager.characterStrings[index]);
                SaveData.SetCurrentCharacterIndex(index);
                break;

            case StoreState.Torches:
                SaveData.SetCurrentTorchString(DataManager.torchStrings[index]);
                SaveData.SetCurrentTorchIndex(index);
                break;
        }

        UpdateStoreUI(index);
    }
    #endregion

    //-------------------------------------------------------------------
    //--------------------------- OPERATION METHODS ------------------------
    //-------------------------------------------------------------------
    #region Operation Methods

    // Used internally to unlock a character
    public static void UnlockCharacter(CharacterLoaderScriptable _character)
    {
        SaveData.UnlockCharacter(_character.store_id);

        // The first-character flag is set only on the first unlock through this path.
        if (!SaveData.IsFirstCharacterUnlocked())
        {
            SaveData.SetFirstCharacterUnlocked();
        }

        AchievementManager.RegisterAchievement(AchievementType.UnlockCharacter, 0, 1);

        // Each unlock sends an analytics event with the store id and rarity; UnlockTorch does the
        // same without the first-unlock flag.
        Dictionary<string, object> payload = new Dictionary<string, object>();
        payload.Add("Character Name", _character.store_id);
        payload.Add("Character Rarity", _character.characterRarity);
        AnalyticsManager.PayloadCustomEvent("Character Purchased", payload);
    }

    // Used internally to unlock a torch
    public static void UnlockTorch(TorchLoadScriptable _torch)
    {
        SaveData.UnlockTorch(_torch.store_id);

        AchievementManager.RegisterAchievement(AchievementType.UnlockTorch, 0, 1);

        Dictionary<string, object> payload = new Dictionary<string, object>();
        payload.Add("Torch Name", _torch.store_id);
        payload.Add("Torch Rarity", _torch.torchRarity);
        AnalyticsManager.PayloadCustomEvent("Torch Purchased", payload);
    }

    #endregion

    //-------------------------------------------------------------------
    //--------------------------- BUTTON CLICK METHODS ------------------------
    //-------------------------------------------------------------------
    #region Button Click Methods

    public void SelectPurchaseType()
    {
    }

    public void TriggerPurchasePopup()
    {
    }

    public void PurchaseCharacter()
    {
    }

    public void PurchaseIAP()
    {
        // The product id and scroll index are captured before the purchase starts, so the callback
        // equips the item that was on screen even if the list has moved since.
        string id = "ghostpop_" + ((currentStoreState == StoreState.Characters) ? currentCharacter.store_id : currentTorch.store_id);

        // The 3D camera stays off and the loading screen stays up for the whole purchase; both
        // PurchaseIAPSuccess and PurchaseIAPFailed undo this.
        UIManager.Instance.Toggle3DCamera(false);
        PanelManager.Instance.EnableScreen(PanelID.Loading);
        int index = scrollSnap.GetCurrentIndex();

        IAPManager.BuyProduct(id, message =>
        {
            SelectCharacter(index);
            PurchaseIAPSuccess(message);
        }, PurchaseIAPFailed);
    }

    void PurchaseIAPSuccess(string _messgae)
    {
        PanelManager.Instance.DisableScreen(PanelID.Loading);
        UIManager.Instance.Toggle3DCamera(true);

        Debug.Log("IAP Purchase Successful: " + _messgae);
    }

    void PurchaseIAPFailed(string _messgae)
    {
        // The failure popup uses the same loc id for its title and body.
        var popUp = new PopupMessageBase.PopupInfo(LocIDs.Purcahse_Failed, null, LocIDs.Purcahse_Failed, LocIDs.Confirm_Ok, PopupWindowContainer.PopupIDs.Default);
        PopupWindowUI.instance.PopupOrQueue(popUp);

        PanelManager.Instance.DisableScreen(PanelID.Loading);
        UIManager.Instance.Toggle3DCamera(true);

        Debug.Log("IAP Purchase Failed: " + _messgae);
    }

    public void ShowWatchAd()
    {
        // The localized word for the active tab is passed as the popup's format option, and the
        // video ad starts only through the popup's action.
        var sreenName = (currentStoreState == StoreState.Characters) ? LocManager.instance.Get(LocIDs.Generic_Character) : LocManager.instance.Get(LocIDs.Generic_Torch);
        var psOptions = new string[] { sreenName };

        var popUp = new PopupMessageBase.PopupInfo((currentStoreState == StoreState.Characters ? LocIDs.Purchse_PartialCharacter : LocIDs.Purchse_PartialTorch),
                                                null, LocIDs.Watch_Ad_Item, LocIDs.Confirm_Yes, PopupWindowContainer.PopupIDs.YesNo, psOptions,
                                                () => AdManager.ShowVideoAd(new Action(AdComplete), new Action(AdFailed), new Action(UserCancelled)));

        PopupWindowUI.instance.PopupOrQueue(popUp);
    }

    void AdComplete()
    {
        // Ad progress is counted only when the video completes; failure and cancel only log.
        UpdateCharacterAdProgress();
        Debug.Log("Ad Complete");
    }

    void AdFailed()
    {
        Debug.Log("Ad Failed");
    }

    void UserCancelled()
    {
        Debug.Log("User Cancelled");
    }

    public void ShowRentAd()
    {
        // The rent length in seconds is formatted as timer text and put into the popup body, e.g.
        // 600 seconds with the remote default.
        string time = Extensions.FormatSecondToTimer((float)rentCooldown);

        string[] psOptions = new string[] { time };

        var popUp = new PopupMessageBase.PopupInfo(LocIDs.Rent_Title, null, (currentStoreState == StoreState.Characters) ? LocIDs.Rent_Character : LocIDs.Rent_Torch,
                                                LocIDs.Confirm_Yes, PopupWindowContainer.PopupIDs.YesNo, psOptions, StartRentAdNow);

        PopupWindowUI.instance.PopupOrQueue(popUp);
    }

    void StartRentAdNow()
    {
        // The analytics event, tagged Rent_Character or Rent_Torch, is sent when the ad starts,
        // before it is known whether the ad completes.
        Dictionary<string, object> payload = new Dictionary<string, object>();
        payload.Add("Reward_Type", (currentStoreState == StoreState.Characters) ? "Rent_Character" : "Rent_Torch");
        AnalyticsManager.PayloadCustomEvent("rewarded_ad", payload);

        AdManager.ShowVideoAd(new Action(RentAdComplete), new Action(RentAdFailed), new Action(RentUserCancelled));
    }

    void RentAdComplete()
    {
        if (currentStoreState == StoreState.Characters)
        {
            // A rental is a normal unlock plus equip. What makes it temporary is the expiry time,
            // now plus rentCooldown seconds, stored as text under rentCharacter or rentTorch
            // followed by the store id, which CheckRentedCharacter watches.
            UnlockCharacter(currentCharacter);
            SelectCharacter(currentCharacter.store_id);
            PlayerPrefs.SetString("rentCharacter" + currentCharacter.store_id, DateTime.Now.AddSeconds(rentCooldown).ToString());
        }
        else
        {
            UnlockTorch(currentTorch);
            SelectCharacter(currentTorch.store_id);
            PlayerPrefs.SetString("rentTorch" + currentTorch.store_id, DateTime.Now.AddSeconds(rentCooldown).ToString());
        }

        // The panel is redrawn for the current scroll position so the rented item shows as
        // equipped.
        UpdateStoreUI(scrollSnap.GetCurrentIndex());
        Debug.Log("Ad Complete");
    }

    void RentAdFailed()
    {
        Debug.Log("Ad Failed");
    }

    void RentUserCancelled()
    {
        Debug.Log("User Cancelled");
    }

    void UpdateCharacterAdProgress()
    {
        // Counts one more watched ad for the shown character. For example, with cost 3 and 2
        // already watched the count becomes 3, which reaches the cost, so the character is
        // unlocked, equipped, and its saved count set to the cost; with 1 watched, it only saves
        // 2.
        int watched = SaveData.GetItemAdsWatched(currentCharacter.store_id);
        ++watched;

        if (watched >= currentCharacter.cost)
        {
            UnlockCharacter(currentCharacter);
            SelectCharacter();
            SaveData.SetItemAdsWatched(currentCharacter.store_id, currentCharacter.cost);
        }
        else
        {
            SaveData.SetItemAdsWatched(currentCharacter.store_id, watched);
        }

        // The progress labels then show the saved count against the cost for the active tab.
        adsCurrentText.text = SaveData.GetItemAdsWatched((currentStoreState == StoreState.Characters) ? currentCharacter.store_id : currentTorch.store_id).ToString();
        adsTargetText.text = (currentStoreState == StoreState.Characters) ? currentCharacter.cost.ToString() : currentTorch.cost.ToString();
    }
    #endregion

    //-------------------------------------------------------------------
    //--------------------------- OTHER (SWITCHING/HELPERS) ------------------------
    //-------------------------------------------------------------------
    #region Other (Switching/Helpers)
    public void SwitchStoreState(int _index)
    {
        // _index is cast to StoreState, and choosing the current state returns early so the items
        // are not rebuilt.
        if ((int)currentStoreState == _index) return;

        // Change the store state, clear and respawn based on where we wanna go
        currentStoreState = (StoreState)_index;
        // Old items are destroyed before the new tab spawns, and the tab's saved index is scrolled
        // to a frame later through StartScroll.
        ClearStore();
        int index = 0;

        switch (currentStoreState)
        {
            case StoreState.Characters:
                SpawnAllCharacters();
                index = SaveData.GetCurrentCharacterIndex();

                // Only the animator Selected flags are swapped here; OnEnable also plays
                // Selected_OnIdle to restore the look when the store reopens.
                charactersButton.animator.SetBool("Selected", true);
                torchesButton.animator.SetBool("Selected", false);
                break;

            case StoreState.Torches:
                SpawnAllTorches();
                index = SaveData.GetCurrentTorchIndex();

                torchesButton.animator.SetBool("Selected", true);
                charactersButton.animator.SetBool("Selected", false);
                break;
        }

        StartCoroutine(StartScroll(index));
    }

    // CLears out all store items and parents
    private void ClearStore()
    {
        // DestroyImmediate removes the old items at once, so the spawn methods refresh the snapper
        // without them; a plain Destroy, as in ClearOnDisable, leaves them as children until the
        // frame ends.
        for (int i = activeObjects.Count - 1; i > -1; i--)
            DestroyImmediate(activeObjects[i]);

        activeObjects.Clear();
    }

    private void ClearOnDisable()
    {
        for (int i = activeObjects.Count - 1; i > -1; i--)
            Destroy(activeObjects[i]);

        activeObjects.Clear();
    }

    // Spawns / Populates all torches
    private void SpawnAllTorches()
    {
        currentStoreState = StoreState.Torches;

        int count = DataManager.torchData.Count;

        for (int i = 0; i < count; i++)
        {
            
            // Torches use the same filter as characters, checking torchDisplayName for Power
            // Practical and skipping subscription torches while storeSubDeactivate is true.
            if (!DataManager.torchData[DataManager.torchStrings[i]].torchDisplayName.Contains("Power Practical"))
            {
                if (DataManager.torchData[DataManager.torchStrings[i]].purchaseType == PurchaseType.Subscription && storeSubDeactivate)
                    continue;

                GameObject g = Instantiate(DesignManager.Instance.torchItemPrefab);
                g.transform.SetParent(charactersParent, false);

                g.GetComponent<TorchStoreItem>().InitTorch(i);
                g.transform.SetAsLastSibling();

                activeObjects.Add(g);

                // A torch with a meshOverride swaps the mesh on the first MeshFilter among the
                // spawned item's children; setting sharedMesh assigns the asset without making a
                // per-object copy.
                if (DataManager.torchData[DataManager.torchStrings[i]].meshOverride)
                    g.GetComponentInChildren<MeshFilter>().sharedMesh = DataManager.torchData[DataManager.torchStrings[i]].meshOverride;
            }
        }

        scrollSnap.RefreshItemList();
        scrollSnap.GetComponent<ScrollShrink>().Initialize();
    }

    // Continues once prefabs are initiated (kinda dumb but it works)
    IEnumerator StartScroll(int _index)
    {
        // Waiting until the end of the frame lets the newly spawned items go through the frame
        // before the snapper is moved to _index.
        yield return new WaitForEndOfFrame();

        UpdateStoreUI(_index);
        scrollSnap.SetToTargetPos(_index);
    }

    public void Update()
    {
        // The rent expiry is polled every frame while this component is active.
        CheckRentedCharacter();
    }

    public void RemoveRentedItems()
    {
        // Filling empty current fields first gives the check items to work on even before the
        // store has shown anything.
        SetCurrentCharacter();
        CheckRentedCharacter();
    }

    void SetCurrentCharacter()
    {
        // Only null fields are filled, from the saved equipped ids; fields already set keep the
        // item UpdateStoreUI last showed.
        if (currentCharacter == null)
        {
            currentCharacter = DataManager.characterData[SaveData.GetCurrentCharacterString()];
        }

        if (currentTorch == null)
        {
            currentTorch = DataManager.torchData[SaveData.GetCurrentTorchString()];
        }
    }

    private void CheckRentedCharacter()
    {
        // An empty string, which is what PlayerPrefs returns for a missing key, means no rental is
        // running for that item.
        string charTime = string.Empty;
        string torchTime = string.Empty;

        if (currentCharacter != null)
        {
            charTime = PlayerPrefs.GetString("rentCharacter" + currentCharacter.store_id);
        }

        if (currentTorch != null)
        {
            torchTime = PlayerPrefs.GetString("rentTorch" + currentTorch.store_id);
        }

        if (!string.IsNullOrEmpty(charTime))
        {
            // The countdown is shown only on the tab being viewed; for example, with 30 seconds
            // left until the stored expiry, the label shows 30 seconds formatted by
            // FormatSecondToTimer.
            if (currentStoreState == StoreState.Characters)
            {
                rentTimeSpanCharacter = (Convert.ToDateTime(charTime) - DateTime.Now);
                rentCooldownText.text = "Time Remaining: " + Extensions.FormatSecondToTimer((float)rentTimeSpanCharacter.TotalSeconds);
            }

            // Once past expiry, the default is equipped if the rented item is still equipped, the
            // item is locked, and the key is set to empty so this branch runs only once.
            if (DateTime.Now > Convert.ToDateTime(charTime))
            {
                if (SaveData.GetCurrentCharacterString() == currentCharacter.store_id)
                {
                    SelectCharacter("character_default");
                }

                SaveData.LockCharacter(currentCharacter.store_id);

                PlayerPrefs.SetString("rentCharacter" + currentCharacter.store_id, string.Empty);
                rentCooldownText.text = string.Empty;
                UpdateStoreUI(scrollSnap.GetCurrentIndex());
            }
        }

        // Torch rentals go through the same steps under the rentTorch key.
        if (!string.IsNullOrEmpty(torchTime))
        {
            if (currentStoreState == StoreState.Torches)
            {
                rentTimeSpanTorch = (Convert.ToDateTime(torchTime) - DateTime.Now);
                rentCooldownText.text = "Time Remaining: " + Extensions.FormatSecondToTimer((float)rentTimeSpanTorch.TotalSeconds);
            }

            if (DateTime.Now > Convert.ToDateTime(torchTime))
            {
                if (SaveData.GetCurrentTorchString() == currentTorch.store_id)
                {
                    SelectCharacter("torch_default");
                }

                SaveData.LockTorch(currentTorch.store_id);

                PlayerPrefs.SetString("rentTorch" + currentTorch.store_id, string.Empty);
                rentCooldownText.text = string.Empty;
                UpdateStoreUI(scrollSnap.GetCurrentIndex());
            }
        }
    }

    // Shows the subscription popup unless a subscription is already active
    public void BuySubscripton()
    {
        // No popup is shown while a subscription is active.
        if (GameManager.IsSubscriptionActive)
        {
            return;
        }

        // Popup window
        var popUp = new PopupMessageBase.PopupInfo(LocIDs.None, null, LocIDs.None, LocIDs.None, PopupWindowContainer.PopupIDs.Subscription, null, () => UIManager.Instance.Toggle3DCamera(false));
        // The popup built above takes LocIDs.None for its texts, leaving the content to the
        // Subscription popup type, and carries a callback that turns off the 3D camera.
        AudioController.Play("UI_FPP");

        PopupWindowUI.instance.PopupOrQueue(popUp);
    }
    #endregion

    #region Tutorial/PopUp Helpers
    public int GetStoreIndex()
    {
        // Returns the snapper's current position, which the tutorial and popup helpers use to find
        // the shown item.
        return scrollSnap.GetCurrentIndex();
    }
    #endregion
}
