/// <summary>
/// Game services IDs.
/// </summary>
public static class SocialServicesConfig
{
	public const string LEADERBOARD_ID = "YOUR_LEADERBOARD_ID";

	public static string GetLeaderboardID()
	{
		return LEADERBOARD_ID;
	}
}
