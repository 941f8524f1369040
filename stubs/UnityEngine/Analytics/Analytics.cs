// Stand-in for UnityEngine.Analytics.Analytics (the legacy Unity Analytics API): CustomEvent records the event
// in Events, where a test can read it, and prints it.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public struct Event
		{
			public string name;
			public IDictionary<string, object> data;
		}

		public static readonly List<Event> Events = new List<Event>();

		public static AnalyticsResult CustomEvent(string customEventName)
		{
			return CustomEvent(customEventName, null);
		}

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			Dictionary<string, object> copy = eventData == null ? null : new Dictionary<string, object>(eventData);
			Events.Add(new Event { name = customEventName, data = copy });
			StringBuilder sb = new StringBuilder("[Analytics] ").Append(customEventName);
			if (copy != null)
			{
				foreach (KeyValuePair<string, object> kv in copy) sb.Append(' ').Append(kv.Key).Append('=').Append(kv.Value);
			}
			Debug.Log(sb.ToString());
			return AnalyticsResult.Ok;
		}
	}
}
