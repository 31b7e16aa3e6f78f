/*
 * Pauses the game while its panel is enabled: it sets the Paused state, stops time with timeScale
 * 0 and pauses all audio. Resuming restores the previous state, timeScale 1 and audio.
 */
using UnityEngine;

public class UI_Pause : MonoBehaviour
{
    void OnEnable()
    {
        GameManager.Instance.SetGameState(GameState.Paused);

        Time.timeScale = 0;
        AudioController.PauseAll(0.3f);
    }

    public void ResumeGame()
    {
        GameManager.Instance.SetGameState(GameManager.previousState);

        Time.timeScale = 1;
        AudioController.UnpauseAll(0.3f);
        PanelManager.Instance.DisableScreen(PanelID.Pause);
    }

    public void ReturnToMenu()
    {
        // Time is restarted here because leaving through this path skips ResumeGame.
        Time.timeScale = 1;

        PanelManager.Instance.DisableScreen(PanelID.HUD);
        PanelManager.Instance.DisableScreen(PanelID.Distance);

        GameManager.Instance.ReturnToMenu(PanelID.Pause, true);
        AudioController.UnpauseAll(0.3f);

        // When a minigame is active, the player gets a fresh UpgradeSystem.
        if (MinigameManager.minigameActive)
            Player.Instance.upgradeSystem = new UpgradeSystem();
    }
}
