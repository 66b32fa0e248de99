/*
 * Holds the string names of analytics events as compile-time constants, so that callers share one
 * spelling instead of repeating literals. Each value is a C# const, which the compiler copies into
 * every caller, so a changed string only takes effect in assemblies rebuilt against this class.
 * The earlier values use camelCase and the later ones use snake_case. A few of the later values
 * end in an underscore.
 */
namespace MelriNor
{
	public static class AnalyticsEventName
	{
		public const string APP_START = "appStart";

		public const string ITEM_BUY_CLICKED = "itemBuyClicked";

		public const string ITEM_BOUGHT = "itemBought";

		public const string SHARE_CLICKED = "shareClicked";

		public const string TRY_SHOW_AD = "tryShowAD";

		public const string INTERSTITIAL_SHOWN = "interstitialShown";

		public const string IAP_WINDOW_SHOWN = "iapWindowShown";

		public const string IAP_WINDOW_CLOSED = "iapWindowClosed";

		public const string IAP_WINDOW_NEVER_CLICKED = "iapWindowNeverClicked";

		public const string RATE_MESSAGE_SHOWN = "rateMessageShown";

		public const string RATE_MESSAGE_GIVE5_CLICKED = "rateMessageGive5Clicked";

		public const string RATE_MESSAGE_NOTNOW_CLICKED = "rateMessageNowNowClicked";

		public const string RATE_MESSAGE_NEVER_CLICKED = "rateMessageNeverClicked";

		public const string NOTIFICATION_CLICKED = "notificationClicked";

		public const string REWARDED_LEVEL_BANNER_SHOWN = "rewardedLevelBannerShown";

		public const string REWARDED_LEVEL_PLAYED = "rewardedLevelPlayed";

		public const string REWARDED_VIDEO_COMPLETED = "rewardedVideoCompleted";

		public const string FACEBOOK_ICON_CLICKED = "facebookIconClicked";

		public const string INSTAGRAM_ICON_CLICKED = "instagramIconClicked";

		public const string DEEP_LINK_SOURCE_OPEN = "deepLinkSourceOpened";

		public const string UA_SOURCE_SET = "uaSourceSet";

		public const string LEVEL_STATISTICS_MEASUREMENT = "levelStatisticsMeasurement";

		public const string HINTS_BUTTON_CLICKED = "hintsButtonClicked";

		public const string HINTS_BUTTON_YES_CLICKED = "hintsButtonYesClicked";

		public const string HINTS_BUTTON_NO_CLICKED = "hintsButtonNoClicked";

		public const string MULTIPLE_DEVICES_DETECTED = "multipleDevicesDetected";

		/// <summary>
		/// The string says analytics where the constant name says button, so a search for one of
		/// the two words will not find the other.
		/// </summary>
		public const string LEADERBOARDS_BUTTON_CLICKED = "leaderboardsAnalyticsClicked";

		public const string LEVEL_CONFIGURATION_SET = "levelConfigurationSet";

		/// <summary>
		/// These three values leave out the hint word that their constant names carry. Code that
		/// matches event strings must use the values as written.
		/// </summary>
		public const string HINT_REWARD_PUZZLE_SOLUTION = "rewardPuzzleSolution";

		public const string HINT_REWARD_PUZZLE_NO = "rewardPuzzleNo";

		public const string HINT_REWARD_PUZZLE_COMPLETED = "rewardPuzzleCompleted";

		/// <summary>
		/// From here on, the values switch from camelCase to snake_case.
		/// </summary>
		public const string GAMEPLAY_START = "gameplayStart";
		/// <summary>
		/// This value and two of the next three end in an underscore, so any text appended to them
		/// stays separated from the last word.
		/// </summary>
		public const string LEVEL_COMPLETTED = "level_completed_";
		public const string ONBOARDING_COMPLETED = "onboarding_completed";
		public const string VIEW_INTERSTITIAL = "view_interstetial_";
		public const string BACK = "back_";
		public const string REWARDED_VIDEO_SHOWN = "rewardedads_view";
		public const string CROSS_SELL_CLICKED = "crosspromotion_click";
		public const string CROSS_SELL_SHOWN = "crosspromotion_view";

		/// <summary>
		/// For these four constants, the strings and not the names carry the item words. The string
		/// value is what any consumer receives.
		/// </summary>
		public const string SCORE_STARMANB_CLICKED = "score_vipBundle_clicked";
		public const string SCORE_RAREB_CLICKED = "score_reward_ball_clicked";
		public const string SCORE_SPINB_CLICKED = "score_reward_spin_clicked";
		public const string SCORE_COINS_CLICKED = "score_reward_coins_clicked";
	}


}
