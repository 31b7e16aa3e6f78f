/*
 * When shown, turns on the 3D background, hides any spawned menu character and requests a rewarded
 * ad; its button either starts a game or opens the main menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Splash : MonoBehaviour {

    private void OnEnable()
    {
        UI3DBackground.Instance.ToggleVisibility(true);

        if (UICharacterSpawner.Instance.currentCharacter)
        {
            UICharacterSpawner.Instance.ToggleCharacterState(false);
        }

        AdManager.RequestIncentivizedAd();
    }

    public void ProceedToGame()
    {
        // While SaveData.ISFTUEComplete is false, the splash closes and a game starts at once;
        // afterwards it switches to the main menu.
        if (!SaveData.ISFTUEComplete())
        {
            PanelManager.Instance.DisableScreen(PanelID.Splash);
            UIManager.UI_MainMenu.StartGame();
        }
        else
        {
            PanelManager.Instance.SwitchToScreen(PanelID.Splash, PanelID.MainMenu);
        }
    }
}
