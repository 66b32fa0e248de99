using UnityEngine;

/// <summary>
/// Game services (leaderboards) through Unity's Social API.
/// </summary>
public class SocialServices
{
	public void Authenticate()
	{
		Social.localUser.Authenticate(OnAuthenticated);
	}

	/// <summary>
	/// Posts the score only for a signed-in player.
	/// </summary>
	public void ReportScore(int nScore, string strLeaderboardID)
	{
		if (Social.localUser.authenticated)
			Social.ReportScore(nScore, strLeaderboardID, OnScoreReported);
	}

	private void OnAuthenticated(bool bSuccess)
	{
		Debug.Log("Social authentication " + (bSuccess ? "succeeded" : "failed"));
	}

	private void OnScoreReported(bool bSuccess)
	{
		Debug.Log("Score report " + (bSuccess ? "succeeded" : "failed"));
	}
}
