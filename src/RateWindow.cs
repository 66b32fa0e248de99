using MelriNor;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Asks for a store rating. "Rate" opens the store page and "Never" refuses; both stop the prompt.
/// "NotNow" leaves it on. Each reports its analytics event and goes on with onClose.
/// </summary>
public class RateWindow : Window
{
	public const string STORE_URL = "https://play.google.com/store/apps/details?id=YOUR_BUNDLE_ID";

	public void Initialize(UnityAction onClose)
	{
		m_onClose = onClose;
		AddText("Message", "RATE_MESSAGE");
		AddButton("Rate", "RATE", OnRate);
		AddButton("NotNow", "NOT_NOW", () => Answer(AnalyticsEventName.RATE_MESSAGE_NOTNOW_CLICKED, false));
		AddButton("Never", "NEVER", () => Answer(AnalyticsEventName.RATE_MESSAGE_NEVER_CLICKED, true));

		MainAnalyticsService.StaticReportEvent(AnalyticsEventName.RATE_MESSAGE_SHOWN);
	}

	private void OnRate()
	{
		if (IsClosed)
			return;

		Application.OpenURL(STORE_URL);
		Answer(AnalyticsEventName.RATE_MESSAGE_GIVE5_CLICKED, true);
	}

	private void Answer(string strEvent, bool bDisablePrompt)
	{
		if (IsClosed)
			return;

		MainAnalyticsService.StaticReportEvent(strEvent);
		if (bDisablePrompt)
			GameplayInfo.Instance.m_save.m_bRateEnabled = false;

		Close(m_onClose);
	}
}
