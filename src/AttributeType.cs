/*
 * Upgradeable attributes: the upgrade tab index, and four contiguous values from 0 (arrays of 4, loops to
 * CriticalHit).
 */
public enum AttributeType {
	Damage = 0,
	BatteryLength = 1,
	BatteryLife = 2,
	CriticalHit = 3
}
