/*
 * Drives the settings panel: its buttons flip the saved mute and haptic flags, restore purchases,
 * reset all player data, and run debug unlocks and god mode. Each toggle writes the new state to
 * SaveData, applies it to AudioController or GameManager, then calls SetMuteAndHapticText so the
 * labels match. A reset runs in order: a yes/no popup, then a loading popup, then the ResetData
 * coroutine, which rebuilds game state and returns to the splash screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_Settings : MonoBehaviour {

    //Private
    [Header("Text Hookup")]
    [SerializeField]
    Text muteButtonText;
    [SerializeField]
    Text hapticButtonText;

    [SerializeField]
    Text debugGodModeButtonText;

    private void OnEnable()
    {
        SetMuteAndHapticText();
    }

    private void Start()
    {
        SetMuteAndHapticText();
    }

    public void RestorePurchases()
    {
        IAPManager.RestoreTransactions();
    }

    public void SetMuteAndHapticText()
    {
        // The mute label names the action the button will take, so a muted game shows Unmute; the
        // haptic label shows the current state as the localized Haptic text, a colon, then On or
        // Off.
        if (SaveData.IsGameMuted())
        {
            muteButtonText.text = LocManager.instance.Get(LocIDs.Generic_Unmute);
        }
        else
        {
            muteButtonText.text = LocManager.instance.Get(LocIDs.Generic_Mute);
        }

        string hapticSetting = (SaveData.AreHapticsOff()) ? LocManager.instance.Get(LocIDs.Generic_Off) : LocManager.instance.Get(LocIDs.Generic_On);
        hapticButtonText.text = LocManager.instance.Get(LocIDs.Generic_Haptic) + ":" + hapticSetting;
    }

    public void ToggleMute()
    {
        bool isMuted = SaveData.IsGameMuted();

        // A saved value of 0 means unmuted and 1 means muted, and the volume is set to match right
        // away.
        if (isMuted) { SaveData.SetMutedState(0); AudioController.SetGlobalVolume(1f); }
        else
        {
            SaveData.SetMutedState(1);
            AudioController.SetGlobalVolume(0);
        }

        SetMuteAndHapticText();
    }

    public void ToggleHaptics()
    {
        bool isHapticesOff = SaveData.AreHapticsOff();

        if (isHapticesOff)
        {
            SaveData.SetHapticState(0);
            GameManager.hapticsOff = false;
        }
        else
        {
            SaveData.SetHapticState(1);
            GameManager.hapticsOff = true;
        }

        SetMuteAndHapticText();
    }

    public void ResetDataPopup()
    {
        // Data is cleared only through ResetAllPlayerData, which is handed to this yes/no popup as
        // its action.
        var popUp = new PopupMessageBase.PopupInfo(LocIDs.Settings_ResetData, null, LocIDs.Popup_ResetData, LocIDs.Confirm_Yes, PopupWindowContainer.PopupIDs.YesNo, null, ResetAllPlayerData);
        PopupWindowUI.instance.PopupOrQueue(popUp);
    }

    private void ResetAllPlayerData()
    {
        var popUp = new PopupMessageBase.PopupInfo(LocIDs.Settings_ResetData, null, LocIDs.Settings_Resetting, LocIDs.Confirm_Ok, PopupWindowContainer.PopupIDs.Loading);
        PopupWindowUI.instance.PopupOrQueue(popUp);

        StartCoroutine(ResetData());
    }

    IEnumerator ResetData()
    {
        // Save data is cleared and reloaded first, so the managers reset below work from the
        // emptied save.
        SaveData.ClearAllData();
        DataManager.Instance.LoadSaveData();
        CurrencyManager.CurrentCoins = 0;

        Player.Instance.upgradeSystem = new UpgradeSystem();
        EnemyManager.Instance.ResetValuesForGameReset();
        UIManager.UI_Upgrades.CheckIfAnythingAffordable(CurrencyCheckType.Normal);

        GameManager.Instance.RemoveHighscoreMarker();

        var coinsPerMinute = GameManager.Instance.GetCoinsPerMinuteOffline();
        UIManager.UI_MainMenu.SetOfflineCoinsText(GameManager.Instance.GetCurrencyForUI(coinsPerMinute) + "/min");

        // The one-second wait keeps the loading popup visible; after all screens are disabled, one
        // more end-of-frame wait passes before the splash screen is enabled.
        yield return new WaitForSeconds(1f);

        PopupWindowUI.instance.Hide();

        PanelManager.Instance.DisableAllScreens(false);

        yield return new WaitForEndOfFrame();

        PanelManager.Instance.EnableScreen(PanelID.Splash);
        OwlLogic.Instance.ToggleOwlState(false);

    }

    public void DebugUnlockAllCharacters()
    {
        for (int i = 0; i < DataManager.characterStrings.Count; i++)
        {
            SaveData.UnlockCharacter(DataManager.characterStrings[i]);
        }
    }

    public void DebugUnlockAllTorches()
    {
        for (int i = 0; i < DataManager.torchStrings.Count; i++)
        {
            SaveData.UnlockTorch(DataManager.torchStrings[i]);
        }
    }

    public void ToggleGodMode()
    {
        Player.Instance.godMode = !Player.Instance.godMode;
        debugGodModeButtonText.text = (Player.Instance.godMode) ? "God Mode: On" : "God Mode: Off";
    }
}
