/*
 * Enemy state machine. A new enemy holds 0 before its first ChangeState, which runs OnStateLeft for it,
 * so 0 is Idle (leaving it does nothing); leaving Spawning fires the animator's "Spawn" trigger.
 */
public enum EnemyState {
	Idle = 0,
	Spawning = 1,
	Roaming = 2,
	Chasing = 3,
	Stunned = 4,
	Recovery = 5,
	Dying = 6
}
