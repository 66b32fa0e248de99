// Stand-in for AppodealAds.Unity.Api (Appodeal Unity plugin, about v2.8): ads count as loaded once initialized; show reports shown at once and the close (rewarded: finished, then closed) on a later frame.
using System.Collections.Generic;
using AppodealAds.Unity.Common;
using UnityEngine;

namespace AppodealAds.Unity.Api
{
	public class Appodeal
	{
		public const int NONE = 0;
		public const int INTERSTITIAL = 3;
		public const int REWARDED_VIDEO = 128;

		static int s_initialized;
		static IInterstitialAdListener s_interstitialListener;
		static IRewardedVideoAdListener s_rewardedListener;

		static Appodeal()
		{
			Host.s_onReset += () => { s_initialized = NONE; s_interstitialListener = null; s_rewardedListener = null; };
		}

		public static void initialize(string appKey, int adTypes, bool hasConsent)
		{
			Host.Print("[Appodeal] initialize " + appKey + " " + Names(adTypes) + " consent=" + hasConsent);
			s_initialized |= adTypes;
		}

		public static bool isLoaded(int adTypes) => adTypes != NONE && (s_initialized & adTypes) == adTypes;

		public static bool show(int adTypes) => show(adTypes, "default");

		public static bool show(int adTypes, string placement)
		{
			if (!isLoaded(adTypes))
			{
				Host.Print("[Appodeal] show " + Names(adTypes) + " not loaded");
				return false;
			}
			Host.Print("[Appodeal] show " + Names(adTypes) + " " + placement);
			if ((adTypes & INTERSTITIAL) == INTERSTITIAL)
			{
				IInterstitialAdListener listener = s_interstitialListener;
				listener?.onInterstitialShown();
				Host.Later(() => listener?.onInterstitialClosed());
			}
			if ((adTypes & REWARDED_VIDEO) == REWARDED_VIDEO)
			{
				IRewardedVideoAdListener listener = s_rewardedListener;
				listener?.onRewardedVideoShown();
				Host.Later(() =>
				{
					listener?.onRewardedVideoFinished(1, "reward");
					listener?.onRewardedVideoClosed(true);
				});
			}
			return true;
		}

		public static void hide(int adTypes) => Host.Print("[Appodeal] hide " + Names(adTypes));
		/// <summary>
		/// Ignores both arguments, unlike the plugin, where this turns automatic caching of those
		/// ad types on or off; here ads count as loaded from initialization.
		/// </summary>
		public static void setAutoCache(int adTypes, bool autoCache) { }
		public static void disableNetwork(string network) => Host.Print("[Appodeal] disableNetwork " + network);
		/// <summary>
		/// Does nothing here, while the plugin's call stops it checking for location permission.
		/// </summary>
		public static void disableLocationPermissionCheck() { }
		public static void disableWriteExternalStoragePermissionCheck() { }
		public static void setInterstitialCallbacks(IInterstitialAdListener listener) => s_interstitialListener = listener;
		public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener) => s_rewardedListener = listener;

		static string Names(int adTypes)
		{
			var names = new List<string>();
			if ((adTypes & INTERSTITIAL) == INTERSTITIAL) names.Add("INTERSTITIAL");
			if ((adTypes & REWARDED_VIDEO) == REWARDED_VIDEO) names.Add("REWARDED_VIDEO");
			return names.Count > 0 ? string.Join("|", names) : adTypes.ToString();
		}
	}
}
