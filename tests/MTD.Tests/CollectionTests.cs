/*
 * Walks the tower and enemy collection screens of a game started past its tutorial. Each test
 * grants currencies or towers through the user service, taps scene handlers by object name and
 * method, and checks the saved user data, user stats and the texts shown. A Tap that returns false
 * was refused, so the false asserts pin which buttons are locked in a given state. The values are
 * read right after the grants, so later asserts measure only what the taps spent.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace MTD.Tests
{
	public class CollectionTests : GameFixture
	{
		[Fact]
		public void SummonsOfEachKindCountAndPayAndAGroupEvolves()
		{
			StartAfterTutorial();
			UserService.EarnCurrency("Gem", 100);
			UserService.EarnCurrency("Orb", 30);
			// Read after the grants, so each later currency assert measures only what the summons
			// cost.
			long orb = UserData.UserOrb, gem = UserData.UserGem;
			// The tower button is refused until the menu is opened; once it is, the same tap goes
			// through.
			Assert.False(Tap("MainMenuView", "OnTowerButtonClick"));
			Tap("MainMenuView", "OnOpenMenuButtonClick");
			Assert.True(Tap("MainMenuView", "OnTowerButtonClick"));
			Assert.True(Tap("TowerCollectionPanelView", "OnGachaButtonClick"));
			// Wave 5 done unlocks the rare orb summon.
			Assert.False(Tap("TowerGachaPanelView", "OnOrbGachaRareButtonClick"));
			Tap("TowerGachaPanelView", "OnCloseButtonClick");
			// Marks wave 5 of map 1 done, then closes and reopens the summon panel before the rare
			// orb summon is tried again.
			UserService.GetUserWave(1, 5).CompleteCount = 1;
			Tap("TowerCollectionPanelView", "OnGachaButtonClick");
			Assert.True(Tap("TowerGachaPanelView", "OnOrbGachaButtonClick"));
			// The plain orb summon costs 10 orbs and raises a confirm alert that has to be tapped
			// before the next summon.
			Assert.Equal(orb - 10, UserData.UserOrb);
			Assert.Contains("AlertPanelView", Panels());
			Assert.True(Tap("AlertPanelView", "OnConfirmButtonClick"));
			Wait(0.5f);
			Assert.True(Tap("TowerGachaPanelView", "OnOrbGachaRareButtonClick"));
			Tap("AlertPanelView", "OnConfirmButtonClick");
			Wait(0.5f);
			// 40 orbs spent in all: 10 for the plain summon, so the rare one cost 30.
			Assert.Equal(orb - 40, UserData.UserOrb);
			Assert.Equal(1, UserService.UserStats.OrbGachaRareCount);
			Assert.True(Tap("TowerGachaPanelView", "OnGemGachaEpicButtonClick"));
			Tap("AlertPanelView", "OnConfirmButtonClick");
			Wait(0.5f);
			// The epic gem summon costs 100 gems and counts once in the user stats.
			Assert.Equal(gem - 100, UserData.UserGem);
			Assert.Equal(1, UserService.UserStats.GemGachaEpicCount);
			// An epic summon gives at least one owned tower of Epic or Legendary rarity a gacha
			// level above zero.
			Assert.Contains(UserService.UserTowerDict.Values, x => x.GachaLevel > 0 && (x.Tower.Rarity == "Epic" || x.Tower.Rarity == "Legendary"));

			// A group with a next stage evolves from the evolve tab.
			UserService.GachaTowerPiece("Coin", 0, "Common", 7);
			UserService.EarnCurrency("EvoGem", 100);
			// The panel is closed and reached again through edit and the menu before the evolve
			// tab is opened.
			Tap("TowerGachaPanelView", "OnCloseButtonClick");
			Tap("MainMenuView", "OnCloseEditButtonClick");
			Tap("MainMenuView", "OnOpenMenuButtonClick");
			Tap("MainMenuView", "OnTowerButtonClick");
			Tap("TowerCollectionPanelView", "OnGachaButtonClick");
			Assert.True(Tap("TowerGachaPanelView", "OnBtnEvolveClick"));
			// In the evolve tab the orb summon is refused.
			Assert.False(Tap("TowerGachaPanelView", "OnOrbGachaButtonClick"));
			Assert.True(Tap("EvolveElement(Clone)", "OnBtnSelfClick"));
			Assert.True(Tap("TowerDetailPanelView", "OnBtnEvolveClick"));
			Assert.Equal(2, UserService.GetUserTowerGroup(7).EvolutionLevel);
			// The evolve leaves no evolution stone behind.
			Assert.Equal(0, UserData.UserEvolutionStone);
			// Five seconds let the evolve overlay come up; its name text must match the group's
			// current tower after the evolve.
			Wait(5f);
			Assert.Equal(UserService.GetTowerText("Name", UserService.GetUserTowerGroup(7).CurrentUserTower.TowerId), Text("EvolveTowerOverlayView/TowerNameText"));
			Assert.True(Tap("EvolveTowerOverlayView", "OnConfirmButtonClick"));
			// Confirming the overlay closes it and leaves the summon panel open.
			Assert.DoesNotContain("EvolveTowerOverlayView", Panels());
			Assert.Contains("TowerGachaPanelView", Panels());
		}

		[Fact]
		public void TheCollectionShowsAnOwnedTowerWhoseDetailUpgradesWithCoinsThenPowerStones()
		{
			StartAfterTutorial();
			UserService.GachaTowerPiece("Coin", 0, "Common", 1);
			UserService.EarnCurrency("Coin", 2000);
			UserService.EarnPowerStone(10);
			long coin = UserData.UserCoin;
			Tap("MainMenuView", "OnOpenMenuButtonClick");
			Assert.True(Tap("MainMenuView", "OnTowerButtonClick"));
			// One owned tower gives an unlock count starting at 1.
			Assert.StartsWith("Unlocked 1/", Text("UnlockText"));
			Assert.NotNull(GameObject.Find("NewIcon"));
			// One star a gacha level, on the tile and in the details; no evolution for this tower.
			Assert.True(Shows("SkillLevelContainer/Star1") && !Shows("SkillLevelContainer/Star2"));
			Assert.True(Tap("TowerCollectionElement(Clone)", "OnTowerButtonClick"));
			Assert.Equal(UserService.GetTowerText("Name", 1), Text("TowerNameText"));
			// Opening the tower's detail clears its new marker.
			Assert.Null(GameObject.Find("NewIcon"));
			Assert.Equal("Power Shot", Text("SkillNameText"));
			Assert.Equal("Hits its target for 200% of its attack.", Text("SkillDescriptionText"));
			Assert.True(Shows("TowerDetailPanelView/Star1") && !Shows("TowerDetailPanelView/Star2"));
			Assert.False(Tap("TowerDetailPanelView", "OnBtnEvolveClick"));
			// Six upgrade taps together spend 1400 coins and all ten power stones and leave the
			// level text at 6; the asserts do not split the cost per tap.
			for (int i = 0; i < 6; i++)
			{
				Tap("TowerDetailPanelView", "OnUpgradeButtonClick");
			}
			Assert.Equal(coin - 1400, UserData.UserCoin);
			Assert.Equal(0, UserData.UserPowerStone);
			Assert.Equal(UserService.GetUIText("LevelText") + " 6", Text("TowerLevelText"));

			// An Ultra tower's bar fills with the stones its label counts.
			UserService.GachaTowerPiece("Coin", 0, "Ultra", 33);
			var ultra = UserService.GetUserTowerGroupByTowerId(33);
			ultra.UltraCurrency = 1;
			// Init is called directly so the open detail redraws for the Ultra group.
			Root.ViewManager.TowerDetailPanelView.Init(ultra);
			Assert.Equal("1/2", Text("TowerDetailPanelView/GachaLevelText"));
			Assert.Equal(0.5f, Root.ViewManager.TowerDetailPanelView.GachaLevelProgress.fillAmount);
		}

		[Fact]
		public void TheEnemyCollectionShowsTheEnemyMetOnTheMapAndMarksItRead()
		{
			StartAfterTutorial();
			// Three seconds of play bring one enemy onto the map, so exactly one enemy is unlocked
			// and still new.
			Wait(3f);
			var met = UserService.UserEnemyDict.Values.Single(x => x.IsUnlocked);
			Assert.True(met.IsNew);
			Tap("MainMenuView", "OnOpenMenuButtonClick");
			Assert.True(Tap("MainMenuView", "OnEnemyButtonClick"));
			// The count reads 1 out of every enemy in the user's dictionary.
			Assert.Equal("1/" + UserService.UserEnemyDict.Count, Text("CountText"));
			Assert.Equal(UserService.GetEnemyText("Name", met.EnemyId), Text("NameText"));
			Assert.NotEmpty(Text("DescriptionText"));
			// Opening the enemy collection clears the met enemy's new marker.
			Assert.False(met.IsNew);
			// With a single enemy met, the next button is refused.
			Assert.False(Tap("EnemyCollectionPanelView", "OnNextButtonClick"));
		}
	}
}
