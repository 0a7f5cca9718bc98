/*
 * Part of UserService that handles player skills, store bundles, tower slots and the tower lookup
 * tables. Definition tables and user-owned records are read from their DAOs on first access and
 * cached in backing fields. User records (skills, bundles, tower slots) are then linked to their
 * definitions. The Init methods create a user row for every definition that lacks one. Skill state
 * comes from UpdatePlayerSkillInfo and UpdatePlayerSkillLocked, which need PlayerSkill attached
 * first. Purchases grant rewards and then persist through DAO Save or Create, followed by
 * CommitUnitOfWork and CommitDatabase.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MTD.Models;
using MTD.Business;

namespace MTD.Services {
	public partial class UserService : IUserService {
		/// <summary>
		/// Linear search over the cached skill definitions; returns null when no definition has
		/// this id.
		/// </summary>
		public PlayerSkill GetPlayerSkill(int playerSkillId) {
			return PlayerSkillList.FirstOrDefault (x => x.PlayerSkillId == playerSkillId);
		}

		/// <summary>
		/// Read once from the DAO and cached; every later get returns the same list instance.
		/// </summary>
		[Preload]
		public List<PlayerSkillUpgrade> PlayerSkillUpgradeList {
			get {
				if (_PlayerSkillUpgradeList == null) {
					_PlayerSkillUpgradeList = PlayerSkillUpgradeDao.GetAll ().ToList();
				}
				return _PlayerSkillUpgradeList;
			}
		}

		/// <summary>
		/// Matches on both skill id and level, so there is at most one useful row per (skill,
		/// level) pair. Returns null past the last defined level, which callers read as "no further
		/// upgrade".
		/// </summary>
		public PlayerSkillUpgrade GetPlayerSkillUpgrade(int skillId, int level) {
			return PlayerSkillUpgradeList.FirstOrDefault (x => x.PlayerSkillId == skillId && x.Level == level);
		}

		/// <summary>
		/// Unlike the other cached tables, this getter re-reads FinalAttackDamageDao on every
		/// access and overwrites entries by key. Each row fills the level map. Rows with a positive
		/// IceSkillLevel also fill the ice map under that ice level with the same damage. Both
		/// dictionaries are created here if null.
		/// </summary>
		[Preload]
		public Dictionary<int, long> FinalAttackDamageDictionary {
			get {
				if (_finalAttackDamageDictionary == null) {
					_finalAttackDamageDictionary = new Dictionary<int, long> ();
				}

				if (_iceFinalAttackDamageDictionary == null) {
					_iceFinalAttackDamageDictionary = new Dictionary<int, long> ();
				}

				foreach (var finalAttackDamage in FinalAttackDamageDao.GetAll ()) {
					_finalAttackDamageDictionary[finalAttackDamage.Level] = finalAttackDamage.Damage;

					if (finalAttackDamage.IceSkillLevel > 0) {
						_iceFinalAttackDamageDictionary[finalAttackDamage.IceSkillLevel] = finalAttackDamage.Damage;
					}
				}

				return _finalAttackDamageDictionary;
			}
		}

		/// <summary>
		/// When the ice map is still null, the &amp;&amp; short-circuits into
		/// FinalAttackDamageDictionary. That getter creates and fills the ice map as a side effect,
		/// so the value returned below is non-null after the first call.
		/// </summary>
		public Dictionary<int, long> IceFinalAttackDamageDictionary {
			get {
				if (_iceFinalAttackDamageDictionary == null && FinalAttackDamageDictionary.ContainsKey(1)) {
				}

				return _iceFinalAttackDamageDictionary;
			}
		}

		/// <summary>
		/// On first load each record is linked to its definition, given its current and next
		/// upgrade rows, and checked for unlock. PlayerSkill must be assigned before
		/// UpdatePlayerSkillLocked, which reads PlayerSkill.UnlockWave. The lock check can Save and
		/// commit, so this getter may write to the database.
		/// </summary>
		[Preload]
		public List<UserPlayerSkill> UserPlayerSkillList {
			get {
				if (_UserPlayerSkillList == null) {
					_UserPlayerSkillList = UserPlayerSkillDao.GetAll ().ToList();

					foreach (var userPlayerSkill in _UserPlayerSkillList) {
						userPlayerSkill.PlayerSkill = GetPlayerSkill(userPlayerSkill.PlayerSkillId);
						UpdatePlayerSkillInfo(userPlayerSkill, 0);
						UpdatePlayerSkillLocked(userPlayerSkill);
					}
				}
				return _UserPlayerSkillList;
			}
		}

		public UserPlayerSkill GetUserPlayerSkill(int playerSkillId) {
			return UserPlayerSkillList.FirstOrDefault (x => x.PlayerSkillId == playerSkillId);
		}

		/// <summary>
		/// Finds the first still-locked Active skill that unlocks on the coming wave. For example,
		/// with CurrentWave 4 it matches a skill whose UnlockWave is 5.
		/// </summary>
		public UserPlayerSkill GetNextWaveUnlockPlayerSkill() {
			return UserPlayerSkillList.FirstOrDefault (x => {
        return x.IsUnlocked == false && x.PlayerSkill.PlayerSkillType == "Active" && x.PlayerSkill.UnlockWave == UserData.CurrentWave + 1;
      });
		}

		/// <summary>
		/// Uses the level-1 upgrade rows as the list of skills that should exist. A missing skill
		/// starts at level 1 when its level-1 upgrade costs 0, otherwise at level 0. It is created
		/// in the DAO and appended to the cached list so later lookups find it. Every skill
		/// visited, new or existing, is reset to Idle.
		/// </summary>
		public void InitUserPlayerSkill() {
			foreach (PlayerSkillUpgrade skillUpgrade in PlayerSkillUpgradeList.Where (x => x.Level == 1)) {
				UserPlayerSkill userPlayerSkill = GetUserPlayerSkill(skillUpgrade.PlayerSkillId);
				if (userPlayerSkill == null) {
					userPlayerSkill = new UserPlayerSkill() { 
						PlayerSkillId = skillUpgrade.PlayerSkillId,
						Level = skillUpgrade.UpgradeCurrencyAmount == 0 ? 1 : 0
					};
					userPlayerSkill.PlayerSkill = GetPlayerSkill(skillUpgrade.PlayerSkillId);
					UpdatePlayerSkillInfo(userPlayerSkill, 0);
					UpdatePlayerSkillLocked(userPlayerSkill);
					
					UserPlayerSkillDao.Create(userPlayerSkill);
					UserPlayerSkillList.Add(userPlayerSkill);
				}
				userPlayerSkill.ActionType = "Idle";
			}
		}

		/// <summary>
		/// The cost is read from NextPlayerSkillUpgrade before UpdatePlayerSkillInfo replaces it,
		/// so charging must stay first. MasterCoin is deducted from the per-wave temporary balance
		/// instead of going through SpendCurrency.
		/// </summary>
		public void UpgradeUserPlayerSkill(UserPlayerSkill userPlayerSkill, bool needSpend) {
			if (needSpend == true) {
				if (userPlayerSkill.NextPlayerSkillUpgrade.UpgradeCurrencyType == "MasterCoin") {
					UserData.TempMasterCoinForWave -= userPlayerSkill.NextPlayerSkillUpgrade.UpgradeCurrencyAmount;
				} else {
					SpendCurrency(userPlayerSkill.NextPlayerSkillUpgrade.UpgradeCurrencyType, userPlayerSkill.NextPlayerSkillUpgrade.UpgradeCurrencyAmount);
				}
			}

			// Offset 1 computes the upgrade rows for the level about to be reached. For example,
			// at level 2 Current becomes the level-3 row and Next the level-4 row, then Level is
			// incremented to 3.
			UpdatePlayerSkillInfo(userPlayerSkill, 1);
			userPlayerSkill.Level++;
			// The unlock check is repeated only when a skill first reaches level 1 while the map
			// type is MasterChallenge.
			if (userPlayerSkill.Level == 1 && CurrentMapType == "MasterChallenge") {
        UpdatePlayerSkillLocked(userPlayerSkill);
      }

			if (PlayerSkillId.CanSave(userPlayerSkill.PlayerSkillId)) {
				UserPlayerSkillDao.Save(userPlayerSkill);
			}

			CheckFinishUpgradeSkillTutorial();

			// Upgrading this particular skill flags every user obstacle for restoration.
			if (userPlayerSkill.PlayerSkillId == PlayerSkillId.CoinObstacleLevelUp) {
				RestoreObstacle();
			}
		}

		public void UpgradeUserPlayerSkill(UserPlayerSkill userPlayerSkill) {
			UpgradeUserPlayerSkill(userPlayerSkill, true);
		}

		/// <summary>
		/// Acts only on GemObstacleSummon. The charge uses the current upgrade's Amount cast to
		/// long, which drops any fraction, rather than UpgradeCurrencyAmount. The obstacles are
		/// then flagged for restoration.
		/// </summary>
		public void UseUserPlayerSkillByCurrency(UserPlayerSkill userPlayerSkill) {
			if (userPlayerSkill != null) {
				if (userPlayerSkill.PlayerSkillId == PlayerSkillId.GemObstacleSummon) {
					SpendCurrency(userPlayerSkill.CurrentPlayerSkillUpgrade.UpgradeCurrencyType, (long)userPlayerSkill.CurrentPlayerSkillUpgrade.Amount);
					RestoreObstacle();
				}
			}
		}

		public void RestoreObstacle() {
			foreach (UserObstacle userObstacle in UserObstacleList) {
				userObstacle.RestoreTriggerBySkill = true;
			}
		}

		/// <summary>
		/// Looks up the row at Level + offset; if none exists, it falls back to the row one level
		/// higher. For example, a level-0 skill with no level-0 row gets the level-1 row as
		/// Current, and also the level-1 row as Next. Next is null once the level passes the last
		/// defined row.
		/// </summary>
		public void UpdatePlayerSkillInfo(UserPlayerSkill userPlayerSkill, int levelOffset = 0) {
			userPlayerSkill.CurrentPlayerSkillUpgrade = GetPlayerSkillUpgrade(userPlayerSkill.PlayerSkillId, userPlayerSkill.Level + levelOffset);
			if (userPlayerSkill.CurrentPlayerSkillUpgrade == null) {
				userPlayerSkill.CurrentPlayerSkillUpgrade = GetPlayerSkillUpgrade(userPlayerSkill.PlayerSkillId, userPlayerSkill.Level + 1 + levelOffset);
			}
			userPlayerSkill.NextPlayerSkillUpgrade = GetPlayerSkillUpgrade(userPlayerSkill.PlayerSkillId, userPlayerSkill.Level + 1 + levelOffset);
		}

		/// <summary>
		/// Once a skill is unlocked it stays unlocked; the early return skips any re-check and
		/// save. A skill with UnlockWave 0 or less is always unlocked. On any map id above 1 every
		/// skill is unlocked. Otherwise it unlocks when the map's wave record reaches UnlockWave,
		/// the map has been completed, or CurrentWave reaches UnlockWave. For example, UnlockWave
		/// 10, WaveRecord 8, CompleteCount 0 and CurrentWave 10 unlocks through the last test.
		/// </summary>
		void UpdatePlayerSkillLocked(UserPlayerSkill userPlayerSkill) {
			if (userPlayerSkill.IsUnlocked == true) {
				return;
			}

			if (userPlayerSkill.PlayerSkill.UnlockWave > 0) {
				bool isUnlocked = UserData.CurrentMapId > 1;
				if (!isUnlocked) {
					UserMap userMap = this.GetUserMap(UserData.CurrentMapId);
					isUnlocked = (userMap != null && (userMap.WaveRecord >= userPlayerSkill.PlayerSkill.UnlockWave || userMap.CompleteCount > 0)) || UserData.CurrentWave >= userPlayerSkill.PlayerSkill.UnlockWave;
				}
				userPlayerSkill.IsUnlocked = isUnlocked;
			} else {
				userPlayerSkill.IsUnlocked = true;
			}

			// The record is saved only for ids accepted by CanSave, and the commit only happens
			// when the result is unlocked.
			if (PlayerSkillId.CanSave(userPlayerSkill.PlayerSkillId)) {
				UserPlayerSkillDao.Save(userPlayerSkill);
				if (userPlayerSkill.IsUnlocked) {
					CommitUnitOfWork();
					CommitDatabase();
				}
			}
		}

		/// <summary>
		/// Only active skills move to Cooldown. Any skill passed here also clears the current
		/// selection.
		/// </summary>
		public void ActivatePlayerSkill(UserPlayerSkill userPlayerSkill, int referenceId = 0) {
			if (userPlayerSkill == null) {
				return;
			}

			if (userPlayerSkill.IsActiveSkill()) {
				userPlayerSkill.ActionType = "Cooldown";
			}

			SelectUserPlayerSkill(null);
		}

		public void SelectUserPlayerSkill(UserPlayerSkill userPlayerSkill) {
			UserData.SelectedPlayerSkill = userPlayerSkill;
		}

		/// <summary>
		/// Advances one step through Active, then Cooldown, then Idle, under _playerSkillLock. Idle
		/// and any other action type stay unchanged.
		/// </summary>
		public void UpdatePlayerSkill(UserPlayerSkill userPlayerSkill) {
			lock (_playerSkillLock) {
				if (userPlayerSkill.ActionType == "Active") {
					userPlayerSkill.ActionType = "Cooldown";
				} else if (userPlayerSkill.ActionType == "Cooldown") {
					userPlayerSkill.ActionType = "Idle";
				}
			}
		}

		/// <summary>
		/// Returns true as soon as one unlocked skill has a next upgrade priced in Coin that can be
		/// paid now. Upgrades priced in other currencies are ignored.
		/// </summary>
		public bool CanUpgradeUnlockedPlayerSkill() {
			foreach (UserPlayerSkill userPlayerSkill in UserPlayerSkillList) {
				if (userPlayerSkill.IsUnlocked == false) {
					continue;
				}

				if (userPlayerSkill.NextPlayerSkillUpgrade == null) {
					continue;
				}

				if (userPlayerSkill.NextPlayerSkillUpgrade.UpgradeCurrencyType != "Coin") {
					continue;
				}

				if (!CanSpendCurrency("Coin", userPlayerSkill.NextPlayerSkillUpgrade.UpgradeCurrencyAmount)) {
					continue;
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Candidates are Master skills that still have a next upgrade. Shuffle runs on the
		/// filtered copy, so UserPlayerSkillList keeps its order. If there are fewer candidates
		/// than requested the result is empty. For example, 5 candidates with numOfSkill 3 returns
		/// the first 3 after shuffling, while 2 candidates returns none.
		/// </summary>
		public List<UserPlayerSkill> GetRandomMasterUserPlayerSkill(int numOfSkill) {
			var returnUserPlayerSkills = new List<UserPlayerSkill>();
			var availableUserPlayerSkill = UserPlayerSkillList.Where (x => (x.PlayerSkill.PlayerSkillType == "MasterActive" || x.PlayerSkill.PlayerSkillType == "MasterPassive") && x.NextPlayerSkillUpgrade != null).ToList();
			if (availableUserPlayerSkill != null && availableUserPlayerSkill.Count >= numOfSkill) {
				availableUserPlayerSkill.Shuffle();
				for (int ii = 0; ii < numOfSkill; ii++) {
					returnUserPlayerSkills.Add(availableUserPlayerSkill[ii]);
				}
			}

			return returnUserPlayerSkills;
		}

		[Preload]
		public List<StoreProduct> StoreProductList {
			get {
				if (_StoreProductList == null) {
					_StoreProductList = StoreProductDao.GetAll ().ToList();
				}
				return _StoreProductList;
			}
		}

		public StoreProduct GetStoreProduct(int storeProductId) {
			return StoreProductList.FirstOrDefault (x => x.StoreProductId == storeProductId);
		}

		/// <summary>
		/// Uses First, so an unknown sku throws InvalidOperationException instead of returning
		/// null.
		/// </summary>
		public StoreProduct GetStoreProductBySku(string sku) {
			return StoreProductList.First (x => x.Sku == sku);
		}

		[Preload]
		public List<StoreProductBundle> StoreProductBundleList {
			get {
				if (_StoreProductBundleList == null) {
					_StoreProductBundleList = StoreProductBundleDao.GetAll ().ToList();
				}
				return _StoreProductBundleList;
			}
		}

		public StoreProductBundle GetStoreProductBundle(int storeProductId) {
			return StoreProductBundleList.FirstOrDefault (x => x.StoreProductId == storeProductId);
		}

		/// <summary>
		/// On first load each record is linked to its StoreProduct, and every countdown is turned
		/// off until a bundle is chosen for display.
		/// </summary>
		[Preload]
		public List<UserStoreProductBundle> UserStoreProductBundleList {
			get {
				if (_UserStoreProductBundleList == null) {
					_UserStoreProductBundleList = UserStoreProductBundleDao.GetAll ().ToList();

					foreach (var userStoreProductBundle in _UserStoreProductBundleList) {
						userStoreProductBundle.StoreProduct = GetStoreProduct(userStoreProductBundle.StoreProductId);
						userStoreProductBundle.ActiveCountdown = false;
					}
				}
				return _UserStoreProductBundleList;
			}
		}

		/// <summary>
		/// Creates a user row for each Bundle product that has none, unpurchased and with the
		/// product's BundleDuration as remaining time. Every bundle visited has its countdown
		/// turned off.
		/// </summary>
		public void InitUserStoreProductBundle() {
			foreach (StoreProduct storeProduct in StoreProductList.Where(x => x.ProductType == "Bundle")) {
				UserStoreProductBundle userStoreProductBundle = UserStoreProductBundleList.FirstOrDefault(x => x.StoreProductId == storeProduct.StoreProductId);
				if (userStoreProductBundle == null) {
					userStoreProductBundle = new UserStoreProductBundle() { 
						StoreProductId = storeProduct.StoreProductId,
						Purchased = false,
						RemainTime = storeProduct.BundleDuration
					};

					UserStoreProductBundleDao.Create(userStoreProductBundle);
					UserStoreProductBundleList.Add(userStoreProductBundle);
					userStoreProductBundle.StoreProduct = GetStoreProduct(userStoreProductBundle.StoreProductId);
				}
				userStoreProductBundle.ActiveCountdown = false;
			}
		}

		/// <summary>
		/// Takes the first record in list order that still has time, is unpurchased, has a product,
		/// and has an id of 303 or less. The match is marked as counting down and remembered.
		/// </summary>
		public UserStoreProductBundle GetAvailableUserStoreProductBundleOld() {
			UserStoreProductBundle availableStoreProductBundle = UserStoreProductBundleList.FirstOrDefault(x => x.RemainTime > 0 && x.Purchased == false && x.StoreProduct != null && x.StoreProductId <= 303);
			if (availableStoreProductBundle != null) {
				availableStoreProductBundle.ActiveCountdown = true;
				_activeUserStoreProductBundle = availableStoreProductBundle;
			}
			return availableStoreProductBundle;
		}

		/// <summary>
		/// Tries bundle ids in a fixed order and returns the first with time left that is not
		/// purchased. Bundle 301 comes first. Past it, a gate must hold: SellerBundleShow, or wave
		/// 15 of map 1 completed (&amp;&amp; binds tighter than ||), or game speed enabled. If 301
		/// was bought the order is 302, 303. Otherwise it is 305, 302, 303 with game speed enabled,
		/// or 306, 302, 303 without. Any missing record in the chain returns null at once.
		/// </summary>
		public UserStoreProductBundle GetAvailableUserStoreProductBundle() {
			UserStoreProductBundle targetUserStoreProductBundle = null;
			UserStoreProductBundle availableStoreProductBundle = null;

			// always recgnize as going starter bundle first until expired
			availableStoreProductBundle = GetUserStoreProductBundle(301);
			if (availableStoreProductBundle == null) {
				return null;
			}

			if (availableStoreProductBundle.RemainTime > 0 && availableStoreProductBundle.Purchased == false) {
				targetUserStoreProductBundle = availableStoreProductBundle;
			} else {
				// If the gate is false this branch picks nothing and the method returns null. For
				// example, 301 expired and unpurchased, wave 15 not completed and game speed off
				// gives null.
				UserWave userWave = GetUserWave(1, 15);
				bool isWave15Passed = (UserStats.SellerBundleShow || userWave != null && userWave.CompleteCount >= 1);
				if (isWave15Passed || UserStats.EnabledGameSpeed) {
					// player alr purchased starter bundle
					if (availableStoreProductBundle.Purchased) {
						availableStoreProductBundle = GetUserStoreProductBundle(302);
						if (availableStoreProductBundle == null) {
							return null;
						}
						if (availableStoreProductBundle.RemainTime > 0 && availableStoreProductBundle.Purchased == false) {
							targetUserStoreProductBundle = availableStoreProductBundle;
						} else {
							availableStoreProductBundle = GetUserStoreProductBundle(303);
							if (availableStoreProductBundle == null) {
								return null;
							}
							if (availableStoreProductBundle.RemainTime > 0 && availableStoreProductBundle.Purchased == false) {
								targetUserStoreProductBundle = availableStoreProductBundle;
							}
						}
					} else {
						// player complete tutorial
						if (UserStats.EnabledGameSpeed) {
							availableStoreProductBundle = GetUserStoreProductBundle(305);
							if (availableStoreProductBundle == null) {
								return null;
							}
							if (availableStoreProductBundle.RemainTime > 0 && availableStoreProductBundle.Purchased == false) {
								targetUserStoreProductBundle = availableStoreProductBundle;
							} else {
								availableStoreProductBundle = GetUserStoreProductBundle(302);
								if (availableStoreProductBundle == null) {
									return null;
								}
								if (availableStoreProductBundle.RemainTime > 0 && availableStoreProductBundle.Purchased == false) {
									targetUserStoreProductBundle = availableStoreProductBundle;
								} else {
									availableStoreProductBundle = GetUserStoreProductBundle(303);
									if (availableStoreProductBundle == null) {
										return null;
									}
									if (availableStoreProductBundle.RemainTime > 0 && availableStoreProductBundle.Purchased == false) {
										targetUserStoreProductBundle = availableStoreProductBundle;
									}
								}
							}
						} else {
							availableStoreProductBundle = GetUserStoreProductBundle(306);
							if (availableStoreProductBundle == null) {
								return null;
							}

							if (availableStoreProductBundle.RemainTime > 0 && availableStoreProductBundle.Purchased == false) {
								targetUserStoreProductBundle = availableStoreProductBundle;
							} else {
								availableStoreProductBundle = GetUserStoreProductBundle(302);
								if (availableStoreProductBundle == null) {
									return null;
								}
								if (availableStoreProductBundle.RemainTime > 0 && availableStoreProductBundle.Purchased == false) {
									targetUserStoreProductBundle = availableStoreProductBundle;
								} else {
									availableStoreProductBundle = GetUserStoreProductBundle(303);
									if (availableStoreProductBundle == null) {
										return null;
									}
									if (availableStoreProductBundle.RemainTime > 0 && availableStoreProductBundle.Purchased == false) {
										targetUserStoreProductBundle = availableStoreProductBundle;
									}
								}
							}
						}
					}
				}
			}

			// The chosen bundle starts its countdown and is remembered for CheatNextStarterBundle.
			if (targetUserStoreProductBundle != null) {
				targetUserStoreProductBundle.ActiveCountdown = true;
				_activeUserStoreProductBundle = targetUserStoreProductBundle;
			}

			return targetUserStoreProductBundle;
		}

		public UserStoreProductBundle GetUserStoreProductBundle(int storeProductId) {
			return UserStoreProductBundleList.FirstOrDefault (x => x.StoreProductId == storeProductId);
		}

		/// <summary>
		/// Rewards are granted only the first time: the Purchased flag is set and saved before
		/// granting, so a repeat call only commits. Remaining time is zeroed so the selection logic
		/// skips this bundle. Coin, gems and a tower piece are each granted only when positive.
		/// </summary>
		public void EarnUserStoreProductBundle(StoreProduct storeProduct) {
			UserStoreProductBundle userStoreProductBundle = GetUserStoreProductBundle(storeProduct.StoreProductId);
			if (userStoreProductBundle.Purchased == false) {
				userStoreProductBundle.RemainTime = 0;
				userStoreProductBundle.Purchased = true;
				UserStoreProductBundleDao.Save(userStoreProductBundle);

				StoreProductBundle storeProductBundle = GetStoreProductBundle(storeProduct.StoreProductId);
				if (storeProductBundle.CoinAmount > 0) {
					EarnCoin(storeProductBundle.CoinAmount);
				}
				if (storeProductBundle.GemAmount > 0) {
					EarnGem(storeProductBundle.GemAmount);
				}
				if (storeProductBundle.TowerId > 0) {
					GachaTowerPiece("Coin", 0, "Legendary", storeProductBundle.TowerId);
				}

				LogBundle(storeProduct.StoreProductId);
			}
			CommitUnitOfWork();
			CommitDatabase();
		}

		/// <summary>
		/// Grants the seller bundle only while game speed is not yet enabled, and calls
		/// EnableGameSpeed as part of the grant. No purchase record is written here; the
		/// EnabledGameSpeed check is the only guard.
		/// </summary>
		public void EarnUserStoreProductSellerBundle(StoreProduct storeProduct) {
			if (UserStats.EnabledGameSpeed == false) {
				StoreProductBundle storeProductBundle = GetStoreProductBundle(storeProduct.StoreProductId);
				if (storeProductBundle.CoinAmount > 0) {
					EarnCoin(storeProductBundle.CoinAmount);
				}
				if (storeProductBundle.GemAmount > 0) {
					EarnGem(storeProductBundle.GemAmount);
				}
				if (storeProductBundle.TowerId > 0) {
					GachaTowerPiece("Coin", 0, "Legendary", storeProductBundle.TowerId);
				}

				EnableGameSpeed();

				LogBundle(storeProduct.StoreProductId);
				CommitUnitOfWork();
				CommitDatabase();
			}
		}

		/// <summary>
		/// The cheat flag overrides everything. Otherwise the bundle shows only on map 1 at wave
		/// 15, when that wave's record exists, game speed is off, and CompleteCount is exactly 1.
		/// For example, a second completion (count 2) returns false.
		/// </summary>
		public bool IsShowSellerBundle() {
			if (CheatForceSalemanBundle) {
				return true;
			}

			if (UserData.CurrentMapId == 1 && UserData.CurrentWave == 15) {
				UserWave userWave = GetUserWave(UserData.CurrentMapId, UserData.CurrentWave);
				if (userWave != null) {
					if (UserStats.EnabledGameSpeed == false && userWave.CompleteCount == 1) {
						return true;
					} else {
						return false;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Grants coin, gems and orbs with no purchase tracking, so each call grants again. It
		/// commits every time.
		/// </summary>
		public void EarnStoreProductPackageBundle(StoreProduct storeProduct) {
			StoreProductBundle storeProductBundle = GetStoreProductBundle(storeProduct.StoreProductId);
			if (storeProductBundle.CoinAmount > 0) {
				EarnCoin(storeProductBundle.CoinAmount);
			}
			if (storeProductBundle.GemAmount > 0) {
				EarnGem(storeProductBundle.GemAmount);
			}
			if (storeProductBundle.OrbAmount > 0) {
				EarnOrb(storeProductBundle.OrbAmount);
			}
			CommitUnitOfWork();
			CommitDatabase();
		}

		public StoreProduct GetSellerStoreProduct() {
			return StoreProductList.FirstOrDefault(x => x.ProductType == "SellerBundle");
		}

		/// <summary>
		/// Expires the bundle last chosen by either selection method, so the next
		/// GetAvailableUserStoreProductBundle call moves on to the next id in its order.
		/// </summary>
		public void CheatNextStarterBundle() {
			if (_activeUserStoreProductBundle != null) {
				_activeUserStoreProductBundle.RemainTime = 0;
				UserStoreProductBundleDao.Save(_activeUserStoreProductBundle);
				_activeUserStoreProductBundle = null;
			}
		}

		#region TowerSlot
		[Preload]
		public List<TowerSlot> TowerSlotList {
			get {
				if (_TowerSlotList == null) {
					_TowerSlotList = TowerSlotDao.GetAll ().ToList();
				}
				return _TowerSlotList;
			}
		}

		public TowerSlot GetTowerSlot(int slot) {
			return TowerSlotList.FirstOrDefault (x => x.Slot == slot);
		}

		[Preload]
		public List<UserTowerSlot> UserTowerSlotList {
			get {
				if (_UserTowerSlotList == null) {
					_UserTowerSlotList = new List<UserTowerSlot>(UserTowerSlotDao.GetAll ().ToList());
				}
				return _UserTowerSlotList;
			}
		}

		public UserTowerSlot GetUserTowerSlot(int slot) {
			return UserTowerSlotList.FirstOrDefault (x => x.Slot == slot);
		}

		public UserTowerSlot GetUserTowerSlot(UserTower userTower) {
			return UserTowerSlotList.FirstOrDefault (x => x.TowerId == userTower.TowerId);
		}

		/// <summary>
		/// Two passes. First, existing slots get their definition and tower group attached and a
		/// fresh, empty buff list that replaces any previous one. Second, any slot defined in
		/// TowerSlotList without a user row is created with TowerId 0. The new slot is unlocked
		/// only when its UnlockOrder is 0.
		/// </summary>
		public void InitUserTowerSlot() {
			foreach (var userTowerSlot in UserTowerSlotList) {
				userTowerSlot.TowerSlot = GetTowerSlot(userTowerSlot.Slot);
				userTowerSlot.AssignTowerGroup(GetUserTowerGroupByTowerId(userTowerSlot.TowerId));
				userTowerSlot.BuffTowerList = new List<UserTowerGroup>();
			}

			foreach (var towerSlot in TowerSlotList) {
				UserTowerSlot userTowerSlot = GetUserTowerSlot(towerSlot.Slot);
				if (userTowerSlot == null) {
					userTowerSlot = new UserTowerSlot() { 
						Slot = towerSlot.Slot,
						TowerId = 0,
						Unlocked = towerSlot.UnlockOrder == 0,
					};
					UserTowerSlotDao.Create(userTowerSlot);
					UserTowerSlotList.Add(userTowerSlot);
					userTowerSlot.AssignTowerGroup(GetUserTowerGroupByTowerId(userTowerSlot.TowerId));
					userTowerSlot.TowerSlot = towerSlot;
					userTowerSlot.BuffTowerList = new List<UserTowerGroup>();
				}
			}
		}
		#endregion
		
		#region Tower
		/// <summary>
		/// ToDictionary throws ArgumentException if two towers share a TowerId.
		/// </summary>
		[Preload]
		public Dictionary<int, Tower> TowerDict {
			get {
				if (_TowerDict == null) {
					_TowerDict = TowerDao.GetAll ().ToDictionary(x => x.TowerId);
				}
				return _TowerDict;
			}
		}
		
		public Tower GetTower(int towerId) {
			if (TowerDict.ContainsKey(towerId)) {
				return TowerDict[towerId];
			}
			return null;
		}

		/// <summary>
		/// The getter only creates an empty dictionary and never loads entries into it.
		/// GetTowerGroup returns null for any id that has not been added.
		/// </summary>
		Dictionary<int, TowerGroup> TowerGroupDictionary {
			get {
				if (_towerGroupDictionary == null) {
					_towerGroupDictionary = new Dictionary<int, TowerGroup>();
				}
				return _towerGroupDictionary;
			}
		}

		public TowerGroup GetTowerGroup(int groupId) {
			if (TowerGroupDictionary.ContainsKey(groupId)) {
				return TowerGroupDictionary[groupId];
			}
			return null;
		}
		#endregion
		
		#region TowerUpgrade
		[Preload]
		public List<TowerUpgrade> TowerUpgradeList {
			get {
				if (_TowerUpgradeList == null) {
					_TowerUpgradeList = TowerUpgradeDao.GetAll ().ToList();
				}
				return _TowerUpgradeList;
			}
		}
		
		/// <summary>
		/// Matches growth type and level exactly; returns null when no row fits.
		/// </summary>
		public TowerUpgrade GetTowerUpgrade(string growType, int level) {
			return TowerUpgradeList.FirstOrDefault (x => x.GrowthType == growType && x.Level == level);
		}
		#endregion
		
		#region TowerSkill
		/// <summary>
		/// Keyed by TowerId, so there is at most one skill per tower. A duplicate TowerId makes
		/// ToDictionary throw.
		/// </summary>
		[Preload]
		public Dictionary<int, TowerSkill> TowerSkillDict {
			get {
				if (_TowerSkillDict == null) {
					_TowerSkillDict = TowerSkillDao.GetAll ().ToDictionary(x => x.TowerId);
				}
				return _TowerSkillDict;
			}
		}
		
		public TowerSkill GetTowerSkill(UserTower userTower) {
			if (TowerSkillDict.ContainsKey(userTower.TowerId)) {
				return TowerSkillDict[userTower.TowerId];
			}
			return null;
		}
		#endregion
		
		#region TowerGachaLevel
		[Preload]
		public List<TowerGachaLevel> TowerGachaLevelList {
			get {
				if (_TowerGachaLevelList == null) {
					_TowerGachaLevelList = TowerGachaLevelDao.GetAll ().ToList();
				}
				return _TowerGachaLevelList;
			}
		}
		
		/// <summary>
		/// Rows are shared by rarity, so all towers of the same rarity use the same level table.
		/// </summary>
		public TowerGachaLevel GetTowerGachaLevel(UserTower userTower, int gachaLevel) {
			return TowerGachaLevelList.FirstOrDefault (x => x.Rarity == userTower.Tower.Rarity && x.Level == gachaLevel);
		}

		/// <summary>
		/// Falls back to the level-1 row when the tower has no current gacha level. Buff and
		/// Special towers use their own multiplier; every other type, including null, uses the
		/// normal one.
		/// </summary>
		public float GetTowerGachaLevelMultiplier(UserTower userTower) {
			var towerGachagLevel = userTower.CurrentTowerGachaLevel;
			if (towerGachagLevel == null) {
				towerGachagLevel = GetTowerGachaLevel(userTower, 1);
			}
			switch (userTower.Tower.TowerType) {
				case "Buff":
					return towerGachagLevel.BuffMultiplier;
				case "Special":
					return towerGachagLevel.SpecialMultiplier;
				default:
					return towerGachagLevel.NormalMultiplier;
			}
		}
		#endregion

	}
}
