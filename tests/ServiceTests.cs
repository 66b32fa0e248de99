/*
 * Tests persistence, analytics, notifications, remote config, purchases and cosmetics through a
 * Session, reading HUD and window lines from Show and service calls from the log. Most tests start
 * once, pass the consent window with Accept, act, then Start again on the same data path to check
 * what carried over. Buy passes a product straight to GameplayInfo.OnPurchaseComplete at a fixed
 * price and currency, with an optional receipt. Tests that change static state or environment
 * variables reset them in finally blocks, because a test run shares that state across tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>Save, analytics, remote config, purchases, skins and themes.</summary>
public class ServiceTests
{
	/// <summary>
	/// A drag through every tile of level 1, which wins it from a fresh start.
	/// </summary>
	const string WIN_LEVEL_1 = "drag -1.15 -1.15 -1.15 0 -1.15 1.15 0 1.15 1.15 1.15 1.15 0 1.15 -1.15";
	/// <summary>
	/// The JSON property under which the save file stores its encrypted payload.
	/// </summary>
	const string SAVE_KEY = "YOUR_PLAYERPREFS_ENCRYPTION_KEY";

	/// <summary>
	/// The trailing space stops a match on a child path such as Hud/Level/Label. FirstOrDefault
	/// returns null when nothing is shown, which Assert.Null checks.
	/// </summary>
	static string Shown(Session s, string path) => s.Show().FirstOrDefault(l => l.StartsWith(path + " "));

	static GameParameters Parameters() => GameController.Instance.m_gameParameters;

	static PlayerSave Save() => GameplayInfo.Instance.m_save;

	/// <summary>
	/// Every purchase costs 0.99 USD. The receipt is null unless one is given.
	/// </summary>
	static void Buy(string id, string receipt = null) => GameplayInfo.Instance.OnPurchaseComplete(new Product(id, 0.99m, "USD", receipt));

	// ------------- Save -------------

	[Fact]
	public void SaveKeepsProgressCoinsAndConsentEncryptedAcrossARestart()
	{
		using var s = new Session().Start();
		// Accept consent, close the offer, win level 1 and go on. The win is what later shows as
		// 10 coins.
		s.Run("click Accept", "wait 1", "click Close", WIN_LEVEL_1, "wait 5", "click Next", "wait 2");
		string file = File.ReadAllText(Path.Combine(s.m_strDataPath, "playerprefs.json"));
		// The file holds the key and ciphertext only; a plain field name such as m_nAvailableCoins
		// must not appear in it.
		Assert.Contains(SAVE_KEY, file);
		Assert.DoesNotContain("m_nAvailableCoins", file);

		s.Start();
		// After the restart, level 2, the 10 coins, consent and the Tenjin opt-in are all
		// restored, and the GDPR window is not shown again.
		Assert.Equal("Hud/Level (-2.00, 6.50) [text=\"2\"]", Shown(s, "Hud/Level"));
		Assert.Equal("Hud/Coins (2.00, 6.50) [text=\"10\"]", Shown(s, "Hud/Coins"));
		Assert.True(s.Logged("consent=True"));
		Assert.True(s.Logged("[Tenjin] OptIn"));
		Assert.True(s.Logged("LogEvent back_2"));
		Assert.Null(Shown(s, "GDPRWindow"));
		s.AssertNoErrors();
	}

	[Fact]
	public void SaveKeepsThePackageAndSettingsAndADamagedSaveStartsAFreshOne()
	{
		using var s = new Session().Start();
		s.Run("click Accept", "wait 1");
		// Selecting package index 1 and its level 0 shows as level 4, because package 1 holds
		// three levels.
		GameplayInfo.Instance.OnLevelSelected(1);
		GameplayInfo.Instance.GoToLevel(0);
		PlayerSave save = Save();
		save.m_bIAPEnabled = false;
		save.m_bGPSAutoAuthenticate = false;
		// Theme 6 shows as the sunset background after the restart.
		save.m_nCurrentTheme = 6;
		s.Run("wait 0.1");

		s.Start();
		Assert.Equal("Hud/Level (-2.00, 6.50) [text=\"4\"]", Shown(s, "Hud/Level"));
		Assert.Equal("Background/Image (0.00, 0.00) [sprite=theme_sunset a=1]", Shown(s, "Background/Image"));
		Assert.False(s.Logged("[Social] Authenticate"));
		Assert.Null(Shown(s, "VIPWindow"));
		s.AssertNoErrors();

		// A save cut short (as by a failed write) is reported and a first launch starts.
		string path = Path.Combine(s.m_strDataPath, "playerprefs.json");
		// Cutting the ciphertext in half makes decryption fail. The game logs an error and starts
		// over as a first launch, with the GDPR window shown again and package 0.
		string cipher = JsonDocument.Parse(File.ReadAllText(path)).RootElement.GetProperty(SAVE_KEY).GetString();
		File.WriteAllText(path, JsonSerializer.Serialize(new Dictionary<string, string> { [SAVE_KEY] = cipher.Substring(0, cipher.Length / 2) }));
		s.Start();
		Assert.Contains(s.Lines, l => l.StartsWith("Error: Invalid encrypted player save"));
		Assert.NotNull(Shown(s, "GDPRWindow/Accept"));
		Assert.Equal(0, Save().m_nLastPackagePlayed);
	}

	// ------------- Analytics -------------

	[Fact]
	public void AnalyticsEventsReachFirebaseAndUnityUntilFirebaseFails()
	{
		// The flag is private and static. Once a Firebase call fails it stays set, and Firebase
		// gets no more events.
		FieldInfo error = typeof(FirebaseAnalyticsService).GetField("m_bFirebaseAnalyticsError", BindingFlags.NonPublic | BindingFlags.Static);
		try
		{
			using var s = new Session().Start();
			s.Run("click Accept", "wait 1", "click Close", "click Hint");
			foreach (string e in new[] { "appStart", "back_1", "hintsButtonClicked" })
			{
				Assert.Equal(1, s.Count("[Firebase] LogEvent " + e));
				Assert.Equal(1, s.Count("[UnityAnalytics] CustomEvent " + e));
			}

			// s_failNext makes the next Firebase call fail. Of the two hints that follow, Firebase
			// records neither: it keeps its 1 hint event from before, while Unity Analytics counts
			// 3. level_completed_1 likewise reaches Unity only.
			FirebaseAnalytics.s_failNext = true;
			s.Run("click Hint", "click Hint", WIN_LEVEL_1, "wait 1");
			Assert.Equal(1, s.Count("Error: FirebaseAnalyticsService FirebaseAnalytics error"));
			Assert.Equal(1, s.Count("[Firebase] LogEvent hintsButtonClicked"));
			Assert.Equal(3, s.Count("[UnityAnalytics] CustomEvent hintsButtonClicked"));
			Assert.True(s.Logged("[UnityAnalytics] CustomEvent level_completed_1"));
			Assert.False(s.Logged("[Firebase] LogEvent level_completed_1"));
		}
		finally
		{
			// The flag lives as long as the process, which a test run shares with the other tests.
			error.SetValue(null, false);
		}
	}

	// ------------- Notifications -------------

	[Fact]
	public void NotificationRewardIsToldOnceAtStartReportedAndItsCloseGrantsTheCoins()
	{
		using var s = new Session().Start();
		s.Run("click Accept", "wait 1");
		// Starting with NOTIFICATION_OPENED set acts like opening the game from notification n1.
		Environment.SetEnvironmentVariable("NOTIFICATION_OPENED", "n1");
		try { s.Start(); }
		finally { Environment.SetEnvironmentVariable("NOTIFICATION_OPENED", null); }
		s.Run("click Close", "wait 1");                     // the VIP offer comes first
		Assert.Equal("MessageWindow/Message (0.00, 0.00) [text=\"Welcome back! Here are 50 coins for you.\"]", Shown(s, "MessageWindow/Message"));
		// Telling the reward at start clears it, yet the coins stay at 0 until the message is
		// closed, which raises them to 50.
		Assert.False(GameController.Instance.m_notificationService.HasNotificationReward());
		Assert.Equal("Hud/Coins (2.00, 6.50) [text=\"0\"]", Shown(s, "Hud/Coins"));
		s.Run("click Close", "wait 1");
		Assert.Equal("Hud/Coins (2.00, 6.50) [text=\"50\"]", Shown(s, "Hud/Coins"));
		Assert.NotNull(Shown(s, "Board/Map/Tile(0,0)/Collider/Fireball(Clone)/Base"));
		Assert.Equal(1, s.Count("[Firebase] LogEvent notificationClicked notificationID=n1 userHour="));
		Assert.Equal(1, s.Count("[UnityAnalytics] CustomEvent notificationClicked notificationID=n1 userHour="));
		s.AssertNoErrors();

		// On the next start no message and no notificationClicked event appear, so the reward is
		// given once.
		s.Start().Run("wait 1");
		Assert.Null(Shown(s, "MessageWindow"));
		Assert.False(s.Logged("notificationClicked"));
	}

	// ------------- Remote config -------------

	[Fact]
	public void RemoteConfigFetchedInOneRunTunesGameParametersFromTheNextWithFallbacks()
	{
		using var s = new Session();
		// The config file sits next to the data path, not inside it, so the finally block deletes
		// it.
		string server = s.m_strDataPath + "-remote.json";
		File.WriteAllText(server, "{\"hintFreeLevelNumber\": 5, \"adFreeLevelNumber\": 0, \"showRateWindowLevel\": 9, \"interstitialShowRate\": 3," +
			" \"scoreRewardActivateLVL\": 4, \"scoreRewardStep\": 0, \"nFirstBallReward\": 42}");
		Environment.SetEnvironmentVariable("REMOTE_CONFIG", server);
		try
		{
			s.Start();
			// The seven keys written above are fetched on every start.
			Assert.True(s.Logged("[RemoteConfig] FetchAsync: 7 values fetched"));
			// Fetched values take effect only from the next start, so the asset value 2 still
			// applies here.
			Assert.Equal(2, Parameters().m_nAdFreeMaxLevel);

			s.Start();
			GameParameters p = Parameters();
			Assert.Equal((5, 0, 9, 3, 4), (p.m_nFreeHintMaxLevel, p.m_nAdFreeMaxLevel, p.m_nRateGameLevel, p.m_nAdRate, p.m_nScoreRewardActivateLevel));
			Assert.True(s.Logged("Ad rate set to 3"));
			Assert.True(s.Logged("[RemoteConfig] FetchAsync: 7 values fetched"));
			// A zero step and an out-of-range ball fall back; an absent key keeps the asset value.
			Assert.Equal((1, 0, 4), (p.m_nScoreRewardStep, p.m_nFirstBallReward, p.m_nLVLShowBundleOffer));
			s.AssertNoErrors();

			// The same values, fetched again, keep the game tuned on every later launch.
			s.Start();
			Assert.Equal(0, Parameters().m_nAdFreeMaxLevel);
		}
		finally
		{
			File.Delete(server);
		}
	}

	// ------------- Purchases -------------

	[Fact]
	public void VipSubscribeIsAnsweredUnpaidWithTheErrorMessage()
	{
		using var s = new Session().Start();
		s.Run("click Accept", "wait 1");
		// The second start shows the VIP offer with its Subscribe button. The test store declines
		// the payment, so no VIP or no-ads flag is set.
		s.Start();
		s.Run("click Subscribe", "wait 1");
		Assert.True(s.Logged("[IAP] Purchase subscription_2 failed: PaymentDeclined"));
		Assert.Equal("MessageWindow/Message (0.00, 0.00) [text=\"The purchase could not be completed, please try again later.\"]", Shown(s, "MessageWindow/Message"));
		Assert.False(Save().m_bHasVIPSubscription || Save().m_bNoAds);
		s.AssertNoErrors();
	}

	[Fact]
	public void CompletedPurchasesGrantTheirEffectsAndReportGooglePlayReceipts()
	{
		using var s = new Session().Start();
		s.Run("click Accept", "wait 1", "click Close");
		PlayerSave save = Save();

		// Buying firenoads sets both the no-ads-and-hints flag and the no-ads flag.
		Buy("firenoads");
		Assert.True(save.m_bHasNoAdsAndHints && save.m_bNoAds);

		// A GooglePlay receipt carries its Payload as a JSON string holding json and signature.
		// Tenjin gets that inner json and the signature. The Apple and null receipts are not
		// reported, so only one Transaction appears.
		string googlePlay = JsonSerializer.Serialize(new Dictionary<string, string> { ["Store"] = "GooglePlay",
			["Payload"] = JsonSerializer.Serialize(new Dictionary<string, string> { ["json"] = "{\"orderId\":\"o1\"}", ["signature"] = "sig" }) });
		string apple = "{\"Store\":\"AppleAppStore\",\"Payload\":\"MIIT2gYJKoZIhvcNAQcC\"}";
		string[] receipts = { googlePlay, null, apple, null };
		// The coins start at 0, and 100 + 250 + 600 + 1500 make the 2450 shown on the HUD.
		uint[] coins = { 100, 250, 600, 1500 };
		for (int i = 0; i < 4; i++)
		{
			ulong before = save.m_nAvailableCoins;
			Buy("consumable_" + (i + 1), receipts[i]);
			Assert.Equal(before + coins[i], save.m_nAvailableCoins);
		}
		Assert.Equal("Hud/Coins (2.00, 6.50) [text=\"2450\"]", Shown(s, "Hud/Coins"));
		Assert.Equal(1, s.Count("[Tenjin] Transaction"));
		Assert.True(s.Logged("[Tenjin] Transaction productId=consumable_1 currencyCode=USD quantity=1 unitPrice=0.99 transactionId= receipt={\"orderId\":\"o1\"} signature=sig"));

		save.m_bNoAds = false;
		// Two bundle purchases together add 500 coins (2450 to 2950), set no-ads again and unlock
		// element 4.
		Buy("prometheus_bundle");
		Buy("prometheus_bundle");
		Assert.True(save.m_bHasPrometheusBundle && save.m_bNoAds && save.m_bHasDailyReward && save.IsCustomizableElementUnlocked(4));
		Assert.Equal(2950UL, save.m_nAvailableCoins);
		Assert.NotNull(Shown(s, "UnlockBallWindow/Use"));

		Buy("subscription_2");
		Buy("subscription_2");
		Assert.True(save.m_bHasVIPSubscription && save.IsCustomizableElementUnlocked(3));
		// The VIP subscription doubles both the per-level coin multiplier and the daily reward
		// multiplier, from 1 to 2.
		Assert.Equal((2u, 2), (save.m_nPerLevelCoinMultiplier, save.m_nDailyRewardMultiplier));
		s.Run("wait 1");
		Assert.Equal(2, s.Show().Count(l => l.StartsWith("UnlockBallWindow/Use ")));
		s.AssertNoErrors();
	}

	[Fact]
	public void LapsedSubscriptionTakesTheVipEffectsBackAtTheNextStart()
	{
		using var s = new Session().Start();
		s.Run("click Accept", "wait 1");
		Buy("subscription_2");
		Assert.True(Save().m_bNoAds);
		s.Run("wait 0.1");

		s.Start();
		PlayerSave save = Save();
		// At this start the subscription is no longer active, so VIP, no-ads and the doubled
		// multipliers are all taken back.
		Assert.True(s.Logged("VIP Subscription Cancellled!!!"));
		Assert.False(save.m_bHasVIPSubscription || save.m_bNoAds);
		Assert.Equal((1u, 1), (save.m_nPerLevelCoinMultiplier, save.m_nDailyRewardMultiplier));

		// A bought no-ads stays when the subscription lapses.
		Buy("firenoads");
		Buy("subscription_2");
		s.Run("wait 0.1");
		s.Start();
		Assert.False(Save().m_bHasVIPSubscription);
		Assert.True(Save().m_bNoAds);
		s.AssertNoErrors();
	}

	// ------------- Skins and themes -------------

	[Fact]
	public void UnlockBallUseEquipsTheBallOnTilesAndHeadAndAThemeChangesTheBackground()
	{
		using var s = new Session().Start();
		s.Run("click Accept", "wait 1", "click Close");
		Buy("prometheus_bundle");
		// Use in the bundle's unlock window equips element 4 on the tile balls and the head, and
		// saves it as the current element.
		s.Run("click Use", "wait 1");
		Assert.Equal("Board/Map/Tile(0,0)/Collider/Fireball(Clone)/Base (-1.15, -1.15) [sprite=ball_prometheus a=1]", Shown(s, "Board/Map/Tile(0,0)/Collider/Fireball(Clone)/Base"));
		Assert.Equal("Board/Map/Head(Clone)/Ball/Base (-1.15, -1.15) [sprite=ball_prometheus a=1]", Shown(s, "Board/Map/Head(Clone)/Ball/Base"));
		Assert.Equal(4, Save().m_nCurrentCustomizableEl);

		List<CustomizableShopElement> elements = Parameters().m_customizableElements;
		// The unlock window is opened directly for elements 1 and 2, with null as the first
		// argument.
		WindowFactory.CreateAndShowUnlockBallWindow(null, elements[1]);
		s.Run("click Use", "wait 1");
		Assert.Equal("Board/Map/Tile(0,0)/Collider/EyeBall(Clone)/Base (-1.15, -1.15) [sprite=ball_eye a=1]", Shown(s, "Board/Map/Tile(0,0)/Collider/EyeBall(Clone)/Base"));
		Assert.Equal("Board/Map/Head(Clone)/Ball/Base (-1.15, -1.15) [sprite=ball_eye a=1]", Shown(s, "Board/Map/Head(Clone)/Ball/Base"));

		WindowFactory.CreateAndShowUnlockBallWindow(null, elements[2]);
		s.Run("click Use", "wait 1");
		Assert.NotNull(Shown(s, "Board/Map/Tile(0,0)/Collider/DiscoBall(Clone)/Stars"));
		// Equipping the disco ball removes the eye ball prefab from the tile rather than adding to
		// it.
		Assert.Null(Shown(s, "Board/Map/Tile(0,0)/Collider/EyeBall(Clone)"));
		Assert.Equal("Board/Map/Head(Clone)/Ball/Base (-1.15, -1.15) [sprite=ball_disco a=1]", Shown(s, "Board/Map/Head(Clone)/Ball/Base"));

		Assert.Equal("Background/Image (0.00, 0.00) [sprite=theme_night a=1]", Shown(s, "Background/Image"));
		// Changing the skin to 6 switches the background from night to sunset and stores 6 as the
		// current theme.
		GameplayInfo.Instance.OnChangeCurrentSkin(6);
		Assert.Equal("Background/Image (0.00, 0.00) [sprite=theme_sunset a=1]", Shown(s, "Background/Image"));
		Assert.Equal(6, Save().m_nCurrentTheme);
		s.AssertNoErrors();
	}
}
