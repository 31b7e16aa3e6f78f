/*
 * Controls the main menu screen. Each time it is enabled, it puts the game into the Menu state,
 * refreshes the coin and high score text, and decides from save data and GameManager flags which
 * optional buttons are visible. Its buttons start a run, open the store, achievements and
 * leaderboards, and queue popups through PopupWindowUI. Update turns the Escape key into a quit
 * confirmation when no other panel or back handler is open. CheckForRateMe decides when the
 * rate-us popup is queued.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_MainMenu : MonoBehaviour
{
    [Header("Achievments Alert")]
    [SerializeField]
    GameObject achievementAlert = null;

    [Header("GameObejcts")]
    [SerializeField]
    GameObject noAdsButton = null;
    [SerializeField]
    GameObject rateUsButton = null;
    [SerializeField]
    GameObject eventsButton = null;

    [SerializeField]
    GameObject subscriptionButton = null;

    [Header("Text Hookup")]
    //Self explanatory
    public Text coinText = null;
    [SerializeField]
    Text highscoreText = null;
    [SerializeField]
    Text offlineCoinsText = null;

    [Header("Start Button")]
    [SerializeField]
    private Button startButton = null;

    bool startGamePressed = false;

    private void OnEnable()
    {
        UI3DBackground.Instance.ToggleVisibility(true);
        GameManager.Instance.SetGameState(GameState.Menu);
        OwlLogic.Instance.CheckIfOwlAvailable();
        CheckForAchievementAlert();

        SetTextValues();
        SetNoAdsButton();
        CheckForSubscription();

        if (GameManager.iOS11Device)
        {
            // The rate-us button shows only on devices flagged iOS11Device, and only while the
            // stored rate counter is below 5.
            rateUsButton.SetActive((SaveData.GetRateButtonCounter() < 5));
        }
        else
        {
            rateUsButton.SetActive(false);
        }

        if (FirstPurchasePackage.instance)
        {
            FirstPurchasePackage.instance.RefreshButtonState();
        }

        if (!GameManager.eventsActive)
        {
            eventsButton.SetActive(false);
        }
        else
        {
            // The events button needs both the global events flag and a finished upgrades FTUE.
            eventsButton.SetActive(SaveData.ISUpgradesFTUEComplete());
        }

        coinText.text = GameManager.Instance.GetCurrencyForUI(CurrencyManager.CurrentCoins);

    }

    public void Start()
    {
        AudioController.Play("Music_Intro");

        UIManager.UI_Upgrades.CheckIfAnythingAffordable(CurrencyCheckType.Normal);
    }

    public void CheckForSubscription()
    {
        // The subscription button is always hidden, whatever the subscription state.
        subscriptionButton.SetActive(false);
    }

    public void SetNoAdsButton()
    {
        // The no-ads button is offered only when there is neither an active subscription nor a
        // stored no-ads purchase.
        noAdsButton.SetActive(!GameManager.IsSubscriptionActive && !SaveData.GetNoAds());
    }

    void SetTextValues()
    {
        coinText.text = GameManager.Instance.GetCurrencyForUI(CurrencyManager.CurrentCoins);
        highscoreText.text = SaveData.GetHighscore().ToString() + "m";
    }

    public void HandleMenuPopups()
    {
        // The rate-me check runs before the first purchase package's round-end handling.
        CheckForRateMe();

        FirstPurchasePackage.instance.RoundEnd();
    }

    public void StartGame()
    {
        GameManager.Instance.StartGame();
        PanelManager.Instance.SwitchToScreen(PanelID.MainMenu, PanelID.HUD);

        AudioController.Stop("Music_Intro");

        // Game music that is already playing is not restarted; instead the Music category volume
        // is set back to 1.
        if (!AudioController.IsPlaying("Music_Game"))
        {
            AudioController.Play("Music_Game");
        }
        else
        {
            AudioController.SetCategoryVolume("Music", 1f);
        }
    }

    public void OpenLeaderboards()
    {
        var eventValue = new Dictionary<string, object> {
            {"Screen:", "Leaderborads" }
        };
        AnalyticsManager.PayloadCustomEvent("Screen Visited", eventValue);

        LeaderboardsManager.instance.ShowLeaderboards();
    }

    private void CheckForFreeCharacter()
    {
    }

    public void EquipNewCharacter()
    {
        UI_Store.SelectCharacter(FreeCharacterPopup.Instance.currentCharacterString);
        UICharacterSpawner.Instance.PopulateCharacter();
    }

    private void CheckForRateMe()
    {
        // The rate popup is never shown before the first character is unlocked, and never again
        // once it has been seen.
        if (!SaveData.IsFirstCharacterUnlocked()) return;

        if (SaveData.RateMeSeen()) return;

        // Without a "later" request, the popup is queued at once.
        if (!SaveData.RateMeSeen() && !SaveData.RateMeLater())
        {
            PopupMessageBase.PopupInfo popupInfo = new PopupMessageBase.PopupInfo(
            LocIDs.None, null,
            LocIDs.None, LocIDs.None,
            PopupWindowContainer.PopupIDs.RateUs,
           null, null,
            null);
         
            PopupWindowUI.instance.PopupOrQueue(popupInfo);
        }
        else if (SaveData.RateMeLater())
        {
            // After a "later" request, the popup waits. With a stored value of 10 and a
            // rateMeLaterCount of 5, it is queued once games played reaches 15.
            int total = SaveData.GetRateMeLaterValue() + DesignManager.Instance.rateMeLaterCount;

            if (SaveData.GetGamesPlayed() >= total)
            {
                PopupMessageBase.PopupInfo popupInfo = new PopupMessageBase.PopupInfo(
                LocIDs.None, null,
                LocIDs.None, LocIDs.None,
                PopupWindowContainer.PopupIDs.RateUs,
               null, null,
                null);
                PopupWindowUI.instance.PopupOrQueue(popupInfo);
            }
        }
    }

    public void CheckForAchievementAlert()
    {
        // The alert is hidden first, so it stays hidden while achievements are not yet
        // initialised.
        achievementAlert.SetActive(false);

        if (!AchievementManager.IsInitialised)
            return;

        if (AchievementManager.AchievementReadyForUnlock())
        {
            achievementAlert.SetActive(true);
        }
    }

    public void OpenStore()
    {
        // From the game over state, the store replaces the end-of-round panel; otherwise it
        // replaces the main menu. The Distance panel is hidden either way.
        if(GameManager.IsCurrentGameState(GameState.GameOver))
        {
            PanelManager.Instance.SwitchToScreen(PanelID.EOR, PanelID.Store);
        }
        else
            PanelManager.Instance.SwitchToScreen(PanelID.MainMenu, PanelID.Store);

        PanelManager.Instance.DisableScreen(PanelID.Distance);
    }

    public void OpenAchievements()
    {
        if (GameManager.IsCurrentGameState(GameState.GameOver))
        {
            PanelManager.Instance.SwitchToScreen(PanelID.EOR, PanelID.Achievements);
        }
        else
            PanelManager.Instance.SwitchToScreen(PanelID.MainMenu, PanelID.Achievements);
        
        PanelManager.Instance.SwitchToScreen(PanelID.MainMenu, PanelID.Achievements);
        PanelManager.Instance.DisableScreen(PanelID.Distance);
    }

    public void DebugClearData()
    {
        // Wipes saved data, then reloads it so the in-memory state matches the empty save.
        SaveData.ClearAllData();

        DataManager.Instance.LoadSaveData();
    }

    public void SetOfflineCoinsText(string _text)
    {
        offlineCoinsText.text = _text;
    }

    public void ShowRateMe()
    {
    }

    void Update()
    {
        // In Unity, the Android back button arrives as Escape. A quit prompt appears only when
        // none of these panels are open and no AndroidBack handler is active.
        if (Input.GetKeyDown(KeyCode.Escape) 
            && !PanelManager.Instance.IsScreenEnabled(PanelID.Popups)
            && !PanelManager.Instance.IsScreenEnabled(PanelID.Settings)
            && !PanelManager.Instance.IsScreenEnabled(PanelID.Duels)
            && !PanelManager.Instance.IsScreenEnabled(PanelID.OfflineCoins)
            && AndroidBack.ActiveBackButtons == 0)
        {
            // The Loading panel is hidden first. If popups are already queued, nothing more is
            // added.
            PanelManager.Instance.DisableScreen(PanelID.Loading);

            if(PopupWindowUI.instance.PopupQueue.Count > 0)
                return;

            // Builds a YesNo popup with Application.Quit passed as one of its callbacks.
            PopupMessageBase.PopupInfo popupInfo = new PopupMessageBase.PopupInfo(
               LocIDs.Generic_Quit, null,
               LocIDs.Popup_Quit , LocIDs.Confirm_Ok,
               PopupWindowContainer.PopupIDs.YesNo,
              null, Application.Quit,
               null);

            PopupWindowUI.instance.PopupOrQueue(popupInfo);
        }
    }

    public void BuySubscripton()
    {
        // Does nothing while a subscription is active; otherwise it plays a sound and queues the
        // subscription popup.
        if(GameManager.IsSubscriptionActive)
        {
            return;
        }

        PopupMessageBase.PopupInfo popupInfo = new PopupMessageBase.PopupInfo(
            LocIDs.None, null,
            LocIDs.None, LocIDs.None,
            PopupWindowContainer.PopupIDs.Subscription,
           null, null,
            null);

        AudioController.Play("UI_FPP");
        PopupWindowUI.instance.PopupOrQueue(popupInfo);
    }
}
