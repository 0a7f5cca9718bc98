// Stand-in for the Unity engine (UnityEngine.Application, PlayerPrefs, SystemInfo, SystemLanguage):
// the data folder is MTD_DATA_PATH, or ~/.mtd when it is not set; PlayerPrefs and the device id are
// files in it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public enum SystemLanguage
	{
		ChineseSimplified,
		ChineseTraditional,
		English,
		French,
		German,
		Japanese,
		Korean,
		Portuguese,
		Spanish,
		Thai
	}

	public static class Application
	{
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("MTD_DATA_PATH");
				if (string.IsNullOrEmpty(path))
				{
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".mtd");
				}
				Directory.CreateDirectory(path);
				return path;
			}
		}

		// The bundle version of the player settings.
		public static string version { get { return "1.13.5"; } }

		/// <summary>
		/// Always English in this stub, whatever the system's language; Unity reports the language
		/// the device is set to.
		/// </summary>
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

		/// <summary>Ends every object of the scene (OnDisable, OnDestroy), as quitting the app does.</summary>
		public static void Quit()
		{
			UnityEngine.SceneManagement.SceneManager.EndAll();
		}

		public static void OpenURL(string url)
		{
			// Only writes the address to the console; Unity opens it with the system's browser or
			// handler.
			Console.WriteLine("Open URL: " + url);
		}
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "device_id");
				if (!File.Exists(file))
				{
					File.WriteAllText(file, Guid.NewGuid().ToString("N"));
				}
				return File.ReadAllText(file).Trim();
			}
		}
	}

	public static class PlayerPrefs
	{
		static string loadedFrom;
		static Dictionary<string, string> values;

		static Dictionary<string, string> Values
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "playerprefs.json");
				if (loadedFrom != file)
				{
					loadedFrom = file;
					values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
				}
				return values;
			}
		}

		static void Set(string key, string value)
		{
			Values[key] = value;
			// Every set rewrites the whole file at once; Unity keeps changes in memory until
			// PlayerPrefs.Save or quitting.
			File.WriteAllText(loadedFrom, JsonSerializer.Serialize(values));
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static string GetString(string key) { return Values.TryGetValue(key, out string v) ? v : ""; }
		public static int GetInt(string key) { return HasKey(key) ? int.Parse(Values[key], CultureInfo.InvariantCulture) : 0; }
		public static float GetFloat(string key, float defaultValue = 0f) { return HasKey(key) ? float.Parse(Values[key], CultureInfo.InvariantCulture) : defaultValue; }
		public static void SetString(string key, string value) { Set(key, value); }
		public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
	}
}
