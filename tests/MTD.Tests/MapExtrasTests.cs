using System;
using System.Collections.Generic;
using System.Linq;
using MTD.Business;
using MTD.Views;
using UnityEngine;
using Xunit;

namespace MTD.Tests
{
	/// <summary>
	/// The element-boss and master-challenge maps, player skills, the salesman and the bonusman.
	/// </summary>
	public class MapExtrasTests : GameFixture
	{
		/// <summary>
		/// After the first map is done, picks a map group from the map choice and starts its waves.
		/// </summary>
		private void PlayMapGroup(int mapGroupId)
		{
			StartAfterTutorial();
			UserService.GetUserMap(1).CompleteCount = 1;
			Tap("HUDView", "OnSettingButtonClick");
			Tap("SettingPanelView", "OnMapSelectButtonClick");
			Assert.True(Tap("NewSelectMapPanelView", "OnMapButtonClick", mapGroupId));
			Tap("MainMenuView", "OnTowerSetupConfirmButtonClick");
		}

		/// <summary>
		/// Runs the game, taking the bonusman's gifts, until done or the time is up.
		/// </summary>
		private bool RunUntil(Func<bool> done, int seconds = 400)
		{
			for (int i = 0; i < seconds && !done(); i++)
			{
				Wait(1f);
				Tap("EarnPanelView", "OnConfirmButtonClick");
			}
			return done();
		}

		/// <summary>
		/// Taps the skill's shown HUD button, then the map where the enemy is.
		/// </summary>
		private void Cast(int playerSkillId, EnemyView enemy)
		{
			SkillButtons().First(x => x.UserPlayerSkill.PlayerSkillId == playerSkillId).OnSkillButtonClick();
			Input.Click(enemy.transform.position);
		}

		private static IEnumerable<PlayerSkillButtonView> SkillButtons()
		{
			return SceneContent.Objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<PlayerSkillButtonView>()).Where(x => x != null);
		}

		private void PlaceTowerOnSlot5()
		{
			UserService.GachaTowerPiece("Coin", 0, "Common", 1);
			Tap("MainMenuView", "OnOpenEditButtonClick");
			Tap("TowerSlot_5/TowerView(Clone)", "CheckOpenTowerInfo");
			Tap("SelectTowerElement(Clone)", "OnSelectButtonClick");
			Tap("MainMenuView", "OnCloseEditButtonClick");
		}

		private void ChooseElementSkills()
		{
			foreach (int skillId in new[] { PlayerSkillId.FireDamageBuff, PlayerSkillId.LightningDamageBuff, PlayerSkillId.IceDamageBuff })
			{
				Tap("ChooseSkillPanelView", "OnSkillButtonClick", skillId);
			}
		}

		[Fact]
		public void ElementBossMeetsThePlayerAndFallsToTheChosenSkills()
		{
			PlayMapGroup(2);
			Assert.Equal(MapType.Element, UserService.CurrentMapType);
			Assert.True(RunUntil(() => Shows("ChooseSkillPanelView")));
			Assert.Equal("Fire", Text("BossElementText"));
			long damage = UserData.TotalDamage;
			ChooseElementSkills();
			Assert.True(RunUntil(() => Shows("FinishElementMapPanelView"), 10));
			Assert.True(UserData.TotalDamage > damage);
			Assert.Equal(1, UserService.GetUserMap(3).CompleteCount);
		}

		[Fact]
		public void ElementBossSurvivesADamageBelowTheLowestRankAndTheMapIsLost()
		{
			PlayMapGroup(2);
			Assert.True(RunUntil(() => Shows("ChooseSkillPanelView")));
			UserData.TotalDamage = long.MinValue / 2;
			ChooseElementSkills();
			Assert.True(RunUntil(() => Shows("LoseElementWavePanelView"), 10));
			Assert.Equal(0, UserService.GetUserMap(3).CompleteCount);
		}

		[Fact]
		public void APlayerSkillUnlockedByItsWaveIsUpgradedThenCastAtAnEnemy()
		{
			StartAfterTutorial();
			PlaceTowerOnSlot5();
			Assert.True(RunUntil(() => UserData.CurrentWave == 2 && UserData.ActionType == GameActionType.WaveActive, 60));
			UserPlayerSkill skill = UserService.GetUserPlayerSkill(PlayerSkillId.AOEDamage);
			Assert.True(skill.IsUnlocked);
			long coin = UserData.UserCoin;
			Tap("MainMenuView", "OnOpenMenuButtonClick");
			Assert.True(Tap("PlayerSkillPanelView", "OnSkillButtonClick", PlayerSkillId.AOEDamage));
			Assert.Equal(2, skill.Level);
			Assert.Equal(coin - skill.CurrentPlayerSkillUpgrade.UpgradeCurrencyAmount, UserData.UserCoin);
			Tap("MainMenuView", "OnCloseMenuButtonClick");

			Wait(5f);
			EnemyView enemy = Root.ViewManager.MapView.EnemyViewList.First(x => x.CanTarget());
			Cast(PlayerSkillId.AOEDamage, enemy);
			Wait(4f);
			Assert.Equal(SkillActionType.Cooldown, skill.ActionType);
			Assert.True(enemy.IsDead());
			// The cooldown goes on after edit hid the HUD.
			Tap("MainMenuView", "OnOpenEditButtonClick");
			Tap("MainMenuView", "OnCloseEditButtonClick");
			Wait(skill.CurrentPlayerSkillUpgrade.CooldownTime);
			Assert.Equal(SkillActionType.Idle, skill.ActionType);
		}

		[Fact]
		public void MasterChallengeOffersPowerUpsThenItsHeroStealsTheChest()
		{
			PlayMapGroup(3);
			MapView mapView = Root.ViewManager.MapView;
			Assert.NotNull(mapView.StaticStandbyMasterChallengeEnemyView);
			// The boss casts from its hidden skills.
			Assert.NotEmpty(mapView.StaticStandbyMasterChallengeEnemyView.Enemy.GetHiddenSkill());
			Assert.True(RunUntil(() => Shows("SelectBuffOrTowerView"), 30));
			Assert.Equal("Pick a master skill to power up.", Text("SelectBuffOrTowerView/DialogText"));
			Assert.Contains(Text("ChoiceText3"), UserService.PlayerSkillList.Select(x => UserService.GetOtherText(OtherTextType.PlayerSkillName, x.PlayerSkillId)));
			Tap("SelectBuffOrTowerView", "OnSelectButtonClick", 0);
			// Only the master skills' buttons and balance show on its HUD.
			Assert.False(Shows("CoinText"));
			Assert.All(SkillButtons(), x => Assert.Equal(PlayerSkillType.MasterActive, x.UserPlayerSkill.PlayerSkill.PlayerSkillType));
			// The meteor, whichever power-up was picked, clears the first wave.
			UserPlayerSkill meteor = UserService.GetUserPlayerSkill(PlayerSkillId.MasterAOEDamage);
			UserService.UpgradeUserPlayerSkill(meteor, false);
			Assert.True(RunUntil(() =>
			{
				EnemyView enemy = mapView.EnemyViewList.FirstOrDefault(x => !x.IsDead());
				if (enemy != null && meteor.ActionType == SkillActionType.Idle)
				{
					Cast(PlayerSkillId.MasterAOEDamage, enemy);
				}
				return UserData.CurrentWave == 2;
			}, 60));

			Assert.True(RunUntil(() => Shows("SelectBuffOrTowerView"), 30));
			Assert.Equal("Pick a tower to join the fight.", Text("SelectBuffOrTowerView/DialogText"));
			Tap("SelectBuffOrTowerView", "OnSelectButtonClick", 0);
			Assert.True(RunUntil(() => mapView.EnemyViewList.Any(x => x is MasterChallengeHeroView), 60));
			// Held in another clip as its cooldown runs out, the hero casts at its next walk.
			MasterChallengeHeroView hero = mapView.EnemyViewList.OfType<MasterChallengeHeroView>().First();
			hero.EnemyAnimator.PlayAnimation("Stunned", true);
			Wait(6f);
			hero.EnemyAnimator.PlayAnimation("Walk", true);
			Wait(0.1f);
			Assert.Equal("SkillAttack", hero.EnemyAnimator.CurrentAnimation);
			Assert.True(RunUntil(() => Shows("LoseMasterWavePanelView"), 120));
			Assert.Equal("Waves cleared: 1", Text("TextCompleteWaveTitle"));
			Assert.StartsWith(UserService.GetWavePowerups(UserData.CurrentMapId, 1).WaveReward + "_", UserData.MasterChallengeResult);
			Assert.True(Tap("LoseMasterWavePanelView", "OnBtnTryAgainClick"));
			Assert.Equal(1, UserData.CurrentWave);
		}

		[Fact]
		public void AMasterChallengeWonToItsLastWavePaysItsMasterCoins()
		{
			PlayMapGroup(3);
			int mapId = UserData.CurrentMapId;
			// In the challenge a tower fights at its master level, which a master upgrade raises.
			UserTower tower = UserService.GetUserTower(1);
			Assert.Equal(1, tower.CorrectLevel);
			// The cost label follows the master level and reads the next upgrade then.
			int nextShown = 0;
			tower.PropertyChanged += (s, e) => nextShown = tower.NextMasterTowerUpgrade.Level;
			UserData.UserMasterCoin += tower.NextMasterTowerUpgrade.MasterCoinAmount;
			UserService.UpgradeTowerMaster(tower);
			Assert.Equal(2, tower.CorrectLevel);
			Assert.Equal(3, nextShown);
			while (UserService.GetWaveConfig(UserData.CurrentWave + 1, mapId) != null)
			{
				UserData.CurrentWave++;
			}
			long masterCoin = UserData.UserMasterCoin;
			// The last wave is won, as the player's smirk ends it.
			UserService.CompleteWave();

			Assert.True(RunUntil(() => Shows("FinishMasterMapPanelView"), 10));
			// The complete-wave part is what the cleared waves pay; the payout is the parts' sum.
			Assert.StartsWith(Enumerable.Range(1, UserData.CurrentWave).Sum(x => UserService.GetWavePowerups(mapId, x).WaveReward) + "_", UserData.MasterChallengeResult);
			Assert.Equal(masterCoin + UserData.MasterChallengeResult.Split('_').Sum(long.Parse), UserData.UserMasterCoin);
			Assert.Equal(1, UserService.GetUserMap(mapId).CompleteCount);

			// Out of the challenge it fights at its own level again.
			Assert.True(Tap("FinishMasterMapPanelView", "OnBtnSelectMapClick"));
			Assert.True(Tap("NewSelectMapPanelView", "OnMapButtonClick", 1));
			tower.Level = 3;
			Assert.Equal(3, tower.CorrectLevel);
		}

		[Fact]
		public void TheSalesmanAfterWaveFiveTradesCoinsForHisOffer()
		{
			// A saved game at wave 5 of map 1 with an upgraded tower on slot 5 and an area tower
			// on slot 2.
			StartAfterTutorial();
			PlaceTowerOnSlot5();
			Tap("MainMenuView", "OnOpenEditButtonClick");
			for (int i = 0; i < 3; i++)
			{
				Tap("TowerSlot_5/TowerView(Clone)", "OnUpgradeButtonClick");
			}
			Tap("MainMenuView", "OnCloseEditButtonClick");
			UserService.AssignTower(UserService.UserTowerGroupDictionary[6], UserService.UserTowerSlotList.First(x => x.Slot == 2));
			UserData.CurrentWave = 5;
			UserService.CommitUnitOfWork();
			UserService.CommitDatabase();
			Start();

			Assert.True(RunUntil(() => Shows("SalesmanPanelView"), 60));
			UserSalesman salesman = UserService.UserSalesman;
			UserService.EarnCoin(salesman.CostAmount);
			long coin = UserData.UserCoin, gem = UserData.UserGem, orb = UserData.UserOrb;
			Assert.True(Tap("SalesmanPanelView", "OnBuyButtonClick"));
			Assert.Equal(coin - salesman.CostAmount, UserData.UserCoin);
			Assert.Equal(salesman.ReceiveAmount, salesman.SalesmanOffer.OfferType == OfferType.Gem ? UserData.UserGem - gem : UserData.UserOrb - orb);
			Tap("EarnPanelView", "OnConfirmButtonClick");
			Assert.True(RunUntil(() => salesman.ActionType == NpcActionType.Cooldown, 20));
			Assert.Equal(GameActionType.WaveActive, UserData.ActionType);
			Assert.Equal(6, UserData.CurrentWave);
		}

		[Fact]
		public void TheSellerBundleAfterWaveFifteenAnswersUnpaidAndTheSalesmanLeaves()
		{
			StartAfterTutorial();
			UserData.CurrentWave = 15;
			UserService.CommitUnitOfWork();
			UserService.CommitDatabase();
			Start();
			// The wave is won, as the player's smirk ends it.
			UserService.CompleteWave();

			Assert.True(RunUntil(() => Shows("SalesmanBundlePanelView"), 30));
			long gem = UserData.UserGem;
			Assert.True(Tap("SalesmanBundlePanelView", "OnBuyButtonClick"));
			Assert.False(Root.ViewManager.StorePanelView.IsPurchasing);
			Assert.Equal(gem, UserData.UserGem);
			Tap("SalesmanBundlePanelView", "OnCloseButtonClick");
			Assert.True(RunUntil(() => UserData.ActionType == GameActionType.WaveActive, 20));
			Assert.Equal(16, UserData.CurrentWave);
		}

		[Fact]
		public void TheBonusmanBringsABonusBetweenWaves()
		{
			PlayMapGroup(2);
			int bonuses = UserService.UserBonusList.Count;
			for (int i = 0; i < 120 && !Shows("EarnPanelView"); i++)
			{
				Wait(1f);
			}
			Assert.Equal(NpcActionType.Leave, UserService.UserBonusman.ActionType);
			Assert.Equal(bonuses + 1, UserService.UserBonusList.Count);
			Assert.True(Tap("EarnPanelView", "OnConfirmButtonClick"));
			Assert.True(RunUntil(() => UserData.ActionType == GameActionType.WaveActive, 20));
			Assert.Equal(NpcActionType.Cooldown, UserService.UserBonusman.ActionType);
		}
	}
}
