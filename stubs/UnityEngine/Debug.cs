// Stand-in for UnityEngine.Debug (Unity engine): console logging, one line per call with the level in front.
namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) => Host.Print("Log: " + Text(message));
		public static void LogWarning(object message) => Host.Print("Warning: " + Text(message));
		public static void LogError(object message) => Host.Print("Error: " + Text(message));

		static string Text(object message) => message == null ? "Null" : message.ToString();
	}
}
