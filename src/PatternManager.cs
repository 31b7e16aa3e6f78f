/*
 * Obstacle kit difficulty levels, with COUNT as the bound, plus Inspector-set speed multipliers
 * per level.
 */
using System;
using UnityEngine;

public enum ObsKitDifficulty {
	Null,
	One,
	Two,
	Three,
	Four,
	COUNT
}

[Serializable]
public class SpeedMultipliers {
	[Header("Difficulty")]
	public ObsKitDifficulty kitDifficulty;
	[Header("Speed Multiplier")]
	[Range(1, 3)]
	public float multiplier = 1;
}
