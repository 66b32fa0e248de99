// Stand-in for UnityEngine.Screen (Unity engine): the phone's screen size in pixels (portrait 1080x1920 by default).
namespace UnityEngine
{
	public static class Screen
	{
		// Host-side: the setters (Unity's are read-only); Host.Reset restores the defaults.
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
	}
}
