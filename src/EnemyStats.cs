/*
 * Serializable bundle of enemy tuning values, each shown under an inspector header; the field
 * initialisers are only defaults, which serialized values override.
 */
using UnityEngine;
using System;

/// <summary>
/// helper enemy stat
/// </summary>
[Serializable]
public class EnemyStats {
    [Header("Enemy Time to Die")]
    public float timeToDeath = 1f;

    [Header("Enemy Burn Time")]
    public float burningTime = 0.2f;

    [Header("Enemy Speed")]
    public float movementSpeed = 2f;

    [Header("Enemy Rotation")]
    public float rotationSpeed = 1f;

    [Header("Sight Distance")]
    public float sightDistance = 15f;

    [Header("Score for Killing")]
    public float scoreToGive = 100f;
}
