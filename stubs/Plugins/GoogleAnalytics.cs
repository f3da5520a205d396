// Stand-in for the Google analytics plug-ins (GoogleAnalyticsV4, Google Universal Analytics; nothing is sent anywhere): each hit is printed.
using UnityEngine;

namespace GoogleAnalyticsV4
{
	internal static class GoogleAnalyticsV4Placeholder
	{
	}
}

public static class GAnalytics
{
	public static GoogleUniversalAnalytics gua = new GoogleUniversalAnalytics();
}

public sealed class GoogleUniversalAnalytics
{
	public void sendAppScreenHit(string screenName)
	{
		Send("screen " + screenName);
	}

	public void sendEventHit(string eventCategory, string eventAction, string eventLabel = null, int eventValue = -1)
	{
		Send("event " + eventCategory + " " + eventAction + " " + eventLabel + " " + eventValue);
	}

	static void Send(string hit)
	{
		Engine.Print("google analytics: " + hit);
	}
}
