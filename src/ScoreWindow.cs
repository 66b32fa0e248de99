using MelriNor;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// End of level: the level number, the shield charge before and after (percent) and the coins won.
/// "Next" hands the coins to the HUD and goes on, "Replay" reloads the level. When the extra reward
/// is offered, "Watch" plays a rewarded video that grants GameParameters.m_nIapWatchForCoins coins.
/// </summary>
public class ScoreWindow : Window
{
	private Button m_watchButton;

	public void Initialize(UnityAction onReload, UnityAction onNext, int nLevelNo, float fShieldFrom, float fShieldTo, uint nCoins, bool bShowAdditionalReward)
	{
		AddText("Level", "LEVEL", nLevelNo.ToString());
		AddText("Shield", "SHIELD", Percent(fShieldFrom) + " > " + Percent(fShieldTo));
		AddText("Coins", "COINS", nCoins.ToString());

		AddButton("Next", "NEXT", () => Close(() =>
		{
			GameplayInfo.Instance.ReceiveEndOfLevelReward();
			if (onNext != null)
				onNext();
		}));
		AddButton("Replay", "REPLAY", () => Close(onReload));

		if (bShowAdditionalReward)
			m_watchButton = AddButton("Watch", "WATCH", OnWatch, GameController.Instance.m_gameParameters.m_nIapWatchForCoins.ToString());
	}

	private static string Percent(float fValue)
	{
		return Mathf.RoundToInt(fValue * 100.0f) + "%";
	}

	private void OnWatch()
	{
		MainAdsService ads = GameController.Instance.m_adsService;
		if (!ads.IsRewardedVideoReady())
			return;

		MainAnalyticsService.StaticReportEvent(AnalyticsEventName.SCORE_COINS_CLICKED);
		m_watchButton.interactable = false;
		ads.m_onRewardedFinish += OnRewardedFinish;
		ads.ShowRewardedVideo();
	}

	// The reward is granted even when the window has been closed meanwhile.
	private void OnRewardedFinish()
	{
		GameController.Instance.m_adsService.m_onRewardedFinish -= OnRewardedFinish;
		GameplayInfo.Instance.IncrementCoins(GameController.Instance.m_gameParameters.m_nIapWatchForCoins);

		if (m_watchButton != null)
			m_watchButton.gameObject.SetActive(false);
	}
}
