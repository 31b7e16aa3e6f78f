/*
 * The active powerup.
 */
public enum PowerUpType {
	None = 0,
	CoinFrenzy = 1,
	SuperCharge = 2,
	SuperScore = 3
}
