/*
 * Obstacle kit component. It holds its spawn points, selects them for spawning, marks one special
 * spawner for a chest or powerup, and owns an anchor object that ObsKitSpawner watches to decide
 * when to spawn the next kit. CreateAnchorTransform places the anchor at the kit origin facing
 * backwards. Update then moves it every frame at the enemy distance speed, unless the kit is
 * locked for a boss. ResetKit returns the kit to its starting state before it is recycled.
 */
using UnityEngine;

public class OBSKit : MonoBehaviour
{
    [Header("Attach Nodes")]
    public Transform endNode;
    public GameObject kitAnchorPoint;
    public float kitLength;

    [Header("Refernece Mesh")]
    public GameObject refernceMesh;

    [Header("Spawn Point Parent")]
    public Transform spawnsParent;

    [Header("Kit Difficulty")]
    public ObsKitDifficulty difficulty;

    [HideInInspector]
    public ObsKitDifficulty currentDifficulty;

    [Header("Spawn Points")]
    public EnemySpawner[] spawnPoints;

    [Header("Special Spawns")]
    public EnemySpawner[] specialSpawners;

    [Header("Is this Kit Used in Boss Battles")]
    public bool isBossBattle = false;
    public bool lockKitForBoss = false;
    public bool specialItemHasSpawned = false;

    public int enemiesToSpawn;

    [HideInInspector]
    public bool movementLocked = true;

    private void Start()
    {
        currentDifficulty = difficulty;
        refernceMesh.SetActive(false);
        movementLocked = true;
        AssignSpecialSpawners();
    }

    private void Update()
    {
        if (lockKitForBoss)
            return;

        MoveAnchorForward();
    }

    /// <summary>
    /// Called from ObsKitSpawner.PopKit before recycling. It restores the base difficulty and
    /// flags, resets each spawn point and destroys the anchor, so a reused kit starts fresh.
    /// </summary>
    public void ResetKit()
    {
        currentDifficulty = difficulty;

        for (int i = 0; i < spawnPoints.Length; i++)
        {
            spawnPoints[i].ResetSpawner();
        }

        lockKitForBoss = false;
        movementLocked = true;
        specialItemHasSpawned = false;

        AssignSpecialSpawners();

        if (kitAnchorPoint != null)
        {
            Destroy(kitAnchorPoint.gameObject);
            kitAnchorPoint = null;
        }

        enemiesToSpawn = spawnPoints.Length;
    }

    public void SetSpawns()
    {       
        for (int i = 0; i < spawnPoints.Length; i++)
        {
            // A missing spawn point throws, which stops the loop so the remaining points are not
            // selected.
            if(spawnPoints[i] == null)
            {
                Debug.Log("Spawn Points Cooked");
                Debug.Log("Kit Name: " + gameObject.name);
                throw new UnityException("Fix the Missing spawn points");
            }

            spawnPoints[i].SelectForSpawn();
        }
    }

    public void SetForSpecial(SpecialType _type)
    {
        // Does nothing when there are no special spawners. Otherwise one is chosen at random, and
        // any index can come out because the upper bound is excluded.
        if(specialSpawners.Length <= 0)
        {
            Debug.Log("Spawners Length is 0");
            return;
        }

        int index = Random.Range(0, specialSpawners.Length);
        specialSpawners[index].SelectForSpecial(_type);    
    }

    public void AssignSpecialSpawners()
    {
        for (int i = 0; i < specialSpawners.Length; i++)
        {
            specialSpawners[i].spawningSpecial = true;
        }
    }

    public void CreateAnchorTransform()
    {
        if(kitAnchorPoint != null)
        {
            Destroy(kitAnchorPoint.gameObject);
            kitAnchorPoint = null;
        }

        // The anchor is a child at the kit origin with its forward flipped, and it becomes the
        // spawner's latest anchor. kitLength is taken from the end node's local z.
        kitAnchorPoint = Instantiate(ObsKitSpawner.Instance.kitAnchorPointPrefab, transform, false);
        kitAnchorPoint.transform.localPosition = Vector3.zero;
        kitAnchorPoint.transform.forward = -kitAnchorPoint.transform.forward;

        ObsKitSpawner.Instance.latestKitAnchorPoint = kitAnchorPoint;
        kitLength = endNode.transform.localPosition.z;
    }

    //Dynamically moving the anchor point piece forwards back through the kit based on speed without using a moving platform
    private void MoveAnchorForward()
    {
        // Unity's bool test also treats a destroyed anchor as missing.
        if (!kitAnchorPoint)
            return;

        kitAnchorPoint.transform.position += kitAnchorPoint.transform.forward * Time.deltaTime * EnemyManager.Instance.distanceSpeed;
    }
}
