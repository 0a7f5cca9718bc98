/*
 * Forwards mail calls to the shared MailService singleton. Init must run first with an open SQLite
 * connection. It binds the mail store to this device's unique identifier and the "mtd" key.
 * Listing and removal then pass straight through with their callbacks.
 */
using System;
using System.Collections.Generic;
using Melsatra.MailService;
using SQLite4Unity3d;
using UnityEngine;
using Melsatra;


namespace MTD.Services
{
	public class ServerMailService
	{
		IUserService _UserService;
		/// <summary>
		/// Resolved through SC.Resolve on first read and cached, so later reads skip the lookup.
		/// </summary>
		public IUserService UserService
		{
			get 
			{
				if (_UserService == null)
				{
					_UserService = SC.Resolve<IUserService>();
				}
				return _UserService; 
			}
		}

		public ServerMailService ()
		{
		}
		public void Init (SQLiteConnection connection)
		{
			MailService.Instance.Init (connection, SystemInfo.deviceUniqueIdentifier, "mtd");
		}

		/// <summary>
		/// Both the callback and forceUpdate are passed to MailService unchanged.
		/// </summary>
		public void GetMailList (Action<List<MailInfo>> callback, bool forceUpdate = false)
		{
			MailService.Instance.GetMailList (callback, forceUpdate);
		}

		public void RemoveMail (int mailId, Action<MailInfo> callback)
		{
			MailService.Instance.RemoveMail (mailId, callback);
		}
	}
}
