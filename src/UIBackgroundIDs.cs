/*
 * Locations of the menu's 3D background camera (the Animator int "Location").
 */
public enum UIBackgroundIDs {
	MainMenu = 0,
	Store = 1,
	Upgrades = 2,
	Achievements = 3,
	Settings = 4
}
