/*
 * Tests cross-promotion, localization and link attribution by setting environment variables and
 * files for a Session, then reading its log and scene listing. PromoConfig writes PNG images and a
 * remote-config JSON under the session's data path, and REMOTE_CONFIG points the game at it. The
 * first Start with Accept fetches that config and a later Start activates it, so promo checks
 * begin from the second start. WaitFor steps frames with real pauses while images load. Localize
 * builds a LocalizationService over in-memory CSV tables, setting its private parameters field by
 * reflection before the static Initialize reads it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Cross-promotion, localization, Facebook and dynamic links.</summary>
public class PromoTests
{
	// ------------- Cross-promotion -------------

	/// <summary>Writes a banner and a mini PNG per app (banner width = 4 + index) into a folder of the
	/// session's and the REMOTE_CONFIG file with their crossPromoJSON; returns the config path.</summary>
	static string PromoConfig(Session s, bool bEnabled, params (string id, float weight)[] apps)
	{
		// The folder sits inside the session's data path, so each session gets its own config and
		// images.
		string dir = Path.Combine(s.m_strDataPath, "server");
		Directory.CreateDirectory(dir);
		var list = new List<Dictionary<string, object>>();
		for (int i = 0; i < apps.Length; i++)
		{
			string banner = Path.Combine(dir, apps[i].id + ".png"), mini = Path.Combine(dir, apps[i].id + "_mini.png");
			// Banner width 4 + i lets a test tell which app was picked from the sprite's texture
			// width: with com.a first and com.b second, com.a's banner is 4 wide and com.b's 5.
			File.WriteAllBytes(banner, new Texture2D(4 + i, 4).EncodeToPNG());
			File.WriteAllBytes(mini, new Texture2D(2, 2).EncodeToPNG());
			// The keys match the game's promo entry fields; m_fPriority carries the weight used by
			// the weighted draw.
			list.Add(new Dictionary<string, object> {
				["m_strBundleID"] = apps[i].id, ["m_strAppURL"] = "https://store.example/" + apps[i].id,
				["m_strImageURL"] = "file://" + banner, ["m_strMiniImageURL"] = "file://" + mini, ["m_fPriority"] = apps[i].weight });
		}
		// crossPromoJSON holds the list as a JSON string inside the JSON, so it is serialized
		// twice, and the enabled switch is a string "true" or "false", not a boolean.
		var config = new Dictionary<string, object> {
			["crossPromoJSON"] = JsonSerializer.Serialize(new { m_crossPromoDataArray = list }),
			["crossPromo_enabled"] = bEnabled ? "true" : "false",
			["adFreeLevelNumber"] = 0,
		};
		string path = Path.Combine(dir, "remote.json");
		File.WriteAllText(path, JsonSerializer.Serialize(config));
		return path;
	}

	/// <summary>Runs frames until the text is logged: the images are read on another thread, as a
	/// download would be, so this waits for real time too.</summary>
	static bool WaitFor(Session s, string text, int nMaxMilliseconds = 5000)
	{
		// The loop is bounded by wall time, not frames. The final check is returned so that a line
		// logged during the last pass still counts.
		var watch = System.Diagnostics.Stopwatch.StartNew();
		while (!s.Logged(text) && watch.ElapsedMilliseconds < nMaxMilliseconds)
		{
			s.Run("wait 0.1");
			// The short sleep gives the reading thread real time between frames that each advance
			// 0.1 s of game time.
			System.Threading.Thread.Sleep(10);
		}
		return s.Logged(text);
	}

	[Fact]
	public void CrossPromoWindowShowsTheWeightedPickAndInstallMarksItClicked()
	{
		using var s = new Session();
		// Weights 1 and 0 make the first pick certain: com.b cannot win while com.a is available.
		Environment.SetEnvironmentVariable("REMOTE_CONFIG", PromoConfig(s, true, ("com.a", 1), ("com.b", 0)));
		s.Start().Run("click Accept", "wait 1");            // first launch: fetched
		s.Start();                                          // active now; the VIP offer comes first
		Assert.True(WaitFor(s, "Cross promo data READY"));
		s.Run("click Close", "wait 1");
		Assert.Contains(s.Show(), l => l.StartsWith("CrossWindow/Install"));
		Image image = Host.AllObjects().Single(go => go.name == "CrossWindow").transform.Find("Image").GetComponent<Image>();
		Assert.Equal(4, image.sprite.texture.width);        // com.a's banner: com.b weighs 0
		// Both cached files, the banner and the mini image, start with the bundle ID without its
		// dot, as the pattern comafile*.jpg shows.
		Assert.Equal(2, Directory.GetFiles(s.m_strDataPath, "comafile*.jpg").Length);
		s.Run("click Install", "wait 1");
		Assert.True(s.Logged("[Application] OpenURL https://store.example/com.a"));
		Assert.True(s.Logged("[Firebase] LogEvent crosspromotion_click"));
		Assert.DoesNotContain(s.Show(), l => l.StartsWith("CrossWindow"));

		// Once com.a is clicked it leaves the draw, so the zero-weight com.b, now alone, is drawn
		// and cached. The log holds no comafile line, so com.a was not cached on this start.
		s.Start();                                          // com.a clicked: com.b is drawn
		Assert.True(WaitFor(s, "Caching cross promo image with following fileName: combfile"));
		Assert.False(s.Logged("comafile"));
		s.AssertNoErrors();

		// INSTALLED_APPS lists apps the game treats as installed. With com.b installed and com.a
		// clicked, no candidate is left. The finally block clears the variable so later starts and
		// tests do not inherit it.
		Environment.SetEnvironmentVariable("INSTALLED_APPS", "com.x,com.b");
		try { s.Start(); }                                  // com.b installed too: none is left
		finally { Environment.SetEnvironmentVariable("INSTALLED_APPS", null); }
		Assert.True(s.Logged("No cross promo available at this time"));
		Assert.DoesNotContain(s.Show(), l => l.StartsWith("CrossWindow"));
	}

	[Fact]
	public void CrossPromoEnabledFalseTurnsItOff()
	{
		using var s = new Session();
		// With the switch off, the config is still fetched and activated, but no draw happens and
		// no window opens.
		Environment.SetEnvironmentVariable("REMOTE_CONFIG", PromoConfig(s, false, ("com.a", 1)));
		s.Start().Run("click Accept", "wait 1");
		s.Start().Run("click Close", "wait 1");
		Assert.True(s.Logged("[RemoteConfig] ActivateFetched true"));
		Assert.False(s.Logged("Cross Promo succesfully randomed"));
		Assert.DoesNotContain(s.Show(), l => l.StartsWith("CrossWindow"));
	}

	/// <summary>The next run loads the images from the cache; a cached file that is gone downloads
	/// again; switching the promo off while that download runs drops it without a fault.</summary>
	[Fact]
	public void CrossPromoImagesAreCachedAndReused()
	{
		using var s = new Session();
		string on = PromoConfig(s, true, ("com.a", 1));
		Environment.SetEnvironmentVariable("REMOTE_CONFIG", on);
		s.Start().Run("click Accept", "wait 1");
		s.Start();
		Assert.True(WaitFor(s, "Cross promo data READY"));
		Assert.Equal(2, s.Count("Caching cross promo image"));

		string off = Path.Combine(Path.GetDirectoryName(on), "off.json");
		// The plain text Replace works only because the default JsonSerializer options in
		// PromoConfig write no spaces around the colon.
		File.WriteAllText(off, File.ReadAllText(on).Replace("\"crossPromo_enabled\":\"true\"", "\"crossPromo_enabled\":\"false\""));
		Environment.SetEnvironmentVariable("REMOTE_CONFIG", off);
		// This start still runs on the config activated earlier, which is on, while it fetches the
		// off config for the next start. Both images come from the cache without a download.
		s.Start().Run("wait 1");                            // still on: fetches the switch
		Assert.Equal(2, s.Count("Loading cross promo image from cache"));
		Assert.False(s.Logged("Downloading cross promo image"));
		Assert.True(s.Logged("Cross promo data READY"));

		// Deleting the cached images forces a download on the next start, and the off config
		// becomes active while that download is running.
		foreach (string file in Directory.GetFiles(s.m_strDataPath, "*.jpg"))
			File.Delete(file);
		s.Start();                                          // the switch activates during the download
		Assert.True(s.Logged("Unable to open cross promo image. Downloading..."));
		// A file read ends well within 2 s: the switch has stopped it, so nothing is set up.
		Assert.False(WaitFor(s, "Cross promo data downloaded", 2000));
		Assert.False(s.Logged("Cross promo data READY"));
		s.AssertNoErrors();
	}

	[Fact]
	public void WeightedDrawFollowsTheWeights()
	{
		// The third argument of Add is the weight; the other arguments are the same for every
		// entry. Before anything is added, GetRandom returns null.
		var randomizer = new ModularRandomizer<string>();
		Assert.Null(randomizer.GetRandom());
		randomizer.Add("never", 2, 0f, 0f, true);
		randomizer.Add("once", 2, 1f, 0f, true);
		randomizer.Add("thrice", 2, 3f, 0f, true);
		randomizer.Initialize();
		// Seeding Unity's random makes the 4000 draws repeatable. Weights 0, 1 and 3 give an
		// expected thrice-to-once ratio of 3, and the range 2.5 to 3.5 allows for sampling noise.
		UnityEngine.Random.InitState(1);
		var counts = Enumerable.Range(0, 4000).Select(_ => randomizer.GetRandom()).GroupBy(x => x).ToDictionary(g => g.Key, g => g.Count());
		Assert.False(counts.ContainsKey("never"));
		Assert.InRange(counts["thrice"] / (double)counts["once"], 2.5, 3.5);

		// When every weight is zero the draw still picks among all entries: 100 draws give both x
		// and y.
		var unweighted = new ModularRandomizer<string>();
		unweighted.Add("x", 2, 0f, 0f, true);
		unweighted.Add("y", 2, 0f, 0f, true);
		unweighted.Initialize();
		Assert.Equal(2, Enumerable.Range(0, 100).Select(_ => unweighted.GetRandom()).Distinct().Count());
	}

	// ------------- Localization -------------

	[Fact]
	public void LocalizedTextsFallBackToEnglish()
	{
		using var s = new Session();
		// A French locale gets English text for the GDPR Accept label.
		Environment.SetEnvironmentVariable("LANG", "fr_FR.UTF-8");
		s.Start();
		Assert.Contains(s.Show(), l => l == "GDPRWindow/Accept/Label (0.00, 0.00) [text=\"Accept\"]");
		s.AssertNoErrors();
	}

	/// <summary>A LocalizationService over these tables (language, region, csv), for LANG.</summary>
	static void Localize(string lang, params (string language, string region, string csv)[] tables)
	{
		Host.Reset();
		Environment.SetEnvironmentVariable("LANG", lang);
		var parameters = ScriptableObject.CreateInstance<LocalizationParameters>();
		parameters.localizations = tables.Select(t => new LocalizationData { language = t.language, languageRegion = t.region, textData = new TextAsset(t.csv) }).ToList();
		var service = new GameObject("Localization").AddComponent<LocalizationService>();
		// m_parameters is private, so reflection places the tables on the component before the
		// static Initialize reads them.
		typeof(LocalizationService).GetField("m_parameters", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(service, parameters);
		LocalizationService.Initialize();
	}

	[Fact]
	public void LanguageChoiceAndTableParsing()
	{
		using var s = new Session();
		var tables = new[] {
			("fr", "FR", "T,France"), ("en", "US", "T,English"), ("fr", "CA", "T,Canada"), ("de", "DE", "T,Deutsch"),
		};
		// An exact language and region match wins (fr_CA and fr_FR). fr_BE matches no French
		// region and falls to English. de_AT takes the only German table. An unknown or unset LANG
		// gives English, and a .UTF-8 suffix does not stop a match.
		foreach (var (lang, expected) in new[] {
			("fr_CA.UTF-8", "Canada"), ("fr_FR", "France"), ("fr_BE", "English"), ("de_AT", "Deutsch"), ("ja_JP", "English"), (null, "English") })
		{
			Localize(lang, tables);
			Assert.Equal(expected, LocalizationService.GetLocalization("T"));
		}

		// Parsing rules in one table: a quoted value may hold a comma, a line without a comma is
		// skipped, a repeated key replaces the earlier value and logs an error, and values are
		// format strings.
		Localize("en_US", ("en", "US", "A,\"x, y\"\nno comma here\nB,first\nB,second\nF,{0} of {1}"));
		Assert.Equal("x, y", LocalizationService.GetLocalization("A"));
		Assert.Equal("second", LocalizationService.GetLocalization("B"));
		Assert.True(s.Logged("Error: Localization already exists. Replacing."));
		// The arguments after the raw flag fill {0} and {1}: 3 and 5 give "3 of 5".
		Assert.Equal("3 of 5", LocalizationService.GetLocalization("F", false, 3, 5));
		// A missing key returns the key itself and logs a warning that names the key and the
		// language.
		Assert.Equal("MISSING", LocalizationService.GetLocalization("MISSING"));
		Assert.True(s.Logged("Warning: Missing key in localization: MISSING. Language: en_US"));

		// Arabic: the lines, split at the literal \n, go in reverse order unless asked unchanged.
		Localize("ar_SA.UTF-8", ("en", "US", "T,English"), ("ar", "SA", "T,a\\nb"));
		// The Arabic value holds a literal backslash-n. It is split there, the parts are reversed
		// and then joined with Environment.NewLine: a\nb becomes b, newline, a. Passing true
		// returns the text unchanged.
		Assert.Equal("b" + Environment.NewLine + "a", LocalizationService.GetLocalization("T"));
		Assert.Equal("a\\nb", LocalizationService.GetLocalization("T", true));
	}

	// ------------- Facebook and dynamic links -------------

	[Fact]
	public void DeepLinkOriginsAreReportedAndTheUASourceSavedOnce()
	{
		using var s = new Session();
		Environment.SetEnvironmentVariable("FB_DEFERRED_LINK", "fb123://open?origin=fbads&x=1");
		Environment.SetEnvironmentVariable("DYNAMIC_LINK", "https://game.page.link/go?origin=newsletter&utm=2");
		s.Start().Run("click Accept", "wait 1");
		// The origin query value is sent to Facebook for the deferred link and to Firebase and
		// Unity Analytics for the dynamic link.
		Assert.True(s.Logged("[Facebook] LogAppEvent opened_game_from {origin=fbads}"));
		Assert.True(s.Logged("[Firebase] LogEvent deepLinkSourceOpened deepLinkOrigin=newsletter"));
		Assert.True(s.Logged("[UnityAnalytics] CustomEvent deepLinkSourceOpened deepLinkOrigin=newsletter"));
		// uaSourceSet is not sent at start. After waiting 10 s it has been sent exactly once.
		Assert.False(s.Logged("uaSourceSet"));
		s.Run("wait 10");
		Assert.Equal(1, s.Count("[Firebase] LogEvent uaSourceSet deepLinkOrigin=newsletter"));
		Assert.True(s.Logged("[UnityAnalytics] CustomEvent uaSourceSet deepLinkOrigin=newsletter UASource=newsletter"));
		Assert.True(s.Logged("UA origin set to: newsletter"));

		// With the Facebook link cleared, this start sends no Facebook event.
		Environment.SetEnvironmentVariable("FB_DEFERRED_LINK", null);
		Environment.SetEnvironmentVariable("DYNAMIC_LINK", "https://game.page.link/go?origin=other");
		s.Start().Run("wait 11");
		Assert.True(s.Logged("[Firebase] LogEvent deepLinkSourceOpened deepLinkOrigin=other"));
		Assert.False(s.Logged("opened_game_from"));
		// The saved UA origin is kept: the new link's origin is reported as opened but does not
		// replace newsletter.
		Assert.True(s.Logged("UA Origin set from save to: newsletter"));
		Assert.True(s.Logged("[Firebase] LogEvent uaSourceSet deepLinkOrigin=newsletter"));
		s.AssertNoErrors();
	}

	[Fact]
	public void QueryValueParsing()
	{
		using var s = new Session();
		// The value runs from origin= to the next '?' with its spaces trimmed, so " abc " becomes
		// abc, and nothing is logged.
		Assert.Equal("abc", URLUtils.GetQueryValue("fb://app?a=1&origin= abc ?x=1&b=2", "origin"));
		Assert.False(s.Logged("[URLUtils]"));
		// When the key is absent, a single space is returned and an error is logged.
		Assert.Equal(" ", URLUtils.GetQueryValue("?source=abc", "origin"));
		Assert.True(s.Logged("Error: [URLUtils] An error has occured"));
	}
}
