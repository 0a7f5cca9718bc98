using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Melsatra;
using Melsatra.Data;
using MTD.Business;
using MTD.Managers;
using MTD.Services;
using MTD.Views;
using UnityEngine;
using UnityEngine.U2D;
using Xunit;

namespace MTD.Tests
{
	/// <summary>
	/// Waves on map 1 after the tutorial, with the map's scene content as the start sets it up.
	/// </summary>
	public class WaveTests : IDisposable
	{
		private readonly string _folder = Path.Combine(Path.GetTempPath(), "mtd-wave-" + Guid.NewGuid().ToString("N"));
		private readonly MTDSQLiteDatabaseService _database = new MTDSQLiteDatabaseService();
		private readonly UserService _service = new UserService();
		private readonly ViewManager _viewManager;

		public WaveTests()
		{
			Environment.SetEnvironmentVariable("MTD_DATA_PATH", _folder);
			_database.Open(_folder);
			_database.Upgrade(new int[0]);
			_service.InitUserData();
			var preload = _service.PreloadAsync();
			while (preload.MoveNext())
			{
			}
			_service.InitUserMap(); _service.InitUserWave(); _service.InitUserTower(); _service.InitUserTowerSlot(); _service.InitUserObstacle();
			_service.InitUserEnemy(); _service.InitUserPlayerSkill(); _service.InitUserBonus(); _service.InitUserTutorial();
			foreach (var userTutorial in _service.UserTutorialDict.Values)
			{
				userTutorial.ActionType = TutorialActionType.Finished;
			}

			SC.Register<IUserService>(_service);
			SC.Register(new ServerEventService());
			SC.Register(new TrackEventService());
			SceneContent.Create<Camera>("MainCamera");
			SceneContent.Create<Camera>("MapCamera");
			SC.Register(SceneContent.Create<SoundManager>("SoundManager"));
			SC.Register(SceneContent.Create<UpdateManager>("UpdateManager"));
			var characterManager = SceneContent.Create<CharacterManager>("CharacterManager");
			var effectManager = SceneContent.Create<EffectManager>("EffectManager");
			var popoverManager = SceneContent.Create<PopoverManager>("PopoverManager");
			_viewManager = SceneContent.Create<ViewManager>("ViewManager");
			SC.Register(characterManager);
			SC.Register(effectManager);
			SC.Register(popoverManager);
			SC.Register(_viewManager);
			_viewManager.UIAtlas = _viewManager.IconAtlas = Resources.Load<SpriteAtlas>("Atlas");
			_viewManager.MainMenuView.SkillButtonPrefab = SceneContent.Add<PlayerSkillButtonView>(SceneContent.Prefab("SkillButton")).gameObject;

			MapSceneContent.SetUpMap(_viewManager.MapView, _viewManager.TowerListView, popoverManager);
			MapSceneContent.SetUpPools(_service);
			characterManager.Init();
			effectManager.Init();
		}

		public void Dispose()
		{
			Application.Quit();
			SC.Clear();
			_database.Close();
			Directory.Delete(_folder, true);
		}

		private void PlaceTowers(params int[] slots)
		{
			foreach (int slot in slots)
			{
				_service.AssignTower(_service.UserTowerGroupDictionary[1], _service.UserTowerSlotList.First(x => x.Slot == slot));
			}
		}

		[Fact]
		public void TowersShootTheWaveDownAndItIsWon()
		{
			PlaceTowers(2, 5);
			long coin = _service.UserData.UserCoin;
			_viewManager.Init();
			Assert.Equal(GameActionType.WaveActive, _service.UserData.ActionType);

			PlayerLoop.Run(25f);

			Assert.Equal(2, _service.UserData.CurrentWave);
			Assert.True(_service.UserData.UserCoin > coin);
		}

		[Fact]
		public void WithoutTowersAnEnemyStealsTheChestAtExitAndTheWaveIsLost()
		{
			_viewManager.Init();

			PlayerLoop.Run(60f);

			Assert.Equal(GameActionType.WaveLose, _service.UserData.ActionType);
			Assert.Equal(1, _service.UserData.CurrentWave);
		}

		[Fact]
		public void SmallEnemiesGoRoundBlockedObstaclesOthersGoThrough()
		{
			foreach (var userObstacle in _service.UserObstacleList)
			{
				_service.SetUserObstacleHealth(userObstacle, userObstacle.Obstacle.Health);
			}
			_viewManager.Init();
			MapView mapView = _viewManager.MapView;
			Transform waypoint2 = mapView.WaypointDict["Waypoint_2"];
			Assert.True(mapView.IsBlocked(2));

			bool goDown = true;
			Transform next = mapView.GetNextWaypoint(new EnemyWave { EnemyType = "Small" }, waypoint2, ref goDown);
			Assert.DoesNotContain(int.Parse(next.name.Split('_').Last()), new[] { 2, 3, 4 }.Where(mapView.IsBlocked));
			goDown = true;
			Assert.Equal("Waypoint_6", mapView.GetNextWaypoint(new EnemyWave { EnemyType = "SmallExplode" }, waypoint2, ref goDown).name);
		}

		[Fact]
		public void DefenceUpToItsBoundTakesItsShareAndACriticalHitDoubles()
		{
			_viewManager.Init();
			EnemyView enemy = _viewManager.MapView.EnemyViewList.First();
			var enemyWave = new EnemyWave { EnemyId = enemy.EnemyWave.EnemyId, EnemyType = "Small", Health = 100, Defence = 2f, Speed = 40, Coin = 10 };
			enemy.Init(enemyWave, _viewManager.MapView.WaypointDict["Entrance_1"]);
			float share = 1f - _service.GetGeneralConfig(GeneralConfigKey.DefenceUpperBound);
			long coin = _service.UserData.UserCoin;

			// Half the health off, then a hit worth less than half that kills only by doubling.
			enemy.TakeDamage((long)(50 / share), false, false, false, null);
			Assert.True(enemy.CanTarget());
			enemy.TakeDamage((long)(30 / share), true, false, false, null);

			Assert.True(enemy.IsDead());
			Assert.True(_service.UserData.UserCoin > coin);
		}

		[Fact]
		public void ASummonerCallsOnlyEnemiesWithWeight()
		{
			_viewManager.Init();
			EnemyView summoner = _viewManager.MapView.EnemyViewList.First();
			summoner.ActiveEnemySkill = new EnemySkill { EnemySkillType = "Summon" };
			EnemyWave weighted = _service.GetEnemyWave("SmallExplode", 1, 4, 2);
			summoner.SummonEnemyWaveList = new List<EnemyWave> { new EnemyWave { EnemyId = 1, SummonWeight = 0 }, weighted };
			weighted.SummonWeight = 3;

			summoner.UseEnemySkill();

			Assert.Equal(2, _viewManager.MapView.EnemyViewList.Last().EnemyWave.EnemyId);
		}
	}
}
