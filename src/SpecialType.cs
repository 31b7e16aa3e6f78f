/*
 * Special pickups spawned by kits. DesignManager.SelectPowerupToSpawn casts Random.Range(1, 3), so 1 and 2
 * are the two powerups.
 */
public enum SpecialType {
	Chest = 0,
	CoinFrenzy = 1,
	SuperCharge = 2
}
