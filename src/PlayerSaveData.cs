using System;
using System.Collections.Generic;

/// <summary>
/// Everything the game saves, as JSON. The initial values are a first launch's.
/// </summary>
[Serializable]
public class PlayerSaveData
{
	// Shield points, and coins.
	public uint m_nLives;
	public ulong m_nAvailableCoins;
	// Doubled by the VIP subscription.
	public uint m_nPerLevelCoinMultiplier = 1;
	public int m_nDailyRewardMultiplier = 1;

	public int m_nLastPackagePlayed;
	// -1 until the first launch picks the default ball and theme.
	public int m_nCurrentCustomizableEl = -1;
	public int m_nCurrentTheme;
	public int m_nGameOpenedNumber;

	// Day stamps (Year * 1000 + DayOfYear) of the last VIP offer, daily reward and rate prompt.
	public int m_nLastIAPShown;
	public int m_nLastDailyShown;
	public int m_nLastRateShown;
	public int m_nInterstialAdsShown;

	// Where the player came from (deep link origin), empty until known.
	public string m_strUASource = "";

	public bool m_bGameplayFinished;
	public bool m_bNoAds;
	public bool m_bHasVIPSubscription;
	public bool m_bHasPrometheusBundle;
	public bool m_bHasNoAdsAndHints;
	public bool m_bHasDailyReward;
	public bool m_bGPSAutoAuthenticate = true;
	public bool m_bIsGDPRAccepted;
	public bool m_bIsGDPRShown;
	public bool m_bIAPEnabled = true;
	public bool m_bRateEnabled = true;
	public bool m_bHintTutorialCompleted;
	public bool m_bHintFreeCompleted;

	// Furthest level reached in each package, by package index.
	public List<int> m_maxLevelPerPackage = new List<int>();
	public List<int> m_unlockedPackages = new List<int> { 0 };
	// The levels won, as "package_level".
	public List<string> m_wonLevels = new List<string>();
	public List<int> m_unlockedCustomizables = new List<int>();
	// Bundle IDs of the cross-promoted apps the player clicked.
	public List<string> m_crossPromoClicked = new List<string>();
}
