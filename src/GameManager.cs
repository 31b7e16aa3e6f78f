/*
 * Runs the game's round lifecycle from a single MonoBehaviour. Start puts the game in the menu
 * state. StartGame resets round data and spawns the level. GameOver saves the score, works out the
 * round's coin reward and, after a delay, GameOverFinished shows the end-of-round screen.
 * CollectCoins or OpenMenuFromJackpot then start OpenMenuAfterEOR, which goes back to the main
 * menu or the duels screen and clears the round through ResetInGameData. Game state, ad timing and
 * characters unlocked this run are static, so they can be read without an instance. Coins, offline
 * earnings and upgrade costs are BigInteger values scaled by floats through
 * MultiplierBigIntByFloat.
 */
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using Keiwando.BigInteger;
using MoreMountains.NiceVibrations;
using UnityEngine;
using UnityEngine.Analytics;

public class GameManager : MonoBehaviour {

    //Statics
    public static GameManager           Instance                        = null;

    public static float                 SCREEN_WIDTH;
    public static float                 SCREEN_HEIGHT;
    /// <summary>
    /// Kept alongside watchingAd; OnApplicationPause reads watchingAd together with
    /// lastWatchAdEndTime.
    /// </summary>
    public static bool                  adWaiting                       = false;
    /// <summary>
    /// When true and lastWatchAdEndTime is less than 90 seconds before Time.time, resuming the app
    /// does not grant offline coins.
    /// </summary>
    public static bool                  watchingAd                      = false;
    /// <summary>
    /// Kept as a static running balance next to the BigInteger round values.
    /// </summary>
    public static long                  currentCoins                    = 0;

    public static GameState             currentGameState;
    public static GameState             previousState;

    /// <summary>
    /// Cleared by ResetRoundData at round start and set once CollectCoins has paid out the round's
    /// coins.
    /// </summary>
    public static bool                  awaitingAdPlay                  = false;
    /// <summary>
    /// Compared against Time.time, so it is in seconds since the app started, not wall-clock time.
    /// </summary>
    public static float                 lastWatchAdEndTime              = 0f;

    /// <summary>
    /// Starts as default(DateTime), the minimum date, so the first CheckForAd always passes the
    /// cooldown test.
    /// </summary>
    public static System.DateTime       previousAdWatchTime;

    /// <summary>
    /// Raised with no arguments at the end of GameOverFinished, after the end-of-round screen and
    /// menu data are set up.
    /// </summary>
    public static System.Action         GameOverEvent;

    /// <summary>
    /// Filled through AddCharacterThisRun during a run, cleared in ResetRoundData and read by
    /// CheckForCharacterUnlocks to queue one popup per entry.
    /// </summary>
    public static List<string>          charactersUnlockedThisRun = new List<string>();

    public static bool                  iOS11Device                     = false;

    public static bool                  hapticsOff                      = false;

    [Header("Highscore Prefab")]
    [SerializeField] GameObject         highscorePrefab;
    /// <summary>
    /// The marker placed at the saved highscore distance when a round starts; removed once the
    /// player reaches that score.
    /// </summary>
    GameObject                          currentHighscoreMarker;
    [SerializeField] GameObject         deathPrefab;
    /// <summary>
    /// Survives from one game over to the next round's StartGame, which destroys it.
    /// </summary>
    [HideInInspector] public GameObject currentDeathMarker;

    /// <summary>
    /// Both values are overwritten from remote settings in UpdateRemoteVariables, with 1 as the
    /// fallback for each.
    /// </summary>
    public static bool                  eventsActive = true;
    public static int                   eventsVersion = 1;

    /// <summary>
    /// Seconds spent in the InGame and MiniBoss states, saved at game over and reloaded at the next
    /// StartGame, so it adds up across rounds.
    /// </summary>
    public static float                 gamePlayTimer = 0;

    //Game Data

    //Private
    [HideInInspector] public bool       gameDataReset;
    /// <summary>
    /// Only changed through the CurrentScore property, SetScore and AddScore; it also sets the z
    /// position of the death marker.
    /// </summary>
    private int                         currentScore;
    private int                         powerupsThisRound;
    private int                         distanceThisRound;
    private int                         previousMilestoneValue;
    /// <summary>
    /// Coins picked up during the round; only sent to analytics, while the payout uses
    /// CoinsEarnedThisRound.
    /// </summary>
    private BigInteger                  coinsThisRound          = 0;

    /// <summary>
    /// Set in GameOver when the score beats the saved highscore and read by SpawnDeathMarker to
    /// pick the highscore prefab.
    /// </summary>
    private bool                        newHighscoreThisRound;

    //Public
    public int CurrentScore
    {
        get { return currentScore; }
        private set { currentScore = value; }
    }
    public BigInteger CoinsThisRound => coinsThisRound;
    public int DistanceThisRound => distanceThisRound;

    /// <summary>
    /// Filled by CalculateCoinsEarned in GameOver and paid out once or tripled in CollectCoins.
    /// </summary>
    public BigInteger CoinsEarnedThisRound { get; set; }

    /// <summary>
    /// Set to 2 or 1 by CheckForSubscription; CalculateCoinsEarned raises any value below 1 to 1,
    /// so it is 1 before the first check.
    /// </summary>
    private int subscriptonMultipier;
    /// <summary>
    /// Set to 1.25 or 1 by CheckForSubscription; UpdateOfflineCoins raises values below 1 to 1.
    /// </summary>
    private float subscriptonMultipierOfflineCoins;

    /// <summary>
    /// Each read runs CheckIfSubscriptionActive, which saves the result and may queue a popup, so
    /// reading it has side effects.
    /// </summary>
    public static bool IsSubscriptionActive => CheckIfSubscriptionActive();
    /// <summary>
    /// Holds the last known subscription state; CheckIfSubscriptionActive compares against it to
    /// spot a cancellation, then overwrites it.
    /// </summary>
    public static bool SubscriptionActiveOnStart { get; set; } = false;

    #region CurrencyData
    /*
     * In order to generate a list of x many coins for checkpoints, follow the following formula:
     * x(n) = MaxCoins for Checkpoint
     * c = Value of Base Coins
     * p = percentageChange
     * 
     * x(n) = x(n - 1) + p * x(n - 1)
     * 
     * Find C so that x(900) = 7
     * Use this C Value to make adjustments 
     */
    [Header("Currency UI Adjustments")]
    [SerializeField] private string[]   currencyDivisions;

    [Header("Currency Price Increase Data")]
    private float                       baseCoinsPerCheckpoint = 200f;
    /// <summary>
    /// With baseCoinsPerCheckpoint at 200 and this at 400, milestone 0 gives a coin multiplier of 2
    /// in CalculateCurrentMultiplier.
    /// </summary>
    [SerializeField] private float      maxCoinsPerCheckpoint = 400f;
    /// <summary>
    /// Growth per milestone for the coin multiplier; with 0.2, each milestone multiplies coins per
    /// checkpoint by 1.2.
    /// </summary>
    [Range(0.1f, 0.9f)]
    [SerializeField] private float      percentageIncreaseOnCoins = 0.2f;

    [Header("Upgrade Cost Increase Data")]
    [SerializeField] private float      baseDamageUpgradeCost = 100f;
    [SerializeField] private float      baseLengthUpgradeCost = 125f;
    [SerializeField] private float       baseLifeUpgradeCost = 150f;
    [SerializeField] private float       baseCriticalUpgradeCost = 200f;
    /// <summary>
    /// Growth per upgrade level in GetUpgradeCost; 0.25 adds a quarter of the previous cost at each
    /// level.
    /// </summary>
    [Range(0.1f, 0.9f)]
    [SerializeField] private float      percentageIncreaseOnUpgrades = .25f;

    /// <summary>
    /// Filled in Start from the float inspector costs cast to int, so any fraction in those fields
    /// is dropped.
    /// </summary>
    private BigInteger bigBaseDamageUpgradeCost = 100;
    private BigInteger bigBaseLengthUpgradeCost = 125;
    private BigInteger bigBaseLifeUpgradeCost = 150;
    private BigInteger bigBaseCriticalUpgradeCost = 200;

    [Header("Coins While Offline")]
    [SerializeField] long maxOfflineMinutes = 720; // 12 * 60 == 720;
    [HideInInspector] public float currentCurrencyMultiplier = 1; //1 is the base amount. Will grow over time

    /// <summary>
    /// Seconds that GameOver waits before GameOverFinished shows the end-of-round screen.
    /// </summary>
    [Header("Delay Until EOR")]
    [SerializeField] private float timeUntilEOR = 1;

    /// <summary>
    /// Seconds between interstitial ads, overwritten from remote settings with 90 as the fallback.
    /// </summary>
    [HideInInspector] public float adCooldown = 90;

    private BigInteger damageStartCost = 0;
    private BigInteger lengthStartCost = 0;
    private BigInteger lifeStartCost = 0;
    private BigInteger criticalStartCost = 0;
    #endregion

    /// <summary>
    /// True until the first mouse or touch press is recorded; loaded from the "FirstTouch"
    /// PlayerPrefs key in Start.
    /// </summary>
    bool isFirstInteraction;

    //------------------------------
    //
    //  Base
    //
    //------------------------------

	void Awake()
    {
        // Only the first instance becomes Instance, but every instance still runs the rest of
        // Awake.
        if (Instance == null)
            Instance = this;
        // Init vibrations
        MMVibrationManager.iOSInitializeHaptics();

        //Init remote settings
        RemoteSettingsHandler.UpdateRemoteVariables += UpdateRemoteVariables;

        AchievementManager.Init();

        SCREEN_WIDTH = Screen.width;
        SCREEN_HEIGHT = Screen.height;

        //Low end device check
        if (LowEndDevice.IsLowEnd())
        {
            //Set resolution to 80% (high enough to not look blurry)
            float resolution = 0.8f;
            LowEndDevice.SetResolution(resolution);
            Application.targetFrameRate = 30;
        }
        else
            Application.targetFrameRate = 60;
    }

    /// <summary>
    /// Runs after every Awake, so other managers' instances can be used here; the big upgrade costs
    /// are set from the inspector floats before any GetUpgradeCost call.
    /// </summary>
    void Start()
    {
        CheckForIOS11();

        SetGameState(GameState.Menu);
        
        //Set the environment to the current starting enviroment
        ChangeFogColour(DesignManager.Instance.startingEnvironment);

        //Set the big integer values
        bigBaseDamageUpgradeCost = (int)baseDamageUpgradeCost;
        bigBaseLengthUpgradeCost = (int)baseLengthUpgradeCost;
        bigBaseLifeUpgradeCost = (int)baseLifeUpgradeCost;
        bigBaseCriticalUpgradeCost = (int)baseCriticalUpgradeCost;

        isFirstInteraction = PlayerPrefs.GetInt("FirstTouch", 0) == 0;

        AudioController.SetGlobalVolume(SaveData.IsGameMuted() ? 0 : 1);

        hapticsOff = SaveData.AreHapticsOff();        

        CalculateCurrentMultiplier();

        BigInteger bigCoins = GetCoinsPerMinuteOffline();
        UIManager.UI_MainMenu.SetOfflineCoinsText(GetCurrencyForUI(bigCoins) + "/min");

        UIManager.UI_Store.RemoveRentedItems();
        SubscriptionActiveOnStart = SaveData.IsSubscriptionActive();
        Debug.Log("Sub Active: " + SubscriptionActiveOnStart);

        Invoke(nameof(LateStart), .1f);

        CheckForSubscription();
    }

    //Delays width check
    void LateStart()
    {
        // Reads the screen size again 0.1 seconds after Start, since the values taken in Awake can
        // differ from the final ones.
        SCREEN_WIDTH = Screen.width;
        SCREEN_HEIGHT = Screen.height;
    }

    /// <summary>
    /// Each ternary reads IsSubscriptionActive, so the subscription check runs twice; the second
    /// call sees SubscriptionActiveOnStart already updated and cannot queue a second cancellation
    /// popup.
    /// </summary>
    public void CheckForSubscription()
    {
        subscriptonMultipier = IsSubscriptionActive ? 2 : 1;
        subscriptonMultipierOfflineCoins = IsSubscriptionActive ? 1.25f : 1f;
    }

    /// <summary>
    /// Subscribed in Awake to RemoteSettingsHandler.UpdateRemoteVariables; the fallbacks keep the
    /// inspector defaults when a key is missing.
    /// </summary>
    void UpdateRemoteVariables()
    {
        adCooldown = RemoteSettingsHandler.GetFloat(RemoteSettingsHandler.AdCooldown, 90f);

        eventsActive = RemoteSettingsHandler.GetInt(RemoteSettingsHandler.EventsKillswitch, 1) == 1;
        eventsVersion = RemoteSettingsHandler.GetInt(RemoteSettingsHandler.EventsVersion, 1);
    }

    /// <summary>
    /// Interaction and debug keys are checked every frame in all states; the play timer only
    /// advances in the two gameplay states.
    /// </summary>
    void Update()
    {
        CheckForInteraction();

        DebugKeys();

        if (IsCurrentGameState(GameState.InGame, GameState.MiniBoss))
            gamePlayTimer += Time.deltaTime;
    }

    //------------------------------
    //
    //  Game States
    //
    //------------------------------
    public void SetGameState(GameState _state)
    {
        // previousState always takes the old value, even when the new state is the same, so
        // repeated calls make both equal.
        previousState = currentGameState;
        currentGameState = _state;
    }

    /// <summary>
    /// Checks for a single state; the params overload below checks several.
    /// </summary>
    public static bool IsCurrentGameState(GameState _state)
    {
        return _state == GameManager.currentGameState;
    }

    /// <summary>
    /// Returns true on the first match; an empty array returns false.
    /// </summary>
    public static bool IsCurrentGameState(params GameState[] _states)
    {
        int len = _states.Length;
        for (int i = 0; i < len; i++)
        {
            if (_states[i] == currentGameState)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Starts a normal round; minigame flags are cleared first so the checks below treat this as a
    /// normal round.
    /// </summary>
    public void StartGame()
    {
        //reset the minigame after each restart
        //Minigames are not started through startgame
        MinigameManager.minigameActive = false;
        MinigameManager.currentMinigameData = null;
        MinigameManager.currentMinigame = MinigameType.Normal;

        DesignManager.Instance.SetChestTimer();

        // At milestone 0 the multiplier is reset to 1 and saved; at later milestones the saved
        // multiplier is used as it stands.
        if (SaveData.GetCurrentMilestone() == 0)
        {
            currentCurrencyMultiplier = 1;
            SaveData.SetCurrentCoinsMultiplier(currentCurrencyMultiplier);
        }
        else
            currentCurrencyMultiplier = SaveData.GetCurrentCoinMultiplier();

        //Get gameplay timer
        gamePlayTimer = SaveData.GetGameplayTimer();

        // Resets round totals before the player body is loaded and the state becomes InGame, so
        // nothing from the last round is counted.
        ResetRoundData();

        Player.Instance.LoadBody(SaveData.GetCurrentCharacterString());

        Player.Instance.ResetPlayer(false);

        SetGameState(GameState.InGame);

        //Turn off things on the menu (this happens on play not pause)
        UI3DBackground.Instance.ToggleVisibility(false);        
        RemoveHighscoreMarker();

        //Spawn 1 checkpoint at start of level
        CheckpointManager.Instance.ClearCheckpoints();

        // The first checkpoint target comes from the milestone data when that milestone exists,
        // otherwise from the saved milestone value.
        if (!MinigameManager.minigameActive)
        {
            CheckpointManager.Instance.AddCheckpoint(DataManager.MilestoneAvailable(SaveData.GetCurrentMilestone()) ? DataManager.GetMilestoneData(SaveData.GetCurrentMilestone()).milestoneTarget : SaveData.GetCurrentMilestoneValue());
            SpawnHighscoreMarker();
        }

        //Remove the previous death marker
        if (currentDeathMarker != null)
        {
            Destroy(currentDeathMarker.gameObject);
            currentDeathMarker = null;
        }

        // The saved difficulty is stored as an int and cast back to the kit difficulty enum before
        // any kits spawn.
        DesignManager.Instance.globalKitDifficulty = (ObsKitDifficulty)SaveData.GetCurrentKitDifficulty();

        EnvKitSpawner.Instance.SpawnInitialKits();
        ObsKitSpawner.Instance.SpawnInitialKits();
        
        //Set score to 0
        SetScore(0);
        
        CameraRig.Instance.ResetCamera();

        // Sets the fog colour at once from the current environment's tint, with no lerp.
        RenderSettings.fogColor = DesignManager.tintColours[EnvKitSpawner.Instance.currentEnvironmentType].fogTintColour;

        if (EnvPFXManager.Instance)
            EnvPFXManager.Instance.InitEnvParticles();

        //We have to close the upgrade menu after setting game state to menu otherwise upgrades will be enable and in the user will be able to upgrade between rounds

        //So instead we need to change it after eor to Game state as we need to set visibility for the store's features
        UIManager.UI_Upgrades.ToggleUpgradeMenu(false);

        UIManager.UI_Distance.BeginGame(MinigameType.Normal);

        MinibossManager.Instance.ResetValues();

        // Allows ResetInGameData to run again at the end of this round.
        gameDataReset = false;

        //FTUE only once
        if (!SaveData.ISFTUEComplete())
            Invoke(nameof(PlayFTUE), 0.5f);        
    }

    /// <summary>
    /// Ends the round once; the state check makes repeat calls from more than one killer do
    /// nothing.
    /// </summary>
    public void GameOver(Enemy _killer)
    {
        // The state changes to GameOver right after this, so the guard stops everything below from
        // running twice.
        if (IsCurrentGameState(GameState.GameOver))
            return;

        SetGameState(GameState.GameOver);

        SaveData.SetGameplayTimer(gamePlayTimer);

        Player.Instance.RemoveBody();
       
        EnemyManager.Instance.RemoveEnemiesForBoss();

        int currentHighscore = SaveData.GetHighscore();
        // Reaching the highscore exactly is enough to remove the marker, while saving a new
        // highscore needs a strictly greater score outside a minigame.
        if (CurrentScore >= currentHighscore)
            RemoveHighscoreMarker();

        //New highscore!
        if (CurrentScore > currentHighscore && !MinigameManager.minigameActive)
        {
            SaveData.SetHighscore(CurrentScore);
            LeaderboardsManager.instance.PostScore(CurrentScore);
            newHighscoreThisRound = true;

            // Achieve new score
            AchievementManager.RegisterAchievement(AchievementType.AchieveScore, CurrentScore, 0);
        }

        // The multiplier is recalculated before CalculateCoinsEarned uses it, so the reward
        // matches the current milestone.
        CalculateCurrentMultiplier();

        CoinsEarnedThisRound = CalculateCoinsEarned();

        // Runs after newHighscoreThisRound is set, so a record round gets the highscore prefab as
        // its death marker.
        SpawnDeathMarker();

        SendAnalytics(_killer);

        //Disable the HUD distance meters
        PanelManager.Instance.DisableScreen(PanelID.HUD);

        CameraRig.Instance.GoToDeathPos();

        UIManager.UI_Store.RemoveRentedItems();
        UIManager.UI_Store.CheckForSubscriptions();

        // Waits timeUntilEOR seconds, 1 by default, so the camera can move to the death position
        // before the end-of-round screen.
        Invoke(nameof(GameOverFinished), timeUntilEOR);
    }

    /// <summary>
    /// Shows the end-of-round screen and updates saved counters; the return to the menu waits for
    /// CollectCoins or OpenMenuFromJackpot.
    /// </summary>
    public void GameOverFinished()
    {
        // The jackpot counter goes up by one each round and stops at timeUntilJackpot; with a
        // limit of 5, a saved 5 stays at 5.
        float currentJackpot = SaveData.GetCurrentJackpot();
        currentJackpot++;
        if (currentJackpot >= DesignManager.Instance.timeUntilJackpot)
        {
            currentJackpot = DesignManager.Instance.timeUntilJackpot;
        }
        SaveData.SetCurrentJackpot(currentJackpot);

        ShowDoubleCoins();

        // Called with _switchState false, so this only restores the upgrade menu, removes the
        // body, starts ClearGC and saves achievements; the screen and state stay on EOR.
        ReturnToMenu(PanelID.EOR, false);
        
        int gamesPlayed = SaveData.GetGamesPlayed();
        SaveData.SetGamesPlayed(gamesPlayed + 1);
        
        MinibossManager.Instance.ResetValues();

        StopCoroutine("ChangeFogColour");

        AchievementManager.Save();

        AudioController.SetCategoryVolume("Music", 0f);

        // Subscribers run last, after the menu data and saved counters are updated.
        if (GameOverEvent != null)
            GameOverEvent();
    }

    /// <summary>
    /// Goes back to duels only when the duel is waiting for a score.
    /// </summary>
    public void OpenMenuFromJackpot()
    {
        // this is mainly for the duels this time 
        bool backToDuels = DuelsManager.startState == DuelsManager.StartStates.SubmitScore;

        StartCoroutine(OpenMenuAfterEOR(true, backToDuels));
    }

    /// <summary>
    /// Leaves the end-of-round screen; the collect effect plays first, then a half-second pause
    /// unless the jackpot path already waited.
    /// </summary>
    IEnumerator OpenMenuAfterEOR(bool _fromJackpot = false, bool _backToDuels = false)
    {
        UIManager.UI_EOR.PlayCollectPFX();
        if (!_fromJackpot)
        {
            yield return new WaitForSeconds(0.5f);
        }
        CheckForAd();
        // A duel is sent the value its minigame is judged on: score for normal runs, waves passed
        // for boss battles and distance for horde.
        if (_backToDuels)
        {
            if (DuelsManager.startState == DuelsManager.StartStates.SubmitScore)
            {
                switch (MinigameManager.currentMinigame)
                {
                    case MinigameType.Normal:
                        DuelsManager.GameHasFinished(CurrentScore);
                        break;
                    case MinigameType.BossBattle:
                        DuelsManager.GameHasFinished(MinibossManager.wavesPassed);
                        break;
                    case MinigameType.Horde:
                        DuelsManager.GameHasFinished(distanceThisRound);
                        break;
                }
                PanelManager.Instance.SwitchToScreen(PanelID.EOR, PanelID.Duels);
            }
        }
        else
        {
            PanelManager.Instance.SwitchToScreen(PanelID.EOR, PanelID.MainMenu);
        }
        // The state becomes Menu only after the ad check and panel switch, and before the
        // milestone update and in-game reset.
        SetGameState(GameState.Menu);

        UIManager.UI_Upgrades.ToggleUpgradeMenu(true);

        UI3DBackground.Instance.ToggleVisibility(true);

        UpdateMilestone();

        // Skipped when it already ran this round, because of the gameDataReset flag.
        ResetInGameData();

        //Check if any new characters unlock
        bool characterUnlocked = CheckForCharacterUnlocks();

        // The first-purchase offer is only told the round ended when no character popup was
        // queued.
        if (!characterUnlocked)
            FirstPurchasePackage.instance.RoundEnd();

        if (MinigameManager.minigameActive)
            MinigameManager.Instance.FinishMinigame();

        //Check upgrades FTUE
        ShowUpgradesFTUEIfNeccessary();

        // The update notification is only checked when the remote "Halloween" flag is on.
        if (RemoteSettingsHandler.GetBool("Halloween", false))
            CheckForUpdateNotification();
    }

    /// <summary>
    /// Shows the upgrades tutorial once, only when an upgrade is affordable and neither the offline
    /// coins panel nor a popup is open.
    /// </summary>
    public void ShowUpgradesFTUEIfNeccessary()
    {
        if (SaveData.ISUpgradesFTUEComplete())
            return;

        if (Player.Instance.upgradeSystem != null && UIManager.UI_Upgrades.CheckIfAnythingAffordable(CurrencyCheckType.Normal) && !PanelManager.Instance.panels[(int)PanelID.OfflineCoins].gameObject.activeSelf && !PanelManager.Instance.panels[(int)PanelID.Popups].gameObject.activeSelf
            && !SaveData.ISUpgradesFTUEComplete())
            UIManager.UI_FTUE.DisplayUpgradesFTUE();
    }

    void CheckForUpdateNotification()
    {
        // check if the notification seen already or not
        if (SaveData.GetUpdateSeen())
            return;
        // check if another screen is open, we dont want to interupt with the notification, so we just ignore it for that time, it will be shown on next game or scene load
        if (PanelManager.Instance.panels[(int)PanelID.Duels].gameObject.activeSelf)
            return;
        if (PanelManager.Instance.panels[(int)PanelID.Popups].gameObject.activeSelf)
            return;


        // The popup uses only the Update popup type, with no text IDs or callbacks.
        var updateInfo = new PopupMessageBase.PopupInfo(LocIDs.None, null, LocIDs.None, LocIDs.None,
        PopupWindowContainer.PopupIDs.Update, null, null, null);

        PopupWindowUI.instance.PopupOrQueue(updateInfo);

        // save as a seen notification
        SaveData.SetUpdateSeen();
    }

    //Coins earned are multiplied by 3 and before re-opening the menu
    void ShowDoubleCoins()
    {
        // Swaps the HUD for the end-of-round panel; the tripling happens in CollectCoins.
        PanelManager.Instance.SwitchToScreen(PanelID.HUD, PanelID.EOR);
    }
    /// <summary>
    /// Pays out the round's coins, three times the amount when _double is true; for example, 40
    /// earned coins become 120.
    /// </summary>
    public void CollectCoins(bool _double)
    {
        if (_double)
            CurrencyManager.AddCurrency(CoinsEarnedThisRound * 3);
        else
            CurrencyManager.AddCurrency(CoinsEarnedThisRound);

        // The duel branch is chosen by the duel's start state at collection time.
        bool backToDuels = DuelsManager.startState == DuelsManager.StartStates.SubmitScore;

        StartCoroutine(OpenMenuAfterEOR(false, backToDuels));

        // Set after the coroutine starts; the coroutine's half-second wait means the flag is
        // already true before the menu opens.
        awaitingAdPlay = true;
    }

    /// <summary>
    /// Clears enemies, kits, powerups, boss data and particles once per round; both ReturnToMenu
    /// and OpenMenuAfterEOR call it.
    /// </summary>
    void ResetInGameData()
    {
        // StartGame clears this flag, so a second call in the same round returns here.
        if (gameDataReset)
            return;
        gameDataReset = true;
        //Data
        EnemyManager.Instance.ClearAllEnemies();

        //UI
        UIManager.UI_HUD.DeleteIndicatorUI();

        //Kits
        EnvKitSpawner.Instance.EORReset();
        ObsKitSpawner.Instance.EORReset();

        //Design system
        DesignManager.Instance.ResetDesign();

        //Powerups
        PowerupManager.Instance.EORReset();

        //Miniboss
        Player.Instance.calledForMiniboss = false;        
        MinibossManager.Instance.PlayerDied();

        if (EnvPFXManager.Instance)
            EnvPFXManager.Instance.StopEnvParticles();
    }

    //Return to the main menu
    public void ReturnToMenu(PanelID _fromScreen, bool _switchState = true)
    {
        // From the pause screen the highscore is saved directly, since GameOver does not run in
        // that case.
        if (_fromScreen == PanelID.Pause)
        {
            //New highscore!
            if (CurrentScore > SaveData.GetHighscore())
            {
                SaveData.SetHighscore(CurrentScore);
                LeaderboardsManager.instance.PostScore(CurrentScore);
            }
        }

        // With _switchState false only the upgrade menu, body removal, ClearGC and achievement
        // save below run.
        if (_switchState)
        {
            // Goes back to duels when a duel is waiting for a score, otherwise to the main menu.
            if (DuelsManager.startState == DuelsManager.StartStates.SubmitScore)
                PanelManager.Instance.SwitchToScreen(_fromScreen, PanelID.Duels);
            else
                PanelManager.Instance.SwitchToScreen(_fromScreen, PanelID.MainMenu);

            UI3DBackground.Instance.ToggleVisibility(true);

            ResetInGameData();

            //Show ad
            CheckForAd();

            SetGameState(GameState.Menu);
        }

        // Reopens the upgrade menu on its first tab, whichever screen the call came from.
        UIManager.UI_Upgrades.ToggleUpgradeMenu(true);
        UIManager.UI_Upgrades.SetTabActive(0);

        //We can remove body from gameover too so lets not place it before gameover
        Player.Instance.RemoveBody();

        //Clear GC
        StartCoroutine(ClearGC());

        AchievementManager.Save();
    }

    /// <summary>
    /// Forces a garbage collection at the end of each of eight frames, spreading the cost over
    /// several frames.
    /// </summary>
    public IEnumerator ClearGC()
    {
        for (int i = 0; i < 8; i++)
        {
            System.GC.Collect();
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Recalculates the coin multiplier and sends the milestone index, each upgrade counter and
    /// total play time as one analytics event.
    /// </summary>
    public void UpdateMilestone()
    {
        CalculateCurrentMultiplier();

        //Analytics
        UpgradeSystem u = Player.Instance.upgradeSystem;
        // Read after CalculateCurrentMultiplier, which uses the same saved milestone value.
        int milestoneIndex = SaveData.GetCurrentMilestone();
        var dictionary = new Dictionary<string, object>
        {
            {"Checkpoint Number", milestoneIndex },
            {"Damage Upgrade", u.DamageCounter },
            {"Length Upgrade", u.BatteryLengthCounter },
            {"Life Upgrade", u.BatteryLifeCounter },
            {"Critical Upgrade", u.CriticalCounter },
            {"Time Played", gamePlayTimer },
        };
        AnalyticsManager.PayloadCustomEvent ("Checkpoint Reached", dictionary);
    }

    /// <summary>
    /// Queues one free-character popup for each character unlocked this run and returns whether any
    /// were queued.
    /// </summary>
    bool CheckForCharacterUnlocks()
    {
        // The count is taken once, so the loop queues that many popups even if the list changes
        // during the loop.
        int count = charactersUnlockedThisRun.Count;
        for (int i = 0; i < count; i++)
        {
            // If the list is empty during the loop, the method returns false straight away.
            if (charactersUnlockedThisRun.Count == 0)
                return false;

            // The popup's callbacks are EquipNewCharacter and CheckForMultipleCharacters, so it
            // can chain into the next unlocked character.
            var charPopup = new PopupMessageBase.PopupInfo(LocIDs.None, null, LocIDs.None, LocIDs.None,
           PopupWindowContainer.PopupIDs.FreeCharacter, null, EquipNewCharacter, CheckForMultipleCharacters);

            PopupWindowUI.instance.PopupOrQueue(charPopup);
        }

        if (count > 0)
            return true;

        return false;
    }

    /// <summary>
    /// Sets up the next free character when unlocked ones remain, and hands back to the main menu's
    /// popup handling once the popup queue is empty.
    /// </summary>
    void CheckForMultipleCharacters()
    {
        //Show popup again if there are more items in queue
        if (charactersUnlockedThisRun.Count > 0)
            FreeCharacterPopup.Instance.InitCharacter();

        if(PopupWindowUI.instance.PopupQueue.Count <= 0)
            UIManager.UI_MainMenu.HandleMenuPopups();
    }

    /// <summary>
    /// Selects the character shown in the free-character popup, then goes on with any remaining
    /// unlocks.
    /// </summary>
    public void EquipNewCharacter()
    {
        UI_Store.SelectCharacter(FreeCharacterPopup.Instance.currentCharacterString);
        CheckForMultipleCharacters();
    }
    #region Ad
    //Try stuff a new ad in
    public void CheckForAd()
    {
        // Players with no-ads saved never get interstitials.
        if (SaveData.GetNoAds())
            return;

        // Shows an ad only when adCooldown seconds have passed since the last stamp; with the 90
        // second default, an ad stamped at 12:00:00 allows the next after 12:01:30.
        if (System.DateTime.Now > previousAdWatchTime.AddSeconds(adCooldown))
        {
            //Show ad interstitial
            AdManager.ShowIntersitialAd(ResetAdData, null);
        }
    }

    private void ShowAd()
    {
        //Ad Analytic data

        var dictionary = new Dictionary<string, object>
        {
            { "Reward_Type", "Triple Coins" }
        };
        AnalyticsManager.PayloadCustomEvent ("rewarded_ad", dictionary);

        // The first callback pays triple coins, the third pays normal coins and the second only
        // logs.
        AdManager.ShowVideoAd(() => { CollectCoins(true); }, () => { Debug.Log("Ad Failed"); }, () => { CollectCoins(false); });
    }

    /// <summary>
    /// Passed to the interstitial call so that previousAdWatchTime is set to the current time and
    /// the cooldown starts again.
    /// </summary>
    private void ResetAdData()
    {
        previousAdWatchTime = System.DateTime.Now;
    }

    #endregion

    //Current Round Functions

    //Run this function at the start of a round
    public void ResetRoundData()
    {
        // Called from StartGame before the body loads and the state changes.
        newHighscoreThisRound = false;
        coinsThisRound = 0;
        powerupsThisRound = 0;
        distanceThisRound = 0;

        charactersUnlockedThisRun.Clear();
        CoinsEarnedThisRound = 0;        
        awaitingAdPlay = false;

        // Stores the milestone at round start alongside the other round values.
        previousMilestoneValue = SaveData.GetCurrentMilestone();

        //Boss checkpoints stuff
        CheckpointManager.Instance.bossesFoughtThisCheckpoint = 0;
    }
    //Add score to the game manager
    public void AddScore(int _value)
    {
        //Add score multipled by the current multiplier
        int addedScore = _value * DesignManager.Instance.currentScoreMultiplier;

        // Achieve new score
        AchievementManager.RegisterAchievement(AchievementType.AchieveScore, 0, addedScore);

        //Add to score
        CurrentScore += addedScore;

        //Update score text
        UIManager.UI_HUD.UpdateScoreText();
    }

    /// <summary>
    /// Sets the score outright and refreshes both the HUD text and the distance indicators;
    /// AddScore only refreshes the HUD text.
    /// </summary>
    public void SetScore(int _value)
    {
        CurrentScore = _value;
        //Update score text
        UIManager.UI_HUD.UpdateScoreText();

        //Update score indicators only
        UIManager.UI_Distance.UpdateScoreValues();
    }

    //Set the distance this round incase of count by powerup
    public void SetDistanceThisRound(int _amount)
    {
        // Overwrites rather than adds; the distance is the main input to CalculateCoinsEarned.
        distanceThisRound = _amount;
    }

    //Add coins collected this round
    public void AddCoinsThisRound(BigInteger _amount)
    {
        // Only feeds the round's coin analytics, not the payout.
        coinsThisRound += _amount;
    }

    public void AddPowerupsThisRound(int _amount)
    {
        powerupsThisRound += _amount;
    }

    /// <summary>
    /// Places the marker at world z equal to the saved highscore, so score and forward distance use
    /// the same units.
    /// </summary>
    void SpawnHighscoreMarker()
    {
        // A highscore of 0 or less means no record yet, so no marker is placed.
        int highscore = SaveData.GetHighscore();

        //Don't spawn if no highscore
        if (highscore <= 0)
            return;

        //Spawn at X = 0, and Y = 0
        var markerGO = Instantiate(highscorePrefab);
        markerGO.transform.position = new Vector3(0, 0, highscore);
        currentHighscoreMarker = markerGO;
    }

    /// <summary>
    /// Safe to call when no marker exists; the field is cleared so a second call does nothing.
    /// </summary>
    public void RemoveHighscoreMarker()
    {
        if (currentHighscoreMarker != null)
        {
            Destroy(currentHighscoreMarker.gameObject);
            currentHighscoreMarker = null;
        }
    }

    /// <summary>
    /// Keeps only one death marker, replacing any earlier one.
    /// </summary>
    void SpawnDeathMarker()
    {
        if (currentDeathMarker != null)
        {
            Destroy(currentDeathMarker.gameObject);
            currentDeathMarker = null;
        }

        // A record round reuses the highscore prefab so the new record is marked where the player
        // died.
        var markerGO = Instantiate(newHighscoreThisRound ? highscorePrefab : deathPrefab);
        markerGO.transform.position = new Vector3(0, 0, CurrentScore);
        currentDeathMarker = markerGO;
    }

    /// <summary>
    /// Only adds to the list; a repeated id is added again and gets its own popup.
    /// </summary>
    public static void AddCharacterThisRun(string _id)
    {
        charactersUnlockedThisRun.Add(_id);
    }    

    #region Currency

    /// <summary>
    /// Works out the end-of-round reward from distance, the coin multiplier, difficulty and
    /// subscription.
    /// </summary>
    public BigInteger CalculateCoinsEarned()
    {
        //Higher difficulty = more coins multiplier
        int difficultyIndex = SaveData.GetCurrentDifficultyIndex() - 1;
        // Saved difficulty index 1 gives 0 and index 3 gives 10; any result of 1 or less becomes
        // 1, so index 2 gives 5.
        float difficultyMultiplier = difficultyIndex * 5;
        if (difficultyMultiplier <= 1)
            difficultyMultiplier = 1;

        BigInteger calculatedValue = 0;


        // In a minigame, only boss battles and horde give coins; other minigame types leave the
        // value at 0.
        if (MinigameManager.minigameActive)
        {
            switch (MinigameManager.currentMinigameData.minigameType)
            {
                case MinigameType.BossBattle:
                    //base owl value of battle's initial wave multiplied by the waves that were able to be completed in the battle, and percent of owl offset
                    int wavesCompleted = MinibossManager.wavesPassed;

                    // Boss reward is the base owl reward scaled by a design percentage, times
                    // waves passed; 1000 at 0.5 over 4 waves gives 2000.
                    BigInteger baseReward = Player.Instance.upgradeSystem.CalculateRewardForOwl();
                    BigInteger multipliedReward = MultiplierBigIntByFloat(baseReward, DesignManager.Instance.percentageOfOwlForBossMinigame);
                    calculatedValue = multipliedReward * wavesCompleted;
                    break;
                case MinigameType.Horde:
                    //Coins earned by checkpoint * difficulty * percent of coins offset
                    calculatedValue = MultiplierBigIntByFloat(distanceThisRound, currentCurrencyMultiplier);
                    // Horde uses the same formula as a normal run.
                    calculatedValue = MultiplierBigIntByFloat(calculatedValue, difficultyMultiplier);
                    break;
            }

        }
        else
        {
            // Normal run: 300 distance at a multiplier of 2 and difficulty 1 gives 600 before the
            // subscription step.
            calculatedValue = MultiplierBigIntByFloat(distanceThisRound, currentCurrencyMultiplier);
            calculatedValue = MultiplierBigIntByFloat(calculatedValue, difficultyMultiplier);

        }
        
        // A multiplier of 0 or less would wipe the reward, so it is raised to 1; this also covers
        // the case where CheckForSubscription has not run yet.
        if(subscriptonMultipier <= 1)
            subscriptonMultipier = 1;

        // An active subscription doubles the reward, so 600 becomes 1200.
        calculatedValue = MultiplierBigIntByFloat(calculatedValue, subscriptonMultipier);

        return calculatedValue;
    }

    /// <summary>
    /// Compounds maxCoinsPerCheckpoint once per milestone reached and divides by
    /// baseCoinsPerCheckpoint; the result is also saved.
    /// </summary>
    public void CalculateCurrentMultiplier()
    {
        float cashPerCheckpoint = maxCoinsPerCheckpoint;
        // At milestone 0 the loop does not run, so with the defaults the multiplier is 400 / 200 =
        // 2.
        int totalMilestoneIndex = SaveData.GetCurrentMilestone();

        //Calculate how many times to multiply by the percentage increase to get the new coin multiplier
        for (int i = 0; i < totalMilestoneIndex; i++)
        {
            // With defaults, milestone 2 goes 400, 480, 576, giving 576 / 200 = 2.88.
            float addedPercentage = cashPerCheckpoint * percentageIncreaseOnCoins;
            cashPerCheckpoint += addedPercentage;
        }


        //Set the new current multiplier to the amount of coins earn now
        currentCurrencyMultiplier = cashPerCheckpoint / baseCoinsPerCheckpoint;
        SaveData.SetCurrentCoinsMultiplier(currentCurrencyMultiplier);
    }

    /// <summary>
    /// Returns the cost of the next level for an upgrade type, given how many levels are already
    /// owned.
    /// </summary>
    public BigInteger GetUpgradeCost(int _upgradeAmount, AttributeType _type)
    {
        BigInteger amount = 0;

        // A level count of 0 or less counts as the first purchase, which costs half the base, e.g.
        // 100 damage becomes 50.
        bool firstPurchase = _upgradeAmount <= 0;

        switch (_type)
        {
            case AttributeType.Damage:
                amount = firstPurchase ? BigInteger.Divide(bigBaseDamageUpgradeCost, 2) : bigBaseDamageUpgradeCost;//bool ? if condition met : if condition not met
                break;
            case AttributeType.BatteryLength:
                amount = firstPurchase ? BigInteger.Divide(bigBaseLengthUpgradeCost, 2) : bigBaseLengthUpgradeCost;
                break;
            case AttributeType.BatteryLife:
                amount = firstPurchase ? BigInteger.Divide(bigBaseLifeUpgradeCost, 2) : bigBaseLifeUpgradeCost;
                break;
            case AttributeType.CriticalHit:
                amount = firstPurchase ? BigInteger.Divide(bigBaseCriticalUpgradeCost, 2) : bigBaseCriticalUpgradeCost;
                break;
        }

        // First purchases skip the growth loop.
        if (firstPurchase)
            return amount;

        BigInteger value = amount;

        // Applies the increase once for each level after the first; damage at level 3 goes 100,
        // 125, 156, since 31.25 is truncated to 31.
        for (int i = 1; i < _upgradeAmount; i++)
        {
            BigInteger added = MultiplierBigIntByFloat(value, percentageIncreaseOnUpgrades);
            BigInteger newValue = value + added;
            value = newValue;
        }

        return value;
    }
    #endregion
    
    /// <summary>
    /// Multiplies a BigInteger by a float using three decimal places of the float; for example 500
    /// by 1.25 gives 500 × 1250 / 1000 = 625.
    /// </summary>
    public static BigInteger MultiplierBigIntByFloat(BigInteger _lhs, float _rhs)
    {
        float normalizedValue = _rhs * 1000f;
        // The cast to int drops any fraction below a thousandth, and the division below truncates,
        // so results round down.
        BigInteger product = _lhs * (int)normalizedValue;
        return  BigInteger.Divide(product, 1000);
    }

    /// <summary>
    /// Starts a fog lerp toward the environment's tint colour without stopping any lerp already
    /// running.
    /// </summary>
    public void ChangeFogColour(EnvironmentType _type)
    {
        StartCoroutine(LerpFogColour(_type));
    }

    /// <summary>
    /// Moves the fog from its current colour to the target over three seconds of game time.
    /// </summary>
    IEnumerator LerpFogColour(EnvironmentType _type)
    {
        Color startColour = RenderSettings.fogColor;
        Color newColour = DesignManager.tintColours[_type].fogTintColour;

        //Take three seconds for fog to turn to the tint colour
        float countdown = 3;
        float timer = countdown;

        // The lerp factor goes from 0 toward 1 as timer drops from 3 to 0; the last frame, with
        // timer just below 0, can slightly pass 1 before Lerp clamps it.
        while (timer >= 0)
        {
            //Check if master has stop the loop
            if (IsCurrentGameState(GameState.GameOver, GameState.Menu))
                yield break;

            timer -= Time.deltaTime;
            //Lerp the fog colour
            RenderSettings.fogColor = Color.Lerp(startColour, newColour, (countdown - timer)/ countdown);

            yield return null;
        }
    }
    #region Analytics
    /// <summary>
    /// Sends three events, coins, powerups and death details, reusing one dictionary that is
    /// cleared between events.
    /// </summary>
    private void SendAnalytics(Enemy _killer)
    {
        var dictionary = new Dictionary<string, object>
        {
            { "Coins", coinsThisRound.ToString() }
        };
        AnalyticsManager.PayloadCustomEvent ("CoinsCollectedInRound", dictionary);
        dictionary.Clear();
        dictionary.Add("Powerups", powerupsThisRound);
        AnalyticsManager.PayloadCustomEvent ("PowerupsCollectedInRound", dictionary);
        dictionary.Clear();
        // Kit details are only added when the enemy spawned in a kit; the name loses the "(Clone)"
        // suffix Unity adds to copies.
        if (_killer.kitSpawnedIn)
        {
            dictionary.Add("Kit Name", _killer.kitSpawnedIn.name.Replace("(Clone)", string.Empty));
            dictionary.Add("Kit Difficulty", _killer.kitSpawnedIn.currentDifficulty);
        }
        dictionary.Add("Enemy", _killer.type);
        dictionary.Add("Score on Death", CurrentScore);
        AnalyticsManager.PayloadCustomEvent ("Game Over", dictionary);
    }

    /// <summary>
    /// Records the first-ever press once per install; the PlayerPrefs flag keeps it from firing
    /// again after a restart.
    /// </summary>
    void CheckForInteraction()
    {
        if (isFirstInteraction && Input.GetMouseButtonDown(0))
        {
            isFirstInteraction = false;
            AnalyticsEvent.FirstInteraction();
            PlayerPrefs.SetInt("FirstTouch", 1);
            PlayerPrefs.Save();
        }
    }
    #endregion

    /// <summary>
    /// Checked again after the half-second delay, in case the tutorial was finished meanwhile.
    /// </summary>
    void PlayFTUE()
    {
        if (SaveData.ISFTUEComplete())
            return;

        UIManager.UI_Upgrades.ToggleUpgradeMenu(false);
        UIManager.UI_FTUE.StartFTUE();
    }

    void CheckForIOS11()
    {
    }

    /// <summary>
    /// Holding F runs time at ten times normal speed, and releasing it sets the time scale back to
    /// 1.
    /// </summary>
    void DebugKeys()
    {
        if(Input.GetKeyDown(KeyCode.F))
        {
            Time.timeScale = 10;
        }
        if(Input.GetKeyUp(KeyCode.F))
        {
            Time.timeScale = 1;
        }
    }

    /// <summary>
    /// Offers offline coins on resume, after the tutorial, with upgrades loaded and no popup open.
    /// </summary>
    public void UpdateOfflineCoins()
    {
        //If the first time
        if (!SaveData.ISFTUEComplete())
            return;
        if (Player.Instance.upgradeSystem == null)
            return;

        //If it's the first time we open the game since new update - after that free char should be opened 12 hours from now
        if (PlayerPrefs.GetInt("FirstPlayPopup", 0) == 0)
        {
            // The first run after the flag appears only sets the flag, so that session gives no
            // offline coins.
            PlayerPrefs.SetInt("FirstPlayPopup", 1);
            return;
        }

        if (PanelManager.Instance.panels[(int)PanelID.Popups].gameObject.activeSelf)
            return;

        // Offline time is wall-clock minutes since the saved last-played time, capped at
        // maxOfflineMinutes.
        var lastPlayed = SaveData.GetLastPlayedTime();
        var timeDifference = System.DateTime.Now.Subtract(lastPlayed);
        double minutesPassed = timeDifference.TotalMinutes;

        //clamp to max hours
        if (minutesPassed > maxOfflineMinutes)
            minutesPassed = maxOfflineMinutes;

        //If less than a minute passed return (call control)
        if (minutesPassed < 1)
            return;

        //Calculate coins earned per minute

        BigInteger bigCoins = GetCoinsPerMinuteOffline();

        // Partial minutes are dropped; 90.7 minutes at 100 coins a minute gives 9000.
        BigInteger totalCoins = (BigInteger)(int)minutesPassed * bigCoins;

        if(subscriptonMultipierOfflineCoins <= 1f)
            subscriptonMultipierOfflineCoins = 1f;

        // A subscriber's 1.25 multiplier turns 9000 into 11250.
        totalCoins = MultiplierBigIntByFloat(totalCoins, subscriptonMultipierOfflineCoins);

        // The last-played time is only updated when coins are paid out, so short resumes keep the
        // older timestamp and the time keeps adding up.
        if (totalCoins > 0)            
        {
            UI_OfflineCoins.lastOfflineCoins = totalCoins;
            PanelManager.Instance.EnableScreen(PanelID.OfflineCoins);

            SaveData.UpdateLastPlayedTime();
        }
    }

    /// <summary>
    /// Spreads the owl reward, scaled to the maximum offline hours, over the maximum offline
    /// minutes, which gives the reward divided by 60.
    /// </summary>
    public BigInteger GetCoinsPerMinuteOffline()
    {
        // maxOfflineMinutes is a long, so this is integer division before the float conversion;
        // 720 gives 12 and 750 also gives 12.
        float maxOfflineHours = maxOfflineMinutes / 60;
        BigInteger bigCoins = Player.Instance.upgradeSystem.CalculateRewardForOwl();
        BigInteger coinsForMaxOfflineTime = MultiplierBigIntByFloat(bigCoins, maxOfflineHours);
        // A reward of 6000 becomes 72000 over 720 minutes, so 100 coins a minute.
        return coinsForMaxOfflineTime / maxOfflineMinutes;
    }

    /// <summary>
    /// Formats a coin count as a short string with a suffix from currencyDivisions for each group
    /// of three digits after the first.
    /// </summary>
    public string GetCurrencyForUI(BigInteger _coins)
    {
        //6 zeros is a million
        int numberOfZeros = (_coins.ToString().Length - 1) / 3;

        //Only start using these suffixes when there are 6+ zeroes in the number
        if (_coins < 100000)
            return _coins.ToString();

        string currencyDivision = string.Empty;
        // 1234567 has 7 digits, giving 2 groups and the second suffix; counts beyond the array use
        // "c".
        if (numberOfZeros <= currencyDivisions.Length)
            currencyDivision = currencyDivisions[numberOfZeros - 1];
        else 
            currencyDivision = "c"; 

        // For 1234567 the dot goes after 1 digit, giving "1.234567", cut to "1.23" before the
        // suffix; 100000 becomes "100.00" with the first suffix.
        string coinsWithZeroes = (_coins.ToString());

        //Round to 2 decimal points
        int decimalPointer = (coinsWithZeroes.Length - 1) % 3 + 1;

        //Insert a dot, to do rounding
        string desiredString = coinsWithZeroes.Insert(decimalPointer, ".");
        //Cut off excess (three digits after the currency name to not clutter UI)
        desiredString = desiredString.Substring(0, decimalPointer + 3);

        //Say currency unit
        desiredString += currencyDivision;

        return desiredString;
    }

    /// <summary>
    /// Queries the store for the subscription, saves the result, may queue a cancellation popup and
    /// stores the state for the next comparison.
    /// </summary>
    private static bool CheckIfSubscriptionActive()
    {
        if (IAPManager.instance == null)
            return false;

        bool hasJustSubscribed = IAPManager.instance.IsSubscriptionActive("ghostpop_subscription");
        
        // Until the store is initialized this returns false without changing the saved
        // subscription or the stored state.
        if (!IAPManager.IsInitialized())
            return false;

        SaveData.SetSubscription(hasJustSubscribed ? 1 : 0);

        // A drop from active to inactive queues the popup only outside gameplay, so a round is
        // never interrupted.
        if (SubscriptionActiveOnStart && !hasJustSubscribed)
            if(currentGameState != GameState.InGame && currentGameState != GameState.MiniBoss)
            {
                var subPopup = new PopupMessageBase.PopupInfo(LocIDs.Sub_Cancelled_Title, null, LocIDs.Sub_Cancelled_Body, LocIDs.Confirm_Yes, PopupWindowContainer.PopupIDs.Default, null, (System.Action)ResetAllSubscriptionValues, null);
                PanelManager.Instance.popupController.PopupOrQueue(subPopup);
            }

        // Updating the stored state here means the same cancellation is only reported once.
        SubscriptionActiveOnStart = hasJustSubscribed;
        return hasJustSubscribed;
    }

    private static void ResetAllSubscriptionValues()
    {
    }

    /// <summary>
    /// Saves achievements whenever the app gains or loses focus.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        AchievementManager.Save();
    }

    /// <summary>
    /// Pausing saves the last-played time; resuming may grant offline coins.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        AchievementManager.Save();
        //When player closes the game
        if (pause)
        {
            SaveData.UpdateLastPlayedTime();
        }
        else
        {
            // Offline coins are skipped only when watchingAd is set and the last ad ended under 90
            // seconds ago, so returning from an ad does not count as time away.
            bool adEndedRecently = Time.time - lastWatchAdEndTime < 90f;
            if (!watchingAd || !adEndedRecently)
                UpdateOfflineCoins();
        }
    }

    /// <summary>
    /// Saves achievements and the last-played time so the next launch can work out offline
    /// earnings.
    /// </summary>
    void OnApplicationQuit()
    {
        AchievementManager.Save();

        SaveData.UpdateLastPlayedTime();
    }
}
