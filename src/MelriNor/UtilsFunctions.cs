using UnityEngine;

namespace MelriNor
{
	public static class UtilsFunctions
	{
		/// <summary>
		/// Whether the app with that bundle ID is on the device, so it is not promoted again: Android's
		/// package manager has a launch intent for it.
		/// </summary>
		public static bool IsAppInstalled(string bundleID)
		{
			AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
			AndroidJavaObject launchIntent = null;
			try
			{
				launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", bundleID);
			}
			catch (System.Exception ex)
			{
				Debug.Log("IsAppInstalled " + bundleID + ": " + ex.Message);
			}
			return launchIntent != null;
		}
	}
}
