using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The coins of a reward notification. A reward is pending only when the game was opened from such a
/// notification; it is granted once, at start, through ReceiveReward.
/// </summary>
public class NotificationService : MonoBehaviour
{
	public uint m_nRewardCoins = 50;

	// Set when the game was opened from a reward notification; OneSignal's opened handler
	// (GameController.HandleNotificationOpened) sets nothing yet, so it stays false in a normal start.
	public bool m_bHasPendingReward;

	public void Initialize()
	{
		// Nothing to set up: OneSignal, started by GameController, delivers the opened notification.
	}

	public bool HasNotificationReward()
	{
		return m_bHasPendingReward;
	}

	/// <summary>
	/// Grants the pending coins, then calls onClose.
	/// </summary>
	public void ReceiveReward(UnityAction onClose)
	{
		if (m_bHasPendingReward)
		{
			m_bHasPendingReward = false;
			Singleton<GameplayInfo>.Instance.IncrementCoins(m_nRewardCoins);
		}

		if (onClose != null)
			onClose.Invoke();
	}
}
