// Stand-in for UnityEngine.Analytics (Unity Analytics): prints each event as one line, e.g. `[UnityAnalytics] CustomEvent appStart`.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		/// <summary>
		/// Returns nothing and sends nothing, unlike Unity Analytics, whose CustomEvent returns an
		/// AnalyticsResult.
		/// </summary>
		public static void CustomEvent(string customEventName) => Print("CustomEvent " + customEventName, null);

		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) => Print("CustomEvent " + customEventName, eventData);

		internal static void Print(string line, IDictionary<string, object> eventData)
		{
			if (eventData != null)
				line += string.Concat(eventData.Select(kv => " " + kv.Key + "=" + Convert.ToString(kv.Value, CultureInfo.InvariantCulture)));
			Host.Print("[UnityAnalytics] " + line);
		}
	}

	public static class AnalyticsEvent
	{
		public static void LevelStart(int levelIndex, IDictionary<string, object> eventData = null) => Analytics.Print("LevelStart levelIndex=" + levelIndex, eventData);

		public static void LevelComplete(int levelIndex, IDictionary<string, object> eventData = null) => Analytics.Print("LevelComplete levelIndex=" + levelIndex, eventData);
	}
}
