// Stand-in for UnityEngine.Application (Unity engine): data folders, OpenURL and Quit of the device.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		/// <summary>The folder named by PERSISTENT_DATA_PATH (read at each call), created if missing.</summary>
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "unity-standin-data");
				path = Path.GetFullPath(path);
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void OpenURL(string url) => Host.Print("[Application] OpenURL " + url);

		public static void Quit()
		{
			Host.Print("[Application] Quit");
			Host.s_quitRequested = true;
		}
	}
}
