// Stand-in for the maker's mail client (Melsatra.MailService) and the mail server behind it. The
// server's mailbox is mail_<game>.json in the data folder: a list of mails (MailId, Title,
// Message, RewardList of RewardType/RewardValue, and DeviceId: empty for every device). A tester
// puts a mail there; the game lists the mails for its device and removes one when it is
// collected.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using SQLite;
using UnityEngine;

namespace Melsatra.MailService
{
	public class MailRewardInfo
	{
		public string RewardType { get; set; }
		public long RewardValue { get; set; }
	}

	public class MailInfo
	{
		public int MailId { get; set; }
		public string Title { get; set; }
		public string Message { get; set; }
		public List<MailRewardInfo> RewardList { get; set; } = new List<MailRewardInfo>();
		public string DeviceId { get; set; }
	}

	/// <summary>The reward type names; the game's MtdMailRewardType adds its own.</summary>
	public class MailRewardType
	{
	}

	public class MailService
	{
		public static MailService Instance { get; } = new MailService();

		string _deviceId;
		string _gameName;

		string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "mail_" + _gameName + ".json"); }
		}

		List<MailInfo> Load()
		{
			return File.Exists(FilePath) ? JsonSerializer.Deserialize<List<MailInfo>>(File.ReadAllText(FilePath)) : new List<MailInfo>();
		}

		bool ForThisDevice(MailInfo mail)
		{
			return string.IsNullOrEmpty(mail.DeviceId) || mail.DeviceId == _deviceId;
		}

		/// <summary>The connection is the game's database; the mailbox is the server's, kept apart.</summary>
		public void Init(SQLiteConnection connection, string deviceId, string gameName)
		{
			_deviceId = deviceId;
			_gameName = gameName;
		}

		public void GetMailList(Action<List<MailInfo>> callback, bool forceUpdate)
		{
			callback(Load().Where(ForThisDevice).ToList());
		}

		/// <summary>Answers the removed mail, or null when the server has no such mail.</summary>
		public void RemoveMail(int mailId, Action<MailInfo> callback)
		{
			List<MailInfo> mails = Load();
			MailInfo mail = mails.FirstOrDefault(m => m.MailId == mailId && ForThisDevice(m));
			if (mail != null)
			{
				mails.Remove(mail);
				File.WriteAllText(FilePath, JsonSerializer.Serialize(mails, new JsonSerializerOptions { WriteIndented = true }));
			}
			callback(mail);
		}
	}
}
