// Stand-in for UnityEngine.Social (Unity's social platform API, e.g. game services sign-in): nobody is signed in; each call prints a line and calls back false.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		public static ILocalUser localUser { get; } = new LocalUser();

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			Host.Print("[Social] ReportScore " + score + " " + board);
			callback?.Invoke(localUser.authenticated);
		}

		class LocalUser : ILocalUser
		{
			public bool authenticated => false;

			public void Authenticate(Action<bool> callback)
			{
				Host.Print("[Social] Authenticate");
				callback?.Invoke(false);
			}
		}
	}
}
