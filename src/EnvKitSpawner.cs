/*
 * Lays out the environment track as a chain of pooled kit prefabs, each attached at the previous
 * kit's end node, and moves between normal environments and a graveyard section through dedicated
 * transition pieces. Awake turns the inspector lists into dictionaries. SpawnInitialKits or
 * SpawnInitialBossMinigameKits builds the opening chain. After that, CheckForNewKit recycles the
 * oldest kit and appends one more each time the player passes the third active kit. firstCheck,
 * graveyardKitActive and currentKitCounter decide when the chain enters or leaves the graveyard.
 * SpawnKit clears graveyardKitActive once a kit is added while the current type is Graveyard,
 * which lets a single graveyard kit follow each transition into it.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnvKitSpawner : BaseKitSpawner
{
    public static EnvKitSpawner Instance = null;
    [HideInInspector]
    public EnvironmentType currentEnvironmentType;
    [HideInInspector]
    public Transform playerStandingPos;

    [Header("Environment Kits")]
    public List<EnvKitData> allKitData = new List<EnvKitData>();
    /// <summary>
    /// Kit prefabs for each environment type, filled once in Awake from allKitData.
    /// </summary>
    private Dictionary<EnvironmentType, GameObject[]> kitData = new Dictionary<EnvironmentType, GameObject[]>();

    [Header("Transition Kits")]
    [SerializeField]            
    private List<TransitionKit> toGraveyard = new List<TransitionKit>();
    [SerializeField]            
    private List<TransitionKit> fromGraveyard = new List<TransitionKit>();

    /// <summary>
    /// Transition prefabs. The to-graveyard map is keyed by the environment being left; the
    /// from-graveyard map is keyed by the environment being entered.
    /// </summary>
    private Dictionary<EnvironmentType, GameObject> transitionToGraveyard = new Dictionary<EnvironmentType, GameObject>();
    private Dictionary<EnvironmentType, GameObject> transitionFromGraveyard = new Dictionary<EnvironmentType, GameObject>();

    [HideInInspector]
    public Kit currentKit;
    private bool graveyardKitActive = false;
    /// <summary>
    /// False until the first CheckForNewKit after an opening spawn, which handles leaving the
    /// graveyard that ends the opening chain.
    /// </summary>
    private bool firstCheck = false;

    /// <summary>
    /// Counts appended kits and wraps from 5 back to 0. A value of 3 is when a mini-boss graveyard
    /// run can begin.
    /// </summary>
    private int currentKitCounter = 0;

    private void Awake()
    {
        // Only the first instance becomes Instance, but every instance still builds its own
        // dictionaries.
        if (Instance == null)
            Instance = this;

        AssignKitDictionary();
    }

    public override void SpawnInitialKits()
    {
        firstCheck = false;
        // The saved kit difficulty value is cast directly to an environment type.
        SetCurrentEnvironment((EnvironmentType)SaveData.GetCurrentKitDifficulty());
        SpawnKit(SelectKitToSpawn(currentEnvironmentType));
        currentKitCounter = 0;

        //Spawn 3 kits of the current enviornment
        for (int i = 0; i < 3; i++)
        {
            SpawnKit(SelectKitToSpawn(currentEnvironmentType));
        }

        DesignManager.Instance.miniBossSpawned = true;

        //Its time for the mini-boss
        //spawn a transition piece into the gravsyard
        graveyardKitActive = true;

        // The opening is four kits of the current environment, then the transition into the
        // graveyard (tagged Graveyard), then one graveyard kit: six kits in all.
        GameObject temp = SpawnKit(transitionToGraveyard[currentEnvironmentType]);
        temp.GetComponent<Kit>().type = EnvironmentType.Graveyard;

        temp = SpawnKit(SelectKitToSpawn(EnvironmentType.Graveyard));
        // The graveyard kit is tagged with the starting environment type, not Graveyard.
        temp.GetComponent<Kit>().type = currentEnvironmentType;

        // Index 1 is used because kit 0 is placed 20 units behind the player node.
        currentKit = activeKits[1].GetComponent<Kit>();
    }

    /// <summary>
    /// A shorter opening for the boss minigame: one environment kit, the to-graveyard transition,
    /// one graveyard kit and the from-graveyard transition. currentKit is the transition piece at
    /// index 1.
    /// </summary>
    public void SpawnInitialBossMinigameKits()
    {
        firstCheck = false;
        SetCurrentEnvironment((EnvironmentType)SaveData.GetCurrentKitDifficulty());
        SpawnKit(SelectKitToSpawn(currentEnvironmentType));
        currentKitCounter = 0;

        DesignManager.Instance.miniBossSpawned = true;

        //Its time for the mini-boss
        //spawn a transition piece into the gravsyard
        graveyardKitActive = true;

        GameObject temp = SpawnKit(transitionToGraveyard[currentEnvironmentType]);
        temp.GetComponent<Kit>().type = EnvironmentType.Graveyard;

        temp = SpawnKit(SelectKitToSpawn(EnvironmentType.Graveyard));
        temp.GetComponent<Kit>().type = currentEnvironmentType;

        currentKit = activeKits[1].GetComponent<Kit>();

        SpawnKit(transitionFromGraveyard[currentEnvironmentType]);
    }

    protected override void CheckForNewKit()
    {
        // Fires once the player node reaches the third active kit's origin. The oldest kit is then
        // popped and exactly one kit is appended.
        if (Player.Instance.GetNodePositon().z >= activeKits[2].transform.position.z)
        {
            PopKit(0);
            currentKit = activeKits[1].GetComponent<Kit>();

            EnvironmentType typeToSpawn = currentEnvironmentType;

            // On the first pass after an opening, the chain already ends inside the graveyard. So
            // the current type becomes Graveyard and the target becomes the environment for the
            // saved difficulty, which leads below to a from-graveyard transition.
            if(!firstCheck)
            {
                DesignManager.Instance.currentEnvIndex++;
                typeToSpawn = DesignManager.Instance.environmentOrder[SaveData.GetCurrentKitDifficulty()];
                currentEnvironmentType = EnvironmentType.Graveyard;
                firstCheck = true;
            }

            // When the counter is 3 and no mini-boss is marked as spawned, a graveyard run starts.
            // graveyardKitActive stays true through the to-transition, so the next pass appends
            // one graveyard kit instead of leaving.
            if (currentKitCounter == 3 && !DesignManager.Instance.miniBossSpawned)
            {
                DesignManager.Instance.miniBossSpawned = true;

                graveyardKitActive = true;
                typeToSpawn = EnvironmentType.Graveyard;
            }

            else if (currentEnvironmentType == EnvironmentType.Graveyard && !graveyardKitActive)
            { 
                // Leaving the graveyard after its kit is placed: within 100 units of the
                // milestone, the next difficulty's environment is chosen, wrapping past the last
                // one. With COUNT 4, difficulty 2 gives index 3 and difficulty 3 gives 0.
                if (SaveData.GetCurrentMilestoneValue() - Player.Instance.GetNodePositon().z <= 100)
                {
                    int difficulty = (int)DesignManager.Instance.globalKitDifficulty;
                    difficulty++;
                    if (difficulty >= (int)ObsKitDifficulty.COUNT)
                        difficulty = 0;

                    typeToSpawn = DesignManager.Instance.environmentOrder[difficulty];
                }
                else
                {
                    typeToSpawn = DesignManager.Instance.environmentOrder[SaveData.GetCurrentKitDifficulty()];
                }    
            }

            // A type change spawns a transition instead of a normal kit, and the transition is
            // tagged with the type it leads into.
            if (typeToSpawn != currentEnvironmentType)
            {


                GameObject temp = SpawnKit(currentEnvironmentType == EnvironmentType.Graveyard 
                    ? transitionFromGraveyard[typeToSpawn] : transitionToGraveyard[currentEnvironmentType]);
                temp.GetComponent<Kit>().type = currentEnvironmentType == EnvironmentType.Graveyard ? typeToSpawn : EnvironmentType.Graveyard; 
                currentEnvironmentType = typeToSpawn;

            }
            else
            {
                GameObject temp = SpawnKit(SelectKitToSpawn(currentEnvironmentType));
                temp.GetComponent<Kit>().type = currentEnvironmentType;
            }

            currentKitCounter++;

            if (currentKitCounter == 5)
                currentKitCounter = 0;
        }
    }

    protected override GameObject SpawnKit(GameObject _kitToSpawn, bool _overridePosition = false)
    {
        // Recycle stacks are keyed by prefab name. The instance is renamed to that name below so
        // PopKit can find its stack.
        if (!recycleStacks.ContainsKey(_kitToSpawn.name))
        {
            recycleStacks.Add(_kitToSpawn.name, new RecycleStack());
        }

        GameObject temp = recycleStacks[_kitToSpawn.name].RetrieveOrCreate(_kitToSpawn, true);
        temp.transform.SetParent(kitParent, false);

        // Normally the new kit attaches at the last kit's end node. With no kits active, it goes
        // behind the player node as a position local to kitParent: 35 units back for a boss battle
        // minigame, 20 otherwise.
        if (activeKits.Count > 0)
        {
            Vector3 kitPos = activeKits[activeKits.Count - 1].GetComponent<Kit>().endNode.position;
            temp.transform.position = kitPos;
        }
        else if (MinigameManager.minigameActive)
        {
            Vector3 pos = Player.Instance.GetNodePositon();

            pos.z -= MinigameManager.currentMinigameData.minigameType == MinigameType.BossBattle ? 35 : 20;

            temp.transform.localPosition = pos;
        }
        else
        {
            Vector3 pos = Player.Instance.GetNodePositon();
            pos.z -= 20;
            temp.transform.localPosition = pos;
        }

        temp.name = _kitToSpawn.name;
        activeKits.Add(temp);

        // Any kit added while the current type is Graveyard marks the graveyard kit as placed.
        if (currentEnvironmentType == EnvironmentType.Graveyard)
            graveyardKitActive = false;

        return temp;
    }      
    
    private void SetCurrentEnvironment(EnvironmentType _type)
    {
        currentEnvironmentType = _type;
    }

    public GameObject SelectKitToSpawn(EnvironmentType _type)
    {
        // Unity's integer Random.Range excludes its upper bound, so any index of the array can
        // come out. The type must have a non-empty entry.
        int index = Random.Range(0, kitData[_type].Length);
        return kitData[_type][index];
    }

    /// <summary>
    /// Entries move into the dictionaries and the lists are emptied. A repeated environment type
    /// makes Dictionary.Add throw.
    /// </summary>
    private void AssignKitDictionary()
    {
        for(int i = 0; i < allKitData.Count; i++)
        {
            kitData.Add(allKitData[i].envType, allKitData[i].kits);
        }
        allKitData.Clear();


        for (int i = 0; i < toGraveyard.Count; i++)
        {
            transitionToGraveyard.Add(toGraveyard[i].envType, toGraveyard[i].kit);
        }
        toGraveyard.Clear();


        for (int i = 0; i < fromGraveyard.Count; i++)
        {
            transitionFromGraveyard.Add(fromGraveyard[i].envType, fromGraveyard[i].kit);
        }
        fromGraveyard.Clear();
    }

    public void EORReset()
    {
        ClearAllKits();
        // After clearing, the environment restarts from the first entry of the design order.
        currentEnvironmentType = DesignManager.Instance.environmentOrder[0];
    }
}
