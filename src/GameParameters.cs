/*
 * A tunable asset of level thresholds, rewards, ad rate and service IDs. Once Initialize
 * subscribes it, each remote-config change overwrites a subset of the values, keeping the current
 * value as the default, and corrects two of them before use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

[CreateAssetMenu(fileName = "GameParameters", menuName = "SylaNia/GameParameters")]
public class GameParameters : ScriptableObject 
{
	[SerializeField]
	public int m_nFreeHintMaxLevel;

	[SerializeField]
	public int m_nAdFreeMaxLevel;

	[SerializeField]
	public int m_nRateGameLevel;

	[SerializeField]
	public uint m_nShieldEnableValue;

	[SerializeField]
	public uint m_nIncrementShield;

	[SerializeField]
	public uint m_nCoinsPerLevel;

	[SerializeField]
	public List<Reward> m_wheelOfFortuneRewards;

	[SerializeField]
	public uint m_nBundlesCoins;

	[SerializeField]
	public int m_nPrometheusSkin;

	[SerializeField]
	public List<uint> m_iapCoinsReward;

	[SerializeField]
	public uint m_nIapWatchForCoins;

	[SerializeField]
	public List<CustomizableShopElement> m_customizableElements;

	[SerializeField]
	public int m_nLVLShowBundleOffer;

	[SerializeField]
	public int m_nAdRate;

	[SerializeField]
	public int m_nScoreRewardActivateLevel;

	[SerializeField]
	public int m_nScoreRewardStep;

	[SerializeField]
	public int m_nFirstBallReward;

	[SerializeField]
	public string APPODEAL_ANDROID_APP_ID;

	[SerializeField]
	public string APPODEAL_IOS_APP_ID;

	[SerializeField]
	public string TENJIN_APP_ID;

	/// <summary>
	/// Must run before the remote fetch starts, or that fetch's changes are missed.
	/// </summary>
	public void Initialize()
	{
		RemoteConfig.m_onChange += OnRemoteConfigFetched;

	}

	void OnRemoteConfigFetched()
	{
		// Each key falls back to the field's present value, so a missing key leaves the setting
		// unchanged.
		m_nFreeHintMaxLevel = RemoteConfig.GetInt("hintFreeLevelNumber", m_nFreeHintMaxLevel);
		m_nAdFreeMaxLevel = RemoteConfig.GetInt("adFreeLevelNumber", m_nAdFreeMaxLevel);

		m_nRateGameLevel = RemoteConfig.GetInt("showRateWindowLevel", m_nRateGameLevel);
		m_nAdRate = RemoteConfig.GetInt("interstitialShowRate", m_nAdRate);
		m_nScoreRewardActivateLevel = RemoteConfig.GetInt("scoreRewardActivateLVL", m_nScoreRewardActivateLevel);
		m_nScoreRewardStep = RemoteConfig.GetInt("scoreRewardStep", m_nScoreRewardStep);
		// The score-reward check takes levels modulo this step, so zero becomes 1, giving a reward
		// every level after activation.
		if (m_nScoreRewardStep == 0)
			m_nScoreRewardStep = 1;
		m_nLVLShowBundleOffer = RemoteConfig.GetInt("showBundleOfferLVL", m_nLVLShowBundleOffer);
		m_nFirstBallReward = RemoteConfig.GetInt("nFirstBallReward", m_nFirstBallReward);
		// Kept within the customizable element list's index range; any value outside it falls back
		// to 0.
		if (m_nFirstBallReward < 0 || m_nFirstBallReward >= m_customizableElements.Count)
			m_nFirstBallReward = 0;

		// The ads service keeps its own copy of the rate, so a new value must be pushed to it
		// explicitly. At start-up the values are activated before the ads service exists, and it
		// then reads m_nAdRate itself.
		if (GameController.Instance && GameController.Instance.m_adsService != null)
			GameController.Instance.m_adsService.SetAdRate(m_nAdRate);
	}
}
