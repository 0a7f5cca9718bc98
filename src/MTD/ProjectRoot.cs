using System.Collections.Generic;
using System.IO;
using System.Linq;
using Melsatra.Data;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MTD
{
	/// <summary>
	/// The start: the component on the GameObject "ProjectRoot", the one object of MainScene. Awake
	/// boots the game; ResetGame and QuitGame end it.
	/// </summary>
	public class ProjectRoot : MonoBehaviour
	{
		// The application version that last opened the database, kept for the next start's Upgrade.
		private const string LaunchVersionKey = "launch_version";

		public MTDSQLiteDatabaseService DatabaseService { get; private set; }

		private void Awake ()
		{
			DatabaseService = new MTDSQLiteDatabaseService ();
			DatabaseService.Open (Application.persistentDataPath);
			// A new file was opened by no earlier version.
			IList<int> previousVersion = new List<int> ();
			if (!DatabaseService.IsNewDatabase && PlayerPrefs.HasKey (LaunchVersionKey)) {
				previousVersion = PlayerPrefs.GetString (LaunchVersionKey).Split ('.').Select (int.Parse).ToList ();
			}
			Debug.Log (DatabaseService.IsNewDatabase ? "New save created" : "Save found, last opened by version " + string.Join (".", previousVersion));
			DatabaseService.Upgrade (previousVersion);
			PlayerPrefs.SetString (LaunchVersionKey, Application.version);
		}

		/// <summary>
		/// Deletes the save and starts over from a new database.
		/// </summary>
		public void ResetGame ()
		{
			QuitGame ();
			File.Delete (Path.Combine (Application.persistentDataPath, SQLiteDatabaseService.DatabaseFileName));
			SceneManager.LoadScene ("MainScene");
		}

		/// <summary>
		/// Stops the game and closes the database, so the save file can be replaced.
		/// </summary>
		public void QuitGame ()
		{
			StopAllCoroutines ();
			if (DatabaseService != null) {
				DatabaseService.Close ();
				DatabaseService = null;
			}
		}

		private void OnDestroy ()
		{
			QuitGame ();
		}
	}
}
