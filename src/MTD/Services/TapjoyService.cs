/*
 * Logs initialisation and connection results. Two of the tracking calls compose an event name into
 * _lastEventName, each overwriting the previous one.
 */
using Melsatra;
using UnityEngine;

namespace MTD.Services
{
	public class TapjoyService
	{
		string _lastEventName = string.Empty;
		public TapjoyService()
		{

		}

		public void Init()
		{
			Debug.Log("Tapjoy init");
		}

		public void TrackEvent(string eventName)
		{
		}

		public void TrackEventDetail(string cat, string eventName, string param1, long value = 1)
		{
		}

		public void TrackEvent(string eventName, int value, int value2)
		{
			// D3 zero-pads to three digits, so eventName "win" with 7 and 12 gives "win007_012".
			_lastEventName = eventName + value.ToString("D3");
			_lastEventName += "_" + value2.ToString("D3");

		}

		public void TrackIAP (string sku, float amount, string transactionId, string campaignId)
		{
		}

		public void TrackTutorialEvent (string eventName, int id, string tutorialName)
		{
			// D2 pads the id to two digits, so "step" with id 3 and tutorial "intro" gives
			// "step03_intro".
			_lastEventName = eventName + id.ToString ("D2") + "_" + tutorialName;
		}

		public void HandleConnectSuccess ()
		{
			Debug.Log ("Tapjoy Handle Connect Success");
		}

		public void HandleConnectFailure ()
		{
			Debug.Log ("Tapjoy Handle Connect Failure");
		}

		public void ClearAllDelegate ()
		{
		}
	}
}
