using System;
using System.Collections.Generic;
using System.Linq;
using Melsatra;
using MTD.Business;
using MTD.Models;
using UnityEngine;

namespace MTD.Services
{
	public partial class UserService : IUserService
	{
		// Waves between two bonusman visits; the data holds no key for it.
		const int BonusmanWaveInterval = 5;
		const string LeaderboardId = "leaderboard_wave_record";
		static readonly Dictionary<string, string> _languageColumnDictionary = new Dictionary<string, string>
		{
			{ "EN", "TextEN" }, { "zhTW", "TextZHTW" }, { "zhCN", "TextZHCN" }, { "FR", "TextFR" }, { "PTBR", "TextPTBR" },
			{ "JP", "TextJP" }, { "KR", "TextKR" }, { "Thai", "TextThai" }, { "German", "TextGerman" }, { "Spanish", "TextSpanish" }
		};

		Dictionary<int, Enemy> _EnemyDict;
		ObservableDictionary<int, UserEnemy> _UserEnemyDict;
		List<EnemySkill> _EnemySkillList;
		Dictionary<string, List<EnemyWave>> _enemyWaveDictionary;
		List<UserWave> _UserWaveList;
		List<Map> _MapList;
		List<UserMap> _UserMapList;
		List<RankConfig> _RankConfigList;
		UserTowerGroup _selectedMasterChallengeUserTower;
		List<Obstacle> _ObstacleList;
		List<UserObstacle> _UserObstacleList;
		List<Bonus> _BonusList;
		List<UserBonus> _UserBonusList;
		float _userBonusEarnCoin = 1;
		UserBonusman _userBonusman;
		UserSalesman _userSalesman;
		List<SalesmanOffer> _SalesmanOfferList;
		string _currentLanguage = "EN";
		List<TowerText> _TowerTextList;
		List<EnemyText> _EnemyTextList;
		Dictionary<string, UIText> _UITextDict;
		List<OtherText> _OtherTextList;
		List<ScheduleNotification> _ScheduleNotificationList;
		List<Business.Event> _EventList;
		List<UserEvent> _UserEventList;
		List<UltraEnemyRate> _UltraEnemyRateList;
		List<FriendInvite> _FriendInviteList;
		List<UserFriendInvite> _UserFriendInviteList;

		#region Enemy
		[Preload]
		public Dictionary<int, Enemy> EnemyDict
		{
			get
			{
				if (_EnemyDict == null)
				{
					_EnemyDict = EnemyDao.GetAll().ToDictionary(x => x.EnemyId);
					foreach (var enemy in _EnemyDict.Values)
					{
						// The first visible skill is the one the enemy casts; hidden ones are
						// read through Enemy.GetHiddenSkill.
						foreach (var enemySkill in GetEnemySkill(enemy.EnemyId))
						{
							enemy.AddEnemySkill(enemySkill);
						}
					}
				}
				return _EnemyDict;
			}
		}

		public Enemy GetEnemy(int enemyId)
		{
			if (EnemyDict.ContainsKey(enemyId))
			{
				return EnemyDict[enemyId];
			}
			return null;
		}
		#endregion

		#region UserEnemy
		[Preload]
		public ObservableDictionary<int, UserEnemy> UserEnemyDict
		{
			get
			{
				if (_UserEnemyDict == null)
				{
					_UserEnemyDict = new ObservableDictionary<int, UserEnemy>();
					foreach (var userEnemy in UserEnemyDao.GetAll())
					{
						userEnemy.Enemy = GetEnemy(userEnemy.EnemyId);
						_UserEnemyDict[userEnemy.EnemyId] = userEnemy;
					}
				}
				return _UserEnemyDict;
			}
		}

		public UserEnemy GetUserEnemy(int enemyId)
		{
			if (UserEnemyDict.ContainsKey(enemyId))
			{
				return UserEnemyDict[enemyId];
			}
			return null;
		}

		public void InitUserEnemy()
		{
			foreach (var enemy in EnemyDict.Values)
			{
				if (GetUserEnemy(enemy.EnemyId) == null)
				{
					var userEnemy = new UserEnemy() { EnemyId = enemy.EnemyId, IsUnlocked = false, IsNew = false };
					UserEnemyDao.Create(userEnemy);
					UserEnemyDict.Add(enemy.EnemyId, userEnemy);
					userEnemy.Enemy = enemy;
				}
			}
		}

		public UserEnemy GetPrevEnemy(UserEnemy userEnemy)
		{
			return StepUnlockedEnemy(userEnemy, -1);
		}

		public UserEnemy GetNextEnemy(UserEnemy userEnemy)
		{
			return StepUnlockedEnemy(userEnemy, 1);
		}

		/// <summary>
		/// Steps through the unlocked enemies in Enemy.Order, wrapping around at both ends.
		/// </summary>
		UserEnemy StepUnlockedEnemy(UserEnemy userEnemy, int step)
		{
			var unlockedList = UserEnemyDict.Values.Where(x => x.IsUnlocked && x.Enemy != null).OrderBy(x => x.Enemy.Order).ToList();
			var index = unlockedList.IndexOf(userEnemy);
			if (index < 0)
			{
				return unlockedList.FirstOrDefault();
			}
			return unlockedList[(index + step + unlockedList.Count) % unlockedList.Count];
		}

		/// <summary>
		/// Called on every spawn, so it only writes the first time an enemy is met.
		/// </summary>
		public void UnlockUserEnemy(UserEnemy userEnemy)
		{
			if (userEnemy != null && userEnemy.IsUnlocked == false)
			{
				userEnemy.IsUnlocked = true;
				userEnemy.IsNew = true;
				UserEnemyDao.Save(userEnemy);
			}
		}

		public void ReadUserEnemy(UserEnemy userEnemy)
		{
			userEnemy.IsNew = false;
			UserEnemyDao.Save(userEnemy);
		}
		#endregion

		#region EnemySkill
		[Preload]
		public List<EnemySkill> EnemySkillList
		{
			get
			{
				if (_EnemySkillList == null)
				{
					_EnemySkillList = EnemySkillDao.GetAll().ToList();
				}
				return _EnemySkillList;
			}
		}

		public IEnumerable<EnemySkill> GetEnemySkill(int enemyId)
		{
			return EnemySkillList.Where(x => x.EnemyId == enemyId);
		}

		/// <summary>
		/// Skills aimed at one tower wait for a tower target; skills on all towers, on enemies or
		/// on rocks do not.
		/// </summary>
		public bool IsTargetEnemySkill(string enemySkillType)
		{
			switch (enemySkillType)
			{
				case "FreezeTower":
				case "AOEFreezeTower":
				case "FreezesVerticalTower":
				case "StunTower":
				case "AOEStunTower":
				case "AttackAndStunAdjacentTower":
				case "StunsHorizontalTower":
				case "SlowTower":
				case "RemoveTower":
					return true;
				default:
					return false;
			}
		}
		#endregion

		#region RetryConfig
		/// <summary>
		/// The row for the next retry; past the last row the last one keeps applying.
		/// </summary>
		public RetryConfig GetCurrentRetryConfig()
		{
			return RetryConfigList.FirstOrDefault(x => x.RetryCount == UserData.RetryCount + 1) ?? RetryConfigList.OrderBy(x => x.RetryCount).LastOrDefault();
		}
		#endregion

		#region EnemyWave
		/// <summary>
		/// Enemy wave rows grouped by the type of their enemy, which the rows take from the enemy
		/// table.
		/// </summary>
		[Preload]
		public Dictionary<string, List<EnemyWave>> EnemyWaveDictionary
		{
			get
			{
				if (_enemyWaveDictionary == null)
				{
					var enemyWaveList = EnemyWaveDao.GetAll().ToList();
					foreach (var enemyWave in enemyWaveList)
					{
						var enemy = GetEnemy(enemyWave.EnemyId);
						enemyWave.EnemyType = enemy != null ? enemy.EnemyType : string.Empty;
					}
					_enemyWaveDictionary = enemyWaveList.GroupBy(x => x.EnemyType).ToDictionary(x => x.Key, x => x.ToList());
				}
				return _enemyWaveDictionary;
			}
		}

		public List<EnemyWave> GetEnemyWaveList(string enemyType)
		{
			if (EnemyWaveDictionary.ContainsKey(enemyType))
			{
				return EnemyWaveDictionary[enemyType];
			}
			return null;
		}

		public List<EnemyWave> GetEnemyWaveList(string enemyType, int mapId, int wave)
		{
			var enemyWaveList = GetEnemyWaveList(enemyType);
			if (enemyWaveList == null)
			{
				return null;
			}
			return enemyWaveList.Where(x => x.MapId == mapId && x.Wave == wave).ToList();
		}

		public EnemyWave GetEnemyWave(string enemyType, int mapId, int wave, int enemyId)
		{
			var enemyWaveList = GetEnemyWaveList(enemyType);
			if (enemyWaveList == null)
			{
				return null;
			}
			return enemyWaveList.FirstOrDefault(x => x.MapId == mapId && x.Wave == wave && x.EnemyId == enemyId);
		}

		/// <summary>
		/// The enemies a summoner can call: rows of its own map and wave with a summon weight.
		/// </summary>
		public List<EnemyWave> GetSummonEnemyWaveList(EnemyWave summonerEnemyWave)
		{
			return EnemyWaveDictionary.Values.SelectMany(x => x).Where(x => x.MapId == summonerEnemyWave.MapId && x.Wave == summonerEnemyWave.Wave && x.SummonWeight > 0).ToList();
		}

		public void UpdateHeroEnemyCollectCount(EnemyWave enemyWave)
		{
			var userWave = GetUserWave(enemyWave.MapId, enemyWave.Wave);
			userWave.HeroEnemyCollectCount++;
			UserWaveDao.Save(userWave);
		}

		public void UpdateSpecialEnemyCollectCount(EnemyWave enemyWave)
		{
			var userWave = GetUserWave(enemyWave.MapId, enemyWave.Wave);
			userWave.SpecialEnemyCollectCount++;
			UserWaveDao.Save(userWave);
		}

		/// <summary>
		/// Pays the coins of a kill. On a MasterChallenge map they go to the challenge's own
		/// balance, which the master upgrades spend.
		/// </summary>
		public void EnemyEarnCoin(EnemyWave enemyWave)
		{
			if (CurrentMapType == MapType.MasterChallenge)
			{
				UserData.TempMasterCoinForWave += (long)(enemyWave.MasterCoin * (1 + GetUnlockedPlayerSkillAmount(PlayerSkillId.MasterCoinDrop)));
				return;
			}

			var coin = (long)(enemyWave.Coin * UserBonusEarnCoin);
			if (UnityEngine.Random.value < GetUnlockedPlayerSkillAmount(PlayerSkillId.GemDoubleCoinDrop))
			{
				coin *= 2;
			}
			EarnCoin(coin);
		}

		// The GetEnemyEarn* rolls only decide the drop; the caller shows and credits it.
		public int GetEnemyEarnOrb(EnemyWave enemyWave)
		{
			return UnityEngine.Random.value < enemyWave.OrbDropChance ? 1 : 0;
		}

		public int GetEnemyEarnGem(EnemyWave enemyWave)
		{
			if (UnityEngine.Random.value >= enemyWave.GemDropChance + GetUnlockedPlayerSkillAmount(PlayerSkillId.GemChanceBuff))
			{
				return 0;
			}
			return UnityEngine.Random.value < GetUnlockedPlayerSkillAmount(PlayerSkillId.GemDoubleGemDrop) ? 2 : 1;
		}

		public int GetEnemyEarnPowerStone(EnemyWave enemyWave)
		{
			return enemyWave.PowerStoneDrop;
		}

		public int GetEnemyEarnEvoGem(EnemyWave enemyWave)
		{
			return (int)(enemyWave.EvoGemDrop * (1 + GetUnlockedPlayerSkillAmount(PlayerSkillId.MasterEvoGemBuff)));
		}

		/// <summary>
		/// The upgrade Amount of an unlocked skill that has a level, else 0.
		/// </summary>
		float GetUnlockedPlayerSkillAmount(int playerSkillId)
		{
			var userPlayerSkill = GetUserPlayerSkill(playerSkillId);
			if (userPlayerSkill == null || !userPlayerSkill.IsUnlocked || userPlayerSkill.Level <= 0 || userPlayerSkill.CurrentPlayerSkillUpgrade == null)
			{
				return 0;
			}
			return userPlayerSkill.CurrentPlayerSkillUpgrade.Amount;
		}
		#endregion

		#region UserWave
		[Preload]
		public List<UserWave> UserWaveList
		{
			get
			{
				if (_UserWaveList == null)
				{
					_UserWaveList = UserWaveDao.GetAll().ToList();
				}
				return _UserWaveList;
			}
		}

		public UserWave GetUserWave(int mapId, int wave)
		{
			return UserWaveList.FirstOrDefault(x => x.MapId == mapId && x.Wave == wave);
		}

		public void InitUserWave()
		{
			foreach (var waveConfig in WaveConfigList)
			{
				if (GetUserWave(waveConfig.MapId, waveConfig.Wave) == null)
				{
					var userWave = new UserWave() { MapId = waveConfig.MapId, Wave = waveConfig.Wave, CompleteCount = 0 };
					UserWaveDao.Create(userWave);
					UserWaveList.Add(userWave);
				}
			}
		}

		/// <summary>
		/// Ends the current wave. The last wave of a map finishes it (FinishMap); otherwise the
		/// next wave waits for a visiting NPC (WaitForNpc), a tutorial (WaitForStart), a master
		/// power-up (WaitForSelection) or starts at once (WaveActive).
		/// </summary>
		public void CompleteWave()
		{
			var mapId = UserData.CurrentMapId;
			var map = GetMap(mapId);
			var userMap = GetUserMap(mapId);
			var userWave = GetUserWave(mapId, UserData.CurrentWave);

			// Read before CompleteCount moves, so the first-clear orbs are paid once.
			var clearOrb = GetClearWaveEarnOrb();
			if (clearOrb > 0)
			{
				EarnOrb(clearOrb);
			}
			if (userWave != null)
			{
				userWave.CompleteCount++;
				UserWaveDao.Save(userWave);
			}

			UserData.RetryCount = 0;
			foreach (var userBonus in UserBonusList.Where(x => x.RemainWave > 0).ToList())
			{
				userBonus.RemainWave--;
				if (userBonus.RemainWave <= 0 && userBonus.RemainTime <= 0)
				{
					RemoveUserBonus(userBonus);
				}
				else
				{
					UserBonusDao.Save(userBonus);
				}
			}
			// Towers an enemy skill took off the field can be picked again in the next wave.
			foreach (var userTower in UserTowerDict.Values)
			{
				userTower.CanSelect = true;
			}

			if (GetWaveConfig(UserData.CurrentWave + 1, mapId) == null)
			{
				userMap.CompleteCount++;
				userMap.WaveRecord = Math.Max(userMap.WaveRecord, UserData.CurrentWave);
				UserMapDao.Save(userMap);
				if (map.MapType == MapType.Element)
				{
					// The finish panel shows the rank reward; it is paid here.
					EarnPowerStone(GetRankReward(map.MapLevel, UserData.TotalDamage));
					if (map.MapLevel == MapLevel.Hard)
					{
						UserData.ElementHardMaxDamage = Math.Max(UserData.ElementHardMaxDamage, UserData.TotalDamage);
					}
					else
					{
						UserData.ElementNormalMaxDamage = Math.Max(UserData.ElementNormalMaxDamage, UserData.TotalDamage);
					}
				}
				else if (map.MapType == MapType.MasterChallenge)
				{
					SettleMasterChallengeResult(UserData.CurrentWave);
				}
				UpdateGameAction(GameActionType.FinishMap);
			}
			else
			{
				var nextAction = GameActionType.WaveActive;
				var waveConfig = GetWaveConfig(UserData.CurrentWave, mapId);
				if (map.MapType == MapType.MasterChallenge)
				{
					if (GetWavePowerups(mapId, UserData.CurrentWave + 1) != null)
					{
						nextAction = GameActionType.WaitForSelection;
					}
				}
				// The salesman comes before the wave moves on: the seller bundle is offered on
				// the wave just cleared.
				else if (waveConfig.SalesmanAppear || IsShowSellerBundle() || CheatForceSalesman)
				{
					UpdateSalesmanAction(NpcActionType.Come);
					nextAction = GameActionType.WaitForNpc;
				}
				else if (IsTutorialFinished() && (UserData.CurrentWave + 1 >= UserData.NextBonusmanWave || CheatForceBonusman))
				{
					UpdateBonusmanAction(NpcActionType.Come);
					nextAction = GameActionType.WaitForNpc;
				}
				// Waves whose tutorial is still to come are started by that tutorial.
				else if (!IsTutorialFinished() || (mapId == 1 && UserData.CurrentWave + 1 == 11 && !IsTutorialFinished(Tutorial.UpgradeSkillLikeBubble)))
				{
					nextAction = GameActionType.WaitForStart;
				}

				UserData.CurrentWave++;
				if (nextAction == GameActionType.WaitForSelection)
				{
					UpdateSalesmanAction(NpcActionType.Come);
				}
				UpdateGameAction(nextAction);
			}

			// Slot n of the unlock order opens with wave n + 3, all of them once map 1 is
			// finished.
			var mapCompleted = GetUserMap(1) != null && GetUserMap(1).CompleteCount > 0;
			foreach (var userTowerSlot in UserTowerSlotList.Where(x => !x.Unlocked && x.TowerSlot != null && (mapCompleted || x.TowerSlot.UnlockOrder + 3 <= UserData.CurrentWave)))
			{
				userTowerSlot.Unlocked = true;
				UserTowerSlotDao.Save(userTowerSlot);
			}
			// The skills of the wave reached unlock with it, as the unlock overlay has shown.
			foreach (var userPlayerSkill in UserPlayerSkillList)
			{
				UpdatePlayerSkillLocked(userPlayerSkill);
			}
			UserDataDao.Save(UserData);
			CommitUnitOfWork();
			CommitDatabase();
		}

		/// <summary>
		/// Writes the result of a finished master challenge as "wave_loot_bonus" like LoseWave
		/// does (the cleared waves' WaveReward, the master coins left), with the cleared waves as
		/// the bonus for clearing them all, and pays the total in master coins.
		/// </summary>
		void SettleMasterChallengeResult(int completedWaves)
		{
			var waveReward = GetMasterWaveReward(completedWaves);
			var loot = UserData.TempMasterCoinForWave;
			UserData.MasterChallengeResult = string.Format("{0}_{1}_{2}", waveReward, loot, completedWaves);
			UserData.TempMasterCoinForWave = 0;
			UserData.UserMasterCoin += waveReward + loot + completedWaves;
		}

		long GetMasterWaveReward(int clearedWaves)
		{
			return Enumerable.Range(1, clearedWaves).Select(x => GetWavePowerups(UserData.CurrentMapId, x)).Where(x => x != null).Sum(x => (long)x.WaveReward);
		}

		public long GetClearWaveEarnOrb()
		{
			var waveConfig = GetWaveConfig(UserData.CurrentWave, UserData.CurrentMapId);
			var userWave = GetUserWave(UserData.CurrentMapId, UserData.CurrentWave);
			if (waveConfig == null || userWave == null || userWave.CompleteCount > 0)
			{
				return 0;
			}
			return waveConfig.FirstClearEarnOrb;
		}

		/// <summary>
		/// Starts a map from wave 1. Energy maps take one energy; a MasterChallenge starts with
		/// an empty field and waits for its first power-up when it has one.
		/// </summary>
		public void SelectMap(int mapId)
		{
			var map = GetMap(mapId);
			if (map == null)
			{
				return;
			}
			if (map.NeedEnergy)
			{
				UseEnergy();
			}

			UserData.CurrentMapId = mapId;
			UserData.CurrentWave = 1;
			UserData.RetryCount = 0;
			UserData.TotalDamage = 0;
			UserData.AssignTempTotalDamage();
			UserData.TempMasterCoinForWave = 0;
			UserData.TempEvoGemLootForWave = 0;
			UserData.MasterChallengeResult = string.Empty;

			var userMap = GetUserMap(mapId);
			userMap.Played = true;
			UserMapDao.Save(userMap);

			foreach (var userTower in UserTowerDict.Values)
			{
				userTower.CanSelect = true;
				userTower.MasterLevel = 1;
				userTower.SetInMasterMode(map.MapType == MapType.MasterChallenge);
				UpdateTowerMasterUpgradeInfo(userTower, 1);
			}

			if (map.MapType == MapType.MasterChallenge)
			{
				RemoveAllTower();
				if (GetWavePowerups(mapId, 1) != null)
				{
					UpdateSalesmanAction(NpcActionType.Come);
					UpdateGameAction(GameActionType.WaitForSelection);
				}
				else
				{
					UpdateGameAction(GameActionType.TowerSetup);
				}
			}
			else
			{
				UpdateGameAction(GameActionType.TowerSetup);
			}
			UserDataDao.Save(UserData);
			CommitUnitOfWork();
			CommitDatabase();
		}

		/// <summary>
		/// Reports the best wave record over all maps.
		/// </summary>
		public void SubmitLeaderboardScore()
		{
			SC.Resolve<SocialService>().ReportLeaderBoardScore(LeaderboardId, UserMapList.Select(x => x.WaveRecord).DefaultIfEmpty(0).Max());
		}
		#endregion

		#region Map
		[Preload]
		public List<Map> MapList
		{
			get
			{
				if (_MapList == null)
				{
					_MapList = MapDao.GetAll().ToList();
				}
				return _MapList;
			}
		}

		public Map GetMap(int mapId)
		{
			return MapList.FirstOrDefault(x => x.MapId == mapId);
		}

		/// <summary>
		/// A Map unlock needs its unlock map finished once; a TowerCount unlock needs enough owned
		/// towers to fill every tower slot.
		/// </summary>
		public List<Map> GetUnlockedMapList()
		{
			return MapList.Where(x =>
			{
				switch (x.UnlockType)
				{
					case MapUnlockType.Map:
						var userMap = GetUserMap(x.UnlockMapId);
						return userMap != null && userMap.CompleteCount > 0;
					case MapUnlockType.TowerCount:
						return GetOwnedTowerCount() >= TowerSlotList.Count;
					default:
						return true;
				}
			}).OrderBy(x => x.Order).ToList();
		}

		public List<int> AllMapGroupId
		{
			get
			{
				return MapList.Select(x => x.MapGroupId).Distinct().ToList();
			}
		}

		[Preload]
		public List<UserMap> UserMapList
		{
			get
			{
				if (_UserMapList == null)
				{
					_UserMapList = UserMapDao.GetAll().ToList();
					foreach (var userMap in _UserMapList)
					{
						userMap.Map = GetMap(userMap.MapId);
					}
				}
				return _UserMapList;
			}
		}

		public UserMap GetUserMap(int mapId)
		{
			return UserMapList.FirstOrDefault(x => x.MapId == mapId);
		}

		public void InitUserMap()
		{
			foreach (var map in MapList)
			{
				if (GetUserMap(map.MapId) == null)
				{
					var userMap = new UserMap() { MapId = map.MapId, WaveRecord = 0, CompleteCount = 0, Rewarded = false, Played = false };
					UserMapDao.Create(userMap);
					UserMapList.Add(userMap);
					userMap.Map = map;
				}
			}
		}

		/// <summary>
		/// The record is the highest wave reached. It is raised only here and on finishing a map,
		/// so the lose panels can tell a new record by CurrentWave &gt; WaveRecord.
		/// </summary>
		public void CheckUpdateWaveRecord()
		{
			var userMap = GetUserMap(UserData.CurrentMapId);
			if (userMap.WaveRecord < UserData.CurrentWave)
			{
				userMap.WaveRecord = UserData.CurrentWave;
				UserMapDao.Save(userMap);
			}
		}

		public MapGroup GetMapGroup(int groupId)
		{
			MapGroup mapGroup = null;
			foreach (var map in MapList.Where(x => x.MapGroupId == groupId))
			{
				if (mapGroup == null)
				{
					mapGroup = new MapGroup(groupId, map.MapType);
				}
				mapGroup.AssignMapId(map.MapId, map.MapLevel);
			}
			return mapGroup;
		}

		/// <summary>
		/// Power stones show once map 1 is finished or the player holds some.
		/// </summary>
		public bool CanPowerStoneShow()
		{
			var userMap = GetUserMap(1);
			return (userMap != null && userMap.CompleteCount > 0) || UserData.UserPowerStone > 0;
		}

		[Preload]
		public List<RankConfig> RankConfigList
		{
			get
			{
				if (_RankConfigList == null)
				{
					_RankConfigList = RankConfigDao.GetAll().ToList();
				}
				return _RankConfigList;
			}
		}

		/// <summary>
		/// The row of that mode with the highest ScoreMin the damage reaches.
		/// </summary>
		RankConfig GetRankConfig(string mapLevel, long damage)
		{
			return RankConfigList.Where(x => x.Mode == mapLevel && x.ScoreMin <= damage).OrderByDescending(x => x.ScoreMin).FirstOrDefault();
		}

		public string GetRank(string mapLevel, long damage)
		{
			var rankConfig = GetRankConfig(mapLevel, damage);
			return rankConfig != null ? rankConfig.Ranking : string.Empty;
		}

		public long GetRankReward(string mapLevel, long damage)
		{
			var rankConfig = GetRankConfig(mapLevel, damage);
			return rankConfig != null ? rankConfig.RewardPowerStone : 0;
		}
		#endregion

		#region ZMastery
		public string CurrentMapType
		{
			get
			{
				var map = GetMap(UserData.CurrentMapId);
				return map != null ? map.MapType : null;
			}
		}

		public void SetSelectedMasterChallengeUserTower(UserTowerGroup utg)
		{
			_selectedMasterChallengeUserTower = utg;
		}

		public UserTowerGroup SelectedMasterChallengeUserTower
		{
			get
			{
				return _selectedMasterChallengeUserTower;
			}
		}

		public void StartMasterWaveWithSelection()
		{
			UpdateGameAction(GameActionType.WaveActive);
		}
		#endregion

		#region Obstacle
		[Preload]
		public List<Obstacle> ObstacleList
		{
			get
			{
				if (_ObstacleList == null)
				{
					_ObstacleList = ObstacleDao.GetAll().ToList();
				}
				return _ObstacleList;
			}
		}

		public Obstacle GetObstacle(int slot)
		{
			return ObstacleList.FirstOrDefault(x => x.Slot == slot);
		}
		#endregion

		#region UserObstacle
		[Preload]
		public List<UserObstacle> UserObstacleList
		{
			get
			{
				if (_UserObstacleList == null)
				{
					_UserObstacleList = UserObstacleDao.GetAll().ToList();
					foreach (var userObstacle in _UserObstacleList)
					{
						userObstacle.Obstacle = GetObstacle(userObstacle.Slot);
					}
				}
				return _UserObstacleList;
			}
		}

		public UserObstacle GetUserObstacle(int slot)
		{
			return UserObstacleList.FirstOrDefault(x => x.Slot == slot);
		}

		/// <summary>
		/// New obstacles start broken (health 0); the first tutorial restores them.
		/// </summary>
		public void InitUserObstacle()
		{
			foreach (var obstacle in ObstacleList)
			{
				if (GetUserObstacle(obstacle.Slot) == null)
				{
					var userObstacle = new UserObstacle() { Slot = obstacle.Slot, Health = 0 };
					UserObstacleDao.Create(userObstacle);
					UserObstacleList.Add(userObstacle);
					userObstacle.Obstacle = obstacle;
				}
			}
		}

		public void SetUserObstacleHealth(UserObstacle userObstacle, int health)
		{
			userObstacle.Health = health;
			UserObstacleDao.Save(userObstacle);
		}

		/// <summary>
		/// A destroyed obstacle keeps its row at health 0, so it can be restored.
		/// </summary>
		public void RemoveUserObstacle(UserObstacle userObstacle)
		{
			SetUserObstacleHealth(userObstacle, 0);
		}
		#endregion

		#region Bonus
		public float UserBonusDamage
		{
			get
			{
				return 1 + GetUserBonusAmount("Damage");
			}
		}

		/// <summary>
		/// The coin multiplier of the active bonuses; the bonus methods refresh it.
		/// </summary>
		public float UserBonusEarnCoin
		{
			get
			{
				return _userBonusEarnCoin;
			}
			set
			{
				_userBonusEarnCoin = value;
			}
		}

		[Preload]
		public List<Bonus> BonusList
		{
			get
			{
				if (_BonusList == null)
				{
					_BonusList = BonusDao.GetAll().ToList();
				}
				return _BonusList;
			}
		}

		[Preload]
		public List<UserBonus> UserBonusList
		{
			get
			{
				if (_UserBonusList == null)
				{
					_UserBonusList = UserBonusDao.GetAll().ToList();
				}
				return _UserBonusList;
			}
		}

		public UserBonus GetUserBonus(string bonusType)
		{
			return UserBonusList.FirstOrDefault(x => x.BonusType == bonusType);
		}

		public float GetUserBonusAmount(string bonusType)
		{
			return UserBonusList.Where(x => x.BonusType == bonusType).Sum(x => x.Amount);
		}

		/// <summary>
		/// Drops the bonuses that ran out of both waves and time.
		/// </summary>
		public void InitUserBonus()
		{
			foreach (var userBonus in UserBonusList.Where(x => x.RemainWave <= 0 && x.RemainTime <= 0).ToList())
			{
				RemoveUserBonus(userBonus);
			}
			UserBonusEarnCoin = 1 + GetUserBonusAmount("Coin");
		}

		/// <summary>
		/// A bonus of a type already running is refreshed rather than stacked; it adds BaseAmount
		/// to the multiplier (the reward shows "x(BaseAmount+1)").
		/// </summary>
		public void AddUserBonus(Bonus bonus)
		{
			var userBonus = GetUserBonus(bonus.BonusType);
			if (userBonus == null)
			{
				userBonus = new UserBonus() { BonusType = bonus.BonusType };
				UserBonusDao.Create(userBonus);
				UserBonusList.Add(userBonus);
			}
			userBonus.Amount = bonus.BaseAmount;
			userBonus.RemainWave = bonus.WaveCount;
			userBonus.RemainTime = bonus.Duration;
			userBonus.LastUpdateTime = _currentGameTime;
			UserBonusDao.Save(userBonus);
			UserBonusEarnCoin = 1 + GetUserBonusAmount("Coin");
			CommitUnitOfWork();
			CommitDatabase();
		}

		public void RemoveUserBonus(UserBonus userBonus)
		{
			UserBonusList.Remove(userBonus);
			UserBonusDao.Remove(userBonus);
			UserBonusEarnCoin = 1 + GetUserBonusAmount("Coin");
		}

		#endregion

		#region UserBonusman
		/// <summary>
		/// Not saved: each session starts with the bonusman away (Cooldown).
		/// </summary>
		public UserBonusman UserBonusman
		{
			get
			{
				if (_userBonusman == null)
				{
					_userBonusman = new UserBonusman() { ActionType = NpcActionType.Cooldown };
				}
				return _userBonusman;
			}
		}

		/// <summary>
		/// Come picks the bonus on offer; leaving with noAds hands it over as if the ad had been
		/// watched; Cooldown schedules the next visit and, with leaveAndWaveActive, starts the
		/// wave that waited for the visit. Returns false when the state does not change.
		/// </summary>
		public bool UpdateBonusmanAction(string actionType, bool noAds = false, bool leaveAndWaveActive = true)
		{
			if (UserBonusman.ActionType == actionType)
			{
				return false;
			}
			var visiting = UserBonusman.ActionType != NpcActionType.Cooldown;
			switch (actionType)
			{
				case NpcActionType.Come:
					var bonus = BonusList.Where(x => !x.EventOnly).ToList().PickByWeight(x => x.Weight);
					UserBonusman.Bonus = bonus;
					UserBonusman.Amount = bonus != null ? bonus.BaseAmount : 0;
					UserBonusman.AdsWatched = false;
					break;
				case NpcActionType.Leave:
					if (noAds)
					{
						UserBonusman.AdsWatched = true;
					}
					break;
				case NpcActionType.Cooldown:
					UserData.NextBonusmanWave = UserData.CurrentWave + BonusmanWaveInterval;
					UserDataDao.Save(UserData);
					break;
			}
			UserBonusman.ActionType = actionType;

			if (actionType == NpcActionType.Cooldown && visiting && leaveAndWaveActive && UserData.ActionType == GameActionType.WaitForNpc)
			{
				UpdateGameAction(GameActionType.WaveActive);
			}
			return true;
		}

		public void RejectUserBonusman()
		{
			UpdateBonusmanAction(NpcActionType.LeaveSadly);
		}

		/// <summary>
		/// Watching the ad raises the offer by the bonus Factor before the bonusman leaves.
		/// </summary>
		public void WatchAdsUserBonusman()
		{
			if (UserBonusman.Bonus != null)
			{
				UserBonusman.Amount = (long)(UserBonusman.Bonus.BaseAmount * Math.Max(1, UserBonusman.Bonus.Factor));
			}
			UserBonusman.AdsWatched = true;
			UpdateBonusmanAction(NpcActionType.Leave);
		}
		#endregion

		#region UserSalesman
		/// <summary>
		/// Not saved: each session starts with the salesman away (Cooldown).
		/// </summary>
		public UserSalesman UserSalesman
		{
			get
			{
				if (_userSalesman == null)
				{
					_userSalesman = new UserSalesman() { ActionType = NpcActionType.Cooldown };
				}
				return _userSalesman;
			}
		}

		[Preload]
		public List<SalesmanOffer> SalesmanOfferList
		{
			get
			{
				if (_SalesmanOfferList == null)
				{
					_SalesmanOfferList = SalesmanOfferDao.GetAll().ToList();
				}
				return _SalesmanOfferList;
			}
		}

		/// <summary>
		/// On Come the salesman brings a weighted offer: a coin cost in [MinCoinCost,
		/// MaxCoinCost] for cost / CoinConversionRate of the offer's currency; an event-only offer
		/// (the event's stones) only while an event runs, tagged with its id. He brings none
		/// (the seller bundle) on the seller-bundle wave and on a MasterChallenge map (the wave
		/// power-ups). Cooldown after a visit starts the wave that waited for him.
		/// </summary>
		public bool UpdateSalesmanAction(string actionType)
		{
			if (UserSalesman.ActionType == actionType)
			{
				return false;
			}
			if (actionType == NpcActionType.Come)
			{
				UserSalesman.SalesmanOffer = null;
				if (!IsShowSellerBundle() && CurrentMapType != MapType.MasterChallenge)
				{
					var serverEventService = SC.Resolve<ServerEventService>();
					var eventRuns = serverEventService.EventOn && !serverEventService.IsEventWaitingStart();
					var offer = SalesmanOfferList.Where(x => !x.EventOnly || eventRuns).ToList().PickByWeight(x => x.Weight);
					if (offer != null)
					{
						offer.EventId = offer.EventOnly ? serverEventService.EventId : 0;
						UserSalesman.SalesmanOffer = offer;
						UserSalesman.CostAmount = UnityEngine.Random.Range((int)offer.MinCoinCost, (int)offer.MaxCoinCost + 1);
						UserSalesman.ReceiveAmount = Math.Max(1, UserSalesman.CostAmount / Math.Max(1, offer.CoinConversionRate));
					}
				}
			}
			var visiting = UserSalesman.ActionType != NpcActionType.Cooldown;
			UserSalesman.ActionType = actionType;

			if (actionType == NpcActionType.Cooldown && visiting && UserData.ActionType == GameActionType.WaitForNpc)
			{
				UpdateGameAction(GameActionType.WaveActive);
			}
			return true;
		}
		#endregion

		#region Language
		public string CurrentLanguage
		{
			get
			{
				return _currentLanguage;
			}
		}

		/// <summary>
		/// The saved choice, else the device language as the loading screen reads it.
		/// </summary>
		public void InitLanguage()
		{
			if (PlayerPrefs.HasKey("language"))
			{
				_currentLanguage = PlayerPrefs.GetString("language");
				return;
			}
			switch (Application.systemLanguage)
			{
				case SystemLanguage.ChineseTraditional:
					_currentLanguage = "zhTW";
					break;
				case SystemLanguage.ChineseSimplified:
					_currentLanguage = "zhCN";
					break;
				case SystemLanguage.French:
					_currentLanguage = "FR";
					break;
				case SystemLanguage.Portuguese:
					_currentLanguage = "PTBR";
					break;
				case SystemLanguage.Japanese:
					_currentLanguage = "JP";
					break;
				case SystemLanguage.Korean:
					_currentLanguage = "KR";
					break;
				default:
					_currentLanguage = "EN";
					break;
			}
		}

		public void SetLanguage(string language)
		{
			_currentLanguage = language;
			PlayerPrefs.SetString("language", language);
		}

		/// <summary>
		/// The text of a row in the current language; an empty or missing column falls back to
		/// English.
		/// </summary>
		string GetLanguageText(object textRow)
		{
			if (textRow == null)
			{
				return null;
			}
			string text = null;
			string column;
			if (_languageColumnDictionary.TryGetValue(CurrentLanguage ?? "EN", out column))
			{
				var property = textRow.GetType().GetProperty(column);
				text = property != null ? property.GetValue(textRow) as string : null;
			}
			if (string.IsNullOrEmpty(text))
			{
				text = textRow.GetType().GetProperty("TextEN").GetValue(textRow) as string;
			}
			return text;
		}

		[Preload]
		public List<TowerText> TowerTextList
		{
			get
			{
				if (_TowerTextList == null)
				{
					_TowerTextList = TowerTextDao.GetAll().ToList();
				}
				return _TowerTextList;
			}
		}

		[Preload]
		public List<EnemyText> EnemyTextList
		{
			get
			{
				if (_EnemyTextList == null)
				{
					_EnemyTextList = EnemyTextDao.GetAll().ToList();
				}
				return _EnemyTextList;
			}
		}

		[Preload]
		public Dictionary<string, UIText> UITextDict
		{
			get
			{
				if (_UITextDict == null)
				{
					_UITextDict = new Dictionary<string, UIText>();
					foreach (var uiText in UITextDao.GetAll())
					{
						_UITextDict[uiText.UITextName] = uiText;
					}
				}
				return _UITextDict;
			}
		}

		[Preload]
		public List<OtherText> OtherTextList
		{
			get
			{
				if (_OtherTextList == null)
				{
					_OtherTextList = OtherTextDao.GetAll().ToList();
				}
				return _OtherTextList;
			}
		}

		public string GetTowerText(string towerTextType, int towerId)
		{
			return GetLanguageText(TowerTextList.FirstOrDefault(x => x.TowerTextType == towerTextType && x.TowerId == towerId)) ?? string.Empty;
		}

		public string GetEnemyText(string enemyTextType, int enemyId = 0)
		{
			return GetLanguageText(EnemyTextList.FirstOrDefault(x => x.EnemyTextType == enemyTextType && x.EnemyId == enemyId)) ?? string.Empty;
		}

		/// <summary>
		/// Every localized Text is looked up by its object name, so a name with no row gives the
		/// name itself.
		/// </summary>
		public string GetUIText(string uiTextName)
		{
			UIText uiText;
			if (uiTextName != null && UITextDict.TryGetValue(uiTextName, out uiText))
			{
				return GetLanguageText(uiText) ?? uiTextName;
			}
			return uiTextName;
		}

		public string GetOtherText(string otherTextType, int referenceId)
		{
			return GetLanguageText(OtherTextList.FirstOrDefault(x => x.OtherTextType == otherTextType && x.ReferenceId == referenceId)) ?? string.Empty;
		}

		public string GetRandomScheduleNotification()
		{
			if (_ScheduleNotificationList == null)
			{
				_ScheduleNotificationList = ScheduleNotificationDao.GetAll().ToList();
			}
			if (_ScheduleNotificationList.Count == 0)
			{
				return string.Empty;
			}
			return GetLanguageText(_ScheduleNotificationList[UnityEngine.Random.Range(0, _ScheduleNotificationList.Count)]);
		}
		#endregion

		#region PixelEvent
		[Preload]
		public List<Business.Event> EventList
		{
			get
			{
				if (_EventList == null)
				{
					_EventList = EventDao.GetAll().ToList();
				}
				return _EventList;
			}
		}

		[Preload]
		public List<UserEvent> UserEventList
		{
			get
			{
				if (_UserEventList == null)
				{
					_UserEventList = UserEventDao.GetAll().ToList();
					foreach (var userEvent in _UserEventList)
					{
						userEvent.Event = EventList.FirstOrDefault(x => x.EventId == userEvent.EventId);
					}
				}
				return _UserEventList;
			}
		}

		/// <summary>
		/// The row of a known event, created on first use; null for an unknown event.
		/// </summary>
		public UserEvent GetUserEvent(int eventId)
		{
			var userEvent = UserEventList.FirstOrDefault(x => x.EventId == eventId);
			if (userEvent == null)
			{
				var gameEvent = EventList.FirstOrDefault(x => x.EventId == eventId);
				if (gameEvent != null)
				{
					userEvent = new UserEvent() { EventId = eventId };
					UserEventDao.Create(userEvent);
					UserEventList.Add(userEvent);
					userEvent.Event = gameEvent;
				}
			}
			return userEvent;
		}
		#endregion

		#region UltraEvent
		[Preload]
		public List<UltraEnemyRate> UltraEnemyRateList
		{
			get
			{
				if (_UltraEnemyRateList == null)
				{
					_UltraEnemyRateList = UltraEnemyRateDao.GetAll().ToList();
				}
				return _UltraEnemyRateList;
			}
		}

		public UltraEnemyRate GetUltraEnemyRate(int rateType, int mapId)
		{
			return UltraEnemyRateList.FirstOrDefault(x => x.RateType == rateType && x.MapId == mapId);
		}

		/// <summary>
		/// The first event whose tower can level up and has the stones for it.
		/// </summary>
		public UserEvent GetCanSummonEventTower()
		{
			return UserEventList.FirstOrDefault(x =>
			{
				var userTowerGroup = x.Event != null ? GetUserTowerGroupByTowerId(x.Event.TowerId) : null;
				return userTowerGroup != null && userTowerGroup.HasNextGachaLevel && userTowerGroup.UltraCurrency >= userTowerGroup.NextPieceCount;
			});
		}

		/// <summary>
		/// The stones also go to the event tower's group, whose setter saves them.
		/// </summary>
		public void UpdateUltraStoneAndCaught(UserEvent ue, int stone, int caught)
		{
			ue.UltraStoneEarn += stone;
			ue.KnomesCaught += caught;
			UserEventDao.Save(ue);
			var userTowerGroup = ue.Event != null ? GetUserTowerGroupByTowerId(ue.Event.TowerId) : null;
			if (userTowerGroup != null)
			{
				userTowerGroup.UltraCurrency += stone;
			}
		}

		public void UpdateUltraStoneAndCaught(int eventId, int stone, int caught)
		{
			var userEvent = GetUserEvent(eventId);
			if (userEvent != null)
			{
				UpdateUltraStoneAndCaught(userEvent, stone, caught);
			}
		}
		#endregion

		#region UserFriendInvite
		public List<FriendInvite> FriendInviteList
		{
			get
			{
				if (_FriendInviteList == null)
				{
					_FriendInviteList = FriendInviteDao.GetAll().ToList();
				}
				return _FriendInviteList;
			}
		}

		[Preload]
		public List<UserFriendInvite> UserFriendInviteList
		{
			get
			{
				if (_UserFriendInviteList == null)
				{
					_UserFriendInviteList = UserFriendInviteDao.GetAll().ToList();
					foreach (var userFriendInvite in _UserFriendInviteList)
					{
						userFriendInvite.FriendInvite = FriendInviteList.FirstOrDefault(x => x.InviteAmount == userFriendInvite.InviteAmount);
					}
				}
				return _UserFriendInviteList;
			}
		}

		/// <summary>
		/// Every tier has a row, created unclaimed (state 0, not invited) on first use; tiers
		/// without a reward keep FriendInvite null.
		/// </summary>
		public UserFriendInvite GetUserFriendInvite(int inviteAmount)
		{
			var userFriendInvite = UserFriendInviteList.FirstOrDefault(x => x.InviteAmount == inviteAmount);
			if (userFriendInvite == null)
			{
				userFriendInvite = new UserFriendInvite() { InviteAmount = inviteAmount, State = 0 };
				UserFriendInviteDao.Create(userFriendInvite);
				UserFriendInviteList.Add(userFriendInvite);
				userFriendInvite.FriendInvite = FriendInviteList.FirstOrDefault(x => x.InviteAmount == inviteAmount);
			}
			return userFriendInvite;
		}

		public void ChangeInviteToClaimState(UserFriendInvite ufi)
		{
			ufi.State = 2;
			UserFriendInviteDao.Save(ufi);
			CommitUnitOfWork();
			CommitDatabase();
		}

		public bool IsFinishInvite()
		{
			return FriendInviteList.All(x => GetUserFriendInvite(x.InviteAmount).State == 2);
		}
		#endregion
	}
}
