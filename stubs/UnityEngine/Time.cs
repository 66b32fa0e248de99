// Stand-in for UnityEngine.Time (Unity engine): a fixed simulated step per frame (Host.FrameTime), so runs are repeatable.
namespace UnityEngine
{
	public static class Time
	{
		public static float time => Host.s_time;
		public static float realtimeSinceStartup => Host.s_time;
		public static int frameCount => Host.s_frame;
		public static float timeScale { get; set; } = 1;
	}
}
