using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Melsatra;
using Melsatra.Data;
using MTD.Business;
using MTD.Models;

namespace MTD.Services
{
	public partial class UserService : IUserService
	{
		List<PlayerSkillUpgrade> _PlayerSkillUpgradeList;
		Dictionary<int, long> _finalAttackDamageDictionary;
		Dictionary<int, long> _iceFinalAttackDamageDictionary;
		List<UserPlayerSkill> _UserPlayerSkillList;
		readonly object _playerSkillLock = new object();
		List<StoreProduct> _StoreProductList;
		List<StoreProductBundle> _StoreProductBundleList;
		List<UserStoreProductBundle> _UserStoreProductBundleList;
		UserStoreProductBundle _activeUserStoreProductBundle;
		List<TowerSlot> _TowerSlotList;
		List<UserTowerSlot> _UserTowerSlotList;
		Dictionary<int, Tower> _TowerDict;
		Dictionary<int, TowerGroup> _towerGroupDictionary;
		List<TowerUpgrade> _TowerUpgradeList;
		Dictionary<int, TowerSkill> _TowerSkillDict;
		List<TowerGachaLevel> _TowerGachaLevelList;
		Dictionary<string, int> _growthTypeMaxLevelDictinoary;
		Dictionary<string, UserTutorial> _UserTutorialDict;
		readonly object _tutorialLock = new object();
		bool _finishUpgradeSkillTutorial;
		readonly object gameProgressLock = new object();
		float _currentGameTime;
		List<WaveConfig> _WaveConfigList;
		Dictionary<int, Dictionary<int, WavePowerups>> _wavePowerupsDictionary;
		List<RetryConfig> _RetryConfigList;

		UserData _UserData;
		UserStats _UserStats;
		InitialConfig _InitialConfig;
		TapjoyService _TapjoyService;
		Dictionary<string, float> _generalConfigDictionary;
		List<Achievement> _AchievementList;
		List<UserAchievement> _UserAchievementList;
		List<PlayerSkill> _PlayerSkillList;
		ObservableDictionary<int, UserTower> _UserTowerDict;
		Dictionary<int, UserTowerGroup> _userTowerGroupDictionary;
		List<TowerGachaSequence> _TowerGachaSequenceList;

		#region PreloadHandle
		/// <summary>
		/// Saves since the last commit are held in one transaction (see CommitDatabase); this ends
		/// it, so they land together. Before the first CommitDatabase every save lands at once.
		/// </summary>
		public void CommitUnitOfWork()
		{
			var connection = IDataAccessObjectExtensionMethods.Connection;
			if (connection != null && connection.IsInTransaction)
			{
				connection.Commit();
			}
		}

		/// <summary>
		/// Opens the next unit of work, so later saves wait for the next commit and a crash loses
		/// only what was not committed.
		/// </summary>
		public void CommitDatabase()
		{
			var connection = IDataAccessObjectExtensionMethods.Connection;
			if (connection != null && !connection.IsInTransaction)
			{
				connection.BeginTransaction();
			}
		}

		/// <summary>
		/// Commits, then drops every cached row and table so the next read loads them again from
		/// the connection (after a restore or reset has replaced the database). The locks and
		/// plain values stay.
		/// </summary>
		public void ResetConnection()
		{
			CommitUnitOfWork();
			foreach (var field in typeof(UserService).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
			{
				if (field.FieldType.IsClass && field.FieldType != typeof(object) && field.FieldType != typeof(string) && !field.IsInitOnly)
				{
					field.SetValue(this, null);
				}
			}
		}

		/// <summary>
		/// Reads every [Preload] property once, a frame apart. The getters are lazy and load what
		/// they depend on themselves, so the order does not matter.
		/// </summary>
		public IEnumerator PreloadAsync()
		{
			foreach (var property in GetType().GetProperties())
			{
				if (property.GetCustomAttributes(typeof(PreloadAttribute), true).Length > 0)
				{
					property.GetValue(this);
					yield return null;
				}
			}
		}

		/// <summary>
		/// The service side of MTDSQLiteDatabaseService.Upgrade. Before 1.13 the upgrade refills
		/// energy to the maximum, so the refill timer stops. No version needs a currency refund.
		/// </summary>
		public void AppUpdateHandle(IList<int> previousVersion, ref long refundCoin, ref long refundGem)
		{
			refundCoin = 0;
			refundGem = 0;
			if (previousVersion.Count == 3 && previousVersion[0] == 1 && previousVersion[1] < 13)
			{
				UserData.EnergyRemainTime = 0;
				UserDataDao.Save(UserData);
			}
			CommitUnitOfWork();
			CommitDatabase();
		}
		#endregion

		#region Action
		public UserStats UserStats
		{
			get
			{
				if (_UserStats == null)
				{
					_UserStats = UserStatsDao.GetAll().FirstOrDefault();
				}
				return _UserStats;
			}
		}

		public void MarkUsedCheat()
		{
			UserStats.UsedCheat = true;
			UserStatsDao.Save(UserStats);
		}

		public void EnableGameSpeed()
		{
			UserStats.EnabledGameSpeed = true;
			UserStatsDao.Save(UserStats);
		}

		public void UpdateEnemyKillCount(int count)
		{
			UserStats.EnemyKillCount += count;
			UserStatsDao.Save(UserStats);
		}

		TapjoyService TapjoyService
		{
			get
			{
				if (_TapjoyService == null)
				{
					_TapjoyService = SC.Resolve<TapjoyService>();
				}
				return _TapjoyService;
			}
		}

		/// <summary>
		/// The summon events are named after the UserStats counters they count ("OrbGachaCount_"
		/// and so on): the counter advances by value here and the event carries the new count.
		/// Nothing is sent once a cheat was used.
		/// </summary>
		public void TapjoyTrackEvent(string tapjoyEvent, int value = 1, int value2 = 0, string type = "")
		{
			switch (tapjoyEvent)
			{
				case "OrbGachaCount_":
					value = UserStats.OrbGachaCount += value;
					break;
				case "OrbGachaRareCount_":
					value = UserStats.OrbGachaRareCount += value;
					break;
				case "GemGachaEpicCount_":
					value = UserStats.GemGachaEpicCount += value;
					break;
			}
			UserStatsDao.Save(UserStats);

			if (UserStats.UsedCheat)
			{
				return;
			}
			if (string.IsNullOrEmpty(type))
			{
				TapjoyService.TrackEvent(tapjoyEvent, value, value2);
			}
			else
			{
				TapjoyService.TrackEventDetail(type, tapjoyEvent, value2.ToString(), value);
			}
		}

		/// <summary>
		/// Logs a bundle as bought or, when its countdown ran out, as expired.
		/// </summary>
		public void LogBundle(int storeProductId)
		{
			var userStoreProductBundle = GetUserStoreProductBundle(storeProductId);
			bool purchased = userStoreProductBundle == null || userStoreProductBundle.Purchased;
			TapjoyService.TrackEventDetail("Bundle", "Bundle_" + storeProductId, purchased ? "Purchased" : "Expired");
		}

		public void EnableSellerBundleShow()
		{
			UserStats.SellerBundleShow = true;
			UserStatsDao.Save(UserStats);
		}
		#endregion

		#region User
		/// <summary>
		/// The single user_data row; null until InitUserData has made it. The views hold on to
		/// this object, so it is loaded once.
		/// </summary>
		public UserData UserData
		{
			get
			{
				if (_UserData == null)
				{
					_UserData = UserDataDao.GetAll().FirstOrDefault();
				}
				return _UserData;
			}
		}

		InitialConfig InitialConfig
		{
			get
			{
				if (_InitialConfig == null)
				{
					_InitialConfig = InitialConfigDao.GetAll().First();
				}
				return _InitialConfig;
			}
		}

		public bool CheckFirstLaunch()
		{
			return UserData == null;
		}

		/// <summary>
		/// Makes the user_data and user_stats rows on the first launch; later launches keep them.
		/// </summary>
		public void InitUserData()
		{
			if (UserData == null)
			{
				var userData = new UserData()
				{
					CurrentMapId = 1,
					CurrentWave = 1,
					UserCoin = InitialConfig.InitialCoin,
					UserGem = InitialConfig.InitialGem,
					UserOrb = InitialConfig.InitialOrb,
					ActionType = "WaitForStart",
					UserEnergy = (int)GetGeneralConfig("MaximumEnergyCount"),
					LaunchTime = DateTime.Now,
					SignOutTime = DateTime.Now,
					Inited = true
				};
				UserDataDao.Create(userData);
				_UserData = userData;
			}
			if (UserStats == null)
			{
				var userStats = new UserStats();
				UserStatsDao.Create(userStats);
				_UserStats = userStats;
			}
		}

		public void UpdateSignOutTime()
		{
			UserData.SignOutTime = DateTime.Now;
			UserDataDao.Save(UserData);
			CommitUnitOfWork();
			CommitDatabase();
		}

		/// <summary>
		/// MasterCoin counts the coins of the running challenge too, as the menu shows them.
		/// "Stone" belongs to an event tower and goes through UpdateUltraStoneAndCaught; it and
		/// unknown types are never affordable here.
		/// </summary>
		public bool CanSpendCurrency(string currencyType, long amount)
		{
			switch (currencyType)
			{
				case "Coin":
					return CanSpendCoin(amount);
				case "Gem":
					return CanSpendGem(amount);
				case "Orb":
					return CanSpendOrb(amount);
				case "PowerStone":
					return CanSpendPowerStone(amount);
				case "EvoGem":
					return UserData.UserEvolutionStone >= amount;
				case "MasterCoin":
					return UserData.UserMasterCoin + UserData.TempMasterCoinForWave >= amount;
			}
			return false;
		}

		/// <summary>
		/// Callers check first. MasterCoin is taken from the running challenge's coins before the
		/// banked ones.
		/// </summary>
		public void SpendCurrency(string currencyType, long amount)
		{
			switch (currencyType)
			{
				case "Coin":
					SpendCoin(amount);
					break;
				case "Gem":
					SpendGem(amount);
					break;
				case "Orb":
					SpendOrb(amount);
					break;
				case "PowerStone":
					SpendPowerStone(amount);
					break;
				case "EvoGem":
					UserData.UserEvolutionStone -= amount;
					UserDataDao.Save(UserData);
					break;
				case "MasterCoin":
					long fromTemp = Math.Min(amount, UserData.TempMasterCoinForWave);
					UserData.TempMasterCoinForWave -= fromTemp;
					UserData.UserMasterCoin -= amount - fromTemp;
					UserDataDao.Save(UserData);
					break;
			}
		}

		/// <summary>
		/// An empty type (a summon refund of nothing) or an unknown one credits nothing.
		/// </summary>
		public void EarnCurrency(string currencyType, long amount)
		{
			switch (currencyType)
			{
				case "Coin":
					EarnCoin(amount);
					break;
				case "Gem":
					EarnGem(amount);
					break;
				case "Orb":
					EarnOrb(amount);
					break;
				case "PowerStone":
					EarnPowerStone(amount);
					break;
				case "EvoGem":
					UserData.UserEvolutionStone += amount;
					UserDataDao.Save(UserData);
					break;
				case "MasterCoin":
					UserData.UserMasterCoin += amount;
					UserDataDao.Save(UserData);
					break;
				case "Stone":
					UpdateUltraStoneAndCaught(SC.Resolve<ServerEventService>().EventId, (int)amount, 0);
					break;
			}
		}

		public bool CanSpendCoin(long amount)
		{
			return UserData.UserCoin >= amount;
		}

		public void SpendCoin(long amount)
		{
			UserData.UserCoin -= amount;
			UserDataDao.Save(UserData);
		}

		public void EarnCoin(long amount)
		{
			UserData.UserCoin += amount;
			UserDataDao.Save(UserData);
		}

		public bool CanSpendGem(long amount)
		{
			return UserData.UserGem >= amount;
		}

		public void SpendGem(long amount)
		{
			UserData.UserGem -= amount;
			UserDataDao.Save(UserData);
		}

		public void EarnGem(long amount)
		{
			UserData.UserGem += amount;
			UserDataDao.Save(UserData);
		}

		public bool CanSpendOrb(long amount)
		{
			return UserData.UserOrb >= amount;
		}

		public void SpendOrb(long amount)
		{
			UserData.UserOrb -= amount;
			UserStats.OrbUseCount++;
			UserDataDao.Save(UserData);
			UserStatsDao.Save(UserStats);
		}

		public void EarnOrb(long amount)
		{
			UserData.UserOrb += amount;
			UserStats.OrbEarnCount++;
			UserDataDao.Save(UserData);
			UserStatsDao.Save(UserStats);
		}

		public bool CanSpendPowerStone(long amount)
		{
			return UserData.UserPowerStone >= amount;
		}

		public void SpendPowerStone(long amount)
		{
			UserData.UserPowerStone -= amount;
			UserDataDao.Save(UserData);
		}

		public void EarnPowerStone(long amount)
		{
			UserData.UserPowerStone += amount;
			UserDataDao.Save(UserData);
		}

		/// <summary>
		/// Ends the wave as lost. The wave record is left alone: the lose panels compare the
		/// current wave with it to show a new record, and CheckUpdateWaveRecord raises it. A lost
		/// MasterChallenge is settled as "wave_loot_bonus": the cleared waves' WaveReward and the
		/// coins looted in the lost wave are banked as master coins.
		/// </summary>
		public void LoseWave()
		{
			UserData.ActionType = "WaveLose";
			if (CurrentMapType == "MasterChallenge")
			{
				long waveReward = GetMasterWaveReward(UserData.CurrentWave - 1);
				long loot = UserData.TempMasterCoinForWave;
				UserData.MasterChallengeResult = string.Format("{0}_{1}_{2}", waveReward, loot, 0);
				UserData.TempMasterCoinForWave = 0;
				UserData.UserMasterCoin += waveReward + loot;
			}
			UserDataDao.Save(UserData);
			CommitUnitOfWork();
			CommitDatabase();
		}

		/// <summary>
		/// Goes back to retryWave and into tower setup; the setup confirm starts the wave. With
		/// waveBonus the retry bonus (RetryBonusAmount as damage for RetryBonusWaveCount waves)
		/// comes with it.
		/// </summary>
		public void Retry(int retryWave, bool waveBonus = false)
		{
			UserData.CurrentWave = retryWave;
			UserData.RetryCount++;
			UserData.ActionType = "TowerSetup";
			UserStats.RetryCount++;
			if (waveBonus)
			{
				var userBonus = GetUserBonus("Damage");
				if (userBonus == null)
				{
					userBonus = new UserBonus() { BonusType = "Damage" };
					UserBonusDao.Create(userBonus);
					UserBonusList.Add(userBonus);
				}
				userBonus.Amount = GetGeneralConfig("RetryBonusAmount");
				userBonus.RemainWave = (int)GetGeneralConfig("RetryBonusWaveCount");
				UserBonusDao.Save(userBonus);
			}
			UserDataDao.Save(UserData);
			UserStatsDao.Save(UserStats);
			CommitUnitOfWork();
			CommitDatabase();
		}

		public void RefreshFreeRetryCooldown()
		{
			UserData.FreeRetryRemainTime = (int)GetGeneralConfig("FreeRetryCooldown");
			UserData.LastUpdateTime = _currentGameTime;
			UserDataDao.Save(UserData);
		}

		public void UpdateGameAction(string actionType)
		{
			UserData.ActionType = actionType;
			UserDataDao.Save(UserData);
		}

		public void UpdateFBShare(int count)
		{
			UserStats.ShareFBCount += count;
			UserData.LastFBShare = DateTime.Now;
			UserStatsDao.Save(UserStats);
			UserDataDao.Save(UserData);
		}

		/// <summary>
		/// The share reward is offered once a day.
		/// </summary>
		public bool CanShareFBPost()
		{
			return UserStats.ShareFBCount == 0 || (DateTime.Now - UserData.LastFBShare).TotalDays >= 1;
		}

		public void UpdateFBLogin()
		{
			UserStats.EarnFBLoginGem = true;
			UserStatsDao.Save(UserStats);
		}

		public bool CanShowFBLoginInWhatsnew()
		{
			return !UserStats.EarnFBLoginGem;
		}

		public void IncrementInviteCount()
		{
			UserData.InviteRewardCount++;
			UserDataDao.Save(UserData);
		}

		/// <summary>
		/// Fills energy to the maximum and stops the refill timer. The caller pays for it.
		/// </summary>
		public void RestoreEnergy()
		{
			UserData.UserEnergy = (int)GetGeneralConfig("MaximumEnergyCount");
			UserData.EnergyRemainTime = 0;
			UserDataDao.Save(UserData);
		}

		/// <summary>
		/// Takes one energy and, if the refill timer is idle, starts it; UpdateGameProgress and
		/// ResumeUpdateGameTime then add energy back one refill time apart.
		/// </summary>
		public void UseEnergy()
		{
			UserData.UserEnergy--;
			if (UserData.EnergyRemainTime == 0)
			{
				UserData.EnergyRemainTime = (int)GetGeneralConfig("EnergyRefillTime");
				UserData.EnergyLastUpdateTime = _currentGameTime;
			}
			UserDataDao.Save(UserData);
		}
		#endregion

		#region GeneralConfig
		/// <summary>
		/// A key missing from general_config reads as 0.
		/// </summary>
		public float GetGeneralConfig(string key)
		{
			if (_generalConfigDictionary == null)
			{
				_generalConfigDictionary = new Dictionary<string, float>();
				foreach (var generalConfig in GeneralConfigDao.GetAll())
				{
					_generalConfigDictionary[generalConfig.Key] = generalConfig.Value;
				}
			}
			float value;
			return _generalConfigDictionary.TryGetValue(key, out value) ? value : 0;
		}

		public int GetPowerStoneMaxLevel()
		{
			return (int)GetGeneralConfig("PowerStoneMaxLevel");
		}

		public long GetPowerStoneInitCost()
		{
			return (long)GetGeneralConfig("PowerStoneInitialCost");
		}

		public long GetPowerStoneIncrementCost()
		{
			return (long)GetGeneralConfig("PowerStoneIncrementalCost");
		}

		/// <summary>
		/// A random count in the first wave's range, or in the advanced range after it; both ends
		/// are included.
		/// </summary>
		public int GetRemoveTowerCount(bool firstWave)
		{
			int min = (int)GetGeneralConfig(firstWave ? "RemoveTowerMin" : "RemoveTowerAdvMin");
			int max = (int)GetGeneralConfig(firstWave ? "RemoveTowerMax" : "RemoveTowerAdvMax");
			return UnityEngine.Random.Range(min, max + 1);
		}

		public float GetSlotDamageRatio(string key)
		{
			return GetGeneralConfig(key);
		}
		#endregion

		#region Achievement
		[Preload]
		public List<Achievement> AchievementList
		{
			get
			{
				if (_AchievementList == null)
				{
					_AchievementList = AchievementDao.GetAll().ToList();
				}
				return _AchievementList;
			}
		}

		public Achievement GetAchievement(int achievementId)
		{
			return AchievementList.FirstOrDefault(x => x.AchievementId == achievementId);
		}

		/// <summary>
		/// One row per achievement type pointing at the tier being worked on. A type whose last
		/// tier was collected stores that tier's id negated and links no Achievement, so the
		/// panel hides it and it cannot be collected again.
		/// </summary>
		[Preload]
		public List<UserAchievement> UserAchievementList
		{
			get
			{
				if (_UserAchievementList == null)
				{
					_UserAchievementList = UserAchievementDao.GetAll().ToList();
					foreach (var userAchievement in _UserAchievementList)
					{
						userAchievement.Achievement = GetAchievement(userAchievement.AchievementId);
					}
				}
				return _UserAchievementList;
			}
		}

		public void InitUserAchievement()
		{
			foreach (var achievement in AchievementList.OrderBy(x => x.AchievementId))
			{
				bool exists = UserAchievementList.Any(x => GetAchievement(Math.Abs(x.AchievementId))?.AchievementType == achievement.AchievementType);
				if (!exists)
				{
					var userAchievement = new UserAchievement() { AchievementId = achievement.AchievementId, Amount = 0 };
					UserAchievementDao.Create(userAchievement);
					UserAchievementList.Add(userAchievement);
					userAchievement.Achievement = achievement;
				}
			}
			UpdateHasAchievementReward();
		}

		public void UpdateAchievementAmount(string achievementType, long amount = 1L)
		{
			foreach (var userAchievement in UserAchievementList.Where(x => x.Achievement != null && x.Achievement.AchievementType == achievementType))
			{
				userAchievement.Amount += amount;
				UserAchievementDao.Save(userAchievement);
			}
			UpdateHasAchievementReward();
		}

		public bool CanCollectUserAchievementReward(UserAchievement userAchievement)
		{
			return userAchievement.Achievement != null && userAchievement.Amount >= userAchievement.Achievement.Amount;
		}

		/// <summary>
		/// The view pays the reward; this moves the row on to the next tier of the same type,
		/// keeping the count, so the same tier is never paid twice.
		/// </summary>
		public void CollectUserAchievementReward(UserAchievement userAchievement)
		{
			if (!CanCollectUserAchievementReward(userAchievement))
			{
				return;
			}
			var current = userAchievement.Achievement;
			var next = AchievementList.Where(x => x.AchievementType == current.AchievementType && x.AchievementId > current.AchievementId).OrderBy(x => x.AchievementId).FirstOrDefault();
			userAchievement.AchievementId = next != null ? next.AchievementId : -current.AchievementId;
			userAchievement.Achievement = next;
			UserAchievementDao.Save(userAchievement);
			UpdateHasAchievementReward();
			CommitUnitOfWork();
			CommitDatabase();
		}

		public void UpdateHasAchievementReward()
		{
			UserData.HasAchievementReward = UserAchievementList.Any(CanCollectUserAchievementReward);
		}
		#endregion

		#region PlayerSkill
		[Preload]
		public List<PlayerSkill> PlayerSkillList
		{
			get
			{
				if (_PlayerSkillList == null)
				{
					_PlayerSkillList = PlayerSkillDao.GetAll().ToList();
				}
				return _PlayerSkillList;
			}
		}
		#endregion

		#region UserTower
		[Preload]
		public ObservableDictionary<int, UserTower> UserTowerDict
		{
			get
			{
				if (_UserTowerDict == null)
				{
					_UserTowerDict = new ObservableDictionary<int, UserTower>();
					foreach (var userTower in UserTowerDao.GetAll())
					{
						_UserTowerDict.Add(userTower.TowerId, userTower);
					}
				}
				return _UserTowerDict;
			}
		}

		/// <summary>
		/// Every tower group, owned or not, keyed by TowerGroupId; InitUserTower fills it.
		/// </summary>
		public Dictionary<int, UserTowerGroup> UserTowerGroupDictionary
		{
			get
			{
				if (_userTowerGroupDictionary == null)
				{
					_userTowerGroupDictionary = new Dictionary<int, UserTowerGroup>();
				}
				return _userTowerGroupDictionary;
			}
		}

		/// <summary>
		/// Makes the missing user_tower rows and links every tower to its rows, then builds the
		/// tower groups from the towers' TowerGroup and EvolutionLevel and links each user group
		/// to its stages. Must run before InitUserTowerSlot, which looks the groups up. Running it
		/// again adds nothing.
		/// </summary>
		public void InitUserTower()
		{
			foreach (var tower in TowerDict.Values)
			{
				UserTower userTower = GetUserTower(tower.TowerId);
				if (userTower == null)
				{
					userTower = new UserTower() { TowerId = tower.TowerId, Level = 1 };
					UserTowerDao.Create(userTower);
					UserTowerDict.Add(userTower.TowerId, userTower);
				}
				userTower.Tower = tower;
				userTower.TowerSkill = GetTowerSkill(userTower);
				// A save in a master challenge resumes it at master level 1.
				userTower.MasterLevel = 1;
				userTower.SetInMasterMode(CurrentMapType == MapType.MasterChallenge);
				UpdateTowerUpgradeInfo(userTower, userTower.Level);
				UpdateTowerGachaLevelInfo(userTower, userTower.GachaLevel);

				TowerGroup towerGroup = GetTowerGroup(tower.TowerGroup);
				if (towerGroup == null)
				{
					towerGroup = new TowerGroup(tower.TowerGroup);
					TowerGroupDictionary.Add(tower.TowerGroup, towerGroup);
				}
				if (towerGroup.GetTowerByEvolutionLevel(tower.EvolutionLevel) == null)
				{
					towerGroup.AddTower(tower);
				}
			}

			var savedGroups = UserTowerGroupDao.GetAll().ToDictionary(x => x.TowerGroupId);
			foreach (var towerGroup in TowerGroupDictionary.Values)
			{
				if (UserTowerGroupDictionary.ContainsKey(towerGroup.TowerGroupId))
				{
					continue;
				}
				UserTowerGroup userTowerGroup;
				if (!savedGroups.TryGetValue(towerGroup.TowerGroupId, out userTowerGroup))
				{
					userTowerGroup = new UserTowerGroup() { TowerGroupId = towerGroup.TowerGroupId, EvolutionLevel = 1 };
					UserTowerGroupDao.Create(userTowerGroup);
				}
				userTowerGroup.AddTowerGroup(towerGroup);
				for (int level = 1; level <= towerGroup.MaxEvolutionLevel; level++)
				{
					var tower = towerGroup.GetTowerByEvolutionLevel(level);
					if (tower != null)
					{
						userTowerGroup.AddUserTower(level, GetUserTower(tower.TowerId));
					}
				}
				UserTowerGroupDictionary.Add(towerGroup.TowerGroupId, userTowerGroup);
			}
			_hasEvolutionTowerGroupIdList = null;
		}

		public UserTower GetUserTower(int towerId)
		{
			UserTower userTower;
			return UserTowerDict.TryGetValue(towerId, out userTower) ? userTower : null;
		}

		/// <summary>
		/// Checks and pays itself. Below the top upgrade level the upgrade row's price buys a
		/// level; at the top, power stones buy extra levels up to the power-stone maximum. An
		/// unaffordable upgrade does nothing.
		/// </summary>
		public void UpgradeTower(UserTower userTower)
		{
			var nextTowerUpgrade = userTower.NextTowerUpgrade;
			if (nextTowerUpgrade != null)
			{
				if (!CanSpendCurrency(nextTowerUpgrade.UpgradeCurrencyType, nextTowerUpgrade.UpgradeCurrencyAmount))
				{
					return;
				}
				SpendCurrency(nextTowerUpgrade.UpgradeCurrencyType, nextTowerUpgrade.UpgradeCurrencyAmount);
				UpdateTowerUpgradeInfo(userTower, userTower.Level + 1);
				userTower.Level++;
			}
			else
			{
				long powerStoneCost = GetUpgradePowerStoneCost(userTower);
				if (powerStoneCost <= 0 || userTower.TotalLevel >= GetPowerStoneMaxLevel() || !CanSpendPowerStone(powerStoneCost))
				{
					return;
				}
				SpendPowerStone(powerStoneCost);
				userTower.ExtraLevel++;
			}
			UserTowerDao.Save(userTower);
		}

		/// <summary>
		/// Points the upgrade rows at level and level + 1 (null at the top), and the master rows
		/// at MasterLevel the same way.
		/// </summary>
		public void UpdateTowerUpgradeInfo(UserTower userTower, int level)
		{
			userTower.CurrentTowerUpgrade = GetTowerUpgrade(userTower.Tower.GrowthType, level);
			userTower.NextTowerUpgrade = GetTowerUpgrade(userTower.Tower.GrowthType, level + 1);
			UpdateTowerMasterUpgradeInfo(userTower, Math.Max(userTower.MasterLevel, 1));
		}

		void UpdateTowerMasterUpgradeInfo(UserTower userTower, int masterLevel)
		{
			userTower.CurrentMasterTowerUpgrade = GetTowerUpgrade(userTower.Tower.GrowthType, masterLevel);
			userTower.NextMasterTowerUpgrade = GetTowerUpgrade(userTower.Tower.GrowthType, masterLevel + 1);
		}

		public void UpdateTowerGachaLevelInfo(UserTower userTower, int gachaLevel)
		{
			userTower.CurrentTowerGachaLevel = GetTowerGachaLevel(userTower, gachaLevel);
			userTower.NextTowerGachaLevel = GetTowerGachaLevel(userTower, gachaLevel + 1);
		}

		/// <summary>
		/// True while an unlocked slot is empty and an owned, selectable group is not placed.
		/// </summary>
		public bool CanAssignUserTower()
		{
			if (!UserTowerSlotList.Any(x => x.Unlocked && x.UserTowerGroup == null))
			{
				return false;
			}
			return UserTowerGroupDictionary.Values.Any(x => x.IsOwned && x.CurrentUserTower.CanSelect && !UserTowerSlotList.Any(s => s.UserTowerGroup == x));
		}

		/// <summary>
		/// A group placed elsewhere leaves its old slot first, so a tower stands in one slot.
		/// </summary>
		public void AssignTower(UserTowerGroup userTowerGroup, UserTowerSlot userTowerSlot)
		{
			foreach (var oldSlot in UserTowerSlotList.Where(x => x != userTowerSlot && x.UserTowerGroup == userTowerGroup).ToList())
			{
				RemoveTower(oldSlot);
			}
			userTowerSlot.AssignTowerGroup(userTowerGroup);
			UserTowerSlotDao.Save(userTowerSlot);
		}

		public bool CanUpgradeAssignedTower()
		{
			foreach (var userTowerSlot in UserTowerSlotList)
			{
				if (userTowerSlot.UserTowerGroup == null)
				{
					continue;
				}
				var nextTowerUpgrade = userTowerSlot.UserTowerGroup.CurrentUserTower.NextTowerUpgrade;
				if (nextTowerUpgrade != null && CanSpendCurrency(nextTowerUpgrade.UpgradeCurrencyType, nextTowerUpgrade.UpgradeCurrencyAmount))
				{
					return true;
				}
			}
			return false;
		}

		public void RemoveTower(UserTowerSlot userTowerSlot)
		{
			var userTowerGroup = userTowerSlot.UserTowerGroup;
			if (userTowerGroup != null)
			{
				RemoveFromBuffTowerList(userTowerGroup);
			}
			userTowerSlot.AssignTowerGroup(null);
			UserTowerSlotDao.Save(userTowerSlot);
		}

		public void RemoveAllTower()
		{
			foreach (var userTowerSlot in UserTowerSlotList)
			{
				RemoveTower(userTowerSlot);
			}
		}

		/// <summary>
		/// Base attack, times the gacha bonus for "Attack" towers, the adjacent attack buffs (their
		/// BuffValue is a percentage), the attack skills (tower, gem, master and the tower's
		/// element), the double attack skill and the damage bonus.
		/// </summary>
		public long GetUserTowerAttack(UserTowerSlot userTowerSlot, string element)
		{
			var userTower = userTowerSlot.UserTowerGroup.CurrentUserTower;
			double attack = GetUserTowerBaseAttack(userTower);
			if (userTower.Tower.GachaLevelBonusType == "Attack")
			{
				attack *= GetTowerGachaLevelMultiplier(userTower);
			}
			attack *= 1 + GetTowerBuff(userTowerSlot, "AdjacentAttackBuff");

			float skillBuff = GetUnlockedPlayerSkillAmount(PlayerSkillId.TowerAttackBuff) + GetUnlockedPlayerSkillAmount(PlayerSkillId.GemTowerAttackBuff) + GetUnlockedPlayerSkillAmount(PlayerSkillId.MasterTowerAttackBuff);
			switch (element)
			{
				case "Fire":
					skillBuff += GetUnlockedPlayerSkillAmount(PlayerSkillId.FireDamageBuff);
					break;
				case "Lightning":
					skillBuff += GetUnlockedPlayerSkillAmount(PlayerSkillId.LightningDamageBuff);
					break;
				case "Ice":
					skillBuff += GetUnlockedPlayerSkillAmount(PlayerSkillId.IceDamageBuff);
					break;
			}
			attack *= (1 + skillBuff) * (1 + GetUnlockedPlayerSkillAmount(PlayerSkillId.GemDoubleTowerAttack)) * UserBonusDamage;
			return (long)attack;
		}

		/// <summary>
		/// The sum, as a fraction, of the active buff towers of that skill type on the slot.
		/// </summary>
		float GetTowerBuff(UserTowerSlot userTowerSlot, string towerSkillType)
		{
			if (userTowerSlot.BuffTowerList == null)
			{
				return 0;
			}
			return userTowerSlot.BuffTowerList
				.Select(x => x.CurrentUserTower)
				.Where(x => x.TowerBuffActive && x.TowerSkill != null && x.TowerSkill.TowerSkillType == towerSkillType)
				.Sum(x => x.BuffValue) / 100f;
		}

		public float GetTowerBuffSpeedBuff(UserTowerSlot userTowerSlot)
		{
			return GetTowerBuff(userTowerSlot, "AdjacentSpeedBuff");
		}

		/// <summary>
		/// Attacks per second: the upgrade row's speed, times the adjacent speed buffs, the gacha
		/// bonus for "Speed" towers and the speed skills. Always above 0 for a tower with a speed.
		/// </summary>
		public float GetUserTowerSpeed(UserTowerSlot userTowerSlot)
		{
			var userTower = userTowerSlot.UserTowerGroup.CurrentUserTower;
			float speed = userTower.CorrectCurrentTowerUpgrade.Speed * (1 + GetTowerBuffSpeedBuff(userTowerSlot));
			if (userTower.Tower.GachaLevelBonusType == "Speed")
			{
				speed *= GetTowerGachaLevelMultiplier(userTower);
			}
			return speed * (1 + GetUnlockedPlayerSkillAmount(PlayerSkillId.TowerSpeedBuff) + GetUnlockedPlayerSkillAmount(PlayerSkillId.GemTowerSpeedBuff));
		}

		/// <summary>
		/// Skill uses per second; the view applies the gacha "Speed" bonus itself.
		/// </summary>
		public float GetUserTowerSkillSpeed(UserTowerSlot userTowerSlot)
		{
			var userTower = userTowerSlot.UserTowerGroup.CurrentUserTower;
			return userTower.TowerSkill.Speed * (1 + GetTowerBuffSpeedBuff(userTowerSlot)) * (1 + GetUnlockedPlayerSkillAmount(PlayerSkillId.TowerSpeedBuff) + GetUnlockedPlayerSkillAmount(PlayerSkillId.GemTowerSpeedBuff));
		}

		public bool IsCritical(UserTowerSlot userTowerSlot)
		{
			return UnityEngine.Random.value < userTowerSlot.UserTowerGroup.CurrentUserTower.CorrectCurrentTowerUpgrade.CriticalChance;
		}

		/// <summary>
		/// The buff tower buffs exactly the listed slots: it leaves every other slot first.
		/// </summary>
		public void AddToBuffTowerList(UserTowerGroup buffTower, List<UserTowerSlot> userTowerSlotList)
		{
			RemoveFromBuffTowerList(buffTower);
			foreach (var userTowerSlot in userTowerSlotList)
			{
				if (userTowerSlot.BuffTowerList == null)
				{
					userTowerSlot.BuffTowerList = new List<UserTowerGroup>();
				}
				userTowerSlot.BuffTowerList.Add(buffTower);
			}
		}

		public void RemoveFromBuffTowerList(UserTowerGroup buffTower)
		{
			foreach (var userTowerSlot in UserTowerSlotList)
			{
				if (userTowerSlot.BuffTowerList != null)
				{
					userTowerSlot.BuffTowerList.Remove(buffTower);
				}
			}
		}
		#endregion

		#region TowerGachaSequence
		[Preload]
		public List<TowerGachaSequence> TowerGachaSequenceList
		{
			get
			{
				if (_TowerGachaSequenceList == null)
				{
					_TowerGachaSequenceList = TowerGachaSequenceDao.GetAll().ToList();
				}
				return _TowerGachaSequenceList;
			}
		}

		public TowerGachaSequence GetTowerGachaSequence(int sequence)
		{
			return TowerGachaSequenceList.FirstOrDefault(x => x.Sequence == sequence);
		}
		#endregion

		#region UserTowerGroup
		/// <summary>
		/// The price of the next extra level once the upgrade rows run out: the initial cost plus
		/// the increment per extra level bought. 0 while coins still buy levels, for towers that
		/// ignore power stones, and at the power-stone maximum.
		/// </summary>
		public long GetUpgradePowerStoneCost(UserTower ut)
		{
			if (ut.NextTowerUpgrade != null || ut.Tower.IgnorePowerStone || ut.TotalLevel >= GetPowerStoneMaxLevel())
			{
				return 0;
			}
			return GetPowerStoneInitCost() + GetPowerStoneIncrementCost() * ut.ExtraLevel;
		}

		public bool TowerHaveNextLevel(UserTowerGroup utg)
		{
			var userTower = utg.CurrentUserTower;
			return userTower.NextTowerUpgrade != null || (!utg.IgnorePowerStone && utg.TotalLevel < GetPowerStoneMaxLevel());
		}

		/// <summary>
		/// The upgrade row's attack, raised by PowerStoneMultiplier for each extra level.
		/// </summary>
		public long GetUserTowerBaseAttack(UserTower ut)
		{
			double attack = ut.CorrectCurrentTowerUpgrade.Attack;
			if (ut.ExtraLevel > 0 && ut.CorrectCurrentTowerUpgrade == ut.CurrentTowerUpgrade)
			{
				attack *= Math.Pow(GetGeneralConfig("PowerStoneMultiplier"), ut.ExtraLevel);
			}
			return (long)attack;
		}

		public UserTowerGroup GetUserTowerGroupByTowerId(int towerId)
		{
			var tower = GetTower(towerId);
			return tower == null ? null : GetUserTowerGroup(tower.TowerGroup);
		}

		/// <summary>
		/// Steps through the owned groups in id order, wrapping round at either end.
		/// </summary>
		public UserTowerGroup GetPrevUserTowerGroup(UserTowerGroup utg)
		{
			return StepOwnedUserTowerGroup(utg, -1);
		}

		public UserTowerGroup GetNextUserTowerGroup(UserTowerGroup utg)
		{
			return StepOwnedUserTowerGroup(utg, 1);
		}

		UserTowerGroup StepOwnedUserTowerGroup(UserTowerGroup utg, int step)
		{
			var owned = UserTowerGroupDictionary.Values.Where(x => x.IsOwned || x == utg).OrderBy(x => x.TowerGroupId).ToList();
			int index = owned.IndexOf(utg);
			return owned[(index + step + owned.Count) % owned.Count];
		}

		public void ReadTower(UserTowerGroup utg)
		{
			utg.IsNew = false;
			UserTowerDao.Save(utg.CurrentUserTower);
		}

		List<int> _hasEvolutionTowerGroupIdList;

		public List<int> HasEvolutionTowerGroupIdList
		{
			get
			{
				if (_hasEvolutionTowerGroupIdList == null)
				{
					_hasEvolutionTowerGroupIdList = UserTowerGroupDictionary.Values.Where(x => x.IsEvolveTower).Select(x => x.TowerGroupId).ToList();
				}
				return _hasEvolutionTowerGroupIdList;
			}
		}
		#endregion

		#region UserTowerGroup - Evo 2
		public UserTowerGroup GetUserTowerGroup(int groupId)
		{
			UserTowerGroup userTowerGroup;
			return UserTowerGroupDictionary.TryGetValue(groupId, out userTowerGroup) ? userTowerGroup : null;
		}

		public bool CanEvolve(UserTowerGroup utg)
		{
			return utg.IsOwned && utg.HaveEvolution && CanSpendCurrency("EvoGem", utg.NextEvolutionStoneRequire);
		}

		/// <summary>
		/// Pays the evolution gems and moves the group to its next stage (Evolution carries the
		/// progress over and saves). A slot holding the group then shows the new stage.
		/// </summary>
		public bool EvolutionTowerGroup(UserTowerGroup utg)
		{
			if (!CanEvolve(utg))
			{
				return false;
			}
			SpendCurrency("EvoGem", utg.NextEvolutionStoneRequire);
			utg.Evolution();
			var userTower = utg.CurrentUserTower;
			UpdateTowerUpgradeInfo(userTower, userTower.Level);
			UpdateTowerGachaLevelInfo(userTower, userTower.GachaLevel);
			foreach (var userTowerSlot in UserTowerSlotList.Where(x => x.UserTowerGroup == utg))
			{
				userTowerSlot.UpdateTowerId();
				UserTowerSlotDao.Save(userTowerSlot);
			}
			CommitUnitOfWork();
			CommitDatabase();
			return true;
		}
		#endregion

		#region UserTowerGroup - TowerMaster
		/// <summary>
		/// Master levels last one challenge and are not saved; the price is master coins, and an
		/// unaffordable upgrade does nothing.
		/// </summary>
		public void UpgradeTowerMaster(UserTower userTower)
		{
			var next = userTower.NextMasterTowerUpgrade;
			if (next == null || !CanSpendCurrency("MasterCoin", next.MasterCoinAmount))
			{
				return;
			}
			SpendCurrency("MasterCoin", next.MasterCoinAmount);
			int masterLevel = Math.Max(userTower.MasterLevel, 1) + 1;
			UpdateTowerMasterUpgradeInfo(userTower, masterLevel);
			userTower.MasterLevel = masterLevel;
		}

		public bool TowerMasterHaveNextLevel(UserTowerGroup utg)
		{
			return utg.CurrentUserTower.NextMasterTowerUpgrade != null;
		}
		#endregion

#if CHEAT
		public bool CheatForceBonusman { get; private set; }

		public void ToggleForceBonusmanNextWave()
		{
			CheatForceBonusman = !CheatForceBonusman;
		}

		public bool CheatForceSalesman { get; private set; }

		public void ToggleForceSalesmanNextWave()
		{
			CheatForceSalesman = !CheatForceSalesman;
		}

		public bool CheatForceSalemanBundle { get; private set; }

		public void ToggleForceSalesmanBundleNextWave()
		{
			CheatForceSalemanBundle = !CheatForceSalemanBundle;
		}

		public bool CheatForceKnomes { get; private set; }

		public void ToggleForceKnomesNextWave()
		{
			CheatForceKnomes = !CheatForceKnomes;
		}

		/// <summary>
		/// How many waves a completed wave skips: 0 (off) or 1 more than normal.
		/// </summary>
		public int CheatWaveIncrement { get; private set; }

		public void ToggleCheatWaveIncrement()
		{
			CheatWaveIncrement = CheatWaveIncrement == 0 ? 1 : 0;
		}

		public bool CheatBuyIAP { get; private set; }

		public void ToggleCheatBuyIAP()
		{
			CheatBuyIAP = !CheatBuyIAP;
		}

		/// <summary>
		/// No toggle turns this on.
		/// </summary>
		public bool ResetMapAtStart()
		{
			return false;
		}
#endif
	}
}
