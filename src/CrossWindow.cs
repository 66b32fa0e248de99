using MelriNor;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Cross-promotion of another app: its picture, "Install" (opens its store link and remembers the
/// click, so it is not offered again) and "Close".
/// </summary>
public class CrossWindow : Window
{
	private RemoteSingleCrossPromoData m_data;

	public void Initialize(UnityAction onClose, RemoteSingleCrossPromoData data)
	{
		m_onClose = onClose;
		m_data = data;

		AddImage("Image", data.m_sprite);
		AddButton("Install", "INSTALL", OnInstall);
		AddButton("Close", "close", () => Close(m_onClose));
	}

	private void OnInstall()
	{
		if (IsClosed)
			return;

		Application.OpenURL(m_data.m_strAppURL);
		GameplayInfo.Instance.m_save.SetCrossPromoClicked(m_data.m_strBundleID);
		MainAnalyticsService.StaticReportEvent(AnalyticsEventName.CROSS_SELL_CLICKED);

		Close(m_onClose);
	}
}
