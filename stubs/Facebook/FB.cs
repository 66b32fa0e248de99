// Stand-in for Facebook.Unity (Facebook SDK for Unity): prints each call as one line; the deferred app link is the environment variable FB_DEFERRED_LINK (none if unset).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public interface IResult { }

	public interface IAppLinkResult : IResult
	{
		string TargetUrl { get; }
	}

	public sealed class FB
	{
		static bool s_initialized;

		static FB() { Host.s_onReset += () => s_initialized = false; }

		public static bool IsInitialized => s_initialized;

		/// <summary>Initializes on the next frame, then calls back.</summary>
		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			Host.Print("[Facebook] Init");
			Host.Later(() =>
			{
				s_initialized = true;
				onInitComplete?.Invoke();
			});
		}

		public static void ActivateApp() => Host.Print("[Facebook] ActivateApp");

		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
		{
			string line = "[Facebook] LogAppEvent " + logEvent;
			if (valueToSum.HasValue)
				line += " " + valueToSum.Value.ToString(CultureInfo.InvariantCulture);
			if (parameters != null)
				line += " {" + string.Join(", ", parameters.Select(kv => kv.Key + "=" + Convert.ToString(kv.Value, CultureInfo.InvariantCulture))) + "}";
			Host.Print(line);
		}

		public sealed class Mobile
		{
			/// <summary>Answers on the next frame with the link the app was installed from.</summary>
			public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback = null)
			{
				string link = Environment.GetEnvironmentVariable("FB_DEFERRED_LINK");
				Host.Print("[Facebook] FetchDeferredAppLinkData " + (string.IsNullOrEmpty(link) ? "none" : link));
				Host.Later(() => callback?.Invoke(new AppLinkResult(string.IsNullOrEmpty(link) ? null : link)));
			}
		}

		class AppLinkResult : IAppLinkResult
		{
			public AppLinkResult(string targetUrl) { TargetUrl = targetUrl; }
			public string TargetUrl { get; }
		}
	}
}
