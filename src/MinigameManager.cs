/*
 * Sets up and tears down a minigame run. StartMinigame stores the chosen MinigameData in static
 * fields and restores the coin multiplier and play timer from SaveData. It then resets the game
 * and player, applies the data's upgrade overrides and difficulty, spawns the opening kits for the
 * minigame type, and switches the UI to the HUD with game music playing. FinishMinigame swaps in a
 * fresh UpgradeSystem and clears the active flags. Because these fields are static, other code can
 * ask whether a minigame is running, and which type, without a reference to the manager.
 */
using UnityEngine;

public class MinigameManager : MonoBehaviour 
{
	public static MinigameManager Instance = null;
	public static bool minigameActive = false;
	public static MinigameData currentMinigameData;
	public static MinigameType currentMinigame = MinigameType.Normal;

	void Awake()
	{
		// Only the first instance to wake is stored in Instance; any later one stays in the scene
		// but never replaces it.
		if (Instance == null)
		{
			Instance = this;
		}
	}

	public void StartMinigame(MinigameData _data)
	{
		minigameActive = true;
		currentMinigameData = _data;
		currentMinigame = _data.minigameType;

		GameManager gm = GameManager.Instance;
		// At milestone 0 the multiplier is forced to 1 and written back, which discards any saved
		// value; at a later milestone the saved value is used, and it defaults to 1 if never set.
		if(SaveData.GetCurrentMilestone() == 0)
		{
			gm.currentCurrencyMultiplier = 1f;
			SaveData.SetCurrentCoinsMultiplier(gm.currentCurrencyMultiplier);
		}
		else
			gm.currentCurrencyMultiplier = SaveData.GetCurrentCoinMultiplier();
		// Logic
		GameManager.gamePlayTimer = SaveData.GetGameplayTimer();
		gm.ResetRoundData();
		Player.Instance.LoadBody(SaveData.GetCurrentCharacterString());
		Player.Instance.ResetPlayer(true);
		// The four overrides from the data replace the player's upgrade values for this run, and
		// FinishMinigame later discards them by replacing the whole UpgradeSystem.
		Player.Instance.upgradeSystem.SetUpgradesForMinigame(_data.damageOverride, _data.lengthOverride, _data.lifeOverride, _data.criticalOverride);
		gm.SetGameState(GameState.InGame);
		UI3DBackground.Instance.ToggleVisibility(false);
		CheckpointManager.Instance.ClearCheckpoints();
		// A death marker left from an earlier run is destroyed and its reference cleared, so the
		// next check sees none.
		if(gm.currentDeathMarker != null)
		{
			Destroy(gm.currentDeathMarker.gameObject);
			gm.currentDeathMarker = null;
		}

		DesignManager.Instance.globalKitDifficulty = _data.minigameDifficulty;

		// Only BossBattle and Horde spawn kits here; any other type reaches the HUD with no kits
		// spawned by this method.
		switch(_data.minigameType)
		{
			case MinigameType.BossBattle:
				// The environment is fixed to Graveyard just here, so the check below always
				// passes and boss battles always set the miniboss flag.
				EnvironmentType currentEnvType = EnvironmentType.Graveyard;
				GameManager.Instance.ChangeFogColour(currentEnvType);
                if (currentEnvType == EnvironmentType.Graveyard)
                {
                    Player.Instance.calledForMiniboss = true;
                }
				EnvKitSpawner.Instance.SpawnInitialBossMinigameKits();
				break;

			case MinigameType.Horde:
				EnvKitSpawner.Instance.SpawnInitialKits();
				ObsKitSpawner.Instance.SpawnInitialKits();
				break;
		}

		UIManager.UI_Distance.BeginGame(currentMinigame);
		gm.SetScore(0);
		CameraRig.Instance.ResetCamera();
		// The fog tint is read after the spawners run, keyed by whatever environment type
		// EnvKitSpawner holds at this point.
		RenderSettings.fogColor = DesignManager.tintColours[EnvKitSpawner.Instance.currentEnvironmentType].fogTintColour;

		if(EnvPFXManager.Instance)
			EnvPFXManager.Instance.InitEnvParticles();
		gm.gameDataReset = false;
		PanelManager.Instance.SwitchToScreen(PanelID.MainMenu, PanelID.HUD);
		PanelManager.Instance.DisableScreen(PanelID.Upgrades);
        // Intro music is stopped first. Game music is started only if it is silent; otherwise the
        // Music category volume is set back to 1.
        AudioController.Stop("Music_Intro");
        // Audio
        if (!AudioController.IsPlaying("Music_Game"))
            AudioController.Play("Music_Game");
        else
            AudioController.SetCategoryVolume("Music", 1f);
    }

	public void FinishMinigame()
	{
		// A new UpgradeSystem drops the overrides from StartMinigame, while currentMinigameData
		// keeps the last run's data.
		Player.Instance.upgradeSystem = new UpgradeSystem();
		minigameActive = false;
		currentMinigame = MinigameType.Normal;
	}
}
