/*
 * Defines three constant key strings for user properties.
 */
namespace MelriNor
{
	public static class UserProperty
	{
		public const string GROUP_AB = "GroupAB";

		public const string UA_SOURCE = "UASource";

		public const string LEVEL_CONFIGURATION = "LevelConfiguration";

	}


}
