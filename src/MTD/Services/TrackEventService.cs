using UnityEngine;

namespace MTD.Services
{
	/// <summary>
	/// Analytics events (funnel steps, failed waves, event summons). The analytics SDK is not
	/// here, so events are only logged.
	/// </summary>
	public class TrackEventService
	{
		public void TrackEvent(string eventName, string value = null)
		{
			Debug.Log("track event: " + eventName + (value == null ? string.Empty : " " + value));
		}
	}
}
