/*
 * Checks booting from the SQLite save and resuming it. Each Start reboots from mtd.db in the
 * fixture Folder, so only what was committed with CommitUnitOfWork and then CommitDatabase reaches
 * the next boot.
 */
using System.IO;
using MTD.Business;
using UnityEngine;
using Xunit;

namespace MTD.Tests
{
	public class StartTests : GameFixture
	{
		[Fact]
		public void StartBootsTheUserDataResumesItAndResetStartsOver()
		{
			Start();
			Assert.True(Root.Booted && Root.FirstLaunch);
			Assert.Equal(UserService.MapList.Count, UserService.UserMapList.Count);
			Assert.Equal(UserService.UserPlayerSkillList.Count, Root.DatabaseService.Connection.Table<MTD.Models.DB.UserPlayerSkill>().Count());
			// The expected stones are computed before earning so the later comparison covers the
			// save round trip.
			long powerStone = UserData.UserPowerStone + 7;
			UserService.EarnPowerStone(7);
			UserService.CommitUnitOfWork();
			UserService.CommitDatabase();
			Assert.True(File.Exists(Path.Combine(Folder, "mtd.db")));

			Start();
			Assert.True(Root.Booted && !Root.FirstLaunch);
			Assert.Equal(powerStone, UserData.UserPowerStone);
			Assert.Equal(1, Root.DatabaseService.Connection.Table<MTD.Models.DB.UserData>().Count());

			Root.ResetGame();
			// One frame lets the reset build a fresh ProjectRoot, which is found again by name.
			PlayerLoop.RunFrame(0.1f);
			ProjectRoot root = GameObject.Find("ProjectRoot").GetComponent<ProjectRoot>();
			Assert.True(root.DatabaseService.IsNewDatabase && root.FirstLaunch);
		}

		[Fact]
		public void ASaveLastOpenedByAnOlderVersionIsUpgradedAtTheNextStart()
		{
			Start();
			Assert.Equal(MTDApplicationDetails.CurrentDetails.Version, UserData.LaunchVersion);
			// An older launch version makes the next start upgrade the save, which here refills
			// energy to the maximum and stamps the current version.
			UserData.LaunchVersion = "1.12.3";
			UserData.UserEnergy = 0;
			UserService.CommitUnitOfWork();
			UserService.CommitDatabase();

			Start();
			Assert.Equal((int)UserService.GetGeneralConfig(GeneralConfigKey.MaximumEnergyCount), UserData.UserEnergy);
			Assert.Equal(MTDApplicationDetails.CurrentDetails.Version, UserData.LaunchVersion);
		}

		[Fact]
		public void AGameLeftWhileAVisitorCameResumesWithTheWave()
		{
			StartAfterTutorial();
			// A saved WaitForNpc state resumes as an active wave with enemies on the map.
			UserService.UpdateGameAction(GameActionType.WaitForNpc);
			UserService.CommitUnitOfWork();
			UserService.CommitDatabase();

			Start();
			Assert.Equal(GameActionType.WaveActive, UserData.ActionType);
			Assert.NotEmpty(Root.ViewManager.MapView.EnemyViewList);
		}
	}
}
