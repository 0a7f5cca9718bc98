/*
 * Stores the user service passed to Init and writes the text of each received notification to the
 * Unity log.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MTD.Services
{
	public class NotificationService
	{
		IUserService _userService;
		public NotificationService ()
		{
		}
		public void Init (IUserService userService, string appId, string googleProjectId = null)
		{
			_userService = userService;

		}

		/// <summary>
		/// Static handler that gets the message, extra data and active flag, and logs only the
		/// message.
		/// </summary>
		private static void OnNotificationReceived (string message, Dictionary<string, object> additionalData, bool isActive)
		{
			Debug.Log ("recevie notification: " + message);
		}

		public void ScheduleLocalNotification ()
		{
		}
	}
}
