// Stand-in for Unity Analytics (UnityEngine.Analytics): nothing is sent anywhere; each custom event is
// printed through Debug.Log as its name followed by its parameters, e.g.
// "[Analytics] playerDied {difficulty=1, stage=3}".
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			List<string> parameters = new List<string>();
			if (eventData != null)
				foreach (KeyValuePair<string, object> p in eventData)
					parameters.Add(p.Key + "=" + Convert.ToString(p.Value, CultureInfo.InvariantCulture));
			Debug.Log("[Analytics] " + customEventName + " {" + string.Join(", ", parameters) + "}");
		}
	}
}
