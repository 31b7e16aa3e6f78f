/*
 * Keeps the list of live enemies and, each frame during play or a mini-boss, sets a shared speed
 * multiplier, refreshes the enemy tint when the environment kit changes, and updates every enemy,
 * removing those whose update reports they are finished. At start, the serialized inspector lists
 * are copied into static lookups that spawning and speed code then read. A health multiplier is
 * derived from saved difficulty and milestone, with a separate formula for minigames. Clearing
 * methods drop all enemies, drop those far ahead of the player, or hand each enemy to its
 * boss-death routine.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyManager : MonoBehaviour
{
    //Singleton
    public static EnemyManager Instance = null;

    [Header("All Enemies")]
    [SerializeField]
    public List<EnemyData> allEnemyData = new List<EnemyData>();
    /// <summary>
    /// Filled from allEnemyData; being static, it is shared by every instance and scene.
    /// </summary>
    public static Dictionary<EnemyType, GameObject[]> enemyPrefabs = new Dictionary<EnemyType, GameObject[]>();

    public float enemyInstantKillDistance = 0;

    [Header("Enemy Distance Capped Speed")]
    public float distanceSpeed = 1.5f;

    [Header("Enemy Push Back Strength")]
    public float pushBackStrength = 5f;

    [Header("Difficulty Speed Multipliers")]
    [SerializeField]
    public List<SpeedMultipliers> allSpeedMultipliers = new List<SpeedMultipliers>();
    public static Dictionary<ObsKitDifficulty, float> speedMultipliers = new Dictionary<ObsKitDifficulty, float>();

    [Header("Global Enemy Speed")]
    public float minimumSpeedMultiplier = 1.0f;
    public float maximumSpeedMultiplier = 2.0f;
    public float scoreToMax = 5000f;
    /// <summary>
    /// Recomputed every in-play frame; Mathf.Lerp clamps, so with limits 1 and 2 over 5000, a score
    /// of 2500 gives 1.5 and any score past 5000 stays at 2.
    /// </summary>
    public static float currentMulitpler = 1f;

    [Header("Difficulty Increase")]
    [Range(0.1f, 0.9f)]
    [SerializeField]
    float percentageIncreaseHealth = 0.2f;
    public float globalEnemyDifficultyMultiplier = 1f;

    public static Color currentEnemyTintTarget;

    [Space(15)]
    //Track all active enemies to update.
    public List<Enemy> activeEnemies = new List<Enemy>(64);

    public Kit previousKit = null;

    #region Mono

    //Set singleton
    void Awake()
    {
        // The first instance stays the singleton; later ones leave Instance unchanged.
        if (Instance == null)
            Instance = this;
    }

    void Start()
    {
        PopulateEnemyDictionary();
        PopulateSpeedMultipliers();
        CalculateGlobalDifficultyIncrease();
    }

    //Method calls to update all enemies.
    void Update()
    {
        if (!GameManager.IsCurrentGameState(GameState.InGame, GameState.MiniBoss))
            return;

        if (MinigameManager.minigameActive)
        {
            // A debug kit overrides the score curve with its difficulty's fixed multiplier;
            // minigames measure progress by their own difficulty distance instead of score.
            currentMulitpler = ObsKitSpawner.Instance.debugKit != null ? speedMultipliers[ObsKitSpawner.Instance.debugDifficulty] : Mathf.Lerp(minimumSpeedMultiplier, maximumSpeedMultiplier, MinigameManager.currentMinigameData.distanceOfDifficulty / scoreToMax);
        } else
        {
            currentMulitpler = ObsKitSpawner.Instance.debugKit != null ? speedMultipliers[ObsKitSpawner.Instance.debugDifficulty] : Mathf.Lerp(minimumSpeedMultiplier, maximumSpeedMultiplier, GameManager.Instance.CurrentScore / scoreToMax);
        }

        Kit k = EnvKitSpawner.Instance.currentKit;

        // This is a reference comparison, so the tint lookup runs only when the environment kit
        // changes.
        if (k != null && k != previousKit)
        {
            previousKit = EnvKitSpawner.Instance.currentKit;
            currentEnemyTintTarget = DesignManager.tintColours[EnvKitSpawner.Instance.currentKit.type].enemyTintColour;
        }

        UpdateEnemies();
    }

    void UpdateEnemies()
    {
        float deltaTime = Time.deltaTime;

        // i is the live bound; after a removal both counters step back, so the enemy shifted into
        // slot j is still updated this frame.
        for (int i = activeEnemies.Count, j = 0; j < i; j++)
        {
            if (!activeEnemies[j].UpdateEnemy(deltaTime))
            {
                KillEnemy(activeEnemies[j], j);
                j--;
                i--;
            }
        }
    }

    #endregion

    #region Class Methods

    /// <summary>
    /// _listIndex must be _enemy's position in activeEnemies.
    /// </summary>
    public void KillEnemy(Enemy _enemy, int _listIndex)
    {
        Destroy(_enemy.gameObject);
        activeEnemies.RemoveAt(_listIndex);

        // Ends the mini-boss kit only once every planned enemy has spawned, none remains, and no
        // kit is mid-spawn.
        if (GameManager.IsCurrentGameState(GameState.MiniBoss) && activeEnemies.Count <= 0 && !MinibossManager.spawningKit
            && MinibossManager.Instance.enemiesSpawned >= MinibossManager.Instance.enemiesToSpawn)
        {
            MinibossManager.Instance.FinishCurrentKit();
        }
    }

    public GameObject GetEnemyToSpawn(EnemyType _type)
    {
        // Integer Random.Range excludes the upper bound, so any of the type's prefabs can be
        // picked; the type must already be a key in enemyPrefabs.
        int index = Random.Range(0, enemyPrefabs[_type].Length);

        GameObject go = Instantiate(enemyPrefabs[_type][index]);
        return go;
    }

    #endregion

    #region Serialize

    void PopulateEnemyDictionary()
    {
        enemyPrefabs.Clear();

        for (int i = 0; i < allEnemyData.Count; i++)
        {
            // Add throws if two entries share a type.
            enemyPrefabs.Add(allEnemyData[i].type, allEnemyData[i].possiblePrefabs);
        }

        // The inspector list is emptied after copying, leaving the static dictionary as the only
        // copy.
        allEnemyData.Clear();
    }

    void PopulateSpeedMultipliers()
    {
        speedMultipliers.Clear();

        for (int i = 0; i < allSpeedMultipliers.Count; i++)
        {
            speedMultipliers.Add(allSpeedMultipliers[i].kitDifficulty, allSpeedMultipliers[i].multiplier);
        }

        allSpeedMultipliers.Clear();
    }

    /// <summary>
    /// This editor variant keeps the serialized list intact.
    /// </summary>
    public void PopulateSpeedMultipliersEditor()
    {
        speedMultipliers.Clear();

        for (int i = 0; i < allSpeedMultipliers.Count; i++)
        {
            speedMultipliers.Add(allSpeedMultipliers[i].kitDifficulty, allSpeedMultipliers[i].multiplier);
        }
    }

    public void PopulateFromEditor()
    {
        enemyPrefabs.Clear();

        for (int i = 0; i < allEnemyData.Count; i++)
        {
            enemyPrefabs.Add(allEnemyData[i].type, allEnemyData[i].possiblePrefabs);
        }
    }

    public void CalculateGlobalDifficultyIncrease()
    {
        // With 0.2, difficulty index 2 and milestone 3: 1 × 0.6 = 0.6, then 1 + 0.6 + 0.6 = 2.2.
        float difficultyIncrease = (SaveData.GetCurrentDifficultyIndex() - 1) * (percentageIncreaseHealth * 3f);
        float milestoneIncrease = 1 + (SaveData.GetCurrentMilestone() * percentageIncreaseHealth) + difficultyIncrease;
        globalEnemyDifficultyMultiplier = milestoneIncrease;
    }

    public float CalculateMinigameEnemyDifficulty(int _metersTravelled)
    {
        // Integer division: 2500 metres gives 2, so 1 + 1.0 + 0.6 = 2.6; under 1000 metres gives
        // 0, so 1 + 1.0 − 0.6 = 1.4.
        int diff = _metersTravelled / 1000;
        float difficultyIncrease = (diff - 1) * (percentageIncreaseHealth * 3f);
        float milestoneIncrease = 1 + (5f * percentageIncreaseHealth) + difficultyIncrease;
        return milestoneIncrease;
    }


    #endregion

    #region Enemy Clearing

    public void ClearAllEnemies()
    {
        // Destroy takes effect at frame end; the list is emptied in one step after the loop.
        for (int i = activeEnemies.Count - 1; i > -1; i--)
        {
            Destroy(activeEnemies[i].gameObject);
        }

        activeEnemies.Clear();
    }

    public void ClearOutOfRangeEnemies()
    {
        int count = activeEnemies.Count;

        // Walks backwards so RemoveAt does not shift unvisited entries; removes enemies more than
        // 30 units ahead of the player's node on z.
        for (int i = count - 1; i > -1; i--)
        {
            if ((activeEnemies[i].position.z - Player.Instance.GetNodePositon().z) > 30f)
            {
                Destroy(activeEnemies[i].gameObject);
                activeEnemies.RemoveAt(i);
            }
        }
    }

    public void RemoveEnemiesForBoss()
    {
        int count = activeEnemies.Count;

        for (int i = count - 1; i > -1; i--)
        {
            // This loop only calls each enemy's boss-death routine and removes nothing from the
            // list itself.
            activeEnemies[i].DeathForBoss();
        }

        Player.TorchTurnedOff = null;
        UIManager.UI_HUD.ClearPopups();
    }

    #endregion

    public void ResetValuesForGameReset()
    {
        // The multiplier stays at 1 until CalculateGlobalDifficultyIncrease runs again.
        globalEnemyDifficultyMultiplier = 1f;
        currentMulitpler = 1f;
    }
}
