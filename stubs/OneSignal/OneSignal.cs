// Stand-in for OneSignal (OneSignal Unity SDK 2.x, builder API): prints each call; no notification ever opens the app here.
using UnityEngine;

public class OSNotificationOpenedResult
{
}

public class OneSignal
{
	public enum OSInFocusDisplayOption { None, InAppAlert, Notification }

	public delegate void NotificationOpened(OSNotificationOpenedResult result);

	static OSInFocusDisplayOption s_inFocusDisplayType = OSInFocusDisplayOption.InAppAlert;

	static OneSignal() { Host.s_onReset += () => s_inFocusDisplayType = OSInFocusDisplayOption.InAppAlert; }

	public static OSInFocusDisplayOption inFocusDisplayType
	{
		get => s_inFocusDisplayType;
		set
		{
			s_inFocusDisplayType = value;
			Host.Print("[OneSignal] inFocusDisplayType " + value);
		}
	}

	public static UnityBuilder StartInit(string appID, string googleProjectNumber = null)
	{
		Host.Print("[OneSignal] StartInit " + appID);
		return new UnityBuilder { appID = appID, googleProjectNumber = googleProjectNumber };
	}

	public class UnityBuilder
	{
		public string appID;
		public string googleProjectNumber;
		public NotificationOpened notificationOpenedDelegate;

		public UnityBuilder HandleNotificationOpened(NotificationOpened inNotificationOpenedDelegate)
		{
			Host.Print("[OneSignal] HandleNotificationOpened");
			notificationOpenedDelegate = inNotificationOpenedDelegate;
			return this;
		}

		public void EndInit() => Host.Print("[OneSignal] EndInit");
	}
}
