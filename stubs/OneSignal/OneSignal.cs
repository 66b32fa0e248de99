// Stand-in for OneSignal (OneSignal Unity SDK 2.x, builder API): prints each call; the notification that opened the app has the id in the environment variable NOTIFICATION_OPENED (none if unset).
using System;
using UnityEngine;

public class OSNotificationPayload
{
	public string notificationID;
}

public class OSNotification
{
	public OSNotificationPayload payload;
}

public class OSNotificationOpenedResult
{
	public OSNotification notification;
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

		/// <summary>Hands the notification that opened the app, if any, to the opened handler.</summary>
		public void EndInit()
		{
			Host.Print("[OneSignal] EndInit");
			string id = Environment.GetEnvironmentVariable("NOTIFICATION_OPENED");
			if (string.IsNullOrEmpty(id))
				return;
			Host.Print("[OneSignal] NotificationOpened " + id);
			notificationOpenedDelegate?.Invoke(new OSNotificationOpenedResult { notification = new OSNotification { payload = new OSNotificationPayload { notificationID = id } } });
		}
	}
}
