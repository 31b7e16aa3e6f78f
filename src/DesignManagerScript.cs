/*
 * Holds gameplay tuning that is set in the Inspector and that remote settings can override. At
 * Start it turns the serialized lists of special items, tint colours and enemy death texts into
 * static lookup dictionaries. Update counts the chest and powerup timers down while in game, and
 * the Set methods refill them with random times. Kit difficulty is held here as
 * globalKitDifficulty and set by the checkpoint flow, and ResetDesign returns per-run state to its
 * start values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MeldaRia;

/// <summary>
/// Pairs a special item type with the prefab spawned for it.
/// </summary>
[Serializable]
public class SpecialItem {
	[Header("Special Item Type")]
	public SpecialType type;
	[Header("Item Prefab")]
	public GameObject itemPrefab;
}
/// <summary>
/// Per-environment tints, looked up by type through tintColours.
/// </summary>
[Serializable]
public class EnvTintColours {
	public EnvironmentType type;
	public Color fogTintColour;
	public Color pfxTintColour;
	public Color enemyTintColour;
}

[Serializable]
public class JackpotData {
	/// <summary>
	/// Chance and multiplier of one jackpot tier; the tiers are kept in jackpotData.
	/// </summary>
	public float chanceOfJackpot;
	public float jackpotMultiplier;
}
[Serializable]
public class EnemyPopupData {
	public EnemyType type;
	public string popupText;
}
public class DesignManager : MonoBehaviour {

	#region static variables
	public static DesignManager Instance = null;

	/// <summary>
	/// Static, so these lookups outlive this component; they are filled with Add in Start.
	/// </summary>
	public static Dictionary<SpecialType, GameObject> specialItemPrefabs = new Dictionary<SpecialType, GameObject>();
	public static Dictionary<EnemyType, string> enemyDeathText = new Dictionary<EnemyType, string>();
	public static Dictionary<EnvironmentType, EnvTintColours> tintColours = new Dictionary<EnvironmentType, EnvTintColours>();
	public static float remoteSensitivityMultiplier = 1f;
	#endregion

	[Header("Coin PFX")]
	public GameObject coinPFX;
	public GameObject chestCoinPFX;
	public GameObject coinPuffPFX;

	/// <summary>
	/// Nothing in this class sorts or checks this order.
	/// </summary>
	[Tooltip("Order these largest chance to smallest chance")]
	public JackpotData[] jackpotData;

	[Header("Store Torch Beam Colours")]
	public Color commonTorchColour;
	public Color rareTorchColour;
	public Color epicTorchColour;
	public Color vipTorchColour;
	public Color halloweenColour;

	/// <summary>
	/// Countdowns in seconds, lowered in Update and refilled by SetChestTimer and SetPowerupTimer.
	/// </summary>
	[HideInInspector] public float chestTimer;
	[HideInInspector] public float powerupTimer;

	[Header("Popup Data")]
	public EnemyPopupData[] allEnemyDeathText;
	public static Color currentPopupTextColour;
	[Space(15)]
	public Color scoreColour;
	public Color coinColour;
	public Color powerColour;

	[Space(15)]
	public GameObject characterPowerPFX;
	public GameObject characterCoinPFX;
	public GameObject characterScorePFX;

	[HideInInspector] public bool miniBossSpawned = false;
	/// <summary>
	/// Current obstacle kit level, set through SetKitDifficulty.
	/// </summary>
	public ObsKitDifficulty globalKitDifficulty;

	[Header("Item Prefabs")]
	public GameObject characterItemPrefab;
	public GameObject torchItemPrefab;

	public EnvironmentType[] environmentOrder;
	[HideInInspector] public int currentEnvIndex = 0;

	[Header("Coin Data")]
	public long fairyCoinAmount = 20;
	public long chestCoinAmount = 100;
	public long coinFrenzyAmount = 7;
	public long criticalHitAmount = 10;
	public long bossCoinAmount = 250;
	public float percentageOfOwlForBossMinigame = 0.05f;

	[Header("Events Prize Data")]
	public float firstPrizeOwlMultiplier = 5f;
	public float secondPrizeOwlMultiplier = 3f;
	public float thirdPrizeOwlMultiplier = 2f;

	public int firstPrizeMinimum = 100000;
	public int secondPrizeMinimum = 75000;
	public int thirdPrizeMinimum = 50000;

	[Header("Jackpot Data")]
	public float timeUntilJackpot = 5; //In seconds

	[Header("Free Character")]
	public int timeUntilFreeCharacter = 5;

	public int rateMeLaterCount = 10;

	[Header("Enemy Indicators")]
	public float enemyIndicatorDistance = 11; //How far away does the indicator start to act

	[Header("Torch Min and Max")]
	public float minTorchScale = 0.4f;
	public float maxTorchScale = 0.4f;
	public float maxTorchScalePowerup = 1.3f;
	public float torchOnTime = 15f;
	public float torchCooldownWhenDead = 2f;
	public float standardTorchDamage = 1f;
	/// <summary>
	/// Range only limits the Inspector slider to 1–10; code can still set any value.
	/// </summary>
	[Range(1, 10)] public float torchRechargeRate = 3f;

	[Header("Special Items")]
	public float minChestTime = 15f;
	public float maxChestTime = 25f;

	[SerializeField] private List<SpecialItem> allSpecialItems = new List<SpecialItem>();

	[Header("Powerup Data")]
	public float powerupBurnTime = 2;
	public float powerupActiveTime = 5;
	public float torchBurnMultiplier = 1f;
	public float minPowerupTime = 15f;
	public float maxPowerupTime = 25f;
	public int scoreMultiplier = 1;
	public int currentScoreMultiplier = 1;

	[Header("Environment Data")]
	public EnvironmentType startingEnvironment = EnvironmentType.Bramble;
	public List<EnvTintColours> allTintColours = new List<EnvTintColours>();

	private void Awake() {
		if (Instance == null) {
			Instance = this;
		}

		// UpdateRemoteVariables runs each time the handler raises this event.
		RemoteSettingsHandler.UpdateRemoteVariables += UpdateRemoteVariables;
	}

	void Start() {
		PopulateSpecialItems();
		PopulateTintColours();
		PopulateEnemyDeathTexts();
		currentPopupTextColour = Color.white;
	}

	private void UpdateRemoteVariables() {
		// Each remote read falls back to the current field value, so a missing key keeps the
		// Inspector setting. Sensitivity falls back to 1 instead.
		minPowerupTime = RemoteSettingsHandler.GetFloat(RemoteSettingsHandler.PowerupFrequencyMin, minPowerupTime);
		maxPowerupTime = RemoteSettingsHandler.GetFloat(RemoteSettingsHandler.PowerupFrequencyMax, maxPowerupTime);
		minChestTime = RemoteSettingsHandler.GetFloat(RemoteSettingsHandler.ChestFrequencyMin, minChestTime);
		maxChestTime = RemoteSettingsHandler.GetFloat(RemoteSettingsHandler.ChestFrequencyMax, maxChestTime);
		powerupActiveTime = RemoteSettingsHandler.GetFloat(RemoteSettingsHandler.BoostLength, powerupActiveTime);
		rateMeLaterCount = RemoteSettingsHandler.GetInt(RemoteSettingsHandler.RateMeLater, rateMeLaterCount);

		// remoteSensitivityMultiplier is static, so every reader sees the last remote value.
		remoteSensitivityMultiplier = RemoteSettingsHandler.GetFloat(RemoteSettingsHandler.ControllerSensitivity, 1);

		percentageOfOwlForBossMinigame = RemoteSettingsHandler.GetFloat(RemoteSettingsHandler.MinigameBossWavePercentage, percentageOfOwlForBossMinigame);

		firstPrizeOwlMultiplier = RemoteSettingsHandler.GetFloat(RemoteSettingsHandler.FirstPrizeMultiplier, firstPrizeOwlMultiplier);
		secondPrizeOwlMultiplier = RemoteSettingsHandler.GetFloat(RemoteSettingsHandler.SecondPrizeMultiplier, secondPrizeOwlMultiplier);
		thirdPrizeOwlMultiplier = RemoteSettingsHandler.GetFloat(RemoteSettingsHandler.ThirdPrizeMultiplier, thirdPrizeOwlMultiplier);

		firstPrizeMinimum = RemoteSettingsHandler.GetInt(RemoteSettingsHandler.FirstPrizeMinimum, firstPrizeMinimum);
		secondPrizeMinimum = RemoteSettingsHandler.GetInt(RemoteSettingsHandler.SecondPrizeMinimum, secondPrizeMinimum);
		thirdPrizeMinimum = RemoteSettingsHandler.GetInt(RemoteSettingsHandler.ThirdPrizeMinimum, thirdPrizeMinimum);
	}

	private void Update() {
		// Timers only run while in game, and they keep going below zero; they are not clamped
		// here.
		if (GameManager.IsCurrentGameState(GameState.InGame)) {
			float delta = Time.deltaTime;
			chestTimer -= delta;
			powerupTimer -= delta;
		}
	}

	#region populate
	private void PopulateSpecialItems() {
		for (int i = 0; i < allSpecialItems.Count; i++) {
			// Dictionary.Add throws on a type already present, including one left in the static
			// dictionary by an earlier Start. The serialized list is cleared after copying, unlike
			// the enemy death text array.
			specialItemPrefabs.Add(allSpecialItems[i].type, allSpecialItems[i].itemPrefab);
		}
		allSpecialItems.Clear();
	}
	private void PopulateEnemyDeathTexts() {
		for (int i = 0; i < allEnemyDeathText.Length; i++) {
			enemyDeathText.Add(allEnemyDeathText[i].type, allEnemyDeathText[i].popupText);
		}
	}

	private void PopulateTintColours() {
		for (int i = 0; i < allTintColours.Count; i++) {
			tintColours.Add(allTintColours[i].type, allTintColours[i]);
		}
		allTintColours.Clear();
	}
	#endregion

	#region Special Item and Powerups
	public void SetChestTimer() {
		// The float overload of Random.Range can return either end, so the timer lies between min
		// and max inclusive.
		chestTimer = UnityEngine.Random.Range(minChestTime, maxChestTime);
	}
	public void SetPowerupTimer() {
		powerupTimer = UnityEngine.Random.Range(minPowerupTime, maxPowerupTime);
	}

	public SpecialType SelectPowerupToSpawn() {
		// The int overload excludes the upper bound, so only 1 and 2 are returned.
		int index = UnityEngine.Random.Range(1, 3);
		return (SpecialType)index;
	}
	#endregion

	#region misc
	public void ResetDesign() {
		// Clears per-run state only; timers at 0 stay at or below zero until they are refilled.
		currentEnvIndex = 0;
		powerupTimer = 0;
		chestTimer = 0;
		miniBossSpawned = false;
	}

	public static void SetPopupTextColour(Color _colour) {
		// Alpha is forced to 1 so the popup text is always opaque.
		_colour.a = 1f;
		currentPopupTextColour = _colour;
	}

	public void SetKitDifficulty(int _index) {
		// Values at or past COUNT wrap to 0 (Null), and that 0 is saved. Other values are only
		// held in memory, so callers save them.
		if (_index >= (int)ObsKitDifficulty.COUNT) {
			SaveData.SetCurrentKitDifficulty(0);
			_index = 0;
		}
		globalKitDifficulty = (ObsKitDifficulty)_index;
	}
	#endregion
}
