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
			ProjectRoot root = GameObject.Find("ProjectRoot").GetComponent<ProjectRoot>();
			// The preload yields a frame per list.
			for (int i = 0; i < 100 && !root.Booted; i++)
			{
				PlayerLoop.RunFrame(0.1f);
			}
			return root;
		}

		[Fact]
		public void StartBootsTheUserDataResumesItAndResetStartsOver()
		{
			ProjectRoot root = Start();
			Assert.True(root.Booted && root.FirstLaunch);
			Assert.Equal(root.UserService.MapList.Count, root.UserService.UserMapList.Count);
			long powerStone = root.UserService.UserData.UserPowerStone + 7;
			root.UserService.EarnPowerStone(7);
			root.UserService.CommitUnitOfWork();
			root.UserService.CommitDatabase();
			Assert.True(File.Exists(Path.Combine(_folder, "mtd.db")));

			root = Start();
			Assert.True(root.Booted && !root.FirstLaunch);
			Assert.Equal(powerStone, root.UserService.UserData.UserPowerStone);
			Assert.Equal(1, root.DatabaseService.Connection.Table<UserData>().Count());

			root.ResetGame();
			PlayerLoop.RunFrame(0.1f);
			root = GameObject.Find("ProjectRoot").GetComponent<ProjectRoot>();
			Assert.True(root.DatabaseService.IsNewDatabase && root.FirstLaunch);
		}
	}
}
