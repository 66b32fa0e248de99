// Stand-in for Firebase.DynamicLinks (Firebase Unity SDK): the link that opened the app is the environment variable DYNAMIC_LINK; it is delivered once, on the frame after the first subscriber is added.
using System;
using UnityEngine;

namespace Firebase.DynamicLinks
{
	public class ReceivedDynamicLink
	{
		public Uri Url { get; set; }
	}

	public class ReceivedDynamicLinkEventArgs : EventArgs
	{
		public ReceivedDynamicLink ReceivedDynamicLink { get; set; }
	}

	public static class DynamicLinks
	{
		static EventHandler<ReceivedDynamicLinkEventArgs> s_received;
		static bool s_delivered;

		static DynamicLinks() { Host.s_onReset += () => { s_received = null; s_delivered = false; }; }

		public static event EventHandler<ReceivedDynamicLinkEventArgs> DynamicLinkReceived
		{
			add
			{
				bool first = s_received == null;
				s_received += value;
				string link = Environment.GetEnvironmentVariable("DYNAMIC_LINK");
				if (!first || s_delivered || string.IsNullOrEmpty(link))
					return;
				s_delivered = true;
				Host.Later(() =>
				{
					if (!Uri.TryCreate(link, UriKind.Absolute, out Uri url))
					{
						Host.Print("[DynamicLinks] Invalid link " + link);
						return;
					}
					Host.Print("[DynamicLinks] Received " + url);
					s_received?.Invoke(null, new ReceivedDynamicLinkEventArgs { ReceivedDynamicLink = new ReceivedDynamicLink { Url = url } });
				});
			}
			remove { s_received -= value; }
		}
	}
}
