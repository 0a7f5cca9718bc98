/*
 * Checks the SQLite database service's upgrade step. Each test opens a fresh database in its own
 * temp folder, creates the tables by upgrading with an empty version, and seeds one general config
 * row, one user data row and one user stats row. The test then upgrades with a chosen version and
 * reads back the user data row. Distinct seed values make each data fix visible: energy 3 against
 * a maximum of 30, and evolution stones 250000 against 7.
 */
using System;
using System.IO;
using System.Linq;
using Melsatra.Data;
using MTD.Models.DB;
using Xunit;

namespace MTD.Tests
{
	public class DatabaseUpgradeTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so each test gets its own folder and
		/// database.
		/// </summary>
		private readonly string _folder = Path.Combine(Path.GetTempPath(), "mtd-upgrade-" + Guid.NewGuid().ToString("N"));
		private readonly MTDSQLiteDatabaseService _database = new MTDSQLiteDatabaseService();

		public DatabaseUpgradeTests()
		{
			_database.Open(_folder);
			// An empty version only creates the tables.
			_database.Upgrade(new int[0]);
			_database.Connection.CreateTable<GeneralConfig>();
			// general_config is emptied so the only maximum energy the fixes can read is 30.
			_database.Connection.Execute("DELETE FROM general_config");
			_database.Connection.Insert(new GeneralConfig { Key = "MaximumEnergyCount", Value = 30 });
			_database.Connection.Insert(new UserData { UserEnergy = 3, UserEvolutionStone = 250000, UserEvolutionStoneNew = 7 });
			_database.Connection.Insert(new UserStats { UsedCheat = false });
		}

		public void Dispose()
		{
			_database.Close();
			Directory.Delete(_folder, true);
		}

		/// <summary>
		/// Upgrades with the given version parts and returns the single user data row.
		/// </summary>
		private UserData Upgraded(params int[] version)
		{
			_database.Upgrade(version);
			return _database.Connection.Table<UserData>().First();
		}

		[Fact]
		public void NewDatabaseGetsEveryUserTable()
		{
			foreach (string table in new[] { "user_achievement", "user_bonus", "user_data", "user_enemy", "user_map", "user_obstacle", "user_player_skill", "user_stats",
				"user_store_product_bundle", "user_tower", "user_tower_slot", "user_tutorial", "user_wave", "user_event", "user_friend_invite", "user_tower_group" })
			{
				// Each user table must exist exactly once.
				Assert.Equal(1, _database.Connection.ExecuteScalar<int>("SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = ?", table));
			}
		}

		[Fact]
		public void Version112ResetsEnergyToMaximum()
		{
			// Version 1.12.9 replaces energy 3 with the configured maximum of 30.
			Assert.Equal(30, Upgraded(1, 12, 9).UserEnergy);
		}

		[Fact]
		public void Version113CopiesEvolutionStoneAndCapsItOnlyForCheaters()
		{
			// Version 1.13.4 copies 250000 stones into the new column; once used_cheat is set,
			// 1.13.0 caps the copy at 200000.
			Assert.Equal(250000, Upgraded(1, 13, 4).UserEvolutionStoneNew);
			_database.Connection.Execute("UPDATE user_stats SET used_cheat = 1");
			Assert.Equal(200000, Upgraded(1, 13, 0).UserEvolutionStoneNew);
		}

		[Fact]
		public void OtherVersionsOnlyGetTheTables()
		{
			// Version 1.13.5 and the two-part 1.12 leave energy at 3 and the new column at 7.
			UserData userData = Upgraded(1, 13, 5);
			Assert.Equal(3, userData.UserEnergy);
			Assert.Equal(7, userData.UserEvolutionStoneNew);
			Assert.Equal(7, Upgraded(1, 12).UserEvolutionStoneNew);
		}

		[Fact]
		public void ARowRemovedFromTheSaveCanBeCreatedAgain()
		{
			MTD.Models.UserTowerGroupDao.GetAll().ToList();
			MTD.Models.UserFriendInviteDao.GetAll().ToList();
			var group = new MTD.Business.UserTowerGroup { TowerGroupId = 7, EvolutionLevel = 1 };
			var invite = new MTD.Business.UserFriendInvite { InviteAmount = 3 };
			MTD.Models.UserTowerGroupDao.Create(group);
			MTD.Models.UserFriendInviteDao.Create(invite);
			MTD.Models.UserTowerGroupDao.Remove(group);
			MTD.Models.UserFriendInviteDao.Remove(invite);

			// After a remove, creating the same objects again leaves exactly one row in each
			// table.
			MTD.Models.UserTowerGroupDao.Create(group);
			MTD.Models.UserFriendInviteDao.Create(invite);

			Assert.Equal(1, _database.Connection.Table<UserTowerGroup>().Count());
			Assert.Equal(1, _database.Connection.Table<UserFriendInvite>().Count());
		}

		[Fact]
		public void FailingFixRollsBackOnlyItsOwnTransaction()
		{
			// With general_config dropped, the energy fix for 1.12.0 leaves energy at 3, while
			// user_tower_group still exists: only the failing fix's work is undone.
			_database.Connection.DropTable<GeneralConfig>();
			UserData userData = Upgraded(1, 12, 0);
			Assert.Equal(3, userData.UserEnergy);
			Assert.Equal(1, _database.Connection.ExecuteScalar<int>("SELECT count(*) FROM sqlite_master WHERE name = 'user_tower_group'"));
		}
	}
}
