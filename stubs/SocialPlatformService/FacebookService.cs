// Stand-in for the maker's Facebook wrapper (Melsatra.SocialPlatformService.FacebookService) with
// the Facebook sign-in and the game's Facebook server behind it. Signing in succeeds as the local
// player. What the game sends (posts, invites, scores) is kept in facebook.json in the data folder,
// and the answers are computed from that file, read again on each call: a tester marks an invite
// "Accepted" or adds other players' scores there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Melsatra.SocialPlatformService
{
	public class FacebookService
	{
		/// <summary>UserFriendInvite.State values; 2 is claimed (FBInviteFriendElementView).</summary>
		public enum InviteState
		{
			NotInvited
		}

		public class FBRankInfo
		{
			public int Rank { get; set; }
			public string Name { get; set; }
			public long Score { get; set; }
			public string ProfileUrl { get; set; }
		}

		public class Invite
		{
			public string Title { get; set; }
			public string Message { get; set; }
			public DateTime SentAt { get; set; }
			public bool Accepted { get; set; }
		}

		public class Score
		{
			public int Mode { get; set; }
			public string UserId { get; set; }
			public string Name { get; set; }
			public long Value { get; set; }
			public string ProfileUrl { get; set; }
		}

		public class Account
		{
			public bool LoggedIn { get; set; }
			public string UserId { get; set; }
			public List<string> Posts { get; set; } = new List<string>();
			public List<Invite> Invites { get; set; } = new List<Invite>();
			public int ExtraInviteCount { get; set; }
			public List<Score> Scores { get; set; } = new List<Score>();
		}

		const int TopCount = 10;
		const int AroundCount = 5;

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "facebook.json"); }
		}

		protected static Account Load()
		{
			return File.Exists(FilePath) ? JsonSerializer.Deserialize<Account>(File.ReadAllText(FilePath)) : new Account();
		}

		protected static void Save(Account account)
		{
			File.WriteAllText(FilePath, JsonSerializer.Serialize(account, new JsonSerializerOptions { WriteIndented = true }));
		}

		public bool IsLoggedIn
		{
			get { return Load().LoggedIn; }
		}

		public int AcceptedInviteCount
		{
			get
			{
				Account account = Load();
				return account.Invites.Count(i => i.Accepted) + account.ExtraInviteCount;
			}
		}

		public void Login(Action<bool> callback)
		{
			Account account = Load();
			account.LoggedIn = true;
			account.UserId = SystemInfo.deviceUniqueIdentifier;
			Save(account);
			callback(true);
		}

		public void Logout(Action<bool> callback)
		{
			Account account = Load();
			account.LoggedIn = false;
			Save(account);
			callback(true);
		}

		public void SharePost(string url, Action<bool> callback)
		{
			Account account = Load();
			if (account.LoggedIn)
			{
				account.Posts.Add(url);
				Save(account);
			}
			callback(account.LoggedIn);
		}

		public void InviteFriend(string title, string message, Action<bool> callback)
		{
			Account account = Load();
			if (account.LoggedIn)
			{
				account.Invites.Add(new Invite { Title = title, Message = message, SentAt = DateTime.UtcNow });
				Save(account);
			}
			callback(account.LoggedIn);
		}

		/// <summary>Asks the server again which invites were accepted (the file is read anew).</summary>
		public void CheckInviteSuccess(Action callback)
		{
			callback();
		}

		public void ResetInvite()
		{
			Account account = Load();
			account.Invites.Clear();
			account.ExtraInviteCount = 0;
			Save(account);
		}

		public void CheatAddInviteExtraCount()
		{
			Account account = Load();
			account.ExtraInviteCount++;
			Save(account);
		}

		/// <summary>Keeps the player's best score of the mode.</summary>
		public void SubmitScore(int mode, long score, Action<bool> callback = null)
		{
			Account account = Load();
			if (account.LoggedIn)
			{
				Score own = account.Scores.FirstOrDefault(s => s.Mode == mode && s.UserId == account.UserId);
				if (own == null)
				{
					own = new Score { Mode = mode, UserId = account.UserId, Name = "Player", ProfileUrl = new Uri(Path.Combine(Application.persistentDataPath, "profile.png")).AbsoluteUri };
					account.Scores.Add(own);
				}
				own.Value = Math.Max(own.Value, score);
				Save(account);
			}
			callback?.Invoke(account.LoggedIn);
		}

		/// <summary>Answers the top scores of the mode, the scores around the player's and the
		/// player's rank (0 without a score).</summary>
		public void GetRank(int rankType, Action<bool, List<FBRankInfo>, List<FBRankInfo>, int> callback)
		{
			Account account = Load();
			if (!account.LoggedIn)
			{
				callback(false, null, null, 0);
				return;
			}
			List<Score> scores = account.Scores.Where(s => s.Mode == rankType).OrderByDescending(s => s.Value).ToList();
			List<FBRankInfo> ranks = scores.Select((s, i) => new FBRankInfo { Rank = i + 1, Name = s.Name, Score = s.Value, ProfileUrl = s.ProfileUrl }).ToList();
			int own = scores.FindIndex(s => s.UserId == account.UserId);
			callback(true, ranks.Take(TopCount).ToList(), own < 0 ? new List<FBRankInfo>() : ranks.Skip(Math.Max(0, own - AroundCount)).Take(2 * AroundCount + 1).ToList(), own + 1);
		}
	}
}
