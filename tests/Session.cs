using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// A run of the start program inside the test: a fresh save folder and settings, the scenes that the
/// start program builds, and its typed commands.
/// </summary>
public class Session : IDisposable
{
	static readonly string[] s_settings = { "REMOTE_CONFIG", "DYNAMIC_LINK", "FB_DEFERRED_LINK", "LANG" };

	public readonly string m_strDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	public Session()
	{
		string dir = AppContext.BaseDirectory;
		while (!Directory.Exists(Path.Combine(dir, "Assets", "Resources")))
			dir = Path.GetDirectoryName(dir);
		Directory.SetCurrentDirectory(dir);
		foreach (string setting in s_settings)
			Environment.SetEnvironmentVariable(setting, null);
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", m_strDataPath);
	}

	/// <summary>Starts "game" or "editor" as `dotnet run --project example -- MODE` does.</summary>
	public Session Start(string mode = "game")
	{
		ResetGameStatics();
		Commands.Start(mode);
		return this;
	}

	/// <summary>A game resumed at a level: the first launch (consent accepted) saves that package and
	/// level as the furthest reached and the shield charge; the second launch, past the day's VIP
	/// offer, plays it.</summary>
	public static Session StartAt(int nPackage, int nLevel, uint nShield = 0)
	{
		var s = new Session().Start().Run("click Accept", "wait 0.5");
		PlayerSave save = GameplayInfo.Instance.m_save;
		save.SetPackageUnlocked(nPackage);
		save.m_nLastPackagePlayed = nPackage;
		save.SetMaxLevelPlayedLastPackage(nLevel);
		save.m_nLives = nShield;
		s.Run("wait 0.1");
		return s.Start().Run("click Close", "wait 1");
	}

	/// <summary>A new launch is a new process: the game's static fields start over (handlers of the
	/// last run's objects, once-per-process flags), as its type initializers leave them.</summary>
	static void ResetGameStatics()
	{
		foreach (Type type in typeof(GameController).Assembly.GetTypes())
		{
			if (type.ContainsGenericParameters)
				continue;
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!field.IsLiteral && !field.IsInitOnly)
					field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
			type.TypeInitializer?.Invoke(null, null);
		}
	}

	/// <summary>Runs typed commands, one a line.</summary>
	public Session Run(params string[] lines)
	{
		foreach (string line in lines)
			Commands.Run(line);
		return this;
	}

	public List<string> Lines => Host.s_lines;

	public List<string> Show() => Host.Show().ToList();

	public bool Logged(string text) => Host.s_lines.Any(l => l.Contains(text));

	public int Count(string text) => Host.s_lines.Count(l => l.Contains(text));

	public void AssertNoErrors() => Assert.DoesNotContain(Host.s_lines, l => l.StartsWith("Error:") || l.StartsWith("Exception:"));

	public void Dispose()
	{
		Host.Reset();
		if (Directory.Exists(m_strDataPath))
			Directory.Delete(m_strDataPath, true);
	}
}
