/*
 * Runs tower summons, moves owned towers into free slots, keeps the tutorial chain, and counts
 * down the timers for free retries, energy refills and store bundles, all on the shared user data.
 * A summon spends currency first, then either takes a given tower, a scripted one or a weighted
 * draw from a filtered pool. It then brings the pick up to its group's current evolution stage and
 * adds a piece or pays a coin refund. Each tutorial row requires the one before it. Finishing one
 * starts the next or resumes the wave. UpdateGameProgress advances in-game time one tick at a
 * time, and ResumeUpdateGameTime subtracts time that passed while away.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using MTD.Business;
using MTD.Models;
using UnityEngine;

namespace MTD.Services
{
	public partial class UserService : IUserService
	{
		/// <summary>
		/// Runs one tower summon and returns its result as a single-entry list. Currency is spent
		/// first, then a tower is chosen, raised to the group's current evolution stage, and either
		/// given a piece or, when it has no next gacha level, turned into a coin refund. A random
		/// summon with no tower to draw gives the currency back and returns an empty list.
		/// </summary>
		public List<GachaInfo> GachaTowerPiece(string currencyType, long currencyAmount, string rarity = "Common", int specificTowerId = 0)
		{
			// Stone summons are not charged here; they draw from the tower group's UltraCurrency
			// further down. The tracking events fire before the spend.
			if (currencyAmount > 0 && currencyType != "Stone")
			{
				switch (currencyType)
				{
					case "Orb":
						if (rarity == "Common")
						{
							this.TapjoyTrackEvent("OrbGachaCount_");
						}
						else
						{
							this.TapjoyTrackEvent("OrbGachaRareCount_");
						}
						break;
					case "Gem":
						this.TapjoyTrackEvent("GemGachaEpicCount_");
						break;
				}
				// Currency leaves before any tower is chosen, so the empty-pool path below has to
				// pay it back.
				SpendCurrency(currencyType, currencyAmount);
			}

			UserTower userTower = null;

			// The scripted entry is looked up by the current orb summon count and can be null. It
			// is used only for a Common orb summon that names no tower.
			var towerGachaSequence = GetTowerGachaSequence(UserStats.OrbGachaCount);

			if (specificTowerId > 0)
			{
				if (currencyType == "Stone")
				{
					var ultraTowerGroup = GetUserTowerGroupByTowerId(specificTowerId);

					if (currencyAmount > 0)
					{
						// UltraCurrency is clamped at zero rather than going negative: 3 held with
						// a cost of 5 leaves 0, not -2.
						ultraTowerGroup.UltraCurrency -= (int)currencyAmount;
						if (ultraTowerGroup.UltraCurrency < 0)
						{
							ultraTowerGroup.UltraCurrency = 0;
						}
						UserTowerGroupDao.Save(ultraTowerGroup);
					}
					userTower = ultraTowerGroup.CurrentUserTower;
				}
				else
				{
					userTower = GetUserTower(specificTowerId);
				}
			}
			else if (towerGachaSequence != null && currencyType == "Orb" && rarity == "Common")
			{
				// A scripted sequence entry overrides the random draw.
				userTower = GetUserTower(towerGachaSequence.TowerId);
			}
			else
			{
				// The pool starts with first-stage towers only; later stages are reached through
				// the group's evolution below.
				var filteredTowerList = TowerDict.Values.Where(x => x.EvolutionLevel == 1).ToList();
				// Holds the towers taken out of the pool, so each is removed only once and a
				// held-back tower can be put back.
				var retainTowerSet = new HashSet<Tower>();
				foreach (var item in UserStoreProductBundleList)
				{
					// The tower of an unpurchased bundle that still has time left is kept out of
					// the pool while the player does not own it (GachaLevel 0).
					if(item.Purchased == false && item.RemainTime > 0)
					{
						var bundleUserTower = GetUserTower(GetStoreProductBundle(item.StoreProductId).TowerId);
						if (bundleUserTower != null && bundleUserTower.GachaLevel == 0 && retainTowerSet.Contains(bundleUserTower.Tower) == false)
						{
							filteredTowerList.Remove(bundleUserTower.Tower);
							retainTowerSet.Add(bundleUserTower.Tower);
						}
					}
				}

				var bundle302 = GetUserStoreProductBundle(302);
				var bundle305 = GetUserStoreProductBundle(305);
				// When both bundles exist, bundle 305's held-back tower goes back into the pool
				// once bundle 302 is purchased or its RemainTime has dropped below its full
				// BundleDuration.
				if (bundle302 != null && bundle305 != null)
				{
					var bundleUserTower = GetUserTower(GetStoreProductBundle(bundle305.StoreProductId).TowerId);
					if (bundleUserTower != null && retainTowerSet.Contains(bundleUserTower.Tower))
					{
						if (bundle302.StoreProduct.BundleDuration > bundle302.RemainTime || bundle302.Purchased)
						{
							filteredTowerList.Add(bundleUserTower.Tower);
							retainTowerSet.Remove(bundleUserTower.Tower);
						}
					}
				}

				foreach (var item in UserTowerDict.Values)
				{
					// Ultra towers never come from the random pool; they are reached only through
					// a given tower id.
					if (item.Tower.Rarity == "Ultra")
					{
						if (retainTowerSet.Contains(item.Tower) == false)
						{
							filteredTowerList.Remove(item.Tower);
							retainTowerSet.Add(item.Tower);
						}
					}
					else if (item.GachaLevel == 0)
					{
						// An unowned tower whose BlockGachaType is FinishMap or BundleOrFinishMap
						// is held back.
						if (item.Tower.BlockGachaType == "FinishMap" || item.Tower.BlockGachaType == "BundleOrFinishMap")
						{
							if (retainTowerSet.Contains(item.Tower) == false)
							{
								filteredTowerList.Remove(item.Tower);
								retainTowerSet.Add(item.Tower);
							}
						}
					}
				}


				if (rarity == "Common")
				{
					// While the orb summon count beyond the scripted sequence stays within
					// OrbGachaUniqueCount, Common summons favour towers not yet owned, as long as
					// any remain. For example, a unique count of 5, a sequence of 3 and an orb
					// count of 7 gives 4 ≤ 5, so the pool narrows.
					if (GetGeneralConfig("OrbGachaUniqueCount") >= (UserStats.OrbGachaCount - TowerGachaSequenceList.Count))
					{
						if (filteredTowerList.Count(x => GetUserTower(x.TowerId).GachaLevel == 0) > 0)
						{
							filteredTowerList = filteredTowerList.Where(x => GetUserTower(x.TowerId).GachaLevel == 0).ToList();
						}
					}
				}
				else if (rarity == "Rare")
				{
					// Rare summons drop Common towers from the pool.
					filteredTowerList = filteredTowerList.Where(x => x.Rarity == "Rare" || x.Rarity == "Epic" || x.Rarity == "Legendary").ToList();
				}
				else if (rarity == "Epic")
				{
					// Within GemGachaUniqueCount, Epic summons draw only unowned Epic or Legendary
					// towers when any exist. Otherwise they draw from any Epic or Legendary tower.
					if (GetGeneralConfig("GemGachaUniqueCount") >= UserStats.GemGachaEpicCount
						&& filteredTowerList.Count(x => GetUserTower(x.TowerId).GachaLevel == 0 && (x.Rarity == "Epic" || x.Rarity == "Legendary")) > 0)
					{
						filteredTowerList = filteredTowerList.Where(x => GetUserTower(x.TowerId).GachaLevel == 0 && (x.Rarity == "Epic" || x.Rarity == "Legendary")).ToList();
					}
					else
					{
						filteredTowerList = filteredTowerList.Where(x => x.Rarity == "Epic" || x.Rarity == "Legendary").ToList();
					}
				}

				// An empty pool (every tower of the rarity held back) gives nothing, and the
				// currency spent above goes back.
				if (filteredTowerList.Count == 0)
				{
					if (currencyAmount > 0 && currencyType != "Stone")
					{
						EarnCurrency(currencyType, currencyAmount);
					}
					return new List<GachaInfo>();
				}

				// Weighted pick. With weights 10, 30 and 60 the sum is 100; a roll of 35 passes
				// the first (35 > 10, leaving 25) and lands on the second (25 ≤ 30). A roll that
				// float rounding carries past every weight takes the last tower.
				var sumOfWeight = filteredTowerList.Sum(x => x.GachaWeight);
				// UnityEngine.Random.value lies in [0, 1], so the roll lies in [0, sumOfWeight].
				var random = UnityEngine.Random.value * sumOfWeight;
				foreach (var item in filteredTowerList)
				{
					if (random <= item.GachaWeight)
					{
						userTower = GetUserTower(item.TowerId);
						break;
					}
					random -= item.GachaWeight;
				}
				if (userTower == null)
				{
					userTower = GetUserTower(filteredTowerList.Last().TowerId);
				}
			}

			// Stay empty and zero unless the tower is at max level and a refund is paid.
			var rewardCurrencyType = string.Empty;
			long rewardCurrencyAmount = 0;
			// A drawn later-stage tower makes the group evolve one stage per pass. Each stage it
			// moves past that is still unowned first gets gacha level 1. A group at stage 1 with a
			// stage-3 tower drawn evolves twice.
			if (userTower.Tower.EvolutionLevel > 1)
			{
				var towerGroup = GetUserTowerGroup(userTower.Tower.TowerGroup);
				while (towerGroup.EvolutionLevel < userTower.Tower.EvolutionLevel && towerGroup.HaveEvolution)
				{
					if (towerGroup.CurrentUserTower.GachaLevel == 0)
					{
						// The level info is set for the new level before GachaLevel itself is
						// raised.
						this.UpdateTowerGachaLevelInfo(towerGroup.CurrentUserTower, towerGroup.CurrentUserTower.GachaLevel + 1);
						towerGroup.CurrentUserTower.GachaLevel++;
						towerGroup.CurrentUserTower.PieceCount = 0;
					}
					towerGroup.Evolution();
				}
				userTower = towerGroup.CurrentUserTower;
			}
			else
			{
				// A first-stage tower drawn for a group that has already evolved sends its piece
				// to the group's current stage.
				var towerGroup = GetUserTowerGroup(userTower.Tower.TowerGroup);
				if (towerGroup.EvolutionLevel > 1)
				{
					userTower = towerGroup.CurrentUserTower;
				}
			}

			var gachaInfo = new List<GachaInfo>();

			// With no next gacha level the tower is at max level, so a coin refund based on rarity
			// replaces the piece.
			if (userTower.NextTowerGachaLevel == null)
			{
				GachaTowerCompensation(userTower.Tower.Rarity, ref rewardCurrencyType, ref rewardCurrencyAmount);
				EarnCurrency(rewardCurrencyType, rewardCurrencyAmount);
				gachaInfo.Add(new GachaInfo
				{
					UserTower = userTower,
					RewardCurrencyType = rewardCurrencyType,
					RewardCurrencyAmount = rewardCurrencyAmount,
					IsGachaLevelUp = false
				});
				Debug.Log($"tower {userTower.TowerId} , max level");
			}
			else
			{
				var isGachaLevelUp = false;
				if (userTower.Tower.Rarity == "Ultra")
				{
					// An Ultra summon sets the piece count to the target at once, so every Ultra
					// summon levels the tower up.
					userTower.PieceCount = userTower.NextTowerGachaLevel.PieceCount;
				}
				else
				{
					userTower.PieceCount++;
				}

				// The level-up check uses an exact match, so PieceCount must start below the
				// target. Going from 0 to 1 is a new tower, new until its details are read.
				if (userTower.PieceCount == userTower.NextTowerGachaLevel.PieceCount)
				{
					this.UpdateTowerGachaLevelInfo(userTower, userTower.GachaLevel + 1);
					userTower.GachaLevel++;
					userTower.PieceCount = 0;
					userTower.IsNew = userTower.IsNew || userTower.GachaLevel == 1;
					isGachaLevelUp = true;
				}
				// Saved after a possible level-up, so the stored piece count is already reset to 0
				// when the level rose.
				UserTowerDao.Save(userTower);
				gachaInfo.Add(new GachaInfo
				{
					UserTower = userTower,
					PieceCount = userTower.PieceCount,
					RewardCurrencyType = string.Empty,
					RewardCurrencyAmount = 0,
					IsGachaLevelUp = isGachaLevelUp
				});
				if (isGachaLevelUp)
				{
					if (userTower.GachaLevel == 1)
					{
						Debug.Log($"tower {userTower.TowerId} , gacha level {userTower.GachaLevel} (new tower)");
					}
					else
					{
						Debug.Log($"tower {userTower.TowerId} , gacha level {userTower.GachaLevel} (level up)");
					}
				}
				else
				{
					Debug.Log($"tower {userTower.TowerId} , gacha level {userTower.GachaLevel} , piece {userTower.PieceCount}/{userTower.NextTowerGachaLevel.PieceCount}");
				}
			}

			// Counted for every summon that returns an entry; the empty-pool return above skips
			// it.
			UpdateAchievementAmount("SummonCount");

			return gachaInfo;
		}

		/// <summary>
		/// Sets both ref values from the rarity's configured refund. A rarity not listed leaves the
		/// caller's values as they were.
		/// </summary>
		public void GachaTowerCompensation(string rarity, ref string currencyType, ref long currencyAmount)
		{
			switch (rarity)
			{
				case "Common":
					currencyType = "Coin";
					currencyAmount = (long)GetGeneralConfig("DuplicateCoinCommon");
					break;
				case "Rare":
					currencyType = "Coin";
					currencyAmount = (long)GetGeneralConfig("DuplicateCoinRare");
					break;
				case "Epic":
					currencyType = "Coin";
					currencyAmount = (long)GetGeneralConfig("DuplicateCoinEpic");
					break;
				case "Legendary":
					currencyType = "Coin";
					currencyAmount = (long)GetGeneralConfig("DuplicateCoinLegendary");
					break;
			}
		}

		/// <summary>
		/// Cache of the highest upgrade level per growth type, created on first use.
		/// </summary>
		private Dictionary<string, int> GrowthTypeMaxLevelDictinoary
		{
			get
			{
				if (_growthTypeMaxLevelDictinoary == null)
				{
					_growthTypeMaxLevelDictinoary = new Dictionary<string, int>();
				}
				return _growthTypeMaxLevelDictinoary;
			}
		}
		/// <summary>
		/// Works out the maximum once per growth type and then reuses it. Enumerable.Max throws
		/// InvalidOperationException when no upgrade row has that growth type.
		/// </summary>
		public int GetMaxLevelByGrowthType(string growType)
		{
			if (!GrowthTypeMaxLevelDictinoary.ContainsKey(growType))
			{
				GrowthTypeMaxLevelDictinoary[growType] = TowerUpgradeList.Where(x => x.GrowthType == growType).Max(x => x.Level);
			}
			return GrowthTypeMaxLevelDictinoary[growType];
		}

		public void AutoAssignAllTowerSlot()
		{
			// Free slots are unlocked slots with no group. Occupied slots add their TowerId so
			// those towers are not placed twice.
			var placedTowerSet = new HashSet<int>();
			var unlockedTowerSlotList = new List<UserTowerSlot>();
			foreach (var item in UserTowerSlotList)
			{
				if (item.Unlocked && item.UserTowerGroup == null)
				{
					unlockedTowerSlotList.Add(item);
				}
				else if (item.UserTowerGroup != null)
				{
					placedTowerSet.Add(item.TowerId);
				}
			}
			// Candidates are owned, selectable groups that are not already in a slot.
			var availableTowerGroupList = UserTowerGroupDictionary.Values.Where(x => x.IsOwned && x.CurrentUserTower.CanSelect && placedTowerSet.Contains(x.TowerId) == false).ToList();
			availableTowerGroupList.Shuffle();
			// After Shuffle, free slot i gets candidate i. The loop stops when either the slots or
			// the candidates run out.
			for (int i = 0; i < unlockedTowerSlotList.Count; i++)
			{
				if (i >= availableTowerGroupList.Count)
				{
					break;
				}
				AssignTower(availableTowerGroupList[i], unlockedTowerSlotList[i]);
			}
		}

		// 在選擇 tower 隨機產生第一個 Tower 列表
		public List<UserTowerGroup> GetRandomUserTowerGroup(int numOfTower, List<int> banList)
		{
			var retVal = new List<UserTowerGroup>();
			// Candidates are owned, selectable groups whose current tower is not in a slot.
			var availableTowerGroupList = UserTowerGroupDictionary.Values.Where(x => x.IsOwned && x.CurrentUserTower.CanSelect && GetUserTowerSlot(x.CurrentUserTower) == null).ToList();

			// Fewer candidates than requested gives an empty list. Banned groups are then skipped,
			// so the result can still be shorter than numOfTower.
			if (availableTowerGroupList != null && availableTowerGroupList.Count >= numOfTower)
			{
				availableTowerGroupList.Shuffle();
				var i = 0;
				while (numOfTower > retVal.Count && availableTowerGroupList.Count > i)
				{
					var towerGroup = availableTowerGroupList[i++];
					// A group is banned by the TowerId of its first evolution stage, whatever
					// stage it has now reached; banList must not be null.
					if(banList.Count > 0)
					{
						var firstStageUserTower = towerGroup.GetUserTowerByEvolutionLevel(1);
						if(banList.Contains(firstStageUserTower.TowerId))
						{
							continue;
						}
					}
					retVal.Add(towerGroup);
				}
			}

			return retVal;
		}

		public int GetOwnedTowerCount()
		{
			return UserTowerGroupDictionary.Values.Where(x => x.IsOwned).Count();
		}

		public int GetTotalTowerCount()
		{
			return UserTowerGroupDictionary.Count;
		}

		/// <summary>
		/// Loaded once and keyed by TutorialName; ToDictionary throws if two rows share a name.
		/// </summary>
		[Preload]
		public Dictionary<string, UserTutorial> UserTutorialDict
		{
			get
			{
				if (_UserTutorialDict == null)
				{
					_UserTutorialDict = UserTutorialDao.GetAll().ToDictionary(x => x.TutorialName);
				}
				return _UserTutorialDict;
			}
		}

		/// <summary>
		/// Returns null for an unknown name; CheckStartTutorial, CheckFinishTutorial and the
		/// IsTutorial checks below dereference the result without testing it.
		/// </summary>
		public UserTutorial GetUserTutorial(string tutorialName)
		{
			if (UserTutorialDict.ContainsKey(tutorialName))
			{
				return UserTutorialDict[tutorialName];
			}
			return null;
		}

		public void InitUserTutorial()
		{
			// One row per public static field of Tutorial, taken in the order GetFields returns
			// them. Each new row requires the tutorial of the field before it.
			var fieldInfos = typeof(Tutorial).GetFields(
				BindingFlags.Public |
				BindingFlags.Static);
			var previousTutorialName = string.Empty;
			foreach (var item in fieldInfos)
			{
				// For a static field the instance passed to GetValue is ignored.
				var tutorialName = item.GetValue(this).ToString();
				var userTutorial = GetUserTutorial(tutorialName);
				if (userTutorial == null)
				{
					userTutorial = new UserTutorial
					{
						TutorialName = tutorialName,
						RequireTutorialName = previousTutorialName,
						ActionType = "None",
						Recorded = false
					};
					UserTutorialDao.Create(userTutorial);
					// The backing field is written directly; the GetUserTutorial call above has
					// already loaded it.
					_UserTutorialDict.Add(tutorialName, userTutorial);
				}
				previousTutorialName = tutorialName;
			}

			// Until the default tutorial is finished, progress is reset to the start: currencies,
			// wave, game time, summon stats, obstacles, owned towers, slots and every tutorial
			// state. Existing rows keep their chain.
			if (IsTutorialFinished("Wave3LikeBubble") == false)
			{
				UserData.UserCoin = InitialConfig.InitialCoin;
				UserData.UserGem = InitialConfig.InitialGem;
				UserData.UserOrb = InitialConfig.InitialOrb;
				UserData.CurrentWave = 1;
				UserData.GameTime = 0;
				UserDataDao.Save(UserData);

				UserStats.OrbGachaCount = 0;
				UserStats.OrbGachaRareCount = 0;
				UserStats.GemGachaEpicCount = 0;
				UserStatsDao.Save(UserStats);

				foreach (var item in UserObstacleList)
				{
					item.Health = 0;
					UserObstacleDao.Save(item);
				}

				// Only towers the player has gained are reset. Their upgrade and gacha level info
				// is refreshed after they drop back to level 1 and gacha level 0.
				foreach (var item in this.UserTowerDict.Values.Where(x => x.GachaLevel > 0))
				{
					item.Level = 1;
					item.GachaLevel = 0;
					item.PieceCount = 0;
					UserTowerDao.Save(item);

					this.UpdateTowerUpgradeInfo(item, item.Level);
					this.UpdateTowerGachaLevelInfo(item, item.GachaLevel);
				}

				foreach (var item in UserTowerSlotList.Where(x => x.TowerId > 0))
				{
					RemoveTower(item);
				}

				foreach (var item in UserTutorialDict.Values.Where(x => x.ActionType != "None"))
				{
					item.ActionType = "None";
					UserTutorialDao.Save(item);
				}
			}
			else
			{
				// After the main tutorial, an UpgradeSkill step left Started marks the whole
				// UpgradeSkill group Finished, so it is not shown again mid-way.
				var upgradeSkillTutorials = UserTutorialDict.Values.Where(x => x.TutorialName.Contains("UpgradeSkill"));
				if (upgradeSkillTutorials.Any(x => x.ActionType == "Started"))
				{
					foreach (var item in upgradeSkillTutorials)
					{
						item.ActionType = "Finished";
						UserTutorialDao.Save(item);
					}
				}
			}
		}

		public bool CheckStartTutorial(string tutorialName)
		{
			// A step starts only from None, and only when it has no prerequisite or the
			// prerequisite is Finished. Returns true just when this call started it.
			lock (_tutorialLock)
			{
				var userTutorial = this.GetUserTutorial(tutorialName);
				if (userTutorial.ActionType == "None")
				{
					if (string.IsNullOrEmpty(userTutorial.RequireTutorialName) || IsTutorialFinished(userTutorial.RequireTutorialName))
					{
						userTutorial.ActionType = "Started";
						UserTutorialDao.Save(userTutorial);
						return true;
					}
				}
			}
			return false;
		}

		public void CheckFinishTutorial(string tutorialName)
		{
			// The tracking event goes out at most once per row, guarded by Recorded, and never
			// once UsedCheat is set. A step already Finished does nothing.
			lock (_tutorialLock)
			{
				var userTutorial = this.GetUserTutorial(tutorialName);
				if (userTutorial.ActionType != "Finished")
				{
					if (userTutorial.Recorded == false && UserStats.UsedCheat == false)
					{
						TapjoyService.TrackTutorialEvent("TutorialStep_", userTutorial.UserTutorialId, tutorialName);
					}
					userTutorial.Recorded = true;
					userTutorial.ActionType = "Finished";
					UserTutorialDao.Save(userTutorial);

					// Finishing a step starts the next one in its chain. The nested
					// CheckStartTutorial calls re-enter _tutorialLock on the same thread, which a
					// C# lock allows. Each LikeBubble step ends its chain by setting the game
					// action back to WaveActive.
					switch (tutorialName)
					{
						case "Wave1Bubble":
							CheckStartTutorial("Wave1LightBulb");
							break;
						case "Wave1LightBulb":
							CheckStartTutorial("Wave1RestoreObstacle");
							break;
						case "Wave1OrbBubble":
							CheckStartTutorial("Wave1OrbButton");
							break;
						case "Wave1LikeBubble":
							UpdateGameAction("WaveActive");
							break;
						case "Wave2Bubble":
							CheckStartTutorial("Wave2LightBulb");
							break;
						case "Wave2LightBulb":
							CheckStartTutorial("Wave2UpgradeBubble");
							break;
						case "Wave2UpgradeBubble":
							CheckStartTutorial("Wave2OpenEdit");
							break;
						case "Wave2LikeBubble":
							UpdateGameAction("WaveActive");
							break;
						case "Wave2ExclamationBubble":
							CheckStartTutorial("Wave2SkillLightBulb");
							break;
						case "Wave2SkillLightBulb":
							CheckStartTutorial("Wave2SkillBubble");
							break;
						case "Wave2SkillBubble":
							CheckStartTutorial("Wave2SkillButton");
							break;
						case "Wave3Bubble":
							CheckStartTutorial("Wave3LightBulb");
							break;
						case "Wave3LightBulb":
							CheckStartTutorial("Wave3OrbBubble");
							break;
						case "Wave3OrbBubble":
							CheckStartTutorial("Wave3OrbButton");
							break;
						case "Wave3LikeBubble":
							UpdateGameAction("WaveActive");
							break;
						case "UpgradeSkillCoinBubble":
							CheckStartTutorial("UpgradeSkillLightBulb");
							break;
						case "UpgradeSkillLightBulb":
							CheckStartTutorial("UpgradeSkillBubble");
							break;
						case "UpgradeSkillBubble":
							CheckStartTutorial("UpgradeSkillOpenMenu");
							break;
						case "UpgradeSkillLikeBubble":
							UpdateGameAction("WaveActive");
							break;
					}
				}
			}
		}
		
		public void CheckFinishUpgradeSkillTutorial()
		{
			// Wave 11 leaves the UpgradeSkill tutorial alone.
			if (this.UserData.CurrentWave == 11)
			{
				return;
			}
			
			// Otherwise, on the first call that gets this far, every UpgradeSkill step is marked
			// Finished; later calls do nothing while _finishUpgradeSkillTutorial stays set.
			if (_finishUpgradeSkillTutorial == false)
			{
				foreach (var item in UserTutorialDict.Values.Where(x => x.TutorialName.Contains("UpgradeSkill")))
				{
					if (item.ActionType != "Finished")
					{
						item.ActionType = "Finished";
						UserTutorialDao.Save(item);
					}
				}
				_finishUpgradeSkillTutorial = true;
			}
		}

		public bool IsTutorialStarted(string tutorialName)
		{
			return GetUserTutorial(tutorialName).ActionType == "Started";
		}

		/// <summary>
		/// Both checks throw for an unknown name; with no name given, this one checks
		/// Wave3LikeBubble, the step that ends the main tutorial.
		/// </summary>
		public bool IsTutorialFinished(string tutorialName = "Wave3LikeBubble")
		{
			return GetUserTutorial(tutorialName).ActionType == "Finished";
		}

		/// <param name="time">
		/// Time that game running.
		/// </param>
		public void UpdateGameProgress(float time)
		{
			// Uses TryEnter so a tick never blocks. If another thread holds the lock, the time for
			// this tick is not added.
			if (Monitor.TryEnter(gameProgressLock))
			{
				try
				{
					// The shared game clock moves first; the three timers compare against it.
					this._currentGameTime += time;
					UpdateEnergyRemainTime();
					UpdateFreeRetryRemainTime();
					UpdateStoreProductBundleRemainTime();
				}
				finally
				{
					Monitor.Exit(gameProgressLock);
				}
			}
		}

		private void UpdateFreeRetryRemainTime()
		{
			if (UserData.FreeRetryRemainTime > 0)
			{
				// At most one second comes off per tick. LastUpdateTime moves up by 1, or jumps to
				// the current time when more than 2 seconds behind: last 10, now 11.5 gives 11;
				// now 14 gives 14. The data is saved on multiples of 5.
				if (this._currentGameTime - UserData.LastUpdateTime > 1)
				{
					UserData.LastUpdateTime = this._currentGameTime - UserData.LastUpdateTime > 2 ? this._currentGameTime : UserData.LastUpdateTime + 1;
					UserData.FreeRetryRemainTime--;

					if (UserData.FreeRetryRemainTime % 5 == 0)
					{
						UserDataDao.Save(UserData);
					}
				}
			}
		}

		private void UpdateEnergyRemainTime()
		{
			if (UserData.EnergyRemainTime > 0)
			{
				// Uses >= 1 where the other timers use > 1. When the countdown reaches zero, one
				// energy is added and a new refill starts unless the cap is reached. At the cap,
				// energy is clamped and the countdown stays at 0.
				if (this._currentGameTime - UserData.EnergyLastUpdateTime >= 1)
				{
					UserData.EnergyLastUpdateTime = this._currentGameTime - UserData.EnergyLastUpdateTime > 2 ? this._currentGameTime : UserData.EnergyLastUpdateTime + 1;
					UserData.EnergyRemainTime--;

					if (UserData.EnergyRemainTime == 0)
					{
						var maximumEnergyCount = (int)GetGeneralConfig("MaximumEnergyCount");

						UserData.UserEnergy++;
						if (UserData.UserEnergy < maximumEnergyCount)
						{
							UserData.EnergyRemainTime = (int)GetGeneralConfig("EnergyRefillTime");
						}
						else
						{
							UserData.UserEnergy = maximumEnergyCount;
						}
						UserDataDao.Save(UserData);
					}
					else if (UserData.EnergyRemainTime % 5 == 0)
					{
						UserDataDao.Save(UserData);
					}
				}
			}
		}

		private void UpdateStoreProductBundleRemainTime()
		{
			// Only the active bundle counts down live. It is saved when RemainTime is even, and
			// LogBundle runs when it reaches zero.
			if (_activeUserStoreProductBundle != null)
			{
				if (_activeUserStoreProductBundle.RemainTime > 0)
				{
					if (this._currentGameTime - _activeUserStoreProductBundle.LastUpdateTime > 1)
					{
						_activeUserStoreProductBundle.LastUpdateTime = this._currentGameTime - _activeUserStoreProductBundle.LastUpdateTime > 2 ? this._currentGameTime : _activeUserStoreProductBundle.LastUpdateTime + 1;
						_activeUserStoreProductBundle.RemainTime--;

						if (_activeUserStoreProductBundle.RemainTime % 2 == 0)
						{
							UserStoreProductBundleDao.Save(_activeUserStoreProductBundle);
						}

						if (_activeUserStoreProductBundle.RemainTime <= 0)
						{
							LogBundle(_activeUserStoreProductBundle.StoreProductId);
						}
					}
				}
			}
		}
		public void ResumeUpdateGameTime(DateTime signOut, DateTime now, bool fromPause)
		{
			// A clock earlier than the sign-out time counts as no time away.
			var deltaTime = (float)(now - signOut).TotalSeconds;
			if (deltaTime < 0)
			{
				deltaTime = 0;
			}


			int result = 0;
			// The cast drops the fractional seconds; a result of zero or less clears the timer.
			result = (int)(UserData.FreeRetryRemainTime - deltaTime);
			if (result > 0)
			{
				UserData.FreeRetryRemainTime = result;
			}
			else
			{
				UserData.FreeRetryRemainTime = 0;
			}

			result = (int)(UserData.EnergyRemainTime - deltaTime);
			if (result > 0)
			{
				UserData.EnergyRemainTime = result;
			}
			else
			{
				var maximumEnergyCount = (int)GetGeneralConfig("MaximumEnergyCount");
				var energyRefillTime = (int)GetGeneralConfig("EnergyRefillTime");
				// Catches up on refills: remaining 100, 700 seconds away and a refill time of 300
				// give -600. That adds energy three times (to -300, 0, 300), leaving 300 seconds
				// on the next refill if still under the cap.
				do
				{
					UserData.UserEnergy++;
					result += energyRefillTime;
				}
				while (result <= 0 && UserData.UserEnergy < maximumEnergyCount);
				if (UserData.UserEnergy < maximumEnergyCount)
				{
					UserData.EnergyRemainTime = result;
				}
				else
				{
					UserData.UserEnergy = maximumEnergyCount;
					UserData.EnergyRemainTime = 0;
				}
			}

			// Bundles still at their full BundleDuration have not started counting and are
			// skipped; every other running bundle is reduced and saved.
			foreach (var item in UserStoreProductBundleList.Where(x =>
				x.RemainTime > 0 &&
				x.RemainTime != x.StoreProduct.BundleDuration
				))
			{
				result = (int)(item.RemainTime - deltaTime);
				if (result > 0)
				{
					item.RemainTime = result;
				}
				else
				{
					item.RemainTime = 0;
				}
				UserStoreProductBundleDao.Save(item);
			}
		}
		
		[Preload]
		public List<WaveConfig> WaveConfigList
		{
			get
			{
				// Loaded once; GetWaveConfig returns null when no row matches both the wave and
				// the map.
				if (_WaveConfigList == null)
				{
					_WaveConfigList = WaveConfigDao.GetAll().ToList();
				}
				return _WaveConfigList;
			}
		}
		public WaveConfig GetWaveConfig(int wave, int mapId)
		{
			return WaveConfigList.FirstOrDefault(x => x.Wave == wave && x.MapId == mapId);
		}

		[Preload]
		public Dictionary<int, Dictionary<int, WavePowerups>> WavePowerupsDictionary
		{
			get
			{
				if (_wavePowerupsDictionary == null)
				{
					// Built once, grouped by map and then by wave. A repeated map and wave pair
					// makes Dictionary.Add throw.
					_wavePowerupsDictionary = new Dictionary<int, Dictionary<int, WavePowerups>>();
					foreach (var item in WavePowerupsDao.GetAll())
					{
						if (_wavePowerupsDictionary.ContainsKey(item.MapId) == false)
						{
							_wavePowerupsDictionary.Add(item.MapId, new Dictionary<int, WavePowerups>());
						}
						_wavePowerupsDictionary[item.MapId].Add(item.Wave, item);
					}
				}
				return _wavePowerupsDictionary;
			}
		}
		public WavePowerups GetWavePowerups(int mapId, int wave)
		{
			// Null when the map or the wave has no entry.
			if (WavePowerupsDictionary.ContainsKey(mapId) && WavePowerupsDictionary[mapId].ContainsKey(wave))
			{
				return WavePowerupsDictionary[mapId][wave];
			}
			return null;
		}

		[Preload]
		public List<RetryConfig> RetryConfigList
		{
			get
			{
				// Loaded once on first access and kept for later reads.
				if (_RetryConfigList == null)
				{
					_RetryConfigList = RetryConfigDao.GetAll().ToList();
				}
				return _RetryConfigList;
			}
		}
	}
}
