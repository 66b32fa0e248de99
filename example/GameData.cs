// The game's ScriptableObject assets, built in code: GameParameters (balls, themes, rewards and the
// levels at which ads, hints, rate, bundle offer and score reward start), the package list over
// the level assets in Assets/Resources/Levels, and the LocalizationParameters over the en_US table.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>The packages: their name key and level assets (Assets/Resources/Levels/NAME.asset).</summary>
	public static readonly (string key, string[] levels)[] s_packages =
	{
		("PACKAGE_1", new[] { "p1_1", "p1_2", "p1_3" }),
		("PACKAGE_2", new[] { "p2_1", "p2_2", "p2_3" }),
	};

	static GameParameters s_parameters;
	static PackageObjectContainer s_packageContainer;
	static LocalizationParameters s_localization;

	/// <summary>
	/// Drops every cached asset and puts the editor size back to 5 by 5, so the next Parameters,
	/// Packages or Localization call builds fresh objects.
	/// </summary>
	static void ResetAssets()
	{
		s_parameters = null;
		s_packageContainer = null;
		s_localization = null;
		s_tileConfig = null;
		s_nEditorWidth = s_nEditorHeight = 5;
	}

	/// <summary>
	/// Built once and cached in s_parameters; later calls return the same instance until
	/// ResetAssets.
	/// </summary>
	static GameParameters Parameters()
	{
		if (s_parameters != null)
			return s_parameters;

		var p = ScriptableObject.CreateInstance<GameParameters>();
		p.name = "GameParameters";
		p.m_nFreeHintMaxLevel = 2;
		p.m_nAdFreeMaxLevel = 2;
		p.m_nRateGameLevel = 3;
		p.m_nShieldEnableValue = 100;
		p.m_nIncrementShield = 50;
		p.m_nCoinsPerLevel = 10;
		p.m_wheelOfFortuneRewards = new List<Reward>
		{
			new Reward { m_nCoins = 10 }, new Reward { m_nCoins = 20 }, new Reward { m_nCoins = 50 },
			new Reward { m_nCoins = 100 }, new Reward { m_nCoins = 200 },
		};
		p.m_nBundlesCoins = 500;
		p.m_iapCoinsReward = new List<uint> { 100, 250, 600, 1500 };
		p.m_nIapWatchForCoins = 20;
		p.m_nLVLShowBundleOffer = 4;
		p.m_nAdRate = 1;
		p.m_nScoreRewardActivateLevel = 2;
		p.m_nScoreRewardStep = 2;
		p.m_nFirstBallReward = 1;
		p.APPODEAL_ANDROID_APP_ID = "YOUR_APPODEAL_ANDROID_APP_ID";
		p.APPODEAL_IOS_APP_ID = "YOUR_APPODEAL_IOS_APP_ID";
		p.TENJIN_APP_ID = "YOUR_TENJIN_APP_ID";

		// GameplayInfo indexes the list by id, so index == m_nID.
		p.m_customizableElements = new List<CustomizableShopElement>
		{
			Ball(0, "ball_fire", eFireballType.eNormal, 0, true),
			Ball(1, "ball_eye", eFireballType.eEyeBall, 100, false),
			Ball(2, "ball_disco", eFireballType.eDiscoBall, 200, false),
			Ball(3, "ball_star", eFireballType.eNormal, 0, false, bVIP: true),
			Ball(4, "ball_prometheus", eFireballType.eNormal, 0, false, bPrometheus: true),
			Theme(5, "theme_night", 0, true),
			Theme(6, "theme_sunset", 300, false),
		};
		// Must equal the m_nID of the ball built with bPrometheus above (4).
		p.m_nPrometheusSkin = 4;
		return s_parameters = p;
	}

	/// <summary>
	/// Only eNormal balls rotate in game. The glow sprite takes the icon name plus "_glow", e.g.
	/// ball_eye_glow.
	/// </summary>
	static CustomizableShopElement Ball(int nID, string sprite, eFireballType type, int nPrice, bool bDefault, bool bVIP = false, bool bPrometheus = false)
	{
		return new CustomizableShopElement
		{
			m_nID = nID,
			m_eType = eCustomizableType.eBalls,
			m_fireballType = type,
			m_shopElementIcon = Sprite.Blank(sprite),
			m_shopElementGlow = Sprite.Blank(sprite + "_glow"),
			m_bHasInGameRotation = type == eFireballType.eNormal,
			m_bIsDefault = bDefault,
			m_nPrice = nPrice,
			m_bIsReservedForVIPBundle = bVIP,
			m_bIsReservedForPrometheusBundle = bPrometheus,
		};
	}

	/// <summary>
	/// Themes leave the fireball type, in-game rotation and both bundle reservations at their
	/// defaults.
	/// </summary>
	static CustomizableShopElement Theme(int nID, string sprite, int nPrice, bool bDefault)
	{
		return new CustomizableShopElement
		{
			m_nID = nID,
			m_eType = eCustomizableType.eTheme,
			m_shopElementIcon = Sprite.Blank(sprite),
			m_shopElementGlow = Sprite.Blank(sprite + "_glow"),
			m_bIsDefault = bDefault,
			m_nPrice = nPrice,
		};
	}

	/// <summary>The package list, over the level assets loaded from Assets/Resources/Levels.</summary>
	static PackageObjectContainer Packages()
	{
		if (s_packageContainer != null)
			return s_packageContainer;

		var container = ScriptableObject.CreateInstance<PackageObjectContainer>();
		container.name = "PackageObjectContainer";
		container.m_packages = new List<LevelObjectContainer>();
		// Level numbers run on from one package to the next, starting at 1: PACKAGE_1 covers 1..3
		// and needs 0 levels to unlock, PACKAGE_2 covers 4..6 and needs 3.
		int nStart = 1;
		for (int i = 0; i < s_packages.Length; i++)
		{
			var package = ScriptableObject.CreateInstance<LevelObjectContainer>();
			package.name = s_packages[i].key;
			package.m_packageNameID = s_packages[i].key;
			package.m_packageImage = Sprite.Blank("package_" + (i + 1));
			package.m_levelObjects = new List<LevelObject>();
			foreach (string level in s_packages[i].levels)
			{
				LevelObject levelObject = Resources.Load<LevelObject>("Levels/" + level);
				// A missing asset is still added as null, so the level count and the numbering of
				// later packages do not shift.
				if (levelObject == null)
					Debug.LogError("Missing level asset " + GameController.LEVEL_DIR + level + ".asset");
				package.m_levelObjects.Add(levelObject);
			}
			package.m_nStartLevelNo = nStart;
			package.m_nEndLevelNo = nStart + package.m_levelObjects.Count - 1;
			package.m_nRequirementToUnlock = nStart - 1;
			nStart += package.m_levelObjects.Count;
			container.m_packages.Add(package);
		}
		return s_packageContainer = container;
	}

	/// <summary>The localization table: en_US from Assets/Resources/Localization/en_US.csv.</summary>
	static LocalizationParameters Localization()
	{
		// Cached like Parameters until ResetAssets.
		if (s_localization != null)
			return s_localization;

		var parameters = ScriptableObject.CreateInstance<LocalizationParameters>();
		parameters.name = "LocalizationParameters";
		parameters.localizations = new List<LocalizationData>
		{
			new LocalizationData { language = "en", languageRegion = "US", textData = Resources.Load<TextAsset>("Localization/en_US") },
		};
		return s_localization = parameters;
	}
}
