/*
 * One id per UI panel; the value is the panel's index in PanelManager.panels. GameManager reads three
 * panels by fixed index: 5 (OfflineCoins: the upgrades FTUE waits until the offline-coins panel closes,
 * and UI_OfflineCoins.OnDisable asks again), 11 (Duels: after a round that came from a tournament the
 * update popup must not cover the Duels screen) and 17 (Popups: neither the upgrades FTUE, the offline
 * coins nor the update popup may open over a popup that is showing).
 */
public enum PanelID {
	Splash = 0,
	MainMenu = 1,
	HUD = 2,
	Distance = 3,
	Pause = 4,
	OfflineCoins = 5,
	EOR = 6,
	Upgrades = 7,
	Store = 8,
	Achievements = 9,
	Settings = 10,
	Duels = 11,
	TournamentDetails = 12,
	FTUE = 13,
	Currency = 14,
	AchievementUnlock = 15,
	Loading = 16,
	Popups = 17
}
