/*
 * Tests the data layer without a scene: each test opens a fresh SQLite database in its own temp
 * folder and creates the tables. The tests check property change subscriptions, number and time
 * formatting, that every static table loads rows from the shipped data, and that user rows survive
 * create, save, get-all and remove.
 */
using System;
using System.IO;
using System.Linq;
using Melsatra;
using Melsatra.Data;
using MTD.Business;
using MTD.Models;
using Xunit;

// The DAOs share one static connection (IDataAccessObjectExtensionMethods.Connection), so test
// classes that open a database must not run at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MTD.Tests
{
	public class GameDataTests : IDisposable
	{
		private readonly string _folder = Path.Combine(Path.GetTempPath(), "mtd-data-" + Guid.NewGuid().ToString("N"));
		private readonly MTDSQLiteDatabaseService _database = new MTDSQLiteDatabaseService();
		/// <summary>
		/// Both handlers add to this counter: OnChanged adds 1, OnChangedWith adds 10 when its
		/// parameter is true and 1 otherwise.
		/// </summary>
		private int _calls;

		public GameDataTests()
		{
			_database.Open(_folder);
			_database.Upgrade(new int[0]);
		}

		public void Dispose()
		{
			_database.Close();
			Directory.Delete(_folder, true);
		}

		private void OnChanged()
		{
			_calls++;
		}

		private void OnChangedWith(object parameter)
		{
			_calls += (bool)parameter ? 10 : 1;
		}

		[Fact]
		public void WeakSubscriptionFiresForItsPropertyUntilDisposed()
		{
			var userData = new MTD.Business.UserData();
			IDisposable coin = userData.Subscribe(() => userData.UserCoin, OnChanged);
			// Subscribed with the parameter true, so each UserGem change adds 10.
			IDisposable gem = PropertyWeakSubscription.Subscribe(userData, () => userData.UserGem, OnChangedWith, true);
			userData.UserCoin = 5;
			userData.UserOrb = 5;
			userData.UserGem = 5;
			// 11 = 1 for the coin change + 10 for the gem change; the orb has no subscriber.
			Assert.Equal(11, _calls);
			coin.Dispose();
			gem.Dispose();
			userData.UserCoin = 6;
			userData.UserGem = 6;
			// After both subscriptions are disposed, further changes add nothing.
			Assert.Equal(11, _calls);
		}

		[Fact]
		public void NumberAndTimeTexts()
		{
			Assert.Equal("9999", Converters.ShortenNumberText(9999));
			// 12399 shows as 12.3K and 1239999 as 1.23M, so the digits are cut rather than rounded
			// (rounding would give 12.4K and 1.24M); 9999 stays whole.
			Assert.Equal("12.3K", Converters.ShortenNumberText(12399));
			Assert.Equal("1.5M", Converters.ShortenNumberText(1500000));
			Assert.Equal("1.23M", Converters.ShortDamageNumber(1239999));
			Assert.Equal("25", Converters.FloatText((1.25f - 1) * 100));
			// 125 s is 2m 5s; 90061 s is 1d 1h 1m 1s cut to two units; with false the units start
			// at days and zero units stay, giving 0d 0h 2m.
			Assert.Equal("2m 5s", Converters.UnitTimerText(125, true, 3));
			Assert.Equal("1d 1h", Converters.UnitTimerText(90061, true, 2));
			Assert.Equal("0d 0h 2m", Converters.UnitTimerText(125, false, 3));
		}

		[Fact]
		public void EveryStaticTableLoadsFromTheShippedData()
		{
			// Static tables are the MTD.Models DAOs with no Create method; each must return at
			// least one row, and the DAO's name is the failure message.
			foreach (var dao in typeof(TowerDao).Assembly.GetTypes().Where(x => x.Namespace == "MTD.Models" && x.Name.EndsWith("Dao") && x.GetMethod("Create") == null))
			{
				var rows = (System.Collections.IEnumerable)dao.GetMethod("GetAll").Invoke(null, null);
				Assert.True(rows.Cast<object>().Any(), dao.Name);
			}
			// Tower 8 is the second evolution stage of group 7.
			Tower evolved = TowerDao.GetAll().Single(x => x.TowerId == 8);
			Assert.Equal(7, evolved.TowerGroup);
			Assert.Equal(2, evolved.EvolutionLevel);
		}

		[Fact]
		public void UserRowsRoundTripThroughCreateSaveAndGetAll()
		{
			// The DAO caches outlive a database; reading first drops the rows of an earlier test's file.
			UserDataDao.GetAll();
			UserTowerSlotDao.GetAll();
			var userData = new MTD.Business.UserData { UserCoin = 10, UserEvolutionStone = 42, SelectedPlayerSkill = new UserPlayerSkill { PlayerSkillId = 3 } };
			userData.Create();
			userData.UserCoin = 20;
			userData.Save();
			var loaded = UserDataDao.GetAll().Single();
			Assert.Equal(20, loaded.UserCoin);
			Assert.Equal(42, loaded.UserEvolutionStone);
			Assert.Equal(3, loaded.SelectedPlayerSkill.PlayerSkillId);
			// Create also writes the stone count into the new column, 42 in both.
			Assert.Equal(42, _database.Connection.ExecuteScalar<long>("SELECT user_evolution_stone_new FROM user_data"));

			var slot = new UserTowerSlot { Slot = 2 };
			slot.Create();
			// Create gives the slot a nonzero id, and Remove takes it out of GetAll.
			Assert.NotEqual(0, slot.UserTowerSlotId);
			slot.Remove();
			Assert.Empty(UserTowerSlotDao.GetAll());
		}
	}
}
