/*
 * Drives the pause-menu settings panel. It keeps music and sound as on/off volumes saved in
 * PlayerPrefs, relabels its texts and language buttons through UserService, and passes sign-in,
 * leaderboard, store, mail and cloud actions to services and to other panels through ViewManager.
 * Init must run before the panel is used, because it loads the saved volumes, rearms the two-tap
 * reset and shows or hides the cheat controls from the EnableCheat flag. The cheat handlers edit
 * user records held by UserService and save each one through its Models DAO. RefreshLanguage
 * re-reads the localized labels and then hands off to the base panel.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MTD.Business;
using UnityEngine.UI;
using MTD.Services;
using Melsatra;

namespace MTD.Views
{
	public class SettingPanelView : BasePausePanelView
	{
		/// <summary>
		/// Backing field for the SocialService property. It stays null until the first read
		/// resolves it.
		/// </summary>
		private SocialService _SocialService;

		public Text MusicText;
		public Text SoundText;
		/// <summary>
		/// The On and Off objects are shown from exact comparisons with 1 and 0, so a volume
		/// between the two shows neither of them.
		/// </summary>
		public GameObject MusicOn;
		public GameObject MusicOff;
		public GameObject SoundOn;
		public GameObject SoundOff;
		public Button CloudSaveButton;
		public Button RestoreButton;
		public GameObject LanguageContainer;

		/// <summary>
		/// Each background here pairs with the Text of the same language below, and
		/// UpdateLanguageBackground restyles both together.
		/// </summary>
		public Image ENBackground;
		public Image ZHTWBackground;
		public Image ZHCNBackground;
		public Image FRBackground;
		public Image PTBRBackground;
		public Image JPBackground;
		public Image KRBackground;
		public Image ThaiBackground;
		public Image GermanBackground;
		public Image SpanishBackground;

		public Text ENText;
		public Text ZHTWText;
		public Text ZHCNText;
		public Text FRText;
		public Text PTBRText;
		public Text JPText;
		public Text KRText;
		public Text ThaiText;
		public Text GermanText;
		public Text SpanishText;

		public Text FBStateText;

		public GameObject MapSelectButton;

		/// <summary>
		/// Init shows the controls under this header only when EnableCheat is set.
		/// </summary>
		[Header("Cheat")]
		public Button UnlockAllButton;
		public Button TowerLevelUpButton;
		public Button GachaLevelUpButton;
		public Button EarnCoinButton;
		public Button EarnGemButton;
		public Button EarnOrbButton;
		public Button ResetCurrencyButton;

		public Button ToggleHUDCheatButton;
		public Text ToggleHUDCheatText;

		public Button ForceBonusmanButton;
		public Text ForceBonusmanText;

		public Button ForceSalesmanButton;
		public Text ForceSalesmanText;
		public Text ForceSalesmanBundleText;
		public Text ForceKnomesText;

		public Button CheatIAPButton;
		public Text CheatIAPText;

		public Button ResetButton;
		public Text ResetText;

		/// <summary>
		/// Init always shows this button. Its text follows SocialService.Inited through
		/// UpdateSignInOutText.
		/// </summary>
		public GameObject GoogleStateButton;
		public Text GoogleStateText;

		/// <summary>
		/// Extra objects that Init shows or hides as a group, along with the cheat buttons.
		/// </summary>
		public GameObject[] CheatObjects;

		/// <summary>
		/// Each volume works as a toggle: 1 means on and 0 means off.
		/// </summary>
		float _musicVolume;
		float _soundVolume;

		/// <summary>
		/// Counts taps on the reset button. While it is 0, the next tap only arms the reset; see
		/// OnResetButtonClick.
		/// </summary>
		int _resetCount;

		public SettingPanelView ()
		{

		}

		/// <summary>
		/// Resolves SocialService from SC on first use and caches it, so later reads reuse the same
		/// instance.
		/// </summary>
		SocialService SocialService {
			get {
				if (_SocialService == null) {
					_SocialService = SC.Resolve<SocialService> ();
				}
				return _SocialService;
			}
		}

		/// <summary>
		/// Call this before showing the panel. It rearms the reset confirmation, restores the saved
		/// volumes, hides the cloud, restore and language sections, and sets whether the cheat
		/// controls are visible.
		/// </summary>
		public void Init ()
		{
			_resetCount = 0;
			ResetText.text = "Reset Game!";
			// With no saved value both channels start on.
			_musicVolume = PlayerPrefs.GetFloat("music_volume", 1f);
			_soundVolume = PlayerPrefs.GetFloat("sound_volume", 1f);
			// These update calls write the loaded values back to PlayerPrefs and push them into
			// SoundManager, the icons and the labels.
			UpdateMusicVolume ();
			UpdateSoundVolume ();
			InvokeCommitDatabase ();
			CloudSaveButton.gameObject.SetActive (false);
			RestoreButton.gameObject.SetActive (false);
			GoogleStateButton.gameObject.SetActive (true);
			LanguageContainer.SetActive (false);

			// Every cheat control follows the same flag. The refresh calls below set their labels
			// even when the controls are hidden.
			UnlockAllButton.gameObject.SetActive (MTDApplicationDetails.CurrentDetails.EnableCheat);
			TowerLevelUpButton.gameObject.SetActive (MTDApplicationDetails.CurrentDetails.EnableCheat);
			GachaLevelUpButton.gameObject.SetActive (MTDApplicationDetails.CurrentDetails.EnableCheat);
			EarnCoinButton.gameObject.SetActive (MTDApplicationDetails.CurrentDetails.EnableCheat);
			EarnGemButton.gameObject.SetActive (MTDApplicationDetails.CurrentDetails.EnableCheat);
			EarnOrbButton.gameObject.SetActive (MTDApplicationDetails.CurrentDetails.EnableCheat);
			ToggleHUDCheatButton.gameObject.SetActive (MTDApplicationDetails.CurrentDetails.EnableCheat);
			RefreshToggleHUDCheatText ();
			ForceBonusmanButton.gameObject.SetActive (MTDApplicationDetails.CurrentDetails.EnableCheat);
			ForceSalesmanButton.gameObject.SetActive (MTDApplicationDetails.CurrentDetails.EnableCheat);
			RefreshForceButtonText ();
			CheatIAPButton.gameObject.SetActive (MTDApplicationDetails.CurrentDetails.EnableCheat);
			RefreshCheatIAPText ();
			ResetCurrencyButton.gameObject.SetActive (MTDApplicationDetails.CurrentDetails.EnableCheat);
			ResetButton.gameObject.SetActive (MTDApplicationDetails.CurrentDetails.EnableCheat);

			foreach (var cheatObject in this.CheatObjects) {
				cheatObject.gameObject.SetActive (MTDApplicationDetails.CurrentDetails.EnableCheat);
			}

			// Finishes with the localized labels, including both connection states, so they match
			// the current language.
			RefreshLanguage ();
		}

		/// <summary>
		/// Saves the music value, applies it to SoundManager, then updates the icons and label.
		/// Call it after any change to _musicVolume.
		/// </summary>
		public void UpdateMusicVolume ()
		{
            PlayerPrefs.SetFloat("music_volume", _musicVolume);
			SoundManager.MusicVolume = _musicVolume;
			MusicOn.SetActive (_musicVolume == 1.0f);
			MusicOff.SetActive (_musicVolume == 0.0f);

			UpdateMusicText ();
		}

		public void UpdateMusicText ()
		{
			// The label is the localized name, a colon, then On or Off. Any value other than
			// exactly 1 reads as Off.
			this.MusicText.text = UserService.GetUIText ("MusicText") + ":" + (_musicVolume == 1.0f ? UserService.GetUIText ("OnText") : UserService.GetUIText ("OffText"));
		}

		/// <summary>
		/// Same steps as UpdateMusicVolume, applied to the sound channel.
		/// </summary>
		public void UpdateSoundVolume ()
		{
            PlayerPrefs.SetFloat("sound_volume", _soundVolume);
			SoundManager.SoundVolume = _soundVolume;
			SoundOn.SetActive (_soundVolume == 1.0f);
			SoundOff.SetActive (_soundVolume == 0.0f);

			UpdateSoundText ();
		}

		public void UpdateSoundText ()
		{
			this.SoundText.text = UserService.GetUIText ("SoundText") + ":" + (_soundVolume == 1.0f ? UserService.GetUIText ("OnText") : UserService.GetUIText ("OffText"));
		}

		/// <summary>
		/// Shows the FacebookService login state using localized texts.
		/// </summary>
		public void UpdateFBConnectText ()
		{
			if (FacebookService.IsLoggedIn) {
				FBStateText.text = UserService.GetUIText ("ConnectedText");
			} else {
				FBStateText.text = UserService.GetUIText ("NotConnectedText");
			}
		}

		/// <summary>
		/// Flips 0 to 1 and 1 to 0. Any other stored value stays unchanged but is still saved and
		/// applied again.
		/// </summary>
		public void OnMusicButtonClick ()
		{
			SoundManager.PlayButtonGeneral ();
			if (_musicVolume == 0.0f) {
				_musicVolume = 1.0f;
			} else if (_musicVolume == 1.0f) {
				_musicVolume = 0.0f;
			}
			UpdateMusicVolume ();
		}

		/// <summary>
		/// Same toggle rule as music, applied to the sound channel.
		/// </summary>
		public void OnSoundButtonClick ()
		{
			SoundManager.PlayButtonGeneral ();
			if (_soundVolume == 0.0f) {
				_soundVolume = 1.0f;
			} else if (_soundVolume == 1.0f) {
				_soundVolume = 0.0f;
			}
			UpdateSoundVolume ();
		}

		/// <summary>
		/// If SocialService is already inited, the tap signs out. Otherwise it starts Init and
		/// reports success or failure in the alert panel.
		/// </summary>
		public void OnSignInOutGoogleClick ()
		{
			SoundManager.PlayButtonGeneral ();
			if (SocialService.Inited) {
				SocialService.SignOut ();
				UpdateSignInOutText ();
			} else {
				// In this branch the label is refreshed only inside the callback, after Init
				// reports its result.
				SocialService.Init ((success) => {
					if (success) {
						ViewManager.AlertPanelView.Show (true);
						ViewManager.AlertPanelView.Init (UserService.GetUIText ("LoginSuccessText"), false, null);
					} else {
						ViewManager.AlertPanelView.Show (true);
						ViewManager.AlertPanelView.Init (UserService.GetUIText ("GameCenterLoginFailText"), false, null);
					}
					UpdateSignInOutText ();
				});
			}
		}

		private void UpdateSignInOutText ()
		{
			if (SocialService.Inited) {
				GoogleStateText.text = UserService.GetUIText ("ConnectedText");
			} else {
				GoogleStateText.text = UserService.GetUIText ("NotConnectedText");
			}
		}

		/// <summary>
		/// Runs Init on every tap, even when already inited. On success the score is submitted
		/// before the leaderboard opens.
		/// </summary>
		public void OnLeaderboardButtonClick ()
		{
			SoundManager.PlayButtonGeneral ();
			SocialService.Init ((success) => {
				if (success) {
					UserService.SubmitLeaderboardScore ();
					SocialService.ShowLeaderBoard ();
				} else {
					ViewManager.AlertPanelView.Show (true);
					ViewManager.AlertPanelView.Init (UserService.GetUIText ("GameCenterLoginFailText"), false, null);
				}
			});
		}

		public void OnServerMailButtonClick ()
		{
			SoundManager.PlayButtonGeneral ();
			ViewManager.ServerMailPanelView.Show (true);
			ViewManager.ServerMailPanelView.Init ();
		}

		public void OnRateUsButtonClick ()
		{
			SoundManager.PlayButtonGeneral ();
			Common.GoToStorePage ();
		}

		public void OnMoreGameButtonClick ()
		{
			SoundManager.PlayButtonGeneral ();
			ViewManager.MoreGamePanelView.Init ();
			ViewManager.MoreGamePanelView.Show (true);
		}

		public void OnFollowUsButtonClick ()
		{
			SoundManager.PlayButtonGeneral ();
			ViewManager.OpenFacebookLink ();
		}

		public void OnMelsatraButtonClick ()
		{
			SoundManager.PlayButtonGeneral ();
			Application.OpenURL ("http://www.melsatra.co");
		}

		public void OnCloudSaveButtonClick ()
		{
			SoundManager.PlayButtonGeneral ();
			ViewManager.CloudActionPanelView.Init (false, null);
			ViewManager.CloudActionPanelView.Show (true);
		}

		/// <summary>
		/// The restore result is reported only through the alert panel; this panel's own state does
		/// not change.
		/// </summary>
		public void OnRestoreButtonClick ()
		{
			SoundManager.PlayButtonGeneral ();
			SC.Resolve<IAPService> ().Restore ((success) => {
				if (success) {
					ViewManager.AlertPanelView.Show (true);
					ViewManager.AlertPanelView.Init (UserService.GetUIText ("RestoreSuccessText"), false, null);
				} else {
					ViewManager.AlertPanelView.Show (true);
					ViewManager.AlertPanelView.Init (UserService.GetUIText ("RestoreFailText"), false, null);
				}
			});
		}

		/// <summary>
		/// Only plays the click sound.
		/// </summary>
		public void OnCreditsButtonClick ()
		{
			SoundManager.PlayButtonGeneral ();
		}

		public void OnMailButtonClick ()
		{
			SoundManager.PlayButtonGeneral ();
			// Opens whatever link Common.GetMailMessage returns.
			Application.OpenURL (Common.GetMailMessage ());
		}

		/// <summary>
		/// Opens the language picker and marks the current language before any choice is made.
		/// </summary>
		public void OnLanguageButtonClick ()
		{
			SoundManager.PlayButtonGeneral ();
			LanguageContainer.SetActive (true);
			UpdateLanguageBackground ();
		}

		public void OnLanguageCloseButtonClick ()
		{
			SoundManager.PlayButtonClose ();
			LanguageContainer.SetActive (false);
		}

		/// <summary>
		/// Every language handler follows the same order: store the code, restyle this panel's
		/// buttons, then let ViewManager refresh all views. Each code string must match the one
		/// compared in UpdateLanguageBackground.
		/// </summary>
		public void OnENButtonClick ()
		{
			SoundManager.PlayButtonGeneral ();
			UserService.SetLanguage ("EN");
			UpdateLanguageBackground ();
			ViewManager.RefreshLanguage ();
		}

		public void OnZHTWButtonClick ()
		{
			SoundManager.PlayButtonGeneral ();
			UserService.SetLanguage ("zhTW");
			UpdateLanguageBackground ();
			ViewManager.RefreshLanguage ();
		}

		public void OnZHCNButtonClick ()
		{
			SoundManager.PlayButtonGeneral ();
			UserService.SetLanguage ("zhCN");
			UpdateLanguageBackground ();
			ViewManager.RefreshLanguage ();
		}

		public void OnFRButtonClick ()
		{
			SoundManager.PlayButtonGeneral ();
			UserService.SetLanguage ("FR");
			UpdateLanguageBackground ();
			ViewManager.RefreshLanguage ();
		}

		public void OnPTBRButtonClick ()
		{
			SoundManager.PlayButtonGeneral ();
			UserService.SetLanguage ("PTBR");
			UpdateLanguageBackground ();
			ViewManager.RefreshLanguage ();
		}

		public void OnKRButtonClick ()
		{
			SoundManager.PlayButtonGeneral ();
			UserService.SetLanguage ("KR");
			UpdateLanguageBackground ();
			ViewManager.RefreshLanguage ();
		}

		public void OnThaiButtonClick ()
		{
			SoundManager.PlayButtonGeneral ();
			UserService.SetLanguage ("Thai");
			UpdateLanguageBackground ();
			ViewManager.RefreshLanguage ();
		}

		public void OnGermanButtonClick ()
		{
			SoundManager.PlayButtonGeneral ();
			UserService.SetLanguage ("German");
			UpdateLanguageBackground ();
			ViewManager.RefreshLanguage ();
		}

		public void OnSpanishButtonClick ()
		{
			SoundManager.PlayButtonGeneral ();
			UserService.SetLanguage ("Spanish");
			UpdateLanguageBackground ();
			ViewManager.RefreshLanguage ();
		}

		public void OnJPButtonClick ()
		{
			SoundManager.PlayButtonGeneral ();
			UserService.SetLanguage ("JP");
			UpdateLanguageBackground ();
			ViewManager.RefreshLanguage ();
		}

		/// <summary>
		/// Highlights one button when CurrentLanguage equals one of the ten codes: that button gets
		/// the blue sprite and blue outline, and the rest get green. A code outside this list
		/// leaves all ten green.
		/// </summary>
		public void UpdateLanguageBackground ()
		{
			ENBackground.sprite = UserService.CurrentLanguage == "EN" ? ViewManager.UIAtlas.GetSprite ("button_blue") : ViewManager.UIAtlas.GetSprite ("button_green");
			ZHTWBackground.sprite = UserService.CurrentLanguage == "zhTW" ? ViewManager.UIAtlas.GetSprite ("button_blue") : ViewManager.UIAtlas.GetSprite ("button_green");
			ZHCNBackground.sprite = UserService.CurrentLanguage == "zhCN" ? ViewManager.UIAtlas.GetSprite ("button_blue") : ViewManager.UIAtlas.GetSprite ("button_green");
			FRBackground.sprite = UserService.CurrentLanguage == "FR" ? ViewManager.UIAtlas.GetSprite ("button_blue") : ViewManager.UIAtlas.GetSprite ("button_green");
			PTBRBackground.sprite = UserService.CurrentLanguage == "PTBR" ? ViewManager.UIAtlas.GetSprite ("button_blue") : ViewManager.UIAtlas.GetSprite ("button_green");
			JPBackground.sprite = UserService.CurrentLanguage == "JP" ? ViewManager.UIAtlas.GetSprite ("button_blue") : ViewManager.UIAtlas.GetSprite ("button_green");
			KRBackground.sprite = UserService.CurrentLanguage == "KR" ? ViewManager.UIAtlas.GetSprite ("button_blue") : ViewManager.UIAtlas.GetSprite ("button_green");
			ThaiBackground.sprite = UserService.CurrentLanguage == "Thai" ? ViewManager.UIAtlas.GetSprite ("button_blue") : ViewManager.UIAtlas.GetSprite ("button_green");
			GermanBackground.sprite = UserService.CurrentLanguage == "German" ? ViewManager.UIAtlas.GetSprite ("button_blue") : ViewManager.UIAtlas.GetSprite ("button_green");
			SpanishBackground.sprite = UserService.CurrentLanguage == "Spanish" ? ViewManager.UIAtlas.GetSprite ("button_blue") : ViewManager.UIAtlas.GetSprite ("button_green");

			// Each language Text needs an Outline component, because the GetComponent result is
			// used directly.
			ENText.GetComponent<Outline>().effectColor = UserService.CurrentLanguage == "EN" ? GameColor.BlueOutline : GameColor.GreenOutline;
			ZHTWText.GetComponent<Outline>().effectColor = UserService.CurrentLanguage == "zhTW" ? GameColor.BlueOutline : GameColor.GreenOutline;
			ZHCNText.GetComponent<Outline>().effectColor = UserService.CurrentLanguage == "zhCN" ? GameColor.BlueOutline : GameColor.GreenOutline;
			FRText.GetComponent<Outline>().effectColor = UserService.CurrentLanguage == "FR" ? GameColor.BlueOutline : GameColor.GreenOutline;
			PTBRText.GetComponent<Outline>().effectColor = UserService.CurrentLanguage == "PTBR" ? GameColor.BlueOutline : GameColor.GreenOutline;
			JPText.GetComponent<Outline>().effectColor = UserService.CurrentLanguage == "JP" ? GameColor.BlueOutline : GameColor.GreenOutline;
			KRText.GetComponent<Outline>().effectColor = UserService.CurrentLanguage == "KR" ? GameColor.BlueOutline : GameColor.GreenOutline;
			ThaiText.GetComponent<Outline>().effectColor = UserService.CurrentLanguage == "Thai" ? GameColor.BlueOutline : GameColor.GreenOutline;
			GermanText.GetComponent<Outline>().effectColor = UserService.CurrentLanguage == "German" ? GameColor.BlueOutline : GameColor.GreenOutline;
			SpanishText.GetComponent<Outline>().effectColor = UserService.CurrentLanguage == "Spanish" ? GameColor.BlueOutline : GameColor.GreenOutline;
		}

		/// <summary>
		/// When logged out, this panel closes and the login flow opens. When logged in, logout runs
		/// and the label is refreshed in the callback and again at the end of the frame.
		/// </summary>
		public void OnFBConnectClick ()
		{
			if (!FacebookService.IsLoggedIn) {
				Close ();
				ViewManager.ShowFBLogin (false, null);
			} else {
				FacebookService.Logout ((logouted) => {
					UpdateFBConnectText ();
					StartCoroutine (NextFrame ());
				});
			}
		}

		/// <summary>
		/// Waits for the end of the current frame, then refreshes the connection label a second
		/// time.
		/// </summary>
		IEnumerator NextFrame ()
		{
			yield return new WaitForEndOfFrame ();
			UpdateFBConnectText ();
		}

		/// <summary>
		/// Opens map selection without a click sound, unlike most handlers here.
		/// </summary>
		public void OnMapSelectButtonClick ()
		{
			ViewManager.NewSelectMapPanelView.Init (false);
			ViewManager.NewSelectMapPanelView.Show (true);
		}

		/// <summary>
		/// Sets every tower's GachaLevel to 1 and marks every enemy unlocked and not new, saving
		/// each record. Towers already above level 1 are set to 1.
		/// </summary>
		public void OnUnlockAllButtonClick ()
		{
			SoundManager.PlayButtonGeneral ();
			UserService.MarkUsedCheat ();
			foreach (UserTower userTower in UserService.UserTowerDict.Values) {
				userTower.GachaLevel = 1;
				Models.UserTowerDao.Save (userTower);
				UserService.UpdateTowerGachaLevelInfo (userTower, userTower.GachaLevel);
			}
			foreach (UserEnemy userEnemy in UserService.UserEnemyDict.Values) {
				userEnemy.IsUnlocked = true;
				userEnemy.IsNew = false;
				Models.UserEnemyDao.Save (userEnemy);
			}
		}

		public void OnTowerLevelUpButtonClick ()
		{
			SoundManager.PlayButtonGeneral ();
			UserService.MarkUsedCheat ();
			foreach (UserTower userTower in UserService.UserTowerDict.Values) {
				// The highest Level among upgrade entries that share this tower's GrowthType. Max
				// throws if no entry matches.
				int maxLevel = UserService.TowerUpgradeList.Where (x => x.GrowthType == userTower.Tower.GrowthType).Max (x => x.Level);
				// Adds 20 levels while that stays below the cap, and otherwise clamps to the cap.
				// With a cap of 50, level 25 becomes 45, while level 35 becomes 50 and the power
				// stone branch runs.
				if (userTower.Level + 20 < maxLevel) {
					userTower.Level += 20;
				} else {
					userTower.Level = maxLevel;
					// Only towers without IgnorePowerStone whose TotalLevel is under the stone cap
					// get extra levels. With a stone cap of 70, maxLevel 50 and TotalLevel 60,
					// adding 20 gives 80, which is not below 70, so ExtraLevel becomes 70 - 50 =
					// 20.
					if (!userTower.Tower.IgnorePowerStone && userTower.TotalLevel < UserService.GetPowerStoneMaxLevel ()) {
						if (userTower.TotalLevel + 20 < UserService.GetPowerStoneMaxLevel ()) {
							userTower.ExtraLevel += 20;
						} else {
							userTower.ExtraLevel = UserService.GetPowerStoneMaxLevel () - maxLevel;
						}
					}
				}
				// The tower is saved before UpdateTowerUpgradeInfo is called with the new Level.
				Models.UserTowerDao.Save (userTower);
				UserService.UpdateTowerUpgradeInfo (userTower, userTower.Level);
			}
		}

		/// <summary>
		/// Raises each tower's GachaLevel by one, up to 9, and clears PieceCount. Towers at 9 or
		/// more are skipped and not saved.
		/// </summary>
		public void OnGachaLevelUpButtonClick ()
		{
			SoundManager.PlayButtonGeneral ();
			UserService.MarkUsedCheat ();
			foreach (UserTower userTower in UserService.UserTowerDict.Values) {
				if (userTower.GachaLevel < 9) {
					// Called with the target level while userTower.GachaLevel still holds the old
					// one.
					UserService.UpdateTowerGachaLevelInfo (userTower, userTower.GachaLevel + 1);
					userTower.GachaLevel += 1;
					userTower.PieceCount = 0;
					Models.UserTowerDao.Save (userTower);
				}
			}
		}

		public void OnEarnCoinButtonClick ()
		{
			SoundManager.PlayButtonGeneral ();
			UserService.MarkUsedCheat ();
			// Ten billion coins. The long literal is needed because the amount is beyond int
			// range.
			UserService.EarnCoin (10000000000L);
		}

		public void OnEarnGemButtonClick ()
		{
			SoundManager.PlayButtonGeneral ();
			UserService.MarkUsedCheat ();
			UserService.EarnGem (10000L);
		}

		public void OnEarnOrbButtonClick ()
		{
			SoundManager.PlayButtonGeneral ();
			UserService.MarkUsedCheat ();
			UserService.EarnOrb (10000L);
		}

		public void OnEarnPowerStoneButtonClick ()
		{
			SoundManager.PlayButtonGeneral ();
			UserService.MarkUsedCheat ();
			UserService.EarnPowerStone (10000L);
		}

		public void OnEarnEvolutionStoneButtonClick ()
		{
			SoundManager.PlayButtonGeneral ();
			UserService.MarkUsedCheat ();
			// Uses the generic currency call with the EvoGem key.
			UserService.EarnCurrency("EvoGem", 10000L);
		}

		/// <summary>
		/// Zeroes the coin, gem and orb balances and saves UserData once, then clears every
		/// achievement's Amount and saves each one.
		/// </summary>
		public void OnResetCurrencyButtonClick ()
		{
			SoundManager.PlayButtonGeneral ();
			UserService.MarkUsedCheat ();
			UserService.UserData.UserCoin = 0;
			UserService.UserData.UserGem = 0;
			UserService.UserData.UserOrb = 0;
			Models.UserDataDao.Save (UserService.UserData);
			foreach (UserAchievement userAchievement in UserService.UserAchievementList) {
				userAchievement.Amount = 0;
				Models.UserAchievementDao.Save (userAchievement);
			}
		}

		/// <summary>
		/// Reads the WaveProgressButton state and sets all three HUD wave buttons to the opposite,
		/// so they end up matching even if they differed before.
		/// </summary>
		public void OnToggleHUDCheatButtonClick ()
		{
			UserService.MarkUsedCheat ();
			bool isEnabled = ViewManager.HUDView.WaveProgressButton.gameObject.activeSelf;
			ViewManager.HUDView.WaveProgressButton.gameObject.SetActive (!isEnabled);
			ViewManager.HUDView.LoseWaveButton.gameObject.SetActive (!isEnabled);
			ViewManager.HUDView.CompleteWaveButton.gameObject.SetActive (!isEnabled);
			RefreshToggleHUDCheatText ();
		}

		public void RefreshToggleHUDCheatText ()
		{
			// The label follows WaveProgressButton alone.
			bool isEnabled = ViewManager.HUDView.WaveProgressButton.gameObject.activeSelf;
			ToggleHUDCheatText.text = "HUD Cheat Button: " + (isEnabled ? "on" : "off");
		}

		public void OnForceBonusmanButtonClick ()
		{
			UserService.MarkUsedCheat ();
			UserService.ToggleForceBonusmanNextWave ();
			RefreshForceButtonText ();
		}

		public void OnForceSalesmanButtonClick ()
		{
			UserService.MarkUsedCheat ();
			UserService.ToggleForceSalesmanNextWave ();
			RefreshForceButtonText ();
		}

		public void OnForceSalesmanBundleButtonClick ()
		{
			UserService.MarkUsedCheat ();
			UserService.ToggleForceSalesmanBundleNextWave ();
			RefreshForceButtonText ();
		}

		/// <summary>
		/// Rewrites all four force labels from the UserService flags, so any of the force toggle
		/// handlers can call it.
		/// </summary>
		public void RefreshForceButtonText ()
		{
			ForceBonusmanText.text = UserService.CheatForceBonusman ? "Force Bonusman: on" : "Force Bonusman: off";
			ForceSalesmanText.text = UserService.CheatForceSalesman ? "Force Salesman: on" : "Force Salesman: off";
			ForceKnomesText.text = UserService.CheatForceKnomes ? "Force Knomes: on" : "Force Knomes: off";
			ForceSalesmanBundleText.text = UserService.CheatForceSalemanBundle ? "Force Salesman Bundle: on" : "Force Salesman Bundle: off";
		}

		public void OnCheatIAPButtonClick ()
		{
			UserService.MarkUsedCheat ();
			UserService.ToggleCheatBuyIAP ();
			RefreshCheatIAPText ();
		}

		public void RefreshCheatIAPText ()
		{
			CheatIAPText.text = UserService.CheatBuyIAP ? "Cheat buy IAP: on" : "Cheat buy IAP: off";
		}

		/// <summary>
		/// Two-tap confirmation. The first tap sets _resetCount to 1 and changes the label; any
		/// later tap calls ResetGame. Init rearms it.
		/// </summary>
		public void OnResetButtonClick ()
		{
			SoundManager.PlayButtonGeneral ();
			if (_resetCount == 0) {
				_resetCount += 1;
				ResetText.text = "Tap again to Reset!";
			} else {
				// GameObject.Find returns null if no active object named ProjectRoot exists.
				GameObject.Find ("ProjectRoot").GetComponent<ProjectRoot> ().ResetGame ();
			}
		}

		public void OnCheatRestoreStone ()
		{
			UserService.RestoreObstacle ();
		}

		/// <summary>
		/// Shows the rating panel. Any result other than a five-star click leads to the thank-you
		/// panel.
		/// </summary>
		public void OnCheatRateUs ()
		{
			ViewManager.RateUsPanelView.Show (true);
			ViewManager.RateUsPanelView.Init ((clickFiveStar) => {
				if (!clickFiveStar) {
					ViewManager.ThankForRatingPanelView.Show (true);
					ViewManager.ThankForRatingPanelView.Init (null);
				}
			});
		}

		public void OnCheatFacebookLogin ()
		{
            Debug.Log("fuck you OnCheatFacebookLogin");
			// Starts the login and ignores the result.
			FacebookService.Login ((loggedIn) => {
			});
		}

		public void OnCheatFacebookLogout ()
		{
            Debug.Log("fuck you OnCheatFacebookLogout");
			// Starts the logout and ignores the result.
			FacebookService.Logout ((loggedOut) => {
			});
		}

		public void OnCheatFBShare ()
		{
            Debug.Log("fuck you OnCheatFBShare");
			ViewManager.FBSharePanelView.Show (true);
			ViewManager.FBSharePanelView.Init (null);
		}

		public void OnCheatFacebookInvite ()
		{
            Debug.Log("fuck you OnCheatFacebookInvite");
            // The same localized key is passed for both text arguments, and the result is ignored.
            FacebookService.InviteFriend (UserService.GetUIText ("FbInviteFriendsTitle"), UserService.GetUIText ("FbInviteFriendsTitle"), (success) => {
			});
		}

		/// <summary>
		/// Clears the invite reward count and saves UserData, then sets invite entries 1 through 20
		/// to NotInvited and saves each one.
		/// </summary>
		public void OnCheatResetInviteCount ()
		{
			FacebookService.ResetInvite ();
			UserService.UserData.InviteRewardCount = 0;
			Models.UserDataDao.Save (UserService.UserData);
			for (int i = 1; i <= 20; i++) {
				// GetUserFriendInvite has to return a record for each index from 1 to 20, because
				// the result is used without a null check.
				UserFriendInvite userFriendInvite = UserService.GetUserFriendInvite (i);
				userFriendInvite.State = (int)Melsatra.SocialPlatformService.FacebookService.InviteState.NotInvited;
				Models.UserFriendInviteDao.Save (userFriendInvite);
			}
		}

		public void OnCheatAddExtraInviteCount ()
		{
			FacebookService.CheatAddInviteExtraCount ();
		}

		public void OnForceKnomesButtonClick ()
		{
			UserService.MarkUsedCheat ();
			UserService.ToggleForceKnomesNextWave ();
			RefreshForceButtonText ();
		}

		/// <summary>
		/// Saves through FacebookService, logging in first if needed. Results go only to the log.
		/// </summary>
		public void OnCheatFacebookSave ()
		{
			if (FacebookService.IsLoggedIn) {
				FacebookService.SaveData ((success) => {
					Debug.Log ("cheat facebook save success:" + success.ToString ());
				});
			} else {
				FacebookService.Login ((loginSuccess) => {
					if (loginSuccess) {
						FacebookService.SaveData ((success) => {
							Debug.Log ("cheat facebook save success:" + success.ToString ());
						});
					} else {
						Debug.Log ("cheat facebook save login success:" + loginSuccess.ToString ());
					}
				});
			}
		}

		public void OnCheatFacebookRestore ()
		{
			// Closes this panel before opening the login flow, as OnFBConnectClick does when
			// logged out.
			Close ();
			ViewManager.ShowFBLogin (false, null);
		}

		public void OnCheatNextStarterBundle ()
		{
			UserService.MarkUsedCheat ();
			// After the bundle advances, the HUD reassigns it. BundleButton is shown only when a
			// bundle was assigned, and it is never hidden here.
			UserService.CheatNextStarterBundle ();
			ViewManager.HUDView.AssignStarterBundle ();
			if (ViewManager.HUDView.UserStoreProductBundle != null) {
				ViewManager.HUDView.BundleButton.gameObject.SetActive (true);
			}
		}

		public void OnCheatForceSubmitScore ()
		{
			// Submits a fixed score of 1000000 with a first argument of 1, and ignores the result.
			FacebookService.SubmitScore (1, 1000000L, (success) => {});
		}

		public override void Close ()
		{
			base.Close ();
		}

		public override void RefreshLanguage ()
		{
			// Refreshes all four localized labels before the base panel runs its own refresh.
			UpdateMusicText ();
			UpdateSoundText ();
			UpdateFBConnectText ();
			UpdateSignInOutText ();
			base.RefreshLanguage ();
		}
	}
}
