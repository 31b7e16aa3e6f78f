/*
 * The settings of one event minigame, set in the inspector on a MinigameNotifier and handed to
 * MinigameManager.StartMinigame. The overrides replace the player's upgrade counters for the
 * minigame, minigameDifficulty sets the obstacle-kit difficulty, and distanceOfDifficulty is the
 * distance (in metres) the enemies' speed and health are scaled as if the player had reached.
 */
using System;
using UnityEngine;

[Serializable]
public class MinigameData
{
    [Header("Minigame")]
    public MinigameType minigameType = MinigameType.Normal;
    public ObsKitDifficulty minigameDifficulty = ObsKitDifficulty.One;
    [Tooltip("Metres the enemy difficulty is calculated for (EnemyManager)")]
    public int distanceOfDifficulty;

    [Header("Upgrade Overrides (upgrade counters used for this minigame)")]
    public int damageOverride;
    public int lengthOverride;
    public int lifeOverride;
    public int criticalOverride;
}
