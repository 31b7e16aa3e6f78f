/*
 * Environment kits. Values 0..4 are the ordered environments (kit difficulty is cast to this type and
 * indexes DesignManager.environmentOrder); Graveyard is the transition area between them.
 */
public enum EnvironmentType {
	Bramble = 0,
	Forest = 1,
	Swamp = 2,
	Farmland = 3,
	Mountains = 4,
	Graveyard = 5
}
