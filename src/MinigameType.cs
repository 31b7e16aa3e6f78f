/*
 * Event minigame kinds; Normal is the regular run.
 */
public enum MinigameType {
	Normal = 0,
	BossBattle = 1,
	Horde = 2
}
