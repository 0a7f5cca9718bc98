using System;
using System.IO;
using Melsatra.Data;
using UnityEngine;

namespace MTD.Services
{
	/// <summary>
	/// What the cloud saves have in common: the game's database file, sent to a save server as
	/// base64 text and written back from it.
	/// </summary>
	public static class CommonCloud
	{
		public static string DatabasePath
		{
			get { return Path.Combine(Application.persistentDataPath, SQLiteDatabaseService.DatabaseFileName); }
		}

		public static string ReadDatabase()
		{
			using (var stream = new FileStream(DatabasePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			using (var memory = new MemoryStream())
			{
				stream.CopyTo(memory);
				return Convert.ToBase64String(memory.ToArray());
			}
		}

		/// <summary>
		/// Overwrites the database file; the caller has closed the database first and loads the
		/// scene again after.
		/// </summary>
		public static void RestoreDatabaseFromCloud(string data)
		{
			File.WriteAllBytes(DatabasePath, Convert.FromBase64String(data));
		}
	}
}
