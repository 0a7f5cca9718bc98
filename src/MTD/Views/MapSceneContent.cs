using System.Collections.Generic;
using MTD.Managers;
using MTD.Services;
using PathologicalGames;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace MTD.Views
{
	/// <summary>
	/// What the scene and its prefabs hold for the map's moving parts, built in code for the start:
	/// the map's waypoints, obstacles and tower slots, the tower and popover prefabs, the parents
	/// tagged CharacterParent and EffectParent, and the pools CharacterManager and EffectManager
	/// spawn from by name. Positions are in range units: the map and the parents are scaled by 66.5,
	/// the world units per range unit in which the code measures reach.
	/// </summary>
	public static class MapSceneContent
	{
		// Waypoint_1..16 lie in four rows of four columns, top row first.
		private static readonly float[] ColumnX = { -3f, -1f, 1f, 3f };
		private static readonly float[] RowY = { 4f, 1.5f, -1f, -3.5f };
		// Each obstacle blocks the way down from the waypoint of its number; listed by number, the
		// order MasterChallengeHeroView's lanes index.
		private static readonly int[] ObstacleSlots = { 2, 3, 4, 5, 6, 7, 10, 11, 12 };

		/// <summary>
		/// Call in the start's Awake, with the scene's views, before they are initialised.
		/// </summary>
		public static void SetUpMap(MapView mapView, TowerListView towerListView, PopoverManager popoverManager)
		{
			mapView.transform.localScale = Vector3.one * 66.5f;
			CreateParent("CharacterParent");
			CreateParent("EffectParent");

			mapView.WaypointList = new List<Transform>();
			for (int i = 1; i <= 16; i++)
			{
				mapView.WaypointList.Add(CreateChild("Waypoint_" + i, mapView.transform, ColumnX[(i - 1) % 4], RowY[(i - 1) / 4]));
			}
			mapView.EntranceList = new List<Transform>() { CreateChild("Entrance_1", mapView.transform, -1f, 6.5f), CreateChild("Entrance_2", mapView.transform, 1f, 6.5f) };
			mapView.WaypointList.AddRange(mapView.EntranceList);
			mapView.WaypointList.Add(CreateChild("HeroEntrance", mapView.transform, 6f, 7f));
			mapView.WaypointList.Add(CreateChild("HeroSpot", mapView.transform, 3f, 6f));
			mapView.WaypointList.Add(CreateChild("SummonSpot", mapView.transform, -3f, 6.5f));
			mapView.WaypointList.Add(CreateChild("BottomMiddleSpot", mapView.transform, 0f, -5f));
			mapView.WaypointList.Add(CreateChild("Exit", mapView.transform, 0f, -6.5f));
			mapView.WaypointList.Add(CreateChild("TreasureChest", mapView.transform, 0f, -7.5f));
			mapView.WaypointList.Add(CreateChild("PlayerSpot", mapView.transform, -1.5f, -7.5f));
			mapView.WaypointList.Add(CreateChild("NpcSpot", mapView.transform, 2f, -7f));
			mapView.WaypointList.Add(CreateChild("NpcTriggerSpot", mapView.transform, 4f, -7f));
			mapView.WaypointList.Add(CreateChild("NpcEntrance", mapView.transform, 7f, -8.5f));

			// Slots 1-3, 4-6 and 7-9 lie in rows between the waypoint rows, between the columns.
			mapView.TowerSlotList = new List<Transform>();
			for (int slot = 1; slot <= 9; slot++)
			{
				int row = (slot - 1) / 3;
				mapView.TowerSlotList.Add(CreateChild("TowerSlot_" + slot, mapView.transform, ColumnX[(slot - 1) % 3] + 1f, (RowY[row] + RowY[row + 1]) / 2f));
			}

			mapView.ObstacleViewList = new List<ObstacleView>();
			foreach (int slot in ObstacleSlots)
			{
				var obstacleView = SceneContent.Create<ObstacleView>("Obstacle_" + slot, mapView.transform);
				obstacleView.transform.localPosition = new Vector3(ColumnX[(slot - 1) % 4], RowY[(slot - 1) / 4] - 1.25f, 0f);
				obstacleView.ObstacleCollider.tag = "Obstacle";
				// One skeleton per level of the obstacle skill.
				obstacleView.ObstacleDataAssets = new SkeletonDataAsset[] { Resources.Load<SkeletonDataAsset>("Obstacle1"), Resources.Load<SkeletonDataAsset>("Obstacle2"), Resources.Load<SkeletonDataAsset>("Obstacle3") };
				mapView.ObstacleViewList.Add(obstacleView);
			}

			// The road, behind the towers and enemies: active skills are cast on it.
			Transform path = CreateChild("Path", mapView.transform, 0f, 0f);
			path.localPosition = new Vector3(0f, 0f, 0.5f);
			path.gameObject.tag = "Path";
			path.gameObject.AddComponent<BoxCollider>().size = new Vector3(8f, 14f, 0.1f);

			towerListView.TowerViewPrefab = CreatePrefab<TowerView>("TowerView", "Tower").gameObject;
			var towerPopover = CreatePrefab<TowerPopover>("TowerPopover", null);
			towerPopover.UpgradeCostText.gameObject.AddComponent<Outline>();
			// The labels sit on what shows them: the cost and Remove on their buttons, MAX in its container.
			towerPopover.UpgradeCostText.transform.SetParent(towerPopover.UpgradeButton.transform, false);
			towerPopover.LevelMaxText.transform.SetParent(towerPopover.MaxContainer.transform, false);
			towerPopover.RemoveText.transform.SetParent(towerPopover.RemoveButton.transform, false);
			popoverManager.TowerPopoverPrefab = towerPopover.gameObject;
			popoverManager.PlayerPopoverPrefab = CreatePrefab<PlayerPopover>("PlayerPopover", null).gameObject;
		}

		/// <summary>
		/// The effect prefabs are named by tower, enemy and player skill, so call this once the
		/// static data is loaded, before CharacterManager.Init and EffectManager.Init.
		/// </summary>
		public static void SetUpPools(IUserService userService)
		{
			var characterPool = PoolManager.Pools.Create("SpawnPool (Character)");
			characterPool.AddPrefab(CreatePrefab<EnemyView>(CharacterManager.EnemyViewPrefab, "Enemy").gameObject);
			characterPool.AddPrefab(CreatePrefab<ElementBossEnemyView>(CharacterManager.ElementBossEnemyViewPrefab, "Enemy").gameObject);
			characterPool.AddPrefab(CreatePrefab<MasterChallengeHeroView>(CharacterManager.MasterChallengeHeroViewPrefab, "Enemy").gameObject);
			// Standby heroes are no targets: an Enemy collider must carry an EnemyView.
			characterPool.AddPrefab(CreatePrefab<StandbyEnemyView>(CharacterManager.StandbyEnemyViewPrefab, null).gameObject);
			characterPool.AddPrefab(CreatePrefab<StaticStandbyEnemyView>(CharacterManager.StaticStandbyEnemyViewPrefab, null).gameObject);
			characterPool.AddPrefab(CreatePrefab<StaticStandbyMasterChallengeEnemyView>(CharacterManager.StaticStandbyMasterChallengeEnemyViewPrefab, null).gameObject);
			characterPool.AddPrefab(CreatePrefab<PlayerView>(CharacterManager.PlayerViewPrefab, null).gameObject);
			characterPool.AddPrefab(CreatePrefab<TreasureChestView>(CharacterManager.TreasureChestViewPrefab, null).gameObject);
			characterPool.AddPrefab(CreatePrefab<SalesmanView>(CharacterManager.SalesmanViewPrefab, null).gameObject);
			characterPool.AddPrefab(CreatePrefab<BonusmanView>(CharacterManager.BonusmanViewPrefab, null).gameObject);

			var effectPool = PoolManager.Pools.Create("SpawnPool (TowerEffect)");
			effectPool.AddPrefab(CreatePrefab<EffectAnimator>("CannotCastSkill", null).gameObject);
			foreach (int towerId in userService.TowerSkillDict.Keys)
			{
				effectPool.AddPrefab(CreatePrefab<TowerAttack>("Tower" + towerId + "Attack", null).gameObject);
				effectPool.AddPrefab(CreatePrefab<TowerSkillEffect>("Tower" + towerId + "Skill", null).gameObject);
				// A skill clip hitting several lines raises skill_attack_2..7, one prefab each.
				for (int i = 2; i <= 7; i++)
				{
					effectPool.AddPrefab(CreatePrefab<TowerSkillEffect>("Tower" + towerId + "Skill" + i, null).gameObject);
				}
			}
			foreach (int enemyId in userService.EnemyDict.Keys)
			{
				effectPool.AddPrefab(CreatePrefab<EnemyAttack>("Enemy" + enemyId + "Attack", null).gameObject);
				foreach (string skill in new[] { "Skill", "FireSkill", "IceSkill", "LightingSkill" })
				{
					effectPool.AddPrefab(CreatePrefab<EnemySkillEffect>("Enemy" + enemyId + skill, null).gameObject);
				}
			}
			foreach (var playerSkill in userService.PlayerSkillList)
			{
				effectPool.AddPrefab(CreatePrefab<PlayerSkillEffect>("PlayerSkill" + playerSkill.PlayerSkillId, null).gameObject);
			}
		}

		private static void CreateParent(string tag)
		{
			var parent = new GameObject(tag);
			parent.tag = tag;
			parent.transform.localScale = Vector3.one * 66.5f;
		}

		private static Transform CreateChild(string name, Transform parent, float x, float y)
		{
			var child = new GameObject(name).transform;
			child.SetParent(parent, false);
			child.localPosition = new Vector3(x, y, 0f);
			return child;
		}

		/// <summary>
		/// A prefab holding the component; a tag gives it a one-unit box collider with that tag.
		/// </summary>
		public static T CreatePrefab<T>(string name, string colliderTag = null) where T : Component
		{
			var prefab = SceneContent.Prefab(name);
			if (colliderTag != null)
			{
				prefab.tag = colliderTag;
				prefab.AddComponent<BoxCollider>();
			}
			return SceneContent.Add<T>(prefab);
		}
	}
}
