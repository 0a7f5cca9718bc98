/*
 * Runs UserService against a fresh SQLite database in its own temp folder. The constructor points
 * MTD_DATA_PATH at that folder, opens and upgrades the database, registers a ServerEventService
 * with SC, and then builds the service through Boot. Each test sets fields on UserData, calls a
 * game step such as CompleteWave, LoseWave or an NPC update, and checks the state that follows.
 * Because Boot commits what it loads, calling Boot again rebuilds the service from the saved rows.
 * Dispose closes the database before the folder holding it is deleted.
 */
using System;
using System.IO;
using System.Linq;
using Melsatra;
using Melsatra.Data;
using MTD.Business;
using MTD.Models;
using MTD.Services;
using Xunit;

namespace MTD.Tests
{
	/// <summary>
	/// UserService part 2 on the shipped data: waves, maps, NPCs, language and invites.
	/// </summary>
	public class UserServiceWaveTests : IDisposable
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so the Guid gives each test its own folder and
		/// database.
		/// </summary>
		private readonly string _folder = Path.Combine(Path.GetTempPath(), "mtd-us2-" + Guid.NewGuid().ToString("N"));
		private readonly MTDSQLiteDatabaseService _database = new MTDSQLiteDatabaseService();
		private UserService _service;

		public UserServiceWaveTests()
		{
			// Sets MTD_DATA_PATH to the same folder the database is opened in, before anything
			// else runs.
			Environment.SetEnvironmentVariable("MTD_DATA_PATH", _folder);
			_database.Open(_folder);
			_database.Upgrade(new int[0]);
			// The event service is registered before Boot, which runs the service's init steps.
			SC.Register(new ServerEventService());
			_service = Boot();
		}

		public void Dispose()
		{
			_database.Close();
			// The database is closed first so its file can be deleted with the folder.
			Directory.Delete(_folder, true);
		}

		/// <summary>
		/// Builds a UserService in a fixed order: user data and language, then the preload, then
		/// each user table, and last the two commits. Each call returns a new instance over the
		/// same database.
		/// </summary>
		private static UserService Boot()
		{
			var service = new UserService();
			service.InitUserData();
			service.InitLanguage();
			// PreloadAsync hands back an enumerator, and calling MoveNext until it returns false
			// runs it to the end without a game loop.
			var preload = service.PreloadAsync();
			while (preload.MoveNext())
			{
			}
			service.InitUserMap();
			service.InitUserWave();
			service.InitUserTower();
			service.InitUserTowerSlot();
			service.InitUserObstacle();
			service.InitUserEnemy();
			service.InitUserPlayerSkill();
			service.InitUserAchievement();
			service.InitUserBonus();
			service.InitUserStoreProductBundle();
			service.InitUserTutorial();
			// Committing here means a second Boot reads back what this one wrote.
			service.CommitUnitOfWork();
			service.CommitDatabase();
			return service;
		}

		private void FinishTutorials()
		{
			// Only the in-memory tutorial rows change, which lets CompleteWave follow the
			// after-tutorial path in this service.
			foreach (var userTutorial in _service.UserTutorialDict.Values)
			{
				userTutorial.ActionType = "Finished";
			}
		}

		[Fact]
		public void EveryWaveSequenceResolvesItsEnemies()
		{
			foreach (var waveConfig in _service.WaveConfigList)
			{
				// EnemySequence holds comma-separated nodes split on '-', and the last part is
				// read as the enemy id. For example, "3-1" gives enemy 1, while nodes ending in
				// "t" are skipped.
				foreach (var node in waveConfig.EnemySequence.Split(',').Select(x => x.Split('-')).Where(x => x.Last() != "t"))
				{
					var enemy = _service.GetEnemy(int.Parse(node.Last()));
					Assert.NotNull(_service.GetEnemyWave(enemy.EnemyType, waveConfig.MapId, waveConfig.Wave, enemy.EnemyId));
				}
			}
		}

		[Fact]
		public void CompleteWavePaysFirstClearOnceAndWaitsForTheTutorial()
		{
			// Uses the first wave on map 1 that pays an orb on its first clear.
			var orbWave = _service.WaveConfigList.First(x => x.MapId == 1 && x.FirstClearEarnOrb > 0);
			_service.UserData.CurrentWave = orbWave.Wave;
			var orb = _service.UserData.UserOrb;

			_service.CompleteWave();

			Assert.Equal(orb + orbWave.FirstClearEarnOrb, _service.UserData.UserOrb);
			Assert.Equal(1, _service.GetUserWave(1, orbWave.Wave).CompleteCount);
			Assert.Equal(orbWave.Wave + 1, _service.UserData.CurrentWave);
			// The tutorials are not finished here, so the wave ends at WaitForStart.
			Assert.Equal(GameActionType.WaitForStart, _service.UserData.ActionType);
			// Going back to the wave just cleared shows that the first-clear orb is not paid a
			// second time.
			_service.UserData.CurrentWave = orbWave.Wave;
			Assert.Equal(0, _service.GetClearWaveEarnOrb());
		}

		[Fact]
		public void LastWaveFinishesTheMapAndUnlocksTheMapsAfterIt()
		{
			// Before map 1 is finished, no map is unlocked because of another map.
			Assert.DoesNotContain(_service.GetUnlockedMapList(), x => x.UnlockType == MapUnlockType.Map);
			FinishTutorials();
			_service.UserData.CurrentWave = _service.WaveConfigList.Where(x => x.MapId == 1).Max(x => x.Wave);

			_service.CompleteWave();

			Assert.Equal(GameActionType.FinishMap, _service.UserData.ActionType);
			Assert.Equal(1, _service.GetUserMap(1).CompleteCount);
			// The map's WaveRecord takes the wave that ended the map.
			Assert.Equal(_service.UserData.CurrentWave, _service.GetUserMap(1).WaveRecord);
			Assert.Contains(_service.GetUnlockedMapList(), x => x.UnlockType == MapUnlockType.Map);
			// Finishing map 1 also unlocks all tower slots.
			Assert.All(_service.UserTowerSlotList, x => Assert.True(x.Unlocked));
		}

		[Fact]
		public void ElementFinishPaysTheRankRewardOfTheDamage()
		{
			var map = _service.MapList.First(x => x.MapType == MapType.Element);
			// These are the ranks for this map's level, lowest ScoreMin first.
			var ranks = _service.RankConfigList.Where(x => x.Mode == map.MapLevel).OrderBy(x => x.ScoreMin).ToList();
			_service.SelectMap(map.MapId);
			_service.UserData.CurrentWave = _service.WaveConfigList.Where(x => x.MapId == map.MapId).Max(x => x.Wave);
			// One point above the second rank's floor lands in that rank when the third rank
			// starts higher. For example, with a floor of 1000 the damage is 1001.
			_service.UserData.TotalDamage = ranks[1].ScoreMin + 1;
			var powerStone = _service.UserData.UserPowerStone;

			_service.CompleteWave();

			Assert.Equal(ranks[1].Ranking, _service.GetRank(map.MapLevel, _service.UserData.TotalDamage));
			Assert.Equal(powerStone + ranks[1].RewardPowerStone, _service.UserData.UserPowerStone);
			// The damage of this element run becomes the stored best.
			Assert.Equal(_service.UserData.TotalDamage, _service.UserData.ElementNormalMaxDamage);
		}

		[Fact]
		public void LosingKeepsTheRecordUntilTheRetry()
		{
			// The game stands at wave 4 of map 1, the map the user data starts on.
			_service.UserData.CurrentWave = 4;
			var firstRetryCost = _service.GetCurrentRetryConfig().GemCost;

			_service.LoseWave();
			Assert.Equal(GameActionType.WaveLose, _service.UserData.ActionType);
			// Losing does not raise the wave record by itself.
			Assert.True(_service.UserData.CurrentWave > _service.GetUserMap(1).WaveRecord);

			_service.CheckUpdateWaveRecord();
			// CheckUpdateWaveRecord saves the reached wave, and Retry then restarts map 1 at wave
			// 1 in tower setup. The next retry costs a different number of gems.
			_service.Retry(1, false);
			Assert.Equal(4, _service.GetUserMap(1).WaveRecord);
			Assert.Equal(1, _service.UserData.CurrentWave);
			Assert.Equal(GameActionType.TowerSetup, _service.UserData.ActionType);
			Assert.NotEqual(firstRetryCost, _service.GetCurrentRetryConfig().GemCost);
		}

		[Fact]
		public void SalesmanVisitHoldsTheWaveUntilHeLeaves()
		{
			FinishTutorials();
			_service.UserData.CurrentWave = _service.WaveConfigList.First(x => x.MapId == 1 && x.SalesmanAppear).Wave;

			_service.CompleteWave();
			var salesman = _service.UserSalesman;
			Assert.Equal(GameActionType.WaitForNpc, _service.UserData.ActionType);
			Assert.Equal(NpcActionType.Come, salesman.ActionType);
			Assert.InRange(salesman.CostAmount, salesman.SalesmanOffer.MinCoinCost, salesman.SalesmanOffer.MaxCoinCost);

			// UpdateSalesmanAction returns true when the state changes and false when the salesman
			// is already Active.
			Assert.True(_service.UpdateSalesmanAction(NpcActionType.Active));
			Assert.False(_service.UpdateSalesmanAction(NpcActionType.Active));
			_service.UpdateSalesmanAction(NpcActionType.Leave);
			// While the salesman leaves the wave is still held, and only Cooldown lets it run
			// again.
			Assert.Equal(GameActionType.WaitForNpc, _service.UserData.ActionType);
			_service.UpdateSalesmanAction(NpcActionType.Cooldown);
			Assert.Equal(GameActionType.WaveActive, _service.UserData.ActionType);
		}

		[Fact]
		public void BonusmanComesOnHisWaveAndSchedulesTheNextVisit()
		{
			FinishTutorials();
			// The chosen wave is past 3, has no salesman, and is followed by another wave on map
			// 1.
			var wave = _service.WaveConfigList.First(x => x.MapId == 1 && x.Wave > 3 && !x.SalesmanAppear && _service.GetWaveConfig(x.Wave + 1, 1) != null).Wave;
			_service.UserData.CurrentWave = wave;
			// After CompleteWave the current wave is wave + 1, which is the wave the bonusman is
			// set for.
			_service.UserData.NextBonusmanWave = wave + 1;

			_service.CompleteWave();
			Assert.Equal(NpcActionType.Come, _service.UserBonusman.ActionType);
			Assert.NotNull(_service.UserBonusman.Bonus);

			// Rejecting the offer makes the bonusman leave sadly.
			_service.RejectUserBonusman();
			Assert.Equal(NpcActionType.LeaveSadly, _service.UserBonusman.ActionType);
			_service.UpdateBonusmanAction(NpcActionType.Cooldown);
			Assert.Equal(GameActionType.WaveActive, _service.UserData.ActionType);
			// Cooldown resumes the wave and sets the next visit to a later wave.
			Assert.True(_service.UserData.NextBonusmanWave > _service.UserData.CurrentWave);
		}

		[Fact]
		public void LanguageFallsBackToEnglishAndIsRemembered()
		{
			// Picks a text whose French differs from the English and which has no zhTW text, so
			// the two lookups can be told apart.
			var uiText = _service.UITextDict.Values.First(x => !string.IsNullOrEmpty(x.TextFR) && x.TextFR != x.TextEN && string.IsNullOrEmpty(x.TextZHTW));

			_service.SetLanguage("FR");
			Assert.Equal(uiText.TextFR, _service.GetUIText(uiText.UITextName));
			_service.SetLanguage("zhTW");
			// With no zhTW text the English one is used, and a name with no row comes back
			// unchanged.
			Assert.Equal(uiText.TextEN, _service.GetUIText(uiText.UITextName));
			Assert.Equal("NoSuchText", _service.GetUIText("NoSuchText"));
			// A new service reading the language back shows that SetLanguage saved the choice.
			var next = new UserService();
			next.InitLanguage();
			Assert.Equal("zhTW", next.CurrentLanguage);
		}

		[Fact]
		public void EveryInviteTierHasARowAndClaimsAreSaved()
		{
			// Every tier from 1 to 20 has a user row.
			for (int i = 1; i <= 20; i++)
			{
				Assert.NotNull(_service.GetUserFriendInvite(i));
			}
			Assert.False(_service.IsFinishInvite());
			foreach (var friendInvite in _service.FriendInviteList)
			{
				// Each user row holds the same FriendInvite object as the config list.
				Assert.Same(friendInvite, _service.GetUserFriendInvite(friendInvite.InviteAmount).FriendInvite);
				_service.ChangeInviteToClaimState(_service.GetUserFriendInvite(friendInvite.InviteAmount));
			}

			// Rebuilding from the database shows the claims were saved.
			_service = Boot();
			Assert.Equal(20, _service.UserFriendInviteList.Count);
			Assert.True(_service.IsFinishInvite());
		}
	}
}
