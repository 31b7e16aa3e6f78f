/*
 * Rarity of a character or torch; picks the store badge and the beam colour.
 */
public enum CharacterRarity {
	Common = 0,
	Rare = 1,
	Legendary = 2,
	VIP = 3,
	Halloween = 4
}
