using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The daily reward (wheel of fortune). "Spin" grants one random reward of the list, in coins times
/// the save's daily multiplier, and shows the amount; after that "Spin" closes like "Close".
/// </summary>
public class WOFWindow : Window
{
	private List<Reward> m_rewards;
	private bool m_bSpun;
	private Button m_spinButton;

	public void Initialize(List<Reward> rewards, UnityAction onClose)
	{
		m_rewards = rewards;
		m_onClose = onClose;

		AddText("Message", "WOF_MESSAGE");
		m_spinButton = AddButton("Spin", "SPIN", OnSpin);
		AddButton("Close", "close", () => Close(m_onClose));
	}

	private void OnSpin()
	{
		if (m_bSpun || m_rewards == null || m_rewards.Count == 0)
		{
			Close(m_onClose);
			return;
		}

		m_bSpun = true;

		Reward reward = m_rewards[Random.Range(0, m_rewards.Count)];
		uint nCoins = reward.m_nCoins * (uint)GameplayInfo.Instance.m_save.m_nDailyRewardMultiplier;
		GameplayInfo.Instance.IncrementCoins(nCoins);

		AddText("Won", "WOF_WON", nCoins.ToString());
		m_spinButton.GetComponentInChildren<TextLocalization>().SetString("close");
	}
}
