using System;
using System.IO;
using UnityEngine;

namespace MTD.Services
{
	/// <summary>
	/// Stands in for the cloud-save server (iCloud): an upload keeps a copy of the game's database
	/// in the folder "cloud" of the data folder and notes the date in "last_cloud_save_date".
	/// </summary>
	public class CloudService
	{
		public void UploadDatabaseToCloud(Action<bool> callback)
		{
			if (!File.Exists(CommonCloud.DatabasePath))
			{
				callback(false);
				return;
			}
			string folder = Path.Combine(Application.persistentDataPath, "cloud");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "save.txt"), CommonCloud.ReadDatabase());
			PlayerPrefs.SetString("last_cloud_save_date", DateTime.Now.ToString("yyyy/MM/dd HH:mm"));
			callback(true);
		}
	}
}
