/*
 * Marks a point inside an OBSKit where an enemy or a special item appears once it is chosen. After
 * SelectForSpawn or SelectForSpecial, LateUpdate waits. In a boss kit during MiniBoss it counts
 * timeUntilSpawn down; otherwise CheckForSpawn fires when the player's node comes within
 * spawnRadius. Ground spawners also creep along world -z at the enemy distance speed, easing in
 * from zero. hasSpawned blocks a second enemy, and ResetSpawner restores the flags, timer, speeds
 * and local position so the kit can be reused.
 */
using System;
using UnityEngine;

public class EnemySpawner : MonoBehaviour
{
	public float currentMoveSpeed;

	/// <summary>
	/// Reset to 0 by ResetSpawner and eased toward 1, so a ground spawner's creep starts slowly.
	/// </summary>
	public float moveSpeedScalar;

	[Header("Adjust Spawn Distance")]
	public bool adjustSpawnDistance;

	[Header("Boss Battle Info")]
	public float timeUntilSpawn = 1f;

	private float timer;

	[Header("Enemy To Spawn")]
	public EnemyType enemyToSpawn;

	[Header("Start the Enemy in Chase Mode")]
	public bool isChasing;

	private OBSKit parentKit;

	private bool isSelectedForSpawn;

	private bool hasSpawned;

	[Header("Spawn Enemy From the ground")]
	public bool spawnFromGround;

	private Vector3 startPosition;

	[Header("My Kit")]
	public OBSKit myKit;

	[Header("Spawn Distance")]
	public float spawnRadius = 20f;

	public bool spawningSpecial;

	private SpecialType typeToSpawn;

	private bool isBossBattle;

	private void Start()
	{
		this.startPosition = base.transform.localPosition;
		// myKit and parentKit both come from GetComponentInParent, so they are the same kit. A
		// spawner with no OBSKit above it throws on the next line.
		this.myKit = base.GetComponentInParent<OBSKit>();
		this.isBossBattle = this.myKit.isBossBattle;
		if (!this.isBossBattle)
		{
			if (this.spawnFromGround)
			{
				this.spawnRadius = 10f;
				// For example, a ground spawner at local z 15 gets a radius of 25.
				this.SetAdjustedSpawnDistance();
			}
			else
			{
				this.spawnRadius = 1000f;
			}
		}
		else
		{
			this.spawnRadius = 100f;
		}
		this.timer = this.timeUntilSpawn;
		this.parentKit = base.GetComponentInParent<OBSKit>();
	}

	private void LateUpdate()
	{
		if (!this.parentKit.lockKitForBoss)
		{
			if (this.isSelectedForSpawn)
			{
				if (!this.hasSpawned)
				{
					// The boss path spawns on a timer with no distance check, but only in MiniBoss
					// state and in a boss kit.
					if (GameManager.IsCurrentGameState(GameState.MiniBoss) && this.isBossBattle)
					{
						this.timer -= Time.deltaTime;
						if (this.timer <= 0f)
						{
							this.SpawnRequestedEnemy(false);
							this.hasSpawned = true;
						}
					}
					else
					{
						if (this.spawnFromGround && !this.hasSpawned && !this.spawningSpecial)
						{
							// Lerp by 4·deltaTime eases exponentially: at 60 fps each frame closes
							// about 6.7% of the remaining gap to 1.
							this.moveSpeedScalar = Mathf.Lerp(this.moveSpeedScalar, 1f, 4f * Time.deltaTime);
							Vector3 position = base.transform.position;
							this.currentMoveSpeed = EnemyManager.Instance.distanceSpeed * EnemyManager.currentMulitpler * this.moveSpeedScalar;
							// Moves along world -z whatever the spawner's facing.
							position.z -= Time.deltaTime * this.currentMoveSpeed;
							base.transform.position = position;
						}
						this.CheckForSpawn();
					}
				}
			}
		}
	}

	private void CheckForSpawn()
	{
		if (GameManager.IsCurrentGameState(GameState.InGame))
		{
			Vector3 playerPosition = Player.Instance.GetNodePositon();
			float distance = Vector3.Distance(playerPosition, base.transform.position);
			// Enemies need spawningSpecial false. Items need it true and the spawner still
			// selected; SpawnRequestedItem clears the selection so one item spawns per selection.
			if (distance <= this.spawnRadius && !this.spawningSpecial)
			{
				this.SpawnRequestedEnemy(false);
			}
			else
			{
				if (distance <= this.spawnRadius && this.spawningSpecial && this.isSelectedForSpawn)
				{
					this.SpawnRequestedItem(this.typeToSpawn);
				}
			}
		}
	}

	private void SetAdjustedSpawnDistance()
	{
		this.spawnRadius += base.transform.localPosition.z;
	}

	public void SelectForSpawn(EnemyType _type)
	{
		this.isSelectedForSpawn = true;
		this.enemyToSpawn = _type;
	}

	public void SelectForSpawn()
	{
		this.isSelectedForSpawn = true;
	}

	public void SelectForSpecial(SpecialType _type)
	{
		this.typeToSpawn = _type;
		this.SelectForSpawn();
	}

	public bool IsAlreadySelected()
	{
		return this.isSelectedForSpawn;
	}

	private void SpawnRequestedEnemy(bool _overrideAllowed = false)
	{
		if (!this.hasSpawned)
		{
			GameObject enemyObject = EnemyManager.Instance.GetEnemyToSpawn(this.enemyToSpawn);
			enemyObject.transform.SetParent(EnemyManager.Instance.transform);
			Vector3 position = base.transform.position;
			Vector3 forward = base.transform.forward;
			enemyObject.transform.position = position;
			enemyObject.transform.forward = forward;
			Enemy enemy = enemyObject.GetComponent<Enemy>();
			// The enemy takes the spawner's position and facing; its own position and rotation
			// fields are filled from them after Init.
			enemy.Init();
			enemy.position = position;
			enemy.rotation = enemyObject.transform.rotation;
			if (this.isBossBattle)
			{
				PFXManager.PlayPFX(enemy.minibossSpawnedPFX, enemy.transform.position, enemy.transform);
			}
			EnemyManager.Instance.activeEnemies.Add(enemy);
			// Ground spawners start enemies in Spawning; others go straight to Chasing or Roaming
			// with the Movement animation.
			if (this.spawnFromGround)
			{
				enemy.ChangeState(EnemyState.Spawning);
			}
			else
			{
				if (this.isChasing)
				{
					enemy.ChangeState(EnemyState.Chasing);
					enemy.PlayAnimation("Movement");
				}
				else
				{
					enemy.ChangeState(EnemyState.Roaming);
					enemy.PlayAnimation("Movement");
				}
			}
			enemy.kitSpawnedIn = this.parentKit;
			enemy.ToggleStunnedState(false, true);
			if (this.enemyToSpawn == EnemyType.Fairy)
			{
				AudioController.Play("Fairy_Jingle");
			}
			this.hasSpawned = true;
			// A boss-kit spawn also clears MinibossManager.spawningKit.
			if (this.myKit.isBossBattle && MinibossManager.spawningKit)
			{
				MinibossManager.spawningKit = false;
			}
		}
	}

	private void SpawnRequestedItem(SpecialType _itemToSpawn)
	{
		// Items are freshly instantiated from the prefab table, while enemies come from
		// EnemyManager.GetEnemyToSpawn.
		GameObject specialItem = UnityEngine.Object.Instantiate<GameObject>(DesignManager.specialItemPrefabs[_itemToSpawn]);
		specialItem.transform.position = base.transform.position;
		specialItem.transform.forward = base.transform.forward;
		this.isSelectedForSpawn = false;
		PowerupManager.Instance.activeSpecialItems.Add(specialItem);
		this.myKit.specialItemHasSpawned = true;
	}

	/// <summary>
	/// isBossBattle is cleared here and set again only in Start; typeToSpawn and enemyToSpawn keep
	/// their values.
	/// </summary>
	public void ResetSpawner()
	{
		this.moveSpeedScalar = 0f;
		this.currentMoveSpeed = 0f;
		this.hasSpawned = false;
		this.isSelectedForSpawn = false;
		this.spawningSpecial = false;
		this.isBossBattle = false;
		this.timer = this.timeUntilSpawn;
		base.transform.localPosition = this.startPosition;
	}

	/// <summary>
	/// Draws an arrow 1.5 units along the spawner's facing. When the enemy type has a prefab, it
	/// adds a red line of length speed × 2 from the arrow tip, where speed is the prefab's movement
	/// speed times the kit's difficulty multiplier. For example, speed 3 with multiplier 1.5 draws
	/// 9 units.
	/// </summary>
	public void OnDrawGizmos()
	{
		if (base.GetComponentInParent<OBSKit>())
		{
			Vector3 position = base.transform.position;
			Vector3 arrowTip = base.transform.position + base.transform.forward * 1.5f;
			Gizmos.DrawLine(position, arrowTip);
			Vector3 arrowBarb = arrowTip + -base.transform.forward * 0.5f;
			arrowBarb += base.transform.right * 0.5f;
			Gizmos.DrawLine(arrowTip, arrowBarb);
			arrowBarb = arrowTip + -base.transform.forward * 0.5f;
			arrowBarb -= base.transform.right * 0.5f;
			Gizmos.DrawLine(arrowTip, arrowBarb);
			if (EnemyManager.enemyPrefabs.ContainsKey(this.enemyToSpawn))
			{
				Enemy enemy = EnemyManager.enemyPrefabs[this.enemyToSpawn][0].GetComponent<Enemy>();
				ObsKitDifficulty difficulty = base.GetComponentInParent<OBSKit>().difficulty;
				float speed = enemy.enemyStats.movementSpeed * EnemyManager.speedMultipliers[difficulty];
				float lineLength = speed * 2f;
				Vector3 lineEnd = base.transform.position + base.transform.forward * lineLength;
				Gizmos.color = Color.red;
				Gizmos.DrawLine(arrowTip, lineEnd);
			}
		}
	}
}
