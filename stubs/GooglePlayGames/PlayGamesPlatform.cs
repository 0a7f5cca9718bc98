// Stand-in for the Google Play Games plug-in (namespace GooglePlayGames): the player signs in as
// the local player through UnityEngine.Social; signing out only says so.
using UnityEngine;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

		public void SignOut()
		{
			Debug.Log("Play Games: signed out");
		}
	}
}
