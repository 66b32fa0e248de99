// Stand-in for PreciseLocale (Precise Locale plugin): the device's language is the environment variable LANG.
using System;

public static class PreciseLocale
{
	/// <summary>"language_region", e.g. "fr_FR" for LANG=fr_FR.UTF-8; en_US when unset, C or POSIX.</summary>
	public static string GetLanguageID()
	{
		string lang = (Environment.GetEnvironmentVariable("LANG") ?? "").Split('.', '@')[0];
		return lang == "" || lang == "C" || lang == "POSIX" ? "en_US" : lang;
	}
}
