/*
 * Signs the local user in through Unity's Social API and records the outcome both in Inited and in
 * a PlayerPrefs flag. Init answers at once when already signed in; otherwise it starts
 * authentication and holds the callback until ProcessAuthentication runs. The stored flag lets
 * CanInitAtBegin tell at the next launch whether sign-in last succeeded. Achievement progress and
 * leaderboard scores are sent through Social, and their results are only logged.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;

//Useful tutorial: https://github.com/playgameservices/play-games-plugin-for-unity;
namespace MTD.Services
{
	public class SocialService
	{
		public bool Inited;

		/// <summary>
		/// Callback of an Init still waiting for authentication. It is kept only until
		/// ProcessAuthentication hands it the result.
		/// </summary>
		Action<bool> _initCB;
		const string isInitedKey = "is_inited_social";

		public SocialService ()
		{

		}

		public void Init (Action<bool> cb = null)
		{
			Debug.Log ("attempt to log in game center/play services");
			if (Inited)
			{
				if (cb != null)
				{
					cb (true);
				}
			}
			else
			{
				_initCB = cb;
				Social.localUser.Authenticate (ProcessAuthentication);
			}
		}

		public void ProcessAuthentication (bool success)
		{
			if (success)
			{
				Debug.Log ("Authenticated, checking achievements");
				Inited = true;
				PlayerPrefs.SetInt (isInitedKey, 1);
			}
			else
			{
				PlayerPrefs.SetInt (isInitedKey, 0);
				Debug.Log ("Failed to authenticate");
			}

			if (_initCB != null)
			{
				// The field is cleared before the call, so a callback that calls Init again leaves
				// its new pending callback in place.
				var cb = _initCB;
				_initCB = null;
				cb (success);
			}
		}

		public void ProcessLoadedAchievements (IAchievement[] achievements)
		{
			if (achievements.Length == 0)
				Debug.Log ("Error: no achievements found");
			else
				Debug.Log ("Got " + achievements.Length + " achievements");
		}

		public void ShowAchievements ()
		{
			Social.ShowAchievementsUI ();
		}

		public void ReportAchievementProgress (string achievementId, float value)
		{
			try
			{
				Social.ReportProgress (achievementId, value, (result) =>
				{
					if (result)
						Debug.Log ("Successfully reported achievement progress for " + achievementId);
					else
						Debug.Log ("Failed to report achievement " + achievementId);
				});
			}
			catch (Exception e)
			{
				Debug.Log ("exception: " + e.Message);
			}
		}

		public void ShowLeaderBoard ()
		{
			Social.ShowLeaderboardUI ();
		}

		public void ReportLeaderBoardScore (string leaderboardId, long score)
		{
			Social.ReportScore (score, leaderboardId, CheckHighScore);
		}

		public void CheckHighScore (bool result)
		{
			if (result)
			{
				Debug.Log ("score submission successful");
			}
			else
			{
				Debug.Log ("score submission failed");
			}
		}

		public void SignOut ()
		{
			Inited = false;
			// Both the in-memory flag and the stored flag are reset, so CanInitAtBegin returns
			// false until the next successful sign-in.
			PlayerPrefs.SetInt (isInitedKey, 0);
			PlayGamesPlatform.Instance.SignOut ();
		}

		public bool CanInitAtBegin ()
		{
			// A missing key counts as not signed in. Only a stored value above zero, which is 1
			// here, returns true.
			return PlayerPrefs.HasKey (isInitedKey) && PlayerPrefs.GetInt (isInitedKey) > 0;
		}
	}
}
