/*
 * Tests UserService rules against a private SQLite database in a temp folder, with no game scene.
 * xUnit makes a new instance for each test, so the constructor builds fresh tables with small
 * known config numbers and runs the user init, and Dispose removes the folder. Every expected
 * number in the tests comes from the rows inserted here.
 */
using System;
using System.IO;
using Melsatra;
using Melsatra.Data;
using MTD.Services;
using Xunit;
using DB = MTD.Models.DB;

namespace MTD.Tests
{
	public class UserServiceRulesTests : IDisposable
	{
		/// <summary>
		/// A new GUID per instance keeps each test's database apart.
		/// </summary>
		private readonly string _folder = Path.Combine(Path.GetTempPath(), "mtd-us-" + Guid.NewGuid().ToString("N"));
		private readonly MTDSQLiteDatabaseService _database = new MTDSQLiteDatabaseService();
		private readonly UserService _service = new UserService();

		public UserServiceRulesTests()
		{
			_database.Open(_folder);
			_database.Upgrade(new int[0]);
			var c = _database.Connection;
			foreach (var type in new[] { typeof(DB.GeneralConfig), typeof(DB.InitialConfig), typeof(DB.Tower), typeof(DB.EvolutionGroup), typeof(DB.TowerUpgrade),
				typeof(DB.TowerGachaLevel), typeof(DB.TowerGachaSequence), typeof(DB.TowerSkill), typeof(DB.TowerSlot), typeof(DB.Achievement), typeof(DB.StoreProduct), typeof(DB.StoreProductBundle) })
			{
				c.CreateTable(type);
				// Clearing each table leaves only the rows inserted below.
				c.Execute("DELETE FROM " + c.GetMapping(type).TableName);
			}
			// Summons cost 10 orbs, a duplicate common refunds 100 coins, the first power-stone
			// level costs 10, and energy is 5 with a 3-second refill.
			foreach (var (key, value) in new[] { ("GachaOrb", 10f), ("DuplicateCoinCommon", 100f), ("PowerStoneInitialCost", 10f), ("PowerStoneIncrementalCost", 5f),
				("PowerStoneMaxLevel", 4f), ("MaximumEnergyCount", 5f), ("EnergyRefillTime", 3f) })
			{
				c.Insert(new DB.GeneralConfig { Key = key, Value = value });
			}
			// These starting balances (150 coins, 50 gems, 30 orbs) are what the tests' asserts
			// start from.
			c.Insert(new DB.InitialConfig { InitialCoin = 150, InitialGem = 50, InitialOrb = 30 });
			// Tower 1 is a lone common; towers 7 and 8 are the two stages of rare group 7, so 8 is
			// what 7 evolves into.
			foreach (var (id, rarity, group, level) in new[] { (1, "Common", 1, 1), (7, "Rare", 7, 1), (8, "Rare", 7, 2) })
			{
				c.Insert(new DB.Tower { TowerId = id, Rarity = rarity, TowerType = "Normal", GrowthType = "A", GachaWeight = 1 });
				c.Insert(new DB.EvolutionGroup { TowerId = id, TowerGroup = group, EvolutionLevel = level, EvolutionCost = 100 });
			}
			for (int level = 1; level <= 3; level++)
			{
				// Growth A has levels 1 to 3, each costing 100 coins.
				c.Insert(new DB.TowerUpgrade { GrowthType = "A", Level = level, Attack = 10 * level, Speed = 1, UpgradeCurrencyType = "Coin", UpgradeCurrencyAmount = 100 });
			}
			c.Insert(new DB.TowerGachaLevel { Rarity = "Common", Level = 1, PieceCount = 1, NormalMultiplier = 1 });
			c.Insert(new DB.TowerGachaLevel { Rarity = "Rare", Level = 1, PieceCount = 1, NormalMultiplier = 1 });
			c.Insert(new DB.TowerGachaSequence { Sequence = 1, TowerId = 1 });
			c.Insert(new DB.Achievement { AchievementType = "SummonCount", Amount = 1, RewardCurrencyType = "Gem", RewardCurrencyAmount = 10 });
			c.Insert(new DB.Achievement { AchievementType = "SummonCount", Amount = 3, RewardCurrencyType = "Gem", RewardCurrencyAmount = 20 });
			SC.Register(new TapjoyService());

			// User data is initialised first; the tower, slot and achievement inits come after it.
			_service.InitUserData();
			_service.InitUserTower();
			_service.InitUserTowerSlot();
			_service.InitUserAchievement();
		}

		public void Dispose()
		{
			_database.Close();
			Directory.Delete(_folder, true);
		}

		[Fact]
		public void CurrencyChecksAndSpends()
		{
			// The 150 starting coins are spendable exactly, 151 is not, and an unknown currency is
			// refused.
			Assert.True(_service.CanSpendCurrency("Coin", 150));
			Assert.False(_service.CanSpendCurrency("Coin", 151));
			Assert.False(_service.CanSpendCurrency("Stone", 0));
			_service.SpendCurrency("Gem", 20);
			_service.EarnCurrency("", 0);
			// Spending 20 of the 50 starting gems leaves 30; the empty-type earn leaves the
			// balance as it was.
			Assert.Equal(30, _service.UserData.UserGem);

			_service.UserData.UserMasterCoin = 10;
			_service.UserData.TempMasterCoinForWave = 5;
			Assert.True(_service.CanSpendCurrency("MasterCoin", 15));
			// The wave's 5 temporary master coins are spent first, then 3 of the 10 owned: 10 − 3
			// = 7.
			_service.SpendCurrency("MasterCoin", 8);
			Assert.Equal(0, _service.UserData.TempMasterCoinForWave);
			Assert.Equal(7, _service.UserData.UserMasterCoin);
		}

		[Fact]
		public void OrbSummonFollowsTheSequenceThenRefundsAMaxedTower()
		{
			// The orb summon costs 10 (30 → 20) and follows sequence 1 to tower 1.
			var first = _service.GachaTowerPiece("Orb", 10)[0];
			Assert.Equal(1, first.UserTower.TowerId);
			Assert.True(first.IsGachaLevelUp);
			Assert.Equal(1, _service.UserStats.OrbGachaCount);
			Assert.Equal(20, _service.UserData.UserOrb);

			// Tower 1 has only gacha level 1, so a second copy refunds 100 coins: 150 + 100 = 250.
			var second = _service.GachaTowerPiece("Coin", 0, "Common", 1)[0];
			Assert.Equal("Coin", second.RewardCurrencyType);
			Assert.Equal(250, _service.UserData.UserCoin);
		}

		[Fact]
		public void ASummonWithAnEmptyPoolGivesTheCurrencyBack()
		{
			// No first-stage Epic or Legendary tower here.
			Assert.Empty(_service.GachaTowerPiece("Gem", 20, "Epic"));
			// The gems come back, staying at 50.
			Assert.Equal(50, _service.UserData.UserGem);
		}

		[Fact]
		public void TowerUpgradePaysCoinsThenPowerStonesUpToTheMaximum()
		{
			var tower = _service.GetUserTower(1);
			_service.UserData.UserCoin = 99;
			// 99 coins is below the 100 cost, so the level stays 1.
			_service.UpgradeTower(tower);
			Assert.Equal(1, tower.Level);

			_service.UserData.UserCoin = 200;
			_service.UpgradeTower(tower);
			_service.UpgradeTower(tower);
			// Two upgrades at 100 each use all 200 coins; level 3 is the last TowerUpgrade row, so
			// the next step costs 10 power stones.
			Assert.Equal(3, tower.Level);
			Assert.Equal(0, _service.UserData.UserCoin);
			Assert.Equal(10, _service.GetUpgradePowerStoneCost(tower));

			_service.UserData.UserPowerStone = 10;
			_service.UpgradeTower(tower);
			Assert.Equal(1, tower.ExtraLevel);
			Assert.Equal(0, _service.UserData.UserPowerStone);
			// After one extra level the cost is 0 and no next level is left.
			Assert.Equal(0, _service.GetUpgradePowerStoneCost(tower));
			Assert.False(_service.TowerHaveNextLevel(_service.GetUserTowerGroupByTowerId(1)));
		}

		[Fact]
		public void EvolutionPaysGemsAndMovesTheGroupToItsNextStage()
		{
			var group = _service.GetUserTowerGroupByTowerId(8);
			_service.GachaTowerPiece("Coin", 0, "Common", 7);
			Assert.Contains(7, _service.HasEvolutionTowerGroupIdList);
			// Summoning tower 7 makes its group eligible, but without evolution stones the
			// evolution fails.
			Assert.False(_service.EvolutionTowerGroup(group));

			// 100 EvoGem covers the EvolutionCost of 100, which the evolution then uses up.
			_service.EarnCurrency("EvoGem", 100);
			Assert.True(_service.EvolutionTowerGroup(group));
			Assert.Equal(8, group.CurrentUserTower.TowerId);
			Assert.Equal(1, group.GachaLevel);
			Assert.Equal(0, _service.UserData.UserEvolutionStone);
		}

		[Fact]
		public void AchievementTiersAreCollectedOnceEach()
		{
			// Both SummonCount rows share one user achievement that walks through the tiers.
			var achievement = Assert.Single(_service.UserAchievementList);
			_service.UpdateAchievementAmount("SummonCount");
			Assert.True(_service.UserData.HasAchievementReward);

			_service.CollectUserAchievementReward(achievement);
			// Collecting moves the achievement on to the 3-summon tier, which two more summons
			// reach.
			Assert.Equal(3, achievement.Achievement.Amount);
			Assert.False(_service.CanCollectUserAchievementReward(achievement));
			Assert.Equal(50, _service.UserData.UserGem);

			_service.UpdateAchievementAmount("SummonCount", 2);
			_service.CollectUserAchievementReward(achievement);
			// Collecting the last tier leaves no tier and clears the reward flag.
			Assert.Null(achievement.Achievement);
			Assert.False(_service.UserData.HasAchievementReward);
		}

		[Fact]
		public void UsedEnergyComesBackAfterTheRefillTime()
		{
			_service.UseEnergy();
			Assert.Equal(4, _service.UserData.UserEnergy);
			for (int i = 0; i < 3; i++)
			{
				// Three progress steps of 1 cover the 3-second refill, so energy is back to 5 with
				// no time remaining.
				_service.UpdateGameProgress(1);
			}
			Assert.Equal(5, _service.UserData.UserEnergy);
			Assert.Equal(0, _service.UserData.EnergyRemainTime);
		}
	}
}
