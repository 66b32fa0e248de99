using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

/// <summary>Hints, and progress from the score window (next, interstitial,
/// rate, next package, end of game, replay, daily reward).</summary>
public class ProgressTests
{
	// The recorded solution of each shipped level as one drag (p2_1 crosses its teleport: two drags).
	static readonly string[][] s_solutions =
	{
		new[] { "drag -1.15 -1.15 0 -1.15 1.15 -1.15 1.15 0 1.15 1.15 0 1.15 -1.15 1.15" },
		new[] { "drag -1.72 -1.72 -0.57 -1.72 0.57 -1.72 1.72 -1.72 1.72 -0.57 1.72 0.57 1.72 1.72 0.57 1.72 -0.57 1.72 -1.72 1.72" },
		new[] { "drag -1.72 -1.72 -1.72 -0.57 -1.72 0.57 -1.72 1.72 -0.57 1.72 0.57 1.72 1.72 1.72 1.72 0.57 1.72 -0.57" },
		new[] { "drag -1.72 -1.72 -1.72 -0.57 -1.72 0.57 -1.72 1.72 -0.57 1.72 0.57 1.72", "wait 1", "drag 0.57 -1.72 1.72 -1.72 1.72 -0.57" },
		new[] { "drag -1.72 -1.72 -0.57 -1.72 0.57 -1.72 1.72 -1.72 1.72 -0.57 1.72 0.57 1.72 1.72 0.57 1.72 -0.57 1.72 -1.72 1.72" },
		new[] { "drag -1.72 -1.72 -0.57 -1.72 0.57 -1.72 1.72 -1.72 1.72 -0.57 1.72 0.57 1.72 1.72 0.57 1.72 -0.57 1.72 -1.72 1.72" },
	};

	/// <summary>Plays level N (1-based) by its solution and waits for the score window.</summary>
	static void Win(Session s, int nLevel)
	{
		s.Run(s_solutions[nLevel - 1]);
		s.Run("wait 7");
		Assert.Contains(s.Show(), l => l.StartsWith("ScoreWindow/Level") && l.Contains("\"Level " + nLevel + "\""));
	}

	static Session FirstLaunch()
	{
		return new Session().Start().Run("click Accept", "wait 1.5", "click Close");
	}

	static string Finger(Session s) => s.Show().First(l => l.StartsWith("Board/Map/Hint(Clone)/Root/Finger"));

	static string Hud(Session s, string name) => s.Show().First(l => l.StartsWith("Hud/" + name + " "));

	static int Stamp(DateTime day) => day.Year * 1000 + day.DayOfYear;

	[Fact]
	public void HintButtonShowsTheEndOfTheNextStraightRunThenTheTileThatUndoesAWrongMove()
	{
		using Session s = FirstLaunch();
		// A loop back onto the start, which a tap can't undo: the hint names the first move's end.
		s.Run("drag -1.15 -1.15 -1.15 0 0 0 0 -1.15 -1.15 -1.15", "wait 0.5");
		Assert.StartsWith("Board/Map/Hint(Clone)/Root/Finger (-1.15, 0.00)", Finger(s));
		s.Run("click Reload", "wait 1");
		GameController.Instance.m_gameParameters.m_nFreeHintMaxLevel = 1;
		Win(s, 1);
		s.Run("click Next", "wait 1.5");

		// Level 2 has no hints until the button is pressed; they are free up to the free level.
		Assert.Contains("a=0]", Finger(s));
		s.Run("click Hint", "wait 0.45");
		// Solution 0>4>8>12 runs right: the hint slides from the head to tile 12, not one step.
		Assert.StartsWith("Board/Map/Hint(Clone)/Root/Finger (1.72, -1.72)", Finger(s));
		Assert.True(s.Logged("[Firebase] LogEvent hintsButtonClicked"));

		// One step right (right), then up (wrong): tap the wrong move's source to undo it.
		s.Run("drag -1.72 -1.72 -0.57 -1.72", "wait 0.5", "drag -0.57 -1.72 -0.57 -0.57", "wait 1");
		Assert.StartsWith("Board/Map/Hint(Clone)/Root/Finger (-0.57, -1.72)", Finger(s));
		Assert.DoesNotContain("a=0]", Finger(s));

		// Pressed again, the hint goes away.
		s.Run("click Hint", "wait 0.5");
		Assert.Contains("a=0]", Finger(s));

		// Past the free levels the button asks first: No leaves hints off, Yes plays a rewarded
		// video whose reward shows them.
		s.Run("click Reload", "wait 1");
		Win(s, 2);
		s.Run("click Replay", "wait 1", "click Hint", "wait 0.5");
		Assert.Contains("MessageWindow/Message (0.00, 0.00) [text=\"Watch a video to see the hints for this level?\"]", s.Show());
		s.Run("click Close", "wait 0.5");
		Assert.Contains("a=0]", Finger(s));
		s.Run("click Hint", "click Yes", "wait 1");
		Assert.True(s.Logged("[Firebase] LogEvent rewardPuzzleSolution"));
		Assert.DoesNotContain("a=0]", Finger(s));
		s.AssertNoErrors();
	}

	[Fact]
	public void NextGoesThroughAdsRateAndTheNextPackageToTheEndReplayReplays()
	{
		using Session s = FirstLaunch();
		Win(s, 1);
		s.Run("click Replay", "wait 1.5");
		Assert.Contains("\"1\"", Hud(s, "Level"));
		Win(s, 1);
		// Levels played (1) below m_nAdFreeMaxLevel: no interstitial; level 2 (below rate level) at once.
		s.Run("click Next", "wait 1.5");
		Assert.False(s.Logged("[Appodeal] show INTERSTITIAL"));
		Assert.Contains("\"2\"", Hud(s, "Level"));

		Win(s, 2);
		s.Run("click Next");
		Assert.True(s.Logged("[Appodeal] show INTERSTITIAL"));
		s.Run("wait 0.5");
		// The ad has closed: level 3 reached the rate level, so the rate window comes first.
		Assert.True(s.Logged("onInterstitialClosed"));
		Assert.Contains(s.Show(), l => l.StartsWith("RateWindow/NotNow"));
		s.Run("click NotNow", "wait 1.5");
		Assert.Contains("\"3\"", Hud(s, "Level"));

		// The last level of package 1 unlocks package 2, where next goes on.
		Win(s, 3);
		PlayerSave save = GameplayInfo.Instance.m_save;
		Assert.True(save.IsPackageUnlocked(1));
		s.Run("click Next", "wait 1.5");
		Assert.Contains("\"4\"", Hud(s, "Level"));
		Assert.Equal(1, save.m_nLastPackagePlayed);
		// The rate window has been shown today: not again.
		Assert.Equal(1, s.Count("[Firebase] LogEvent rateMessageShown"));

		Win(s, 4);
		s.Run("click Next", "wait 1.5", "click Close", "wait 1.5");   // the daily VIP offer
		Win(s, 5);
		s.Run("click Next", "wait 1.5");
		Win(s, 6);
		s.Run("click Next", "wait 1.5");
		Assert.Contains(s.Show(), l => l.StartsWith("MessageWindow/Message") && l.Contains("finished every level"));
		Assert.True(save.m_bGameplayFinished);
		Assert.Equal(5, s.Count("[Appodeal] show INTERSTITIAL"));
		s.AssertNoErrors();
	}

	[Fact]
	public void DailyRewardWheelOnceADayWhenTheSaveHasIt()
	{
		using Session s = FirstLaunch();
		Assert.DoesNotContain(s.Show(), l => l.StartsWith("WOFWindow"));
		GameplayInfo.Instance.m_save.m_bHasDailyReward = true;
		s.Run("wait 0.1");

		s.Start().Run("wait 1", "click Close", "wait 0.5");   // the daily VIP offer, then the wheel
		Assert.Contains(s.Show(), l => l.StartsWith("WOFWindow/Spin"));
		s.Run("click Spin");
		string won = s.Show().First(l => l.StartsWith("WOFWindow/Won"));
		ulong nCoins = GameplayInfo.Instance.m_save.m_nAvailableCoins;
		Assert.Contains(new ulong[] { 10, 20, 50, 100, 200 }, c => c == nCoins);
		Assert.Contains(nCoins.ToString(), won);
		Assert.Contains("\"" + nCoins + "\"", Hud(s, "Coins"));
		s.Run("click Spin", "wait 1.5");
		Assert.DoesNotContain(s.Show(), l => l.StartsWith("WOFWindow"));
		Assert.Contains(s.Show(), l => l.StartsWith("Board/Map/Head(Clone) "));

		// Same day: no wheel.
		s.Run("wait 0.1");
		s.Start().Run("wait 1.5");
		Assert.DoesNotContain(s.Show(), l => l.StartsWith("WOFWindow"));
		s.AssertNoErrors();
	}

	[Fact]
	public void HintStopsAStraightRunBeforeATeleportAndIsNoneOnceSolved()
	{
		using Session s = Session.StartAt(1, 0);
		Assert.Equal(4, GameplayInfo.Instance.GetDisplayCurrentLevelNo());

		HintService hints = MapController.Instance.m_hintService;
		Assert.Equal(3, hints.GetNextHint().m_nTargetTileID);          // up 0>1>2>3
		s.Run("drag -1.72 -1.72 -1.72 -0.57 -1.72 0.57 -1.72 1.72", "wait 0.5");
		Assert.Equal(11, hints.GetNextHint().m_nTargetTileID);         // right 3>7>11, then the teleport's exit 8>12
		s.Run("drag -1.72 1.72 -0.57 1.72 0.57 1.72", "wait 1");
		Assert.Equal(12, hints.GetNextHint().m_nTargetTileID);
		s.Run("drag 0.57 -1.72 1.72 -1.72 1.72 -0.57", "wait 0.1");
		Assert.Null(hints.GetNextHint());
		s.AssertNoErrors();
	}

	[Fact]
	public void RateOnceADayUntilRatedOrRefusedAndNoInterstitialWithNoAds()
	{
		using Session s = Session.StartAt(0, 2);
		PlayerSave save = GameplayInfo.Instance.m_save;
		save.m_bNoAds = true;

		// Shown yesterday: shown again; "Never" switches it off for good.
		save.m_nLastRateShown = Stamp(DateTime.Now.AddDays(-1));
		Win(s, 3);
		s.Run("click Next", "wait 0.5");
		Assert.Equal(1, s.Count("[Firebase] LogEvent rateMessageShown"));
		s.Run("click Never", "wait 1.5");
		Assert.Contains("\"4\"", Hud(s, "Level"));
		Assert.False(save.m_bRateEnabled);
		save.m_nLastRateShown = Stamp(DateTime.Now.AddDays(-1));
		Win(s, 4);
		s.Run("click Next", "wait 1.5");
		Assert.Equal(1, s.Count("[Firebase] LogEvent rateMessageShown"));
		Assert.False(s.Logged("[Appodeal] show INTERSTITIAL"));
		s.AssertNoErrors();
	}

	class Network : IAdService
	{
		public bool m_bReady = true;
		public int m_nShown;
		public UnityAction m_onRewardedFinish { get; set; }
		public UnityAction m_onAdClose { get; set; }
		public UnityAction m_onAdShow { get; set; }
		public UnityAction m_onRewardedClosed { get; set; }
		public void Initialize(string[] parameters, bool bUserConsent) { }
		public bool IsInterstialAdReady() => m_bReady;
		public bool IsRewardedVideoReady() => m_bReady;
		public bool ShowIntestitialAd() { m_nShown++; return true; }
		public bool ShowRewardedVideo() => true;
		public void HideRewardedVideo() { }
	}

	[Fact]
	public void InterstitialWaitsTheAdRateFromStartAndFromTheLastAd()
	{
		using Session s = new Session().Start();
		var idle = new Network { m_bReady = false };
		var network = new Network();
		var ads = new MainAdsService(new List<IAdService> { idle, network });
		ads.SetAdRate(5);
		ads.Initialize(new string[0], false);
		Assert.False(ads.IsInterstialAdReady());
		Host.Run(5.1f);
		Assert.True(ads.IsInterstialAdReady());
		Assert.True(ads.ShowIntestitialAd());
		Assert.Equal(1, network.m_nShown);
		Assert.False(ads.IsInterstialAdReady());
		Host.Run(5.1f);
		network.m_bReady = false;
		Assert.False(ads.IsInterstialAdReady());

		int nClosed = 0;
		ads.m_onAdClose += () => nClosed++;
		network.m_onAdClose();
		Assert.Equal(1, nClosed);
	}
}
