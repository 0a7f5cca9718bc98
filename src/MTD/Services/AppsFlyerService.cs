using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MTD.Services
{
	/// <summary>
	/// Attribution events. The AppsFlyer SDK is not here, so events are only logged.
	/// </summary>
	public class AppsFlyerService
	{
		public void TrackEvent(string eventName, Dictionary<string, string> eventValues)
		{
			Debug.Log("appsflyer event: " + eventName + string.Concat(eventValues.Select(v => " " + v.Key + "=" + v.Value)));
		}
	}
}
