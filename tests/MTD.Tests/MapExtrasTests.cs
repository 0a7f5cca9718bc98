using System.Linq;
using MTD.Business;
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
		/// Runs the game, taking the bonusman's gifts, until the panel shows or the time is up.
		/// </summary>
		private bool RunUntil(string panel, int seconds = 400)
		{
			for (int i = 0; i < seconds && !Panels().Contains(panel); i++)
			{
				Wait(1f);
				Tap("EarnPanelView", "OnConfirmButtonClick");
			}
			return Panels().Contains(panel);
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
			Assert.True(RunUntil("ChooseSkillPanelView"));
			long damage = UserData.TotalDamage;
			ChooseElementSkills();
			Assert.True(RunUntil("FinishElementMapPanelView", 10));
			Assert.True(UserData.TotalDamage > damage);
			Assert.Equal(1, UserService.GetUserMap(3).CompleteCount);
		}

		[Fact]
		public void ElementBossSurvivesADamageBelowTheLowestRankAndTheMapIsLost()
		{
			PlayMapGroup(2);
			Assert.True(RunUntil("ChooseSkillPanelView"));
			UserData.TotalDamage = long.MinValue / 2;
			ChooseElementSkills();
			Assert.True(RunUntil("LoseElementWavePanelView", 10));
			Assert.Equal(0, UserService.GetUserMap(3).CompleteCount);
		}

		[Fact]
		public void APlayerSkillIsUpgradedThenCastAtAnEnemy()
		{
			StartAfterTutorial();
			UserPlayerSkill skill = UserService.GetUserPlayerSkill(PlayerSkillId.AOEDamage);
			skill.IsUnlocked = true;
			long coin = UserData.UserCoin;
			Tap("MainMenuView", "OnOpenMenuButtonClick");
			Assert.True(Tap("PlayerSkillPanelView", "OnSkillButtonClick", PlayerSkillId.AOEDamage));
			Assert.Equal(2, skill.Level);
			Assert.Equal(coin - skill.CurrentPlayerSkillUpgrade.UpgradeCurrencyAmount, UserData.UserCoin);
			Tap("MainMenuView", "OnCloseMenuButtonClick");

			Assert.True(Tap("SkillButton(Clone)", "OnSkillButtonClick"));
			Assert.Same(skill, UserData.SelectedPlayerSkill);
			Wait(5f);
			var enemies = Root.ViewManager.MapView.EnemyViewList.ToList();
			UnityEngine.Input.Click(enemies[0].transform.position);
			Wait(4f);
			Assert.Equal(SkillActionType.Cooldown, skill.ActionType);
			Assert.True(enemies[0].IsDead());
		}
	}
}
