/*
 * How UI_Upgrades checks affordability: as is, after coins were added, or after coins were removed.
 */
public enum CurrencyCheckType {
	Normal = 0,
	Add = 1,
	Remove = 2
}
