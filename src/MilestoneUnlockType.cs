/*
 * What a milestone unlock id names (found from "char" or "torch" in the id).
 */
public enum MilestoneUnlockType {
	Character = 0,
	Torch = 1,
	Coin = 2
}
