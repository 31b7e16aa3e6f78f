using System;
using System.Runtime.CompilerServices;
using UnityEngine;

public class EnemySpawner : MonoBehaviour
{
	public float currentMoveSpeed;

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
		this.myKit = base.GetComponentInParent<OBSKit>();
		this.isBossBattle = this.myKit.isBossBattle;
		if (!this.isBossBattle)
		{
			if (this.spawnFromGround)
			{
				this.spawnRadius = 10f;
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
							this.moveSpeedScalar = Mathf.Lerp(this.moveSpeedScalar, 1f, 4f * Time.deltaTime);
							Vector3 position = base.transform.position;
							this.currentMoveSpeed = EnemyManager.Instance.distanceSpeed * EnemyManager.currentMulitpler * this.moveSpeedScalar;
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
			Vector3 nodePositon = Player.Instance.GetNodePositon();
			float num = Vector3.Distance(nodePositon, base.transform.position);
			if (num <= this.spawnRadius && !this.spawningSpecial)
			{
				this.SpawnRequestedEnemy(false);
			}
			else
			{
				if (num <= this.spawnRadius && this.spawningSpecial && this.isSelectedForSpawn)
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
			GameObject enemyToSpawn = EnemyManager.Instance.GetEnemyToSpawn(this.enemyToSpawn);
			enemyToSpawn.transform.SetParent(EnemyManager.Instance.transform);
			Vector3 position = base.transform.position;
			Vector3 forward = base.transform.forward;
			enemyToSpawn.transform.position = position;
			enemyToSpawn.transform.forward = forward;
			Enemy component = enemyToSpawn.GetComponent<Enemy>();
			component.Init();
			component.position = position;
			component.rotation = enemyToSpawn.transform.rotation;
			if (this.isBossBattle)
			{
				PFXManager.PlayPFX(component.minibossSpawnedPFX, component.transform.position, component.transform);
			}
			EnemyManager.Instance.activeEnemies.Add(component);
			if (this.spawnFromGround)
			{
				component.ChangeState(EnemyState.Spawning);
			}
			else
			{
				if (this.isChasing)
				{
					component.ChangeState(EnemyState.Chasing);
					component.PlayAnimation("Movement");
				}
				else
				{
					component.ChangeState(EnemyState.Roaming);
					component.PlayAnimation("Movement");
				}
			}
			component.kitSpawnedIn = this.parentKit;
			component.ToggleStunnedState(false, true);
			if (this.enemyToSpawn == EnemyType.Fairy)
			{
				AudioController.Play("Fairy_Jingle");
			}
			this.hasSpawned = true;
			if (this.myKit.isBossBattle && MinibossManager.spawningKit)
			{
				MinibossManager.spawningKit = false;
			}
		}
	}

	private void SpawnRequestedItem(SpecialType _itemToSpawn)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(DesignManager.specialItemPrefabs[_itemToSpawn]);
		gameObject.transform.position = base.transform.position;
		gameObject.transform.forward = base.transform.forward;
		this.isSelectedForSpawn = false;
		PowerupManager.Instance.activeSpecialItems.Add(gameObject);
		this.myKit.specialItemHasSpawned = true;
	}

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

	public void OnDrawGizmos()
	{
		if (base.GetComponentInParent<OBSKit>())
		{
			Vector3 position = base.transform.position;
			Vector3 vector = base.transform.position + base.transform.forward * 1.5f;
			Gizmos.DrawLine(position, vector);
			Vector3 vector2 = vector + -base.transform.forward * 0.5f;
			vector2 += base.transform.right * 0.5f;
			Gizmos.DrawLine(vector, vector2);
			vector2 = vector + -base.transform.forward * 0.5f;
			vector2 -= base.transform.right * 0.5f;
			Gizmos.DrawLine(vector, vector2);
			if (EnemyManager.enemyPrefabs.ContainsKey(this.enemyToSpawn))
			{
				Enemy component = EnemyManager.enemyPrefabs[this.enemyToSpawn][0].GetComponent<Enemy>();
				ObsKitDifficulty difficulty = base.GetComponentInParent<OBSKit>().difficulty;
				float num = component.enemyStats.movementSpeed * EnemyManager.speedMultipliers[difficulty];
				float d = num * 2f;
				Vector3 vector3 = base.transform.position + base.transform.forward * d;
				Gizmos.color = Color.red;
				Gizmos.DrawLine(vector, vector3);
			}
		}
	}
}
