/*
 * Plays map 1 after the tutorial on the game fixture and checks what happens as game time passes.
 * StartWith applies a test's set-up, saves it and starts the game again, so the views are built
 * from the changed data. Tests then move time forward with Wait or call view methods directly, and
 * check MapView, EnemyView and TowerView together with the user data.
 */
using System.Collections.Generic;
using System.Linq;
using MTD.Business;
using MTD.Managers;
using MTD.Views;
using UnityEngine;
using Xunit;

namespace MTD.Tests
{
	/// <summary>
	/// Waves on map 1 after the tutorial, through the start.
	/// </summary>
	public class WaveTests : GameFixture
	{
		private MapView MapView
		{
			get { return Root.ViewManager.MapView; }
		}

		/// <summary>
		/// A saved game on map 1 after the tutorial, started again once set as the test needs.
		/// </summary>
		private void StartWith(System.Action setUp)
		{
			StartAfterTutorial();
			setUp();
			UserService.CommitUnitOfWork();
			UserService.CommitDatabase();
			Start();
		}

		/// <summary>
		/// Puts tower group 1 on each of the given slot numbers.
		/// </summary>
		private void PlaceTowers(params int[] slots)
		{
			foreach (int slot in slots)
			{
				UserService.AssignTower(UserService.UserTowerGroupDictionary[1], UserService.UserTowerSlotList.First(x => x.Slot == slot));
			}
		}

		[Fact]
		public void TowersShootTheWaveDownAndItIsWon()
		{
			// Places towers on slots 2 and 5 before the wave starts.
			StartWith(() => PlaceTowers(2, 5));
			long coin = UserData.UserCoin;
			Assert.Equal(GameActionType.WaveActive, UserData.ActionType);

			// In 40 seconds of game time the towers clear wave 1 and pay coin for the kills.
			Wait(40f);

			Assert.Equal(2, UserData.CurrentWave);
			Assert.True(UserData.UserCoin > coin);
		}

		[Fact]
		public void AnEnemyWithoutARowForTheWaveIsLeftOutOfIt()
		{
			StartAfterTutorial();
			// Enemy 4 has an enemy_wave row in wave 3 only.
			UserService.GetWaveConfig(1, 1).EnemySequence = "3-1,1-4";

			MapView.ParseEnemySequence();

			// Node "3-1" gives 3 of enemy 1, and "1-4" is dropped because enemy 4 has no row for
			// wave 1, so one node with 3 enemies is left.
			Assert.Equal(3, Assert.Single(MapView.WaveNodeList).EnemyCount);
		}

		[Fact]
		public void WithoutTowersAnEnemyStealsTheChestAtExitAndTheWaveIsLost()
		{
			StartAfterTutorial();

			// With no towers, 60 seconds let an enemy reach the exit, and the wave is lost with no
			// progress made.
			Wait(60f);

			Assert.Equal(GameActionType.WaveLose, UserData.ActionType);
			Assert.Equal(1, UserData.CurrentWave);
		}

		[Fact]
		public void SmallEnemiesGoRoundBlockedObstaclesOthersGoThrough()
		{
			StartWith(() =>
			{
				foreach (var userObstacle in UserService.UserObstacleList)
				{
					// Full health on every obstacle makes them block.
					UserService.SetUserObstacleHealth(userObstacle, userObstacle.Obstacle.Health);
				}
			});
			MapView mapView = MapView;
			Transform waypoint2 = mapView.WaypointDict["Waypoint_2"];
			Assert.True(mapView.IsBlocked(2));

			bool goDown = true;
			// goDown is passed by reference and may be changed, so it is set to true again before
			// the second call.
			Transform next = mapView.GetNextWaypoint(new EnemyWave { EnemyType = "Small" }, waypoint2, ref goDown);
			// A small enemy leaving waypoint 2 goes to a waypoint that is not blocked.
			Assert.DoesNotContain(int.Parse(next.name.Split('_').Last()), new[] { 2, 3, 4 }.Where(mapView.IsBlocked));
			goDown = true;
			// SmallExplode does not go round and goes straight to Waypoint_6.
			Assert.Equal("Waypoint_6", mapView.GetNextWaypoint(new EnemyWave { EnemyType = "SmallExplode" }, waypoint2, ref goDown).name);
		}

		[Fact]
		public void DefenceUpToItsBoundTakesItsShareAndACriticalHitDoubles()
		{
			StartAfterTutorial();
			EnemyView enemy = MapView.EnemyViewList.First();
			var enemyWave = new EnemyWave { EnemyId = enemy.EnemyWave.EnemyId, EnemyType = "Small", Health = 100, Defence = 2f, Speed = 40, Coin = 10 };
			enemy.Init(enemyWave, MapView.WaypointDict["Entrance_1"]);
			// The share is the part of a hit that gets past defence at its bound. For example,
			// with a bound of 0.5 the share is 0.5: 100 raw does 50, and 60 raw does 30, which a
			// critical hit doubles to 60, over the 50 health left.
			float share = 1f - UserService.GetGeneralConfig(GeneralConfigKey.DefenceUpperBound);
			long coin = UserData.UserCoin;

			// Half the health off, then a hit worth less than half that kills only by doubling.
			enemy.TakeDamage((long)(50 / share), false, false, false, null);
			Assert.True(enemy.CanTarget());
			enemy.TakeDamage((long)(30 / share), true, false, false, null);

			Assert.True(enemy.IsDead());
			// The kill pays the enemy's coin.
			Assert.True(UserData.UserCoin > coin);
		}

		[Fact]
		public void ATowerShotHitsItsTargetOrTheEnemiesNearItOnly()
		{
			// Tower 1 (Archer) shoots one enemy; tower 6 (Storm Lord) hits an area.
			StartWith(() =>
			{
				PlaceTowers(5);
				UserService.AssignTower(UserService.UserTowerGroupDictionary[6], UserService.UserTowerSlotList.First(x => x.Slot == 2));
			});
			// Slot 5 holds the single-target tower and slot 2 the area tower.
			foreach (var (slot, areaHit) in new[] { (5, false), (2, true) })
			{
				TowerView tower = GameObject.Find("TowerSlot_" + slot + "/TowerView(Clone)").GetComponent<TowerView>();
				// The wave's enemies gone; the target at the tower, one beside it and one far away.
				MapView.EnemyViewList.ForEach(x => x.Die());
				// The three enemies are placed on the fire point, 30 units from it, and 3000 units
				// away.
				Vector3[] offsets = { Vector3.zero, new Vector3(30f, 0f), new Vector3(3000f, 0f) };
				EnemyView[] enemies = new EnemyView[3];
				for (int i = 0; i < 3; i++)
				{
					enemies[i] = Melsatra.SC.Resolve<CharacterManager>().SpawnEnemyView();
					// Health 1 means any hit kills, so IsDead shows which enemies were hit.
					enemies[i].Init(new EnemyWave { EnemyId = 1, EnemyType = "Small", Health = 1, Speed = 40 }, MapView.WaypointDict["Entrance_1"]);
					enemies[i].transform.position = tower.FirePoint.position + offsets[i];
					MapView.EnemyViewList.Add(enemies[i]);
				}

				// The tower picks its target first and then attacks, and a tenth of a second lets
				// the shot land.
				tower.UpdateTowerAttackTarget();
				tower.UseTowerAttack();
				Wait(0.1f);

				Assert.True(enemies[0].IsDead());
				Assert.Equal(areaHit, enemies[1].IsDead());
				Assert.False(enemies[2].IsDead());
			}
		}

		[Fact]
		public void ASummonerCallsOnlyEnemiesWithWeight()
		{
			StartAfterTutorial();
			EnemyView summoner = MapView.EnemyViewList.First();
			summoner.ActiveEnemySkill = new EnemySkill { EnemySkillType = "Summon" };
			EnemyWave weighted = UserService.GetEnemyWave("SmallExplode", 1, 4, 2);
			// The list holds the same object that is then given weight 3, so enemy 2 is the only
			// one with weight to be summoned.
			summoner.SummonEnemyWaveList = new List<EnemyWave> { new EnemyWave { EnemyId = 1, SummonWeight = 0 }, weighted };
			weighted.SummonWeight = 3;

			summoner.UseEnemySkill();

			Assert.Equal(2, MapView.EnemyViewList.Last().EnemyWave.EnemyId);
		}
	}
}
