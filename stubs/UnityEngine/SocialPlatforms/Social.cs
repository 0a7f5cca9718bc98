// Stand-in for the Unity engine's sign-in service (UnityEngine.Social, UnityEngine.SocialPlatforms):
// signing in succeeds as the local player; reported scores and achievement progress are kept in
// social.txt in the data folder (the best of each).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface IAchievement
	{
		string id { get; }
		double percentCompleted { get; }
	}
}

namespace UnityEngine
{
	public static class Social
	{
		private class LocalUser : ILocalUser
		{
			public bool authenticated { get; private set; }

			public void Authenticate(Action<bool> callback)
			{
				authenticated = true;
				callback(true);
			}
		}

		public static ILocalUser localUser { get; } = new LocalUser();

		private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "social.txt"); } }

		private static Dictionary<string, double> Load()
		{
			if (!File.Exists(FilePath))
			{
				return new Dictionary<string, double>();
			}
			return File.ReadAllLines(FilePath).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => double.Parse(p[1], System.Globalization.CultureInfo.InvariantCulture));
		}

		private static void Keep(string key, double value)
		{
			Dictionary<string, double> values = Load();
			bool higher = !values.TryGetValue(key, out double old) || value > old;
			if (higher)
			{
				values[key] = value;
				File.WriteAllLines(FilePath, values.Select(p => p.Key + "\t" + p.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)));
			}
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			Keep("score:" + board, score);
			callback(true);
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Keep("achievement:" + achievementID, progress);
			callback(true);
		}

		public static void ShowAchievementsUI()
		{
			// Instead of opening the platform's achievements screen, as Unity does, this writes
			// one log line listing each kept achievement id with its percent.
			Debug.Log("Achievements: " + string.Join(", ", Load().Where(p => p.Key.StartsWith("achievement:")).Select(p => p.Key.Substring(12) + " " + p.Value + "%")));
		}

		public static void ShowLeaderboardUI()
		{
			Debug.Log("Leaderboards: " + string.Join(", ", Load().Where(p => p.Key.StartsWith("score:")).Select(p => p.Key.Substring(6) + " " + p.Value)));
		}
	}
}
