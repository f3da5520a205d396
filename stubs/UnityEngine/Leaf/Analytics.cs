// Stand-in for Unity Analytics (UnityEngine.Analytics; nothing is sent anywhere): each event is printed and kept.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult
	{
		Ok,
		UnsupportedPlatform
	}

	public static class Analytics
	{
		// Host side: every event sent, with a copy of its pairs.
		public static readonly List<KeyValuePair<string, Dictionary<string, object>>> sent = new List<KeyValuePair<string, Dictionary<string, object>>>();

		static Analytics()
		{
			Engine.Resetting += () => sent.Clear();
		}

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			Dictionary<string, object> pairs = eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData);
			sent.Add(new KeyValuePair<string, Dictionary<string, object>>(customEventName, pairs));
			string line = "analytics: " + customEventName;
			foreach (KeyValuePair<string, object> pair in pairs)
				line += " " + pair.Key + "=" + pair.Value;
			Engine.Print(line);
			return AnalyticsResult.Ok;
		}
	}
}
