// Stands in for Unity Analytics: custom events, which are sent nowhere here.
using System.Collections.Generic;

namespace UnityEngine.Cloud.Analytics
{
	public static class UnityAnalytics
	{
		public static void SendCustomEvent(string customEventName, IDictionary<string, object> eventData = null)
		{
		}

		public static void SendCustomEvent(string customEventName, string key, object value)
		{
		}
	}
}
