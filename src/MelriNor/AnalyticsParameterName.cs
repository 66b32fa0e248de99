/*
 * Holds the key strings for analytics event parameters as compile-time constants. Their values are
 * copied into each caller when it is compiled, so renaming a key requires rebuilding the code that
 * uses it.
 */
namespace MelriNor
{
	public static class AnalyticsParameterName
	{
		public const string CURRENT_LEVEL_ID = "currentLevelID";

		public const string ITEM_TYPE = "itemType";

		public const string CROSS_SELL_IMG = "crossSellIMG";

		public const string CROSS_SELL_BUNDLE_ID = "crossSellBundleID";

		public const string CROSS_SELL_SOURCE = "crossSellSource";

		public const string NOTIFICATION_ID = "notificationID";

		/// <summary>
		/// The key is userHour, which differs from the constant's name.
		/// </summary>
		public const string NOTIFICATION_TIME = "userHour";

		public const string IAP_WINDOW_ORIGIN = "iapWindowOrigin";

		public const string REWARDED_LEVEL_ID = "rewardedLevelID";

		public const string FACEBOOK_OPEN_MODE = "facebookOpenMode";

		public const string INSTAGRAM_OPEN_MODE = "instagramOpenMode";

		public const string DEEP_LINK_ORIGIN = "deepLinkOrigin";

		public const string LEVEL_PLAYTIME = "levelPlaytime";

		public const string DEVICE_COUNT = "deviceCount";

		public const string IS_ONLINE = "isOnline";

		public const string SOUND_MODE = "soundMode";

		public const string SHOW_AD_SOURCE = "showAdSource";

		public const string PUZZLE_NAME = "puzzleName";
	}


}
