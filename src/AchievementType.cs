/*
 * Achievement kinds, named in column 0 of CSV/AllAchievements. Loops run from DefeatEnemy up to MAX, so
 * DefeatEnemy is first and MAX last.
 */
public enum AchievementType {
	DefeatEnemy = 0,
	AchieveScore = 1,
	CollectBoost = 2,
	CollectChest = 3,
	DefeatFairy = 4,
	UnlockCharacter = 5,
	UnlockTorch = 6,
	UpgradeItem = 7,
	MAX = 8
}
