/*
 * The game's top-level state. Menu is 0, the state before GameManager.Start sets one.
 */
public enum GameState {
	Menu = 0,
	InGame = 1,
	MiniBoss = 2,
	Paused = 3,
	GameOver = 4,
	FTUE = 5
}
