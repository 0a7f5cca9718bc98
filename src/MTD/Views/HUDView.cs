/*
 * Keeps the play-screen HUD in step with the user data and the menu. Init hides the cheat buttons,
 * subscribes to the wave, map, achievement-reward and game-speed properties, and runs each handler
 * once so the labels start filled, then picks the starter bundle. UpdateUIContainer reads the main
 * menu's current menu type and the tutorial state to toggle the content and the offer buttons. The
 * bundle subscription is kept apart from the view's disposables so it can be dropped and replaced
 * whenever a bundle expires or is bought. Each click handler plays the button sound, then calls
 * Show before Init on its panel.
 */
using MTD.Business;
using Melsatra;
using UnityEngine;
using UnityEngine.UI;

namespace MTD.Views
{
    /// <summary>
    /// The play screen's buttons around the map: the wave label, the starter bundle offer, the
    /// speed switch, settings, achievements, the special event and the friend invite, and the
    /// hidden cheat buttons. It shows only while the menu is on the HUD.
    /// </summary>
    public class HUDView : BaseUIView
    {
        public GameObject Content;
        public Text WaveText;
        public Button BundleButton;
        public Text BundleTimeText;
        public Button SpeedButton;
        public Text SpeedText;
        public Button SettingButton;
        public Button AchievementButton;
        public GameObject AchievementNotice;
        public Button SpEventButton;
        public Button InviteButton;

        // Cheat buttons, shown from the setting panel's cheat toggle
        public Button WaveProgressButton;
        public Button LoseWaveButton;
        public Button CompleteWaveButton;

        public UserStoreProductBundle UserStoreProductBundle { get; set; }

        /// <summary>
        /// Held outside AddDisposable because AssignStarterBundle replaces it, so that only the
        /// current bundle's RemainTime is watched.
        /// </summary>
        System.IDisposable _bundleSubscription;

        public void Init()
        {
            WaveProgressButton.gameObject.SetActive(false);
            LoseWaveButton.gameObject.SetActive(false);
            CompleteWaveButton.gameObject.SetActive(false);

            UserData userData = UserService.UserData;
            AddDisposable(PropertyWeakSubscription.Subscribe(userData, () => userData.CurrentWave, OnWaveChanged));
            // A map change also refreshes the label, though OnWaveChanged reads only CurrentWave.
            AddDisposable(PropertyWeakSubscription.Subscribe(userData, () => userData.CurrentMapId, OnWaveChanged));
            OnWaveChanged();
            AddDisposable(PropertyWeakSubscription.Subscribe(userData, () => userData.HasAchievementReward, OnHasAchievementRewardChanged));
            OnHasAchievementRewardChanged();
            AddDisposable(PropertyWeakSubscription.Subscribe(UserService.UserStats, () => UserService.UserStats.EnabledGameSpeed, UpdateSpeedButton));
            UpdateSpeedButton();

            AssignStarterBundle();
            UpdateFBInviteButton();
            RefreshLanguage();
        }

        public void OnWaveChanged()
        {
            // The UI text "WaveText" is a format string that takes the wave number as its {0}.
            WaveText.text = string.Format(UserService.GetUIText("WaveText"), UserService.UserData.CurrentWave);
        }

        public override void RefreshLanguage()
        {
            base.RefreshLanguage();
            // The wave label is rebuilt after the base refresh because its format string comes
            // from the current language's UI text.
            OnWaveChanged();
        }

        public void OnHasAchievementRewardChanged()
        {
            AchievementNotice.SetActive(UserService.UserData.HasAchievementReward);
        }

        /// <summary>
        /// Follows the menu: the HUD shows on the HUD menus, and its offers only once the
        /// tutorial is over.
        /// </summary>
        public void UpdateUIContainer()
        {
            string menuType = ViewManager.MainMenuView.CurrentMenuType;
            Content.SetActive(menuType == MenuType.HUD || menuType == MenuType.HUDMaster);
            bool tutorialDone = UserService.IsTutorialFinished(Tutorial.Wave3LikeBubble);
            SettingButton.gameObject.SetActive(tutorialDone);
            AchievementButton.gameObject.SetActive(tutorialDone);
            // This repeats the rule in AssignStarterBundle: the bundle button needs both the
            // finished tutorial and a bundle on offer.
            BundleButton.gameObject.SetActive(tutorialDone && UserStoreProductBundle != null);
            // If there is no event service, the event button stays hidden whatever the tutorial
            // state.
            SpEventButton.gameObject.SetActive(tutorialDone && ServerEventService != null && ServerEventService.EventOn);
            UpdateFBInviteButton();
            UpdateSpeedButton();
        }

        /// <summary>
        /// Takes the bundle on offer now, if any, and shows its remaining time.
        /// </summary>
        public void AssignStarterBundle()
        {
            // The old subscription is disposed first so that a replaced bundle's timer no longer
            // calls OnBundleChanged, which reads the property and not the bundle it was made for.
            ClearBundleSubscription();
            UserStoreProductBundle = UserService.GetAvailableUserStoreProductBundle();
            BundleButton.gameObject.SetActive(UserStoreProductBundle != null && UserService.IsTutorialFinished(Tutorial.Wave3LikeBubble));
            if (UserStoreProductBundle != null)
            {
                // Copied into a local so that the lambda passed to Subscribe keeps pointing at
                // this bundle even after the property is reassigned.
                UserStoreProductBundle bundle = UserStoreProductBundle;
                _bundleSubscription = PropertyWeakSubscription.Subscribe(bundle, () => bundle.RemainTime, OnBundleChanged);
                // Runs once at once so the time shows without waiting for a change; an already
                // expired or purchased bundle is replaced right here.
                OnBundleChanged();
            }
        }

        void ClearBundleSubscription()
        {
            if (_bundleSubscription != null)
            {
                _bundleSubscription.Dispose();
                _bundleSubscription = null;
            }
        }

        /// <summary>
        /// An expired bundle gives way to the next one on offer.
        /// </summary>
        public void OnBundleChanged()
        {
            // For example, when RemainTime reaches 0 or the bundle is bought, AssignStarterBundle
            // drops this subscription and fetches the next bundle; with none on offer the button
            // hides and no subscription is kept.
            if (UserStoreProductBundle.RemainTime <= 0 || UserStoreProductBundle.Purchased)
            {
                AssignStarterBundle();
                return;
            }
            BundleTimeText.text = Converters.UnitTimerText(UserStoreProductBundle.RemainTime, true, 2);
        }

        public void UpdateFBInviteButton()
        {
            InviteButton.gameObject.SetActive(UserService.IsTutorialFinished(Tutorial.Wave3LikeBubble) && !UserService.IsFinishInvite());
        }

        public void UpdateSpeedButton()
        {
            SpeedButton.gameObject.SetActive(UserService.UserStats.EnabledGameSpeed);
            // The label shows the multiplier, for example "x2".
            SpeedText.text = "x" + ViewManager.GameSpeed;
        }

        public void OnBundleButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            ViewManager.StoreProductBundlePanelView.Show();
            ViewManager.StoreProductBundlePanelView.Init(UserStoreProductBundle);
        }

        /// <summary>
        /// Switches between normal and double speed; the new speed applies at once unless the game
        /// is paused.
        /// </summary>
        public void OnSpeedButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            // Any speed above 1 goes back to 1, and otherwise it becomes 2, so 1 → 2 and 2 → 1.
            ViewManager.GameSpeed = ViewManager.GameSpeed > 1f ? 1f : 2f;
            SpeedText.text = "x" + ViewManager.GameSpeed;
            // A time scale of 0 is treated as paused, so the speed is left for when the game
            // resumes.
            if (Time.timeScale > 0f)
            {
                ViewManager.CheckResumeGame();
            }
        }

        public void OnSettingButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            ViewManager.SettingPanelView.Show();
            ViewManager.SettingPanelView.Init();
        }

        public void OnAchievementButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            ViewManager.AchievementPanelView.Show();
            ViewManager.AchievementPanelView.Init();
        }

        public void OnSpEventButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            ViewManager.SpEventMainPanelView.Show();
            ViewManager.SpEventMainPanelView.Init();
        }

        public void OnInviteButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            ViewManager.FBInviteFriendPanelView.Show();
            ViewManager.FBInviteFriendPanelView.Init();
        }

        // Cheats
        public void OnWaveProgressButtonClick()
        {
            // Each cheat first marks that a cheat was used, before it changes the wave.
            UserService.MarkUsedCheat();
            // The enemies are cleared before CompleteWave so that none is left on the map when the
            // wave ends.
            ViewManager.MapView.ClearEnemyWave();
            UserService.CompleteWave();
        }

        public void OnLoseWaveButtonClick()
        {
            UserService.MarkUsedCheat();
            ViewManager.MapView.LoseGame();
        }

        public void OnCompleteWaveButtonClick()
        {
            UserService.MarkUsedCheat();
            // The loop walks a copy of the list, so changes to EnemyViewList while enemies die do
            // not disturb it.
            foreach (EnemyView enemyView in ViewManager.MapView.EnemyViewList.ToArray())
            {
                // Enemies that are already dead are skipped so that Die runs only once for each.
                if (!enemyView.IsDead())
                {
                    enemyView.Die();
                }
            }
        }
    }
}
