using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Melsatra;
using Melsatra.Data;
using MTD.Managers;
using MTD.Models;
using MTD.Services;
using MTD.Views;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace MTD
{
	/// <summary>
	/// The start: the component on the GameObject "ProjectRoot", the one object of MainScene. Awake
	/// boots the game; ResetGame and QuitGame end it.
	/// </summary>
	public class ProjectRoot : MonoBehaviour
	{
		public MTDSQLiteDatabaseService DatabaseService { get; private set; }

		public UserService UserService { get; private set; }

		/// <summary>
		/// True when this start made the user data (no save was found).
		/// </summary>
		public bool FirstLaunch { get; private set; }

		/// <summary>
		/// Set once the user data is loaded, initialised and brought up to date.
		/// </summary>
		public bool Booted { get; private set; }

		public ViewManager ViewManager { get; private set; }

		private void Awake ()
		{
			SetUpScene ();
			ViewManager.LoadingScreenView.Init ();

			DatabaseService = new MTDSQLiteDatabaseService ();
			DatabaseService.Open (Application.persistentDataPath);
			// A new file was opened by no earlier version; a save keeps the version that last
			// opened it in user_data.launch_version.
			IList<int> previousVersion = new List<int> ();
			if (!DatabaseService.IsNewDatabase) {
				string launchVersion = DatabaseService.Connection.ExecuteScalar<string> ("SELECT launch_version FROM user_data");
				if (!string.IsNullOrEmpty (launchVersion)) {
					previousVersion = ApplicationDetails.GetApplicationVersion (launchVersion);
				}
			}
			Debug.Log (DatabaseService.IsNewDatabase ? "New save created" : "Save found, last opened by version " + string.Join (".", previousVersion));
			DatabaseService.Upgrade (previousVersion);

			UserService = new UserService ();
			SC.Register<IUserService> (UserService);
			var tapjoyService = new TapjoyService ();
			SC.Register (tapjoyService);
			tapjoyService.Init ();
			var serverMailService = new ServerMailService ();
			SC.Register (serverMailService);
			serverMailService.Init (DatabaseService.Connection);
			var notificationService = new NotificationService ();
			SC.Register (notificationService);
			notificationService.Init (UserService, "mtd");
			SC.Register (new IAPService ());
			SC.Register (new CloudService ());
			var socialService = new SocialService ();
			SC.Register (socialService);
			// A player who signed in is signed in again.
			if (socialService.CanInitAtBegin ()) {
				socialService.Init ();
			}
			SC.Register (new AppsFlyerService ());
			SC.Register (new FacebookService ());
			SC.Register (new TrackEventService ());
			SC.Register (new ServerEventService ());
			StartCoroutine (Boot (previousVersion));
		}

		/// <summary>
		/// The user data part of the start (gaps/views.md section 4): made or loaded, preloaded
		/// over frames, initialised (tutorial last, as its reset uses towers, slots and
		/// obstacles), then brought up to this version and to the time spent away.
		/// </summary>
		private IEnumerator Boot (IList<int> previousVersion)
		{
			FirstLaunch = UserService.CheckFirstLaunch ();
			UserService.InitUserData ();
			UserService.InitLanguage ();
			yield return StartCoroutine (UserService.PreloadAsync ());
			UserService.InitUserMap ();
			UserService.InitUserWave ();
			UserService.InitUserTower ();
			UserService.InitUserTowerSlot ();
			UserService.InitUserObstacle ();
			UserService.InitUserEnemy ();
			UserService.InitUserPlayerSkill ();
			UserService.InitUserAchievement ();
			UserService.InitUserBonus ();
			UserService.InitUserStoreProductBundle ();
			UserService.InitUserTutorial ();
			long refundCoin = 0;
			long refundGem = 0;
			UserService.AppUpdateHandle (previousVersion, ref refundCoin, ref refundGem);
			UserService.UserData.LaunchVersion = MTDApplicationDetails.CurrentDetails.Version;
			UserDataDao.Save (UserService.UserData);
			UserService.ResumeUpdateGameTime (UserService.UserData.SignOutTime, DateTime.Now, false);
			UserService.CommitUnitOfWork ();
			UserService.CommitDatabase ();
			Booted = true;

			MapSceneContent.SetUpPools (UserService);
			SC.Resolve<CharacterManager> ().Init ();
			SC.Resolve<EffectManager> ().Init ();
			SC.Resolve<SoundManager> ().Init ();
			ViewManager.Init ();
			ViewManager.LoadingScreenView.PlayCloseAnimation ();
		}

		/// <summary>
		/// What MainScene holds besides this object: the cameras, the managers (each registered in
		/// SC), the views and panels the view manager holds (the panels hidden until shown, but
		/// the loading screen), their prefabs, and the map's waypoints, obstacles and slots.
		/// </summary>
		private void SetUpScene ()
		{
			SceneContent.Create<Camera> ("MainCamera");
			SceneContent.Create<Camera> ("MapCamera");
			SceneContent.Create<UnityEngine.EventSystems.EventSystem> ("EventSystem");
			SC.Register (SceneContent.Create<SoundManager> ("SoundManager"));
			SC.Register (SceneContent.Create<UpdateManager> ("UpdateManager"));
			SC.Register (SceneContent.Create<CharacterManager> ("CharacterManager"));
			SC.Register (SceneContent.Create<EffectManager> ("EffectManager"));
			var popoverManager = SceneContent.Create<PopoverManager> ("PopoverManager");
			SC.Register (popoverManager);
			ViewManager = SceneContent.Create<ViewManager> ("ViewManager");
			SC.Register (ViewManager);
			ViewManager.UIAtlas = ViewManager.IconAtlas = Resources.Load<SpriteAtlas> ("Atlas");

			var menu = ViewManager.MainMenuView;
			menu.SkillButtonPrefab = MapSceneContent.CreatePrefab<PlayerSkillButtonView> ("SkillButton").gameObject;
			// Each skill grid sits in its HUD, the normal one in the skill container the tutorial
			// shows; the balances and the edit text sit in the containers that show them; the
			// menu's tabs and close, the edit's close and the set-up's confirm sit in their
			// containers.
			menu.SkillContainer.transform.SetParent (menu.HUDContainer.transform, false);
			menu.SkillButtonGird.transform.SetParent (menu.SkillContainer.transform, false);
			menu.MasterSkillButtonGird.transform.SetParent (menu.HUDMasterContainer.transform, false);
			menu.CoinText.transform.SetParent (menu.CoinContainer.transform, false);
			menu.MasterCoinText.transform.SetParent (menu.MasterCoinContainer.transform, false);
			menu.PowerStoneText.transform.SetParent (menu.PowerStoneContainer.transform, false);
			menu.PowerStoneContainer.SetActive (false);
			menu.EditModeDescriptionText.transform.SetParent (menu.EditContainer.transform, false);
			// The banners hold their texts and are hidden until shown.
			var overlay = ViewManager.TransitionOverlayView;
			overlay.CompleteWaveText.transform.SetParent (overlay.CompleteWaveOverlay.transform, false);
			overlay.HeroNameText.transform.SetParent (overlay.HeroAttackOverlay.transform, false);
			overlay.CompleteWaveOverlay.gameObject.SetActive (false);
			overlay.HeroAttackOverlay.gameObject.SetActive (false);
			foreach (var handler in new [] { "OnPlayerButtonClick", "OnTowerButtonClick", "OnEnemyButtonClick", "OnStoreButtonClick", "OnCloseMenuButtonClick" }) {
				Wire (menu.MenuContainer.transform, handler);
			}
			Wire (menu.EditContainer.transform, "OnCloseEditButtonClick");
			Wire (menu.TowerSetupContainer.transform, "OnTowerSetupConfirmButtonClick");
			ViewManager.AchievementPanelView.AchievementElementPrefab = MapSceneContent.CreatePrefab<AchievementElementView> ("AchievementElement").gameObject;
			ViewManager.CurrencyStorePanelView.StoreElementPrefab = MapSceneContent.CreatePrefab<CurrencyStoreElementView> ("CurrencyStoreElement").gameObject;
			ViewManager.StorePanelView.StoreElementPrefab = MapSceneContent.CreatePrefab<StoreElementView> ("StoreElement").gameObject;
			ViewManager.StorePanelView.StorePackageElementPrefab = MapSceneContent.CreatePrefab<StorePackageElementView> ("StorePackageElement").gameObject;
			SceneContent.Add<UnityEngine.UI.VerticalLayoutGroup> (ViewManager.StorePanelView.StoreElementGrid.gameObject);
			SceneContent.Add<UnityEngine.UI.VerticalLayoutGroup> (ViewManager.AchievementPanelView.AchievementElementGrid.gameObject);
			SceneContent.Add<UnityEngine.UI.ScrollRect> (ViewManager.AchievementPanelView.gameObject);
			var setting = ViewManager.SettingPanelView;
			// The cheat labels sit on their buttons, and the cheat list holds the buttons of the
			// cheats that have no button field, so a release build hides them all.
			setting.ToggleHUDCheatText.transform.SetParent (setting.ToggleHUDCheatButton.transform, false);
			setting.ForceBonusmanText.transform.SetParent (setting.ForceBonusmanButton.transform, false);
			setting.ForceSalesmanText.transform.SetParent (setting.ForceSalesmanButton.transform, false);
			setting.CheatIAPText.transform.SetParent (setting.CheatIAPButton.transform, false);
			setting.ResetText.transform.SetParent (setting.ResetButton.transform, false);
			setting.CheatObjects = new [] { Wire (setting.transform, "OnForceSalesmanBundleButtonClick", setting.ForceSalesmanBundleText), Wire (setting.transform, "OnForceKnomesButtonClick", setting.ForceKnomesText),
				Wire (setting.transform, "OnEarnPowerStoneButtonClick"), Wire (setting.transform, "OnEarnEvolutionStoneButtonClick") };
			foreach (var text in new [] { setting.ENText, setting.ZHTWText, setting.ZHCNText, setting.FRText, setting.PTBRText, setting.JPText, setting.KRText, setting.ThaiText, setting.GermanText, setting.SpanishText }) {
				SceneContent.Add<UnityEngine.UI.Outline> (text.gameObject);
			}
			var selectTowerElement = MapSceneContent.CreatePrefab<SelectTowerElementView> ("SelectTowerElement");
			selectTowerElement.SkillLevelStarList = Entries<Image> (selectTowerElement.transform, "Star", GachaStars);
			ViewManager.SelectTowerPanelView.SelectTowerElementPrefab = selectTowerElement.gameObject;
			SceneContent.Create<UnityEngine.UI.VerticalLayoutGroup> ("ScrollContent", ViewManager.SelectTowerPanelView.transform);
			ViewManager.TowerGachaPanelView.EvolveElementPrefab = MapSceneContent.CreatePrefab<TowerGachaEvolveElementView> ("EvolveElement").gameObject;
			ViewManager.TowerGachaPanelView.OrbGachaCostText.gameObject.AddComponent<UnityEngine.UI.Outline> ();
			ViewManager.TowerGachaPanelView.OrbGachaRareCostText.gameObject.AddComponent<UnityEngine.UI.Outline> ();
			var gacha = ViewManager.TowerGachaPanelView;
			// The summon tab holds the summons, the rare one in its container until unlocked; the
			// evolve tab holds the grid.
			gacha.OrbGachaRareContainer.transform.SetParent (gacha.SummonActiveContainer.transform, false);
			Wire (gacha.SummonActiveContainer.transform, "OnOrbGachaButtonClick", gacha.OrbGachaBackground, gacha.OrbGachaCostText);
			Wire (gacha.OrbGachaRareContainer.transform, "OnOrbGachaRareButtonClick", gacha.OrbGachaRareBackground, gacha.OrbGachaRareCostText);
			Wire (gacha.SummonActiveContainer.transform, "OnGemGachaEpicButtonClick", gacha.GemGachaEpicCostText);
			gacha.Grid.transform.SetParent (gacha.EvolveActiveContainer.transform, false);
			var collectionElement = MapSceneContent.CreatePrefab<TowerCollectionElementView> ("TowerCollectionElement");
			collectionElement.SkillLevelStarList = Entries<Image> (collectionElement.SkillLevelContainer.transform, "Star", GachaStars);
			collectionElement.UltraSkillLevelStarList = Entries<Image> (collectionElement.UltraLevelContainer.transform, "Star", GachaStars);
			ViewManager.TowerCollectionPanelView.TowerCollectionElementPrefab = collectionElement.gameObject;
			var detail = ViewManager.TowerDetailPanelView;
			detail.GachaLevelStarList = Entries<Image> (detail.transform, "Star", GachaStars);
			Wire (detail.ImageEvolveBg.transform, "OnBtnEvolveClick");
			var spEvent = ViewManager.SpEventMainPanelView;
			spEvent.ImageStars = Entries<Image> (spEvent.OwnedTowerContainer.transform, "Star", GachaStars);
			spEvent.ImageUnknownGlitter = Entries<Image> (spEvent.UnknownTowerContainer.transform, "Glitter", 4).ToArray ();
			spEvent.ImageKnownGlitter = Entries<Image> (spEvent.OwnedTowerContainer.transform, "Glitter", 4).ToArray ();
			spEvent.BtnSummon.onClickHandler = "OnBtnSummonNowClick";
			ViewManager.EvolveTowerOverlayView.MarkList = Entries<Image> (ViewManager.EvolveTowerOverlayView.transform, "Mark", 5);
			ViewManager.SelectBuffOrTowerView.ChoiceTextList = Entries<Text> (ViewManager.SelectBuffOrTowerView.transform, "ChoiceText", 3);
			ViewManager.SelectBuffOrTowerView.ChoiceIconList = Entries<Image> (ViewManager.SelectBuffOrTowerView.transform, "ChoiceIcon", 3);
			ViewManager.ChooseSkillPanelView.SlotIconList = Entries<Image> (ViewManager.ChooseSkillPanelView.transform, "SlotIcon", ChooseSkillPanelView.SlotCount);
			ViewManager.RateUsPanelView.StarList = Entries<Image> (ViewManager.RateUsPanelView.transform, "Star", 5);
			ViewManager.ElementEffectPanelView.EffectList = Entries<Image> (ViewManager.ElementEffectPanelView.transform, "EnemyEffect", 1).ConvertAll (x => x.gameObject);
			ViewManager.TowerCollectionPanelView.ScrollGrid.gameObject.AddComponent<UnityEngine.UI.VerticalLayoutGroup> ();
			ViewManager.LeaderboardPanelView.LeaderboardElementViewPerfab = MapSceneContent.CreatePrefab<LeaderboardElementView> ("LeaderboardElement").gameObject;
			ViewManager.ServerMailPanelView.ServerMailElementPrefab = MapSceneContent.CreatePrefab<ServerMailElementView> ("ServerMailElement").gameObject;
			ViewManager.ServerMailPanelView.ServerMailElementGrid = SceneContent.Create<UnityEngine.UI.VerticalLayoutGroup> ("ServerMailElementGrid", ViewManager.ServerMailPanelView.transform);
			// Released rows are parked out of sight.
			ViewManager.ServerMailPanelView.CacheElementObject.gameObject.SetActive (false);
			ViewManager.LeaderboardPanelView.Cache.SetActive (false);
			var inviteElement = MapSceneContent.CreatePrefab<FBInviteFriendElementView> ("FBInviteFriendElement");
			inviteElement.BtnClaim.AddComponent<Button> ().onClickHandler = "BtnClick";
			ViewManager.FBInviteFriendPanelView.FBInviteFriendElementPrefab = inviteElement.gameObject;
			MapSceneContent.SetUpMap (ViewManager.MapView, ViewManager.TowerListView, popoverManager);

			foreach (var field in typeof (ViewManager).GetFields ()) {
				var panel = field.GetValue (ViewManager) as BasePanelView;
				if (panel != null && panel != ViewManager.LoadingScreenView) {
					panel.gameObject.SetActive (false);
				}
			}
		}

		/// <summary>
		/// The most gacha levels a tower has, one star each.
		/// </summary>
		private const int GachaStars = 3;

		/// <summary>
		/// The blank entries name1..nameN under the parent, for a view's list field.
		/// </summary>
		private static List<T> Entries<T> (Transform parent, string name, int count) where T : Component
		{
			var entries = new List<T> ();
			for (int i = 1; i <= count; i++) {
				entries.Add (SceneContent.Create<T> (name + i, parent));
			}
			return entries;
		}

		/// <summary>
		/// A button under the parent that calls a handler whose name names no field of its script
		/// (XButton for OnXButtonClick), with its labels on it.
		/// </summary>
		private static GameObject Wire (Transform parent, string handler, params Component[] labels)
		{
			var button = SceneContent.Create<Button> (handler.Substring (2, handler.Length - 7), parent);
			button.onClickHandler = handler;
			foreach (var label in labels) {
				label.transform.SetParent (button.transform, false);
			}
			return button.gameObject;
		}

		private void Update ()
		{
			if (Booted) {
				UserService.UpdateGameProgress (Time.unscaledDeltaTime);
			}
		}

		/// <summary>
		/// Going to the background saves the sign-out time; coming back applies the time away.
		/// </summary>
		private void OnApplicationPause (bool pause)
		{
			if (!Booted) {
				return;
			}
			if (ViewManager.IntroPanelView != null && ViewManager.IntroPanelView.IsShowing ()) {
				ViewManager.IntroPanelView.OnPause (pause);
			}
			if (pause) {
				UserService.UpdateSignOutTime ();
			} else {
				UserService.ResumeUpdateGameTime (UserService.UserData.SignOutTime, DateTime.Now, true);
			}
		}

		/// <summary>
		/// Deletes the save and starts over from a new database.
		/// </summary>
		public void ResetGame ()
		{
			QuitGame ();
			File.Delete (Path.Combine (Application.persistentDataPath, SQLiteDatabaseService.DatabaseFileName));
			SceneManager.LoadScene ("MainScene");
		}

		/// <summary>
		/// Stops the game and closes the database, so the save file can be replaced.
		/// </summary>
		public void QuitGame ()
		{
			StopAllCoroutines ();
			if (Booted) {
				UserService.UpdateSignOutTime ();
				Booted = false;
			}
			if (DatabaseService != null) {
				DatabaseService.Close ();
				DatabaseService = null;
			}
		}

		private void OnDestroy ()
		{
			QuitGame ();
		}
	}
}
