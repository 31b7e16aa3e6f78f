/*
 * Spawns pooled obstacle kits ahead of the player at DesignManager's global difficulty, sometimes
 * one level lower soon after a checkpoint. Each spawned kit gets its spawn points selected and a
 * fresh anchor that becomes latestKitAnchorPoint. It may also get a chest or powerup once
 * DesignManager's timers run out. CheckForNewKit watches that anchor: when the anchor has fallen
 * behind the player's kit checker by anchorPointDistThreshold, the oldest kit is reset and
 * recycled, and a new one is placed at the checker. SpawnBossKit draws from a separate boss table
 * and is not chained to the others.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObsKitSpawner : BaseKitSpawner
{
    public static ObsKitSpawner Instance = null;

    //Chance of lower difficutly
    [Header("Chance of Lower Difficulty Spawning")]
    [Range(0, 99)]
    [SerializeField]
    private float chanceOfLowerDifficulty;

    [Header("Anchor Point System")]
    public float currentDist = 0.0f;
    /// <summary>
    /// How far the newest anchor must fall behind the checker before the next kit is spawned.
    /// </summary>
    public float anchorPointDistThreshold;

    public GameObject kitAnchorPointPrefab;
    [HideInInspector]
    public GameObject latestKitAnchorPoint;
    [HideInInspector]
    public GameObject playerAttachedSpawnChecker;

    [Header("Debug Kit")]
    public GameObject debugKit;
    public ObsKitDifficulty debugDifficulty;

    //how many kits have we spawned since the last checkpoint
    private int kitSpawnedSinceCheckpoint = 0;
    /// <summary>
    /// A kit counted since the checkpoint can drop a difficulty level only while the count is below
    /// this number.
    /// </summary>
    [SerializeField]
    private int kitsToCheckForLowerDifficulty = 5;

    [Header("Obstacle Kits")]
    public List<ObsKitData> allKitData = new List<ObsKitData>();
    /// <summary>
    /// Keyed by difficulty. The Null entry is the fallback for any difficulty that has no entry.
    /// </summary>
    private Dictionary<ObsKitDifficulty, ObsKitData> kitData = new Dictionary<ObsKitDifficulty, ObsKitData>();

    [Header("Boss Kits")]
    public List<ObsKitData> allBossKitData = new List<ObsKitData>();
    private Dictionary<ObsKitDifficulty, ObsKitData> bossKits = new Dictionary<ObsKitDifficulty, ObsKitData>();

    private void Awake()
    {
        if (Instance == null)
            Instance = this;

        AssignKitDictionary();
    }

    private void Start()
    {
        // Requires Player.Instance to exist by the time Start runs.
        playerAttachedSpawnChecker = Player.Instance.kitChecker;
    }

    public override void SpawnInitialKits()
    {
        // The first kit is not chained. With no kits active it sits 15 units ahead of the player
        // node; if kits remain, it goes at the checker. The next two kits chain onto each previous
        // end node.
        SpawnKit(SelectKitToSpawn(DesignManager.Instance.globalKitDifficulty));
        SpawnKit(SelectKitToSpawn(DesignManager.Instance.globalKitDifficulty), true);
        SpawnKit(SelectKitToSpawn(DesignManager.Instance.globalKitDifficulty), true);
    }

    public void SpawnMultipleKits()
    {
        ClearAllKits();
        latestKitAnchorPoint = null;

        ObsKitDifficulty next = DesignManager.Instance.globalKitDifficulty;

        // Within 50 units of the milestone, the next difficulty is used, wrapping to 0 past the
        // last one.
        if(SaveData.GetCurrentMilestoneValue() - Player.Instance.GetNodePositon().z <= 50)
        {
            int difficulty = (int)DesignManager.Instance.globalKitDifficulty;
            difficulty++;
            if (difficulty >= (int)ObsKitDifficulty.COUNT)
                difficulty = 0;

            next = (ObsKitDifficulty)difficulty;

            // Resetting the count makes the first kit drop one level below next. For example, a
            // global difficulty of 2 near the milestone gives next 3. The first kit then comes
            // from 2, and with the default threshold the other two come from 3 or, by chance, 2.
            ResetKitsSpawned();
        }

        SpawnKit(SelectKitToSpawn(next));
        SpawnKit(SelectKitToSpawn(next), true);
        SpawnKit(SelectKitToSpawn(next), true);
    }

    /// <summary>
    /// Entries move into the dictionaries and the lists are emptied. A repeated difficulty makes
    /// Dictionary.Add throw.
    /// </summary>
    private void AssignKitDictionary()
    {
        for (int i = 0; i < allKitData.Count; i++)
        {
            kitData.Add(allKitData[i].kitDifficulty, allKitData[i]);
        }
        allKitData.Clear();

        for (int i = 0; i < allBossKitData.Count; i++)
        {
            bossKits.Add(allBossKitData[i].kitDifficulty, allBossKitData[i]);
        }
        allBossKitData.Clear();
    }

    protected override GameObject SpawnKit(GameObject _kitToSpawn, bool _overridePosition = false)
    {
        if (!recycleStacks.ContainsKey(_kitToSpawn.name))
        {
            recycleStacks.Add(_kitToSpawn.name, new RecycleStack());
        }

        GameObject temp;

        // When a debug kit is set, it replaces every spawned prefab, though a stack for the
        // requested prefab is still created.
        if (debugKit != null)
        {
            if (!recycleStacks.ContainsKey(debugKit.name))
            {
                recycleStacks.Add(debugKit.name, new RecycleStack());
            }

            temp = recycleStacks[debugKit.name].RetrieveOrCreate(debugKit, true);
        }
        else
        {
            temp = recycleStacks[_kitToSpawn.name].RetrieveOrCreate(_kitToSpawn, true);
        }


        temp.transform.SetParent(kitParent, false);

        // With kits active, an override chains the kit to the last end node; without an override
        // it goes at the checker. With none active, a kit without override goes 15 units ahead of
        // the player node. An override kit goes to the environment spawner's fifth active kit if
        // more than four exist, otherwise 20 units ahead.
        if (activeKits.Count > 0)
        {
            Vector3 kitPos;
            if (_overridePosition)
            {
                kitPos = activeKits[activeKits.Count - 1].GetComponent<OBSKit>().endNode.position;
            }
            else
            {
                kitPos = playerAttachedSpawnChecker.transform.position;
            }
            temp.transform.position = kitPos;
        }
        else if(!_overridePosition)
        {
            Vector3 pos = Player.Instance.GetNodePositon();
            pos.z += 15;

            temp.transform.position = pos;
        }
        else
        {
            if(EnvKitSpawner.Instance.ActiveKits.Count > 4)
            {
                temp.transform.position = EnvKitSpawner.Instance.ActiveKits[4].transform.position;
            }
            else
            {
                Vector3 pos = Player.Instance.GetNodePositon();
                pos.z += 20;

                temp.transform.position = pos;
            }
        }

        // Renamed to its prefab's name so PopKit can find the right recycle stack.
        temp.name = debugKit != null ? debugKit.name : _kitToSpawn.name;
        activeKits.Add(temp);

        kitSpawnedSinceCheckpoint++;

        OBSKit kit = temp.GetComponent<OBSKit>();

        // Cleared here and then set to this kit's anchor by CreateAnchorTransform, so only the
        // newest kit's anchor drives CheckForNewKit.
        latestKitAnchorPoint = null;
        kit.SetSpawns();
        kit.CreateAnchorTransform();


        DesignManager designManager = DesignManager.Instance;


        // The chest is checked before the powerup, and specialItemHasSpawned then blocks the
        // powerup, so one spawn gives a kit at most one special item.
        if (designManager.chestTimer <= 0 && !kit.specialItemHasSpawned && kit.specialSpawners.Length > 0)
        {
            designManager.SetChestTimer();
            kit.SetForSpecial(SpecialType.Chest);
            kit.specialItemHasSpawned = true;
        }

        if (designManager.powerupTimer <= 0 && !kit.specialItemHasSpawned && kit.specialSpawners.Length > 0)
        {
            designManager.SetPowerupTimer();
            kit.SetForSpecial(designManager.SelectPowerupToSpawn());
            kit.specialItemHasSpawned = true;
        }

        if (debugKit != null)
            temp.GetComponent<OBSKit>().currentDifficulty = debugDifficulty;

        return temp;
    }

    /// <summary>
    /// Chosen from bossKits at the global difficulty, which must have an entry. The kit is parented
    /// to this spawner rather than kitParent and placed at the environment spawner's current kit.
    /// It gets no anchor and no special item, and it does not count toward
    /// kitSpawnedSinceCheckpoint.
    /// </summary>
    public OBSKit SpawnBossKit()
    {
        ObsKitDifficulty difficulty = DesignManager.Instance.globalKitDifficulty;
        GameObject temp = bossKits[difficulty].kits[Random.Range(0, bossKits[difficulty].kits.Length)];

        if (!recycleStacks.ContainsKey(temp.name))
        {
            recycleStacks.Add(temp.name, new RecycleStack());
        }

        GameObject newKit;

        if (debugKit != null)
        {
            if (!recycleStacks.ContainsKey(debugKit.name))
            {
                recycleStacks.Add(debugKit.name, new RecycleStack());
            }

            newKit = recycleStacks[debugKit.name].RetrieveOrCreate(debugKit, true);
        }
        else
        {
            newKit = recycleStacks[temp.name].RetrieveOrCreate(temp, true);
        }

        newKit.transform.SetParent(transform, false);

        Vector3 pos = EnvKitSpawner.Instance.currentKit.transform.position;

        newKit.transform.position = pos;


        newKit.name = debugKit != null ? debugKit.name : temp.name;
        activeKits.Add(newKit);

        OBSKit kit = newKit.GetComponent<OBSKit>();
        kit.SetSpawns();

        return kit;
    }

    public GameObject SelectKitToSpawn(ObsKitDifficulty _type)
    {
        int index = 0;
        if (!kitData.ContainsKey(_type))
        {
            index = Random.Range(0, kitData[ObsKitDifficulty.Null].kits.Length);
            return kitData[ObsKitDifficulty.Null].kits[index];
        }

        ObsKitDifficulty localDifficulty = _type;
        // The value runs from 0 to 100 inclusive and is compared against chanceOfLowerDifficulty
        // (0–99). A chance of 30 lowers on 30 of 101 values, about 30 percent.
        int randValue = UnityEngine.Random.Range(0, 101);
        int lowerDifficultyIndex = (int)localDifficulty - 1;

        // Clamped, so difficulties at index 0 and index 1 both lower to 0.
        if (lowerDifficultyIndex <= 0)
            lowerDifficultyIndex = 0;

        // The first kit after a reset is always lowered. After that, kits can drop only by chance
        // while the count is below kitsToCheckForLowerDifficulty. The lowered difficulty must have
        // its own entry.
        if (kitSpawnedSinceCheckpoint == 0)
        {
            localDifficulty = (ObsKitDifficulty)lowerDifficultyIndex;
        }
        else if (kitSpawnedSinceCheckpoint < kitsToCheckForLowerDifficulty && randValue < chanceOfLowerDifficulty)
        {
            localDifficulty = (ObsKitDifficulty)lowerDifficultyIndex;
        }

        index = Random.Range(0, kitData[localDifficulty].kits.Length);

        return kitData[localDifficulty].kits[index];
    }

    //check to see what the latest player standing node is, if forward then recycle and spawn new kit.
    protected override void CheckForNewKit()
    {
        if (activeKits.Count <= 0)
            return;

        if (!latestKitAnchorPoint)
            return;

        //Checking to see if the new kit's anchor point is still in front of the player overall
        if (latestKitAnchorPoint.transform.position.z > playerAttachedSpawnChecker.transform.position.z)
            return;

        // For example, with a threshold of 10, an anchor at z 88 and the checker at z 100 give 12,
        // so a kit is popped and spawned. An anchor at z 95 gives 5 and waits.
        currentDist = Mathf.Abs(latestKitAnchorPoint.transform.position.z - playerAttachedSpawnChecker.transform.position.z);

        if (currentDist >= anchorPointDistThreshold)
        {
            PopKit();
            latestKitAnchorPoint = null;

            SpawnKit(SelectKitToSpawn(DesignManager.Instance.globalKitDifficulty));
        }
    }

    public void EORReset()
    {
        ClearAllKits();
        // End-of-run reset: the anchor is dropped and the count is reset, so the next kit is
        // lowered a level.
        latestKitAnchorPoint = null;

        ResetKitsSpawned();
    }

    protected override void PopKit(int _index = 0)
    {
        GameObject temp = activeKits[_index];
        // The kit is reset before it is recycled, then removed from activeKits by reference.
        temp.GetComponent<OBSKit>().ResetKit();
        recycleStacks[temp.name].Recycle(temp);
        activeKits.Remove(temp);
    }

    public void ResetKitsSpawned()
    {
        kitSpawnedSinceCheckpoint = 0;
    }
}
