/// <summary>
/// What an enemy patrol's step came to (EnemyPatrol.OnMoveTo): nothing, walks on, stepped onto the head's
/// tile, ran into the head (the level fails), or stands on a target tile.
/// </summary>
public enum eEnemyState
{
	eIdle,
	eKeepMoving,
	eCollision,
	eCrashed,
	eOnATarget
}
