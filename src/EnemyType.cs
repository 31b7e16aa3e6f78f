/*
 * Enemy kinds, a key of EnemyManager.enemyPrefabs and DesignManager.enemyDeathText. Fairy is the
 * GoldenFairy and Exploding the ExplodingGhoul.
 */
public enum EnemyType {
	Ghost = 0,
	Skeleton = 1,
	ForestBeast = 2,
	Fairy = 3,
	Exploding = 4
}
