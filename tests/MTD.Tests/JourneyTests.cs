/*
 * Plays a new player's game through the shared fixture. Each test starts the scene, usually with
 * the tutorial marked done, advances simulated time with Wait, and taps scene handlers by object
 * name and method. Game state is read through the user service, the view manager and
 * Time.timeScale. To reach a state quickly, many tests set user data, tutorial steps or the game
 * action directly, then check which taps are refused and which panels are active.
 */
using System.Linq;
using MTD.Business;
using MTD.Views;
using UnityEngine;
using Xunit;

namespace MTD.Tests
{
	/// <summary>
	/// The jobs of a new player from the start: the tutorial, editing the towers, waves won and
	/// lost, time warp and try again, and the next map.
	/// </summary>
	public class JourneyTests : GameFixture
	{
		/// <summary>
		/// Path of the tower view placed under slot 5, used as the tap target for slot 5's
		/// handlers.
		/// </summary>
		const string Slot5 = "TowerSlot_5/TowerView(Clone)";

		[Fact]
		public void TheTutorialSummonsPlacesAndUpgradesATowerThroughTwoWaves()
		{
			// Started without finishing the tutorial, so the intro panel shows first.
			Start();
			Assert.Contains("IntroPanelView", Panels());
			// Thirty seconds bring the first wave's bubble.
			Wait(30f);
			Assert.Equal(UserService.GetUIText(Tutorial.Wave1Bubble), Text("BubbleText"));
			// Four bubble taps advance the lesson to the orb button.
			for (int i = 0; i < 4; i++)
			{
				Tap("TutorialView", "OnBubbleButtonClick");
			}
			Assert.True(Tap("TutorialView", "OnOrbButtonClick"));
			Assert.True(Tap("TowerGachaPanelView", "OnOrbGachaButtonClick"));
			Tap("AlertPanelView", "OnConfirmButtonClick");
			Wait(1f);
			Tap("TowerGachaPanelView", "OnCloseButtonClick");
			// Closing the summon panel in the tutorial leaves the game in edit mode, where slot 5
			// can take the new tower.
			Assert.True(ViewManager().IsEditMode);
			Assert.True(Tap(Slot5, "CheckOpenTowerInfo"));
			Assert.True(Tap("SelectTowerElement(Clone)", "OnSelectButtonClick"));
			// Slot 5 now holds tower 1.
			Assert.Equal(1, UserService.UserTowerSlotList.First(x => x.Slot == 5).TowerId);
			Assert.True(Tap("MainMenuView", "OnCloseEditButtonClick"));
			Tap("TutorialView", "OnBubbleButtonClick");
			// Wave 2's lesson waits for wave 2.
			Assert.False(UserService.IsTutorialStarted(Tutorial.Wave2Bubble));
			// Forty seconds let wave 1 finish, so wave 2 is current and its lesson shows.
			Wait(40f);

			Assert.Equal(2, UserData.CurrentWave);
			Assert.Equal(UserService.GetUIText(Tutorial.Wave2Bubble), Text("BubbleText"));
			// No banner text is left over, and the skills wait for their lesson.
			Assert.False(Shows("CompleteWaveText"));
			Assert.False(Tap("SkillButton(Clone)", "OnSkillButtonClick"));
			for (int i = 0; i < 3; i++)
			{
				Tap("TutorialView", "OnBubbleButtonClick");
			}
			Assert.True(Tap("MainMenuView", "OnOpenEditButtonClick"));
			// Taps the upgrade on slot 5's popover until the upgrade lesson is no longer started.
			while (UserService.IsTutorialStarted(Tutorial.Wave2UpgradeButton))
			{
				Assert.True(Tap("TowerPopover(Clone)#5", "OnUpgradeButtonClick"));
			}
			// The upgrades leave 130 coins.
			Assert.Equal(130, UserData.UserCoin);
			Tap("MainMenuView", "OnCloseEditButtonClick");
			Tap("TutorialView", "OnBubbleButtonClick");
			// Closing edit and tapping the bubble start the wave.
			Assert.Equal(GameActionType.WaveActive, UserData.ActionType);
			// The skill lesson waits for an enemy stepping down at Waypoint_9.
			Assert.False(UserService.IsTutorialStarted(Tutorial.Wave2ExclamationBubble));
			bool goDown = true;
			// Calls the map's waypoint step directly for a Small enemy at Waypoint_9 heading down,
			// which starts the skill lesson.
			ViewManager().MapView.GetNextWaypoint(new EnemyWave() { EnemyType = "Small" }, GameObject.Find("Waypoint_9").transform, ref goDown);
			Assert.True(UserService.IsTutorialStarted(Tutorial.Wave2ExclamationBubble));
		}

		[Fact]
		public void TheLastTutorialStepShowsTheHUDButtons()
		{
			StartAfterTutorial();
			Tap("MainMenuView", "OnOpenEditButtonClick");
			// Rewinds the last two steps, so closing edit starts the final bubble.
			UserService.GetUserTutorial(Tutorial.Wave3LikeBubble).ActionType = TutorialActionType.None;
			UserService.GetUserTutorial(Tutorial.Wave3CloseEdit).ActionType = TutorialActionType.Started;
			Assert.True(Tap("MainMenuView", "OnCloseEditButtonClick"));
			// Settings stay refused until that bubble is tapped; then both HUD buttons work.
			Assert.False(Tap("HUDView", "OnSettingButtonClick"));
			Assert.True(Tap("TutorialView", "OnBubbleButtonClick"));
			Assert.True(Tap("HUDView", "OnAchievementButtonClick") && Tap("HUDView", "OnSettingButtonClick"));
		}

		[Fact]
		public void InEditAPlacedTowerIsUpgradedAndRemoved()
		{
			StartAfterTutorial();
			UserService.GachaTowerPiece("Coin", 0, "Common", 1);
			Tap("MainMenuView", "OnOpenEditButtonClick");
			// Edit mode stops time.
			Assert.Equal(0f, Time.timeScale);
			Tap(Slot5, "CheckOpenTowerInfo");
			Tap("SelectTowerElement(Clone)", "OnSelectButtonClick");
			UserTower tower = UserService.UserTowerSlotList.First(x => x.Slot == 5).UserTowerGroup.CurrentUserTower;
			long coin = UserData.UserCoin;

			Tap(Slot5, "OnUpgradeButtonClick");
			// One upgrade takes the placed tower from level 1 to 2.
			Assert.Equal(2, tower.Level);
			// MAX and Remove show on no slot below the top level outside the set-up.
			Assert.False(Shows("LevelMaxText") || Shows("RemoveText"));
			Assert.True(UserData.UserCoin < coin);
			// The cost shown is the upgrade amount of level 3 for the tower's growth type, the
			// next level after 2.
			Assert.Contains(UserService.GetTowerUpgrade(tower.Tower.GrowthType, 3).UpgradeCurrencyAmount.ToString(),
				SceneContent.Objects.Where(g => g.name == "UpgradeCostText" && g.activeInHierarchy).Select(g => g.GetComponent<UnityEngine.UI.Text>().text));
			Tap(Slot5, "OnRemoveButtonClick");
			// Removing empties slot 5, leaving tower id 0.
			Assert.Equal(0, UserService.UserTowerSlotList.First(x => x.Slot == 5).TowerId);
			Tap("MainMenuView", "OnCloseEditButtonClick");
			Wait(1f);
			// Closing edit and waiting a second bring time back to 1.
			Assert.Equal(1f, Time.timeScale);
			Assert.False(Shows("EditModeDescriptionText"));
		}

		/// <summary>
		/// Without towers wave 1 is lost: the lose panel offers the time warp, which starts the
		/// map again from the checkpoint (wave 1) in tower setup; its confirm starts the wave.
		/// </summary>
		[Fact]
		public void ALostWaveShowsTheLosePanelAndTheTimeWarpStartsOverInTowerSetup()
		{
			StartAfterTutorial();
			Wait(60f);
			Assert.Equal(GameActionType.WaveLose, UserData.ActionType);
			Assert.Contains("LoseWavePanelView", Panels());

			Assert.True(Tap("LoseWavePanelView", "OnTimeWarpButtonClick"));
			Assert.True(Tap("TimeWarpPanelView", "OnHalfProgressButtonClick"));
			Assert.True(ViewManager().IsTowerSetupMode);
			Assert.DoesNotContain("LoseWavePanelView", Panels());
			// The set-up's overlay keeps the menu and edit out of reach until its confirm.
			Tap("MainMenuView", "OnOpenMenuButtonClick");
			Tap("MainMenuView", "OnOpenEditButtonClick");
			Assert.True(ViewManager().IsTowerSetupMode);
			Assert.True(Tap("MainMenuView", "OnTowerSetupConfirmButtonClick"));
			Assert.Equal(GameActionType.WaveActive, UserData.ActionType);
		}

		[Fact]
		public void TryAgainUsesTheFreeRetryThenSpendsGems()
		{
			StartAfterTutorial();
			Wait(60f);
			Tap("LoseWavePanelView", "OnTryAgainButtonClick");
			// The first retry is free: gems stay the same and a free-retry countdown starts.
			Assert.Equal("Free", Text("FreeRetryText"));
			long gem = UserData.UserGem;
			Assert.True(Tap("TryAgainPanelView", "OnTryAgainButtonClick"));
			Assert.Equal(gem, UserData.UserGem);
			Assert.True(UserData.FreeRetryRemainTime > 0);
			// Confirming the set-up restarts the wave, which is lost again after another 60 s.
			Tap("MainMenuView", "OnTowerSetupConfirmButtonClick");

			Wait(60f);
			Assert.True(Tap("LoseWavePanelView", "OnTryAgainButtonClick"));
			// The gem cost is read before the tap, while the paid retry config is current.
			long cost = UserService.GetCurrentRetryConfig().GemCost;
			Assert.True(Tap("TryAgainPanelView", "OnTryAgainButtonClick"));
			Assert.Equal(gem - cost, UserData.UserGem);
		}

		[Fact]
		public void AFinishedMapLeadsToTheChoiceOfTheNextMapWhichStartsInTowerSetup()
		{
			StartAfterTutorial();
			// Completes map 1 and sets FinishMap directly instead of playing the map out.
			UserService.GetUserMap(1).CompleteCount = 1;
			UserService.UpdateGameAction(GameActionType.FinishMap);
			Assert.Contains("FinishMapPanelView", Panels());
			Assert.True(Tap("FinishMapPanelView", "OnContinueButtonClick"));
			// The map choice cannot be closed once opened from the finish panel.
			Assert.False(Tap("NewSelectMapPanelView", "OnCloseButtonClick"));
			// Kept to check that the map change detached it.
			TowerView oldView = GameObject.Find(Slot5).GetComponent<TowerView>();

			// The map button with argument 2 selects map id 3.
			Assert.True(Tap("NewSelectMapPanelView", "OnMapButtonClick", 2));
			Assert.Equal(3, UserData.CurrentMapId);
			Assert.True(ViewManager().IsTowerSetupMode);
			Assert.DoesNotContain("FinishMapPanelView", Panels());
			// The views the map choice replaced no longer follow their slots.
			UserService.GachaTowerPiece("Coin", 0, "Common", 1);
			Tap(Slot5, "CheckOpenTowerInfo");
			Assert.True(Tap("SelectTowerElement(Clone)", "OnSelectButtonClick"));
			// Placing a tower after the map change leaves the old view with no tower.
			Assert.Null(oldView.UserTower);
			// The confirm closes the tower's card on its way back to the HUD.
			Assert.True(Tap("MainMenuView", "OnTowerSetupConfirmButtonClick"));
			Assert.False(Shows("TowerInfoView"));
		}

		[Fact]
		public void TheMapChoiceMarksLockedMapsAndWithoutEnergyRefillsItForGems()
		{
			StartAfterTutorial();
			Tap("HUDView", "OnSettingButtonClick");
			Tap("SettingPanelView", "OnMapSelectButtonClick");
			// Volcano is listed as locked while map 1 is not complete.
			Assert.Contains("Volcano (locked)", Text("MapListText"));
			UserService.GetUserMap(1).CompleteCount = 1;
			// With no energy, choosing a map asks for a refill first.
			UserData.UserEnergy = 0;
			long gem = UserData.UserGem;

			Assert.True(Tap("NewSelectMapPanelView", "OnMapButtonClick", 2));
			Assert.Equal("Out of energy. Refill it for 10 gems?", Text("YesNoAlertPanelView/MessageText"));
			Assert.Equal("Yes", Text("YesNoAlertPanelView/YesText"));
			Assert.True(Tap("YesNoAlertPanelView", "OnYesButtonClick"));
			// The yes answer spends 10 gems and then selects map 3.
			Assert.Equal(gem - 10, UserData.UserGem);
			Assert.Equal(3, UserData.CurrentMapId);
		}

		[Fact]
		public void TheLosePanelFollowsTheMapType()
		{
			StartAfterTutorial();
			// Map 3 makes the lose panel the element variant instead of the plain one.
			UserService.SelectMap(3);
			ViewManager().ShowLoseWavePanel();
			Assert.Contains("LoseElementWavePanelView", Panels());
			Assert.DoesNotContain("LoseWavePanelView", Panels());
		}

		[Fact]
		public void APausePanelStopsTheGameUntilItCloses()
		{
			StartAfterTutorial();
			// Showing the summon panel directly stops time; closing it and waiting a second brings
			// it back.
			ViewManager().TowerGachaPanelView.Show();
			Assert.Equal(0f, Time.timeScale);
			Tap("TowerGachaPanelView", "OnCloseButtonClick");
			Wait(1f);
			Assert.Equal(1f, Time.timeScale);
		}

		[Fact]
		public void AWaitingWaveRunsTheSkillLessonItsTriggerLeftUndoneAndWithNoneLeftStarts()
		{
			StartAfterTutorial();
			// Resets the Wave2S, Wave2E and Wave3 steps so the skill lessons can run again.
			foreach (UserTutorial userTutorial in UserService.UserTutorialDict.Values.Where(x => x.TutorialName.StartsWith("Wave2S") || x.TutorialName.StartsWith("Wave2E") || x.TutorialName.StartsWith("Wave3")))
			{
				userTutorial.ActionType = TutorialActionType.None;
			}
			// Wave 2 is won with no enemy having passed Waypoint_9.
			UserData.CurrentWave = 2;
			// Completing wave 2 starts the next wave and, as no enemy passed Waypoint_9, runs the
			// skill lesson there.
			UserService.CompleteWave();
			Assert.Equal(GameActionType.WaveActive, UserData.ActionType);
			Assert.True(UserService.IsTutorialStarted(Tutorial.Wave2ExclamationBubble));
			Assert.Equal(UserService.GetUIText(Tutorial.Wave2ExclamationBubble), Text("BubbleText"));
			for (int i = 0; i < 3; i++)
			{
				Tap("TutorialView", "OnBubbleButtonClick");
			}
			Assert.True(Tap("SkillButton(Clone)", "OnSkillButtonClick"));
			// Clicks the world position of Waypoint_9 to cast the skill that the skill button
			// selected.
			Input.Click(GameObject.Find("Waypoint_9").transform.position);
			Wait(1f);
			Assert.True(UserService.IsTutorialFinished(Tutorial.Wave2SkillCast));

			// The skill upgrade lesson waits for wave 11.
			foreach (UserTutorial userTutorial in UserService.UserTutorialDict.Values)
			{
				// Every step is finished except the UpgradeSkill ones.
				userTutorial.ActionType = userTutorial.TutorialName.StartsWith("UpgradeSkill") ? TutorialActionType.None : TutorialActionType.Finished;
			}
			UserService.UpdateGameAction(GameActionType.WaitForStart);
			// WaitForStart goes straight to WaveActive, and the skill upgrade lesson does not
			// start.
			Assert.Equal(GameActionType.WaveActive, UserData.ActionType);
			Assert.False(UserService.IsTutorialStarted(Tutorial.UpgradeSkillCoinBubble));
		}

		[Fact]
		public void WaveActiveSetAgainDoesNotRestartTheRunningWave()
		{
			StartAfterTutorial();
			Wait(3f);
			// Snapshot of the enemies on the map after 3 s.
			var enemies = ViewManager().MapView.EnemyViewList.ToList();
			Assert.NotEmpty(enemies);
			UserService.UpdateGameAction(GameActionType.WaveActive);
			// The same enemies still lead the list, so setting WaveActive again did not restart
			// the wave.
			Assert.Equal(enemies, ViewManager().MapView.EnemyViewList.Take(enemies.Count));
		}

		Managers.ViewManager ViewManager()
		{
			return Root.ViewManager;
		}
	}
}
