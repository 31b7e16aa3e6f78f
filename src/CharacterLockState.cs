/*
 * Whether a character or torch is owned.
 */
public enum CharacterLockState {
	Locked = 0,
	Unlocked = 1
}
