using System;
using System.IO;
using MTD.Models.DB;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace MTD.Tests
{
	public class StartTests : IDisposable
	{
		private readonly string _folder = Path.Combine(Path.GetTempPath(), "mtd-start-" + Guid.NewGuid().ToString("N"));

		public StartTests()
		{
			Environment.SetEnvironmentVariable("MTD_DATA_PATH", _folder);
			SceneManager.Register("MainScene", () => SceneContent.Create<ProjectRoot>("ProjectRoot"));
		}

		public void Dispose()
		{
			Application.Quit();
			Directory.Delete(_folder, true);
		}

		private static ProjectRoot Start()
		{
			SceneManager.LoadScene("MainScene");
			PlayerLoop.RunFrame(0.1f);
			return GameObject.Find("ProjectRoot").GetComponent<ProjectRoot>();
		}

		[Fact]
		public void StartCreatesTheSaveKeepsItAndResetStartsOver()
		{
			Start().DatabaseService.Connection.Insert(new UserData { UserEnergy = 7 });
			Assert.True(File.Exists(Path.Combine(_folder, "mtd.db")));

			ProjectRoot root = Start();
			Assert.Equal(7, root.DatabaseService.Connection.Table<UserData>().First().UserEnergy);

			root.ResetGame();
			PlayerLoop.RunFrame(0.1f);
			root = GameObject.Find("ProjectRoot").GetComponent<ProjectRoot>();
			Assert.True(root.DatabaseService.IsNewDatabase);
			Assert.Equal(0, root.DatabaseService.Connection.Table<UserData>().Count());
		}
	}
}
