// Stand-in for UnityEngine.AndroidJavaObject and AndroidJavaClass (Unity engine, the bridge to Android's Java): a device whose package manager knows the apps in the environment variable INSTALLED_APPS (comma-separated bundle IDs; none if unset). Only UnityPlayer's currentActivity, getPackageManager and getLaunchIntentForPackage (an intent for an installed app, null otherwise) are answered.
using System;
using System.Linq;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		internal AndroidJavaObject() { }

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			bool bAnswered = methodName switch
			{
				"getPackageManager" => true,
				"getLaunchIntentForPackage" => (Environment.GetEnvironmentVariable("INSTALLED_APPS") ?? "").Split(',').Contains((string)args[0]),
				_ => throw new NotSupportedException(methodName),
			};
			return (ReturnType)(object)(bAnswered ? new AndroidJavaObject() : null);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { }

		/// <summary>Only UnityPlayer.currentActivity is read.</summary>
		public FieldType GetStatic<FieldType>(string fieldName) => (FieldType)(object)new AndroidJavaObject();
	}
}
