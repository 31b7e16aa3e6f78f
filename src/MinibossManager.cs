/*
 * The graveyard fight. Player.TriggerEntered starts it (StartMiniboss): the Miniboss rises at the
 * graveyard kit's standing point and waves of boss kits (ObsKitSpawner.SpawnBossKit) send ghosts;
 * once every ghost of a wave is dead EnemyManager calls FinishCurrentKit, which counts the wave.
 * After wavesPerFight waves the boss dies and the run goes on (InGame, camera back, new obstacle
 * kits); in the boss battle minigame the waves go on until the player dies. wavesPassed outlasts
 * the fight for the death marker, the reward, the round-over screen and a duel's score; a new fight
 * (StartMiniboss) clears it.
 */
using UnityEngine;

public class MinibossManager : MonoBehaviour
{
    public static MinibossManager Instance = null;

    //Set while a boss kit waits for its first enemy; the kit's EnemySpawner clears it
    public static bool spawningKit = false;
    //Waves cleared in the current fight (read by the HUD, EOR, death marker and minigame reward)
    public static int wavesPassed = 0;

    [Header("Miniboss Prefab")]
    [SerializeField] private Miniboss minibossPrefab;

    [Header("Waves")]
    [SerializeField] private int wavesPerFight = 3;
    [SerializeField] private int enemiesPerWave = 6;

    [Header("Timings")]
    [SerializeField] private float timeUntilFirstWave = 2f;
    [SerializeField] private float timeBetweenKits = 3f;
    [SerializeField] private float timeBetweenWaves = 2f;
    [SerializeField] private float timeUntilMinibossRemoved = 1.5f;
    [SerializeField] private float timeUntilRunContinues = 2f;

    [HideInInspector] public bool fightStarted;
    [HideInInspector] public int enemiesSpawned;
    [HideInInspector] public int enemiesToSpawn;

    private Miniboss currentMiniboss;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    #region Fight
    //Player.TriggerEntered has already set the MiniBoss state, moved the camera and cleared the kits, enemies and items
    public void StartMiniboss()
    {
        fightStarted = true;
        wavesPassed = 0;
        spawningKit = false;
        enemiesSpawned = 0;
        enemiesToSpawn = enemiesPerWave;

        SpawnMiniboss();

        UIManager.UI_Distance.UpdateScoreValues();

        Invoke(nameof(StartNextWave), timeUntilFirstWave);
    }

    void SpawnMiniboss()
    {
        Transform standingPoint = EnvKitSpawner.Instance.currentKit.minibossStandingPoint;

        currentMiniboss = Instantiate(minibossPrefab, standingPoint.position, standingPoint.rotation);
        currentMiniboss.PlaySpawnPFX(standingPoint.position);
    }

    void StartNextWave()
    {
        if (!GameManager.IsCurrentGameState(GameState.MiniBoss))
        {
            return;
        }

        enemiesSpawned = 0;
        enemiesToSpawn = enemiesPerWave;

        if (wavesPassed > 0 && currentMiniboss != null)
        {
            currentMiniboss.TintBack();
        }

        SpawnWaveKit();
    }

    //A wave is one or more boss kits, until enough enemies are on their way
    void SpawnWaveKit()
    {
        if (!GameManager.IsCurrentGameState(GameState.MiniBoss))
        {
            return;
        }

        spawningKit = true;

        OBSKit kit = ObsKitSpawner.Instance.SpawnBossKit();
        enemiesSpawned += kit.spawnPoints.Length;

        if (enemiesSpawned < enemiesToSpawn)
        {
            Invoke(nameof(SpawnWaveKit), timeBetweenKits);
        }
    }

    //Called by EnemyManager once every enemy of the wave is dead
    public void FinishCurrentKit()
    {
        if (!fightStarted)
        {
            return;
        }

        CancelInvoke(nameof(SpawnWaveKit));

        wavesPassed++;
        UIManager.UI_Distance.UpdateScoreValues();

        //Keeps EnemyManager from finishing the kit again before the next wave spawns
        enemiesSpawned = 0;
        enemiesToSpawn = enemiesPerWave;
        spawningKit = false;

        ObsKitSpawner.Instance.ClearAllKits();

        if (currentMiniboss != null)
        {
            currentMiniboss.StartTint();
        }

        //The boss battle minigame goes on until the player dies
        bool bossMinigame = MinigameManager.minigameActive && MinigameManager.currentMinigame == MinigameType.BossBattle;

        if (bossMinigame || wavesPassed < wavesPerFight)
        {
            Invoke(nameof(StartNextWave), timeBetweenWaves);
        }
        else
        {
            EndFight();
        }
    }

    void EndFight()
    {
        fightStarted = false;

        if (currentMiniboss != null)
        {
            currentMiniboss.PlayDeathAnim();
            currentMiniboss.PlayDeathPFX(currentMiniboss.transform.position);
        }

        Invoke(nameof(RemoveMiniboss), timeUntilMinibossRemoved);
        Invoke(nameof(ContinueRun), timeUntilRunContinues);
    }

    void RemoveMiniboss()
    {
        if (currentMiniboss != null)
        {
            currentMiniboss.Die();
        }

        currentMiniboss = null;
    }

    void ContinueRun()
    {
        if (!GameManager.IsCurrentGameState(GameState.MiniBoss))
        {
            return;
        }

        GameManager.Instance.SetGameState(GameState.InGame);
        CameraRig.Instance.GoToNormalPos();
        ObsKitSpawner.Instance.SpawnMultipleKits();
    }
    #endregion

    #region Reset
    //Stops the fight; wavesPassed stays for the EOR screen and the death marker
    public void PlayerDied()
    {
        StopFight();
    }

    //Run start and game over: stops the fight; a new fight (StartMiniboss) zeroes wavesPassed
    public void ResetValues()
    {
        StopFight();
    }

    void StopFight()
    {
        CancelInvoke();

        fightStarted = false;
        spawningKit = false;
        enemiesSpawned = 0;
        enemiesToSpawn = 0;

        RemoveMiniboss();
    }
    #endregion
}
