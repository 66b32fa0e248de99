/// <summary>
/// The player's save: properties and queries over PlayerSaveData. Every change calls Sync, which writes
/// the save in the next Update.
/// </summary>
public class PlayerSave : BasePlayerSave
{
	/// <summary>
	/// The setter calls Sync even when the new value equals the old one. A field written straight
	/// into m_saveData, without going through a setter, is not synced.
	/// </summary>
	public uint m_nLives { get { return m_saveData.m_nLives; } set { m_saveData.m_nLives = value; Sync(); } }
	public ulong m_nAvailableCoins { get { return m_saveData.m_nAvailableCoins; } set { m_saveData.m_nAvailableCoins = value; Sync(); } }
	public uint m_nPerLevelCoinMultiplier { get { return m_saveData.m_nPerLevelCoinMultiplier; } set { m_saveData.m_nPerLevelCoinMultiplier = value; Sync(); } }
	public int m_nDailyRewardMultiplier { get { return m_saveData.m_nDailyRewardMultiplier; } set { m_saveData.m_nDailyRewardMultiplier = value; Sync(); } }
	public int m_nLastPackagePlayed { get { return m_saveData.m_nLastPackagePlayed; } set { m_saveData.m_nLastPackagePlayed = value; Sync(); } }
	public int m_nCurrentCustomizableEl { get { return m_saveData.m_nCurrentCustomizableEl; } set { m_saveData.m_nCurrentCustomizableEl = value; Sync(); } }
	public int m_nCurrentTheme { get { return m_saveData.m_nCurrentTheme; } set { m_saveData.m_nCurrentTheme = value; Sync(); } }
	public int m_nGameOpenedNumber { get { return m_saveData.m_nGameOpenedNumber; } set { m_saveData.m_nGameOpenedNumber = value; Sync(); } }
	public int m_nLastIAPShown { get { return m_saveData.m_nLastIAPShown; } set { m_saveData.m_nLastIAPShown = value; Sync(); } }
	public int m_nLastDailyShown { get { return m_saveData.m_nLastDailyShown; } set { m_saveData.m_nLastDailyShown = value; Sync(); } }
	public int m_nLastRateShown { get { return m_saveData.m_nLastRateShown; } set { m_saveData.m_nLastRateShown = value; Sync(); } }
	public int m_nInterstialAdsShown { get { return m_saveData.m_nInterstialAdsShown; } set { m_saveData.m_nInterstialAdsShown = value; Sync(); } }
	public string m_strUASource { get { return m_saveData.m_strUASource; } set { m_saveData.m_strUASource = value; Sync(); } }

	public bool m_bGameplayFinished { get { return m_saveData.m_bGameplayFinished; } set { m_saveData.m_bGameplayFinished = value; Sync(); } }
	public bool m_bNoAds { get { return m_saveData.m_bNoAds; } set { m_saveData.m_bNoAds = value; Sync(); } }
	public bool m_bHasVIPSubscription { get { return m_saveData.m_bHasVIPSubscription; } set { m_saveData.m_bHasVIPSubscription = value; Sync(); } }
	public bool m_bHasPrometheusBundle { get { return m_saveData.m_bHasPrometheusBundle; } set { m_saveData.m_bHasPrometheusBundle = value; Sync(); } }
	public bool m_bHasNoAdsAndHints { get { return m_saveData.m_bHasNoAdsAndHints; } set { m_saveData.m_bHasNoAdsAndHints = value; Sync(); } }
	public bool m_bHasDailyReward { get { return m_saveData.m_bHasDailyReward; } set { m_saveData.m_bHasDailyReward = value; Sync(); } }
	public bool m_bGPSAutoAuthenticate { get { return m_saveData.m_bGPSAutoAuthenticate; } set { m_saveData.m_bGPSAutoAuthenticate = value; Sync(); } }
	public bool m_bIsGDPRAccepted { get { return m_saveData.m_bIsGDPRAccepted; } set { m_saveData.m_bIsGDPRAccepted = value; Sync(); } }
	public bool m_bIsGDPRShown { get { return m_saveData.m_bIsGDPRShown; } set { m_saveData.m_bIsGDPRShown = value; Sync(); } }
	public bool m_bIAPEnabled { get { return m_saveData.m_bIAPEnabled; } set { m_saveData.m_bIAPEnabled = value; Sync(); } }
	public bool m_bRateEnabled { get { return m_saveData.m_bRateEnabled; } set { m_saveData.m_bRateEnabled = value; Sync(); } }

	/// <summary>
	/// The number of distinct levels won, over all packages.
	/// </summary>
	public int GetLevelsPlayed()
	{
		// AddOnce never stores a key twice, so winning a level again does not raise this count.
		return m_saveData.m_wonLevels.Count;
	}

	/// <summary>
	/// The furthest level reached in a package (0 when never played): where play resumes, and the last
	/// level the level menu opens.
	/// </summary>
	public int GetLastLevelPlayedFromPackage(int nPackage)
	{
		var levels = m_saveData.m_maxLevelPerPackage;
		// A negative or unknown package index gives 0. For example, with [5, 2] stored, package 1
		// gives 2 and package 3 gives 0.
		return nPackage >= 0 && nPackage < levels.Count ? levels[nPackage] : 0;
	}

	/// <summary>
	/// Raises the furthest level reached in the last package played to nLevel; it never goes back.
	/// </summary>
	public void SetMaxLevelPlayedLastPackage(int nLevel)
	{
		var levels = m_saveData.m_maxLevelPerPackage;
		// Pads the list with zeros so the last package played has a slot. For example, with Count
		// 1 and package 2, two zeros are added. m_nLastPackagePlayed must be 0 or more, or the
		// indexing below throws.
		while (levels.Count <= m_nLastPackagePlayed)
			levels.Add(0);
		// The value only rises: with 7 stored, nLevel 4 leaves 7 and nLevel 9 stores 9.
		if (nLevel > levels[m_nLastPackagePlayed])
			levels[m_nLastPackagePlayed] = nLevel;
		// Sync runs even when the stored value is unchanged.
		Sync();
	}

	/// <summary>
	/// Whether the level of the last package played has been won before.
	/// </summary>
	public bool WasLevelPlayedCurrentPackage(int nLevel)
	{
		// The key uses m_nLastPackagePlayed, so that must name the package in play before this is
		// asked.
		return m_saveData.m_wonLevels.Contains(GetLevelKey(m_nLastPackagePlayed, nLevel));
	}

	public void SetLevelPlayedCurrentPackage(int nLevel)
	{
		// A level that is already in the list is not added again, and no Sync follows.
		AddOnce(m_saveData.m_wonLevels, GetLevelKey(m_nLastPackagePlayed, nLevel));
	}

	public bool IsPackageUnlocked(int nPackage)
	{
		// A new save already counts package 0 as unlocked, because PlayerSaveData starts this list
		// with 0.
		return m_saveData.m_unlockedPackages.Contains(nPackage);
	}

	public void SetPackageUnlocked(int nPackage)
	{
		AddOnce(m_saveData.m_unlockedPackages, nPackage);
	}

	public bool IsCustomizableElementUnlocked(int nID)
	{
		// IDs are CustomizableShopElement.m_nID values, which are indices into
		// GameParameters.m_customizableElements.
		return m_saveData.m_unlockedCustomizables.Contains(nID);
	}

	public void SetCustomizableElementUnlocked(int nID)
	{
		AddOnce(m_saveData.m_unlockedCustomizables, nID);
	}

	public bool IsHintTutorialCompleted()
	{
		return m_saveData.m_bHintTutorialCompleted;
	}

	public void SetHintTutorialCompleted()
	{
		// This flag is one-way: nothing here sets it back to false.
		m_saveData.m_bHintTutorialCompleted = true;
		Sync();
	}

	public bool IsHintFreeCompleted()
	{
		return m_saveData.m_bHintFreeCompleted;
	}

	/// <summary>
	/// Ends the free hints of the first levels.
	/// </summary>
	public void SetHintFreeCompleted()
	{
		// Like the tutorial flag, this is never cleared here, so free hints cannot come back
		// through PlayerSave.
		m_saveData.m_bHintFreeCompleted = true;
		Sync();
	}

	public bool GetCrossPromoClicked(string bundleID)
	{
		// List<string>.Contains compares bundle IDs by ordinal, case-sensitive equality.
		return m_saveData.m_crossPromoClicked.Contains(bundleID);
	}

	public void SetCrossPromoClicked(string bundleID)
	{
		AddOnce(m_saveData.m_crossPromoClicked, bundleID);
	}

	private static string GetLevelKey(int nPackage, int nLevel)
	{
		// Package 2, level 15 gives "2_15". The underscore keeps package 1 level 11 ("1_11") apart
		// from package 11 level 1 ("11_1").
		return nPackage + "_" + nLevel;
	}

	private void AddOnce<T>(System.Collections.Generic.List<T> list, T item)
	{
		// Contains scans the whole list on each call. Sync is scheduled only when the list
		// actually grows, so repeated adds of the same item do not cause a write.
		if (!list.Contains(item))
		{
			list.Add(item);
			Sync();
		}
	}
}
