using MelriNor;
using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The coins of a reward notification. A reward is pending only when the game was opened from such a
/// notification; it is granted once, at start, through ReceiveReward.
/// </summary>
public class NotificationService : MonoBehaviour
{
	public uint m_nRewardCoins = 50;

	// The id of the notification that opened the game. OneSignal's opened handler
	// (GameController.HandleNotificationOpened) sets it before Initialize runs.
	public static string s_strOpenedNotificationID;

	// Set by Initialize when the game was opened from a reward notification, until ReceiveReward.
	public bool m_bHasPendingReward;

	/// <summary>
	/// Takes up the opened notification, if any, and reports it.
	/// </summary>
	public void Initialize()
	{
		if (s_strOpenedNotificationID == null)
			return;

		m_bHasPendingReward = true;
		MainAnalyticsService.StaticReportEvent(AnalyticsEventName.NOTIFICATION_CLICKED, new AnalyticsParameter[] {
			new AnalyticsParameter(AnalyticsParameterName.NOTIFICATION_ID, s_strOpenedNotificationID),
			new AnalyticsParameter(AnalyticsParameterName.NOTIFICATION_TIME, DateTime.Now.Hour) });
		s_strOpenedNotificationID = null;
	}

	public bool HasNotificationReward()
	{
		return m_bHasPendingReward;
	}

	/// <summary>
	/// Tells of the pending coins; the message's Close grants them, then calls onClose.
	/// </summary>
	public void ReceiveReward(UnityAction onClose)
	{
		m_bHasPendingReward = false;
		WindowFactory.CreateAndShowMessageWindow("NOTIFICATION_REWARD", true, false, () =>
		{
			Singleton<GameplayInfo>.Instance.IncrementCoins(m_nRewardCoins);

			if (onClose != null)
				onClose.Invoke();
		}, "close", null, m_nRewardCoins.ToString());
	}
}
