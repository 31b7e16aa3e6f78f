/*
 * The store tab; UI_Store.SwitchStoreState takes its int value from the tab buttons.
 */
public enum StoreState {
	Characters = 0,
	Torches = 1
}
