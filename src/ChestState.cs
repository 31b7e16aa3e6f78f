/*
 * State of a chest pickup.
 */
public enum ChestState {
	Idle = 0,
	Stunned = 1
}
