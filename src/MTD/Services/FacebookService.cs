using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using Melsatra;
using UnityEngine;

namespace MTD.Services
{
	/// <summary>
	/// The game's side of Facebook: the sign-in and the server of Melsatra's FacebookService, plus
	/// the save kept on the Facebook save server. The server stands in as facebook_save.json in the
	/// data folder, written by SaveData and read by GetData.
	/// </summary>
	public class FacebookService : Melsatra.SocialPlatformService.FacebookService
	{
		/// <summary>
		/// Set while a server save was found and the player has not chosen between it and the
		/// local one; SaveData then leaves the server save alone.
		/// </summary>
		public bool IsFoundSave { get; set; }

		static string SavePath
		{
			get { return Path.Combine(Application.persistentDataPath, "facebook_save.json"); }
		}

		/// <summary>
		/// Answers (server reached, the save or null when there is none).
		/// </summary>
		public void GetData(Action<bool, FBSaveDataInfo> callback)
		{
			if (!IsLoggedIn)
			{
				callback(false, null);
				return;
			}
			callback(true, File.Exists(SavePath) ? JsonSerializer.Deserialize<FBSaveDataInfo>(File.ReadAllText(SavePath)) : null);
		}

		public void SaveData(Action<bool> callback)
		{
			if (!IsLoggedIn || IsFoundSave)
			{
				callback(false);
				return;
			}
			IUserService userService = SC.Resolve<IUserService>();
			var info = new FBSaveDataInfo
			{
				Version = MTDApplicationDetails.CurrentDetails.Version,
				Data = CommonCloud.ReadDatabase(),
				Coins = userService.UserData.UserCoin,
				Gems = userService.UserData.UserGem,
				OwnedTower = userService.UserTowerDict.Values.Count(x => x.IsOwned),
				LastServerUpdatedTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds()
			};
			File.WriteAllText(SavePath, JsonSerializer.Serialize(info));
			callback(true);
		}
	}
}
