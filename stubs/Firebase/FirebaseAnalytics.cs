// Stand-in for Firebase.Analytics (Firebase Unity SDK): prints each call as one line, e.g. `[Firebase] LogEvent level_start level=3`.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Firebase.Analytics
{
	public class Parameter
	{
		internal readonly string m_name;
		internal readonly object m_value;

		public Parameter(string parameterName, string parameterValue) { m_name = parameterName; m_value = parameterValue; }
		public Parameter(string parameterName, long parameterValue) { m_name = parameterName; m_value = parameterValue; }
		public Parameter(string parameterName, double parameterValue) { m_name = parameterName; m_value = parameterValue; }

		public override string ToString() => m_name + "=" + Convert.ToString(m_value, CultureInfo.InvariantCulture);
	}

	public static class FirebaseAnalytics
	{
		// Host-side: makes the next call throw (as the SDK does when it is not set up), for tests.
		public static bool s_failNext;

		static FirebaseAnalytics() { Host.s_onReset += () => s_failNext = false; }

		public static string EventLevelStart => "level_start";
		public static string EventLevelEnd => "level_end";
		public static string ParameterLevel => "level";

		public static void LogEvent(string name) => Print("LogEvent " + name);

		public static void LogEvent(string name, string parameterName, int parameterValue) =>
			LogEvent(name, new Parameter(parameterName, parameterValue));

		public static void LogEvent(string name, params Parameter[] parameters)
		{
			// The SDK rejects a null parameter, as it would crash converting it for the native side.
			if (parameters.Any(p => p == null))
				throw new ArgumentNullException(nameof(parameters), "Parameter is null");
			Print("LogEvent " + name + string.Concat(parameters.Select(p => " " + p)));
		}

		public static void SetUserProperty(string name, string property) => Print("SetUserProperty " + name + "=" + property);

		static void Print(string line)
		{
			if (s_failNext)
			{
				s_failNext = false;
				throw new InvalidOperationException("Firebase Analytics is not available");
			}
			Host.Print("[Firebase] " + line);
		}
	}
}
