/*
 * Inspector pairing of an enemy type with the prefabs it may use.
 */
using System;
using UnityEngine;

[Serializable]
public class EnemyData {
	[Header("Enemy Type")]
	public EnemyType type;
	[Header("Prefab")]
	public GameObject[] possiblePrefabs;
}
