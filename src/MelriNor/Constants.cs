namespace MelriNor
{
	/// <summary>
	/// Animation timings, in seconds.
	/// </summary>
	public static class Constants
	{
		// Spawn of the head and the start tile.
		public const float BUBBLY_SPAWN_DURATION = 0.5f;
		// How long the eyes stay shut in a blink.
		public const float BUBBLY_DURATION = 0.1f;
		// Ball elements growing in or shrinking out.
		public const float FIREBALL_SCALE_DURATION = 0.2f;
		// Pause between two blinks, and the closing or opening of the eyes.
		public const float BLINK_WAIT = 3f;
		public const float BLINK_TRANSITION = 0.1f;
		// Hint arrow: slide, then fade; the tap hint pulses out in two steps.
		public const float HINT_ANIMATION1_DURATION = 0.4f;
		public const float HINT_ANIMATION2_DURATION = 0.4f;
		public const float HINT_DEPTHWAYS_DURATION = 0.4f;
		// The head moving one tile, teleporting (fade out, then in), undoing a move.
		public const float TIP_MOVEMENT_DURATION = 0.15f;
		public const float TIP_TELEPORT_DURATION = 0.3f;
		public const float TIP_UNDO_DURATION = 0.1f;
		// One degree of the glow's endless spin.
		public const float TIP_ROTATE_DURATION = 0.1f;
		// A lit tile's ring spreading out when the level is won.
		public const float TILE_WIN_DURATION = 0.3f;
		// Each phase of the board exploding and coming back together.
		public const float COLLISION_EXPLOSIION_DURATION = 0.5f;
		// Delay before a bomb that reached zero blows up.
		public const float WAIT_BOMB_EXPLODE = 0.5f;
	}
}
