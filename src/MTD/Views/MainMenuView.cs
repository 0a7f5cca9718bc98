/*
 * Runs the in-game HUD and main menu bar. It switches among five containers keyed by a menu-type
 * string, builds skill buttons from the user's skill list, and keeps the currency texts and skill
 * buttons in step with user data through property subscriptions. It also routes button clicks into
 * the menu panels, edit mode and tower set-up, and advances tutorial steps. Every mode change goes
 * through ToggleMenuContainer; entering or leaving Edit or TowerSetup also refreshes the map
 * camera and starts that mode's overlay fade. Init builds both button lists before the
 * subscriptions whose handlers loop over them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Melsatra;
using MTD.Business;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

namespace MTD.Views
{
    public class MainMenuView : BaseUIView {

        public UIAnimation MenuInAnimation;
        public UserTutorial HenchmanMenuButton;
        public UserTutorial FinishDialog;

        // Containers
        public GameObject Content;
        public GameObject HUDContainer;
        public GameObject HUDMasterContainer;
        public GameObject MenuContainer;
        public GameObject EditContainer;
        public GameObject TowerSetupContainer;

        // Skill Buttons
        public LayoutGroup SkillButtonGird;
        public GameObject SkillButtonPrefab;
        /// <summary>
        /// Buttons for skills whose type is Active, in UserPlayerSkillList order, under
        /// SkillButtonGird; UpdatePlayerSkill destroys and rebuilds this list.
        /// </summary>
        public List<PlayerSkillButtonView> SkillButtonList { get; set; }
        /// <summary>
        /// Buttons for MasterActive skills under MasterSkillButtonGird; this list is built only
        /// once, in Init.
        /// </summary>
        public List<PlayerSkillButtonView> MasterSkillButtonList { get; set; }

        // Menu Button Heighlight
        public Image PlayerButtonBackground;
        public Image TowerButtonBackground;
        public Image EnemyButtonBackground;
        public Image StoreButtonBackground;
        public Text PlayerButtonText;
        public Text TowerButtonText;
        public Text EnemyButtonText;
        public Text StoreButtonText;

        public GameObject PlayerNewIcon, TowerNewIcon, EnemyNewIcon, StoreNewIcon;

        // Currency
        public CanvasGroup CoinContainer;
        public Text CoinText;
        /// <summary>
        /// Holds one of the strings "HUD", "HUDMaster", "Menu", "Edit" or "TowerSetup" as passed to
        /// ToggleMenuContainer. It starts null, so the first toggle never hits the same-type early
        /// return.
        /// </summary>
        public string CurrentMenuType { get; set; }

        // Edit
        public CanvasGroup EditOverlay;
        public CanvasGroup TowerSetupOverlay;
        public Text EditModeDescriptionText;
        public CanvasGroup OpenMenuButton;
        public GameObject UpgradePlayerSkillNotice;
        public CanvasGroup OpenEditButton;
        public GameObject UpgradeTowerNotice;
        public CanvasGroup SkillContainer;
        public GameObject PowerStoneContainer;
        public Text PowerStoneText;
        public GameObject MasterCoinContainer;
        public Text MasterCoinText;
        public LayoutGroup MasterSkillButtonGird;

        /// <summary>
        /// Each subscription is followed by a direct call to its handler, so the UI shows the
        /// current values at once instead of waiting for the first change. TowerNewIcon is not
        /// hidden here; UpdateNewIcon sets it whenever the Menu container is shown.
        /// </summary>
        public void Init()
        {
            PlayerNewIcon.SetActive(false);
            EnemyNewIcon.SetActive(false);
            StoreNewIcon.SetActive(false);

            // Runs before the skill buttons exist, which is fine because ToggleMenuContainer does
            // not touch either button list.
            ToggleMenuContainerToHUD();

            UpdatePlayerSkill();
            InitMasterHUDSkill();

            // Each subscription is handed to AddDisposable; the lambda names the UserData property
            // to watch and the last argument is the handler to run when it changes.
            AddDisposable(PropertyWeakSubscription.Subscribe(UserService.UserData,
                () => UserService.UserData.SelectedPlayerSkill, OnSelectedPlayerSkillChanged));
            OnSelectedPlayerSkillChanged();

            AddDisposable(PropertyWeakSubscription.Subscribe(UserService.UserData,
                () => UserService.UserData.ActionType, OnGameActionTypeChanged));
            OnGameActionTypeChanged();

            AddDisposable(PropertyWeakSubscription.Subscribe(UserService.UserData,
               () => UserService.UserData.UserCoin, OnUserCoinChanged));
            OnUserCoinChanged();

            AddDisposable(PropertyWeakSubscription.Subscribe(UserService.UserData,
               () => UserService.UserData.UserPowerStone, OnUserPowerStoneChanged));
            OnUserPowerStoneChanged();

            AddDisposable(PropertyWeakSubscription.Subscribe(UserService.UserData,
               () => UserService.UserData.UserMasterCoin, OnUserMasterCoinChanged));
            OnUserMasterCoinChanged();

            OnTutorialUpdate();

            RefreshLanguage();
        }

        public void OnUserPowerStoneChanged()
        {
            PowerStoneText.text = Converters.ShortenNumberText(UserService.UserData.UserPowerStone);
        }

        public void OnUserMasterCoinChanged()
        {
            // Shows stored master coins plus TempMasterCoinForWave, e.g. 1200 + 300 is shortened
            // from 1500. It is subscribed only to UserMasterCoin, so a change to the temporary
            // amount alone does not re-run it.
            MasterCoinText.text = Converters.ShortenNumberText(UserService.UserData.UserMasterCoin + UserService.UserData.TempMasterCoinForWave);
        }


        /// <summary>
        /// Destroys the old button GameObjects before dropping them from the list, so no stale
        /// buttons stay in the grid, then rebuilds from the current skill list and clears the
        /// selected skill.
        /// </summary>
        public void UpdatePlayerSkill()
        {
            if(SkillButtonList != null)
            {
                foreach(PlayerSkillButtonView view in SkillButtonList)
                {
                    Destroy(view.gameObject);
                }
                SkillButtonList.Clear();
            }
            
            
            SkillButtonList = UserService.UserPlayerSkillList.Where(x => x.PlayerSkill.PlayerSkillType == PlayerSkillType.Active)
                .Select(x => CreatePlayerSkillButtonView(x)).ToList();

            UserService.SelectUserPlayerSkill(null);
        }

        void InitMasterHUDSkill()
        {
            MasterSkillButtonList = UserService.UserPlayerSkillList.Where(x => x.PlayerSkill.PlayerSkillType == PlayerSkillType.MasterActive)
                .Select(x => CreatePlayerSkillButtonView(x, true)).ToList();
        }

        /// <summary>
        /// Instantiates the prefab under the master or the normal grid. Scale is reset to one
        /// afterwards because Transform.SetParent keeps world transform by default, which can leave
        /// a scale distorted by the parent canvas.
        /// </summary>
        public PlayerSkillButtonView CreatePlayerSkillButtonView(UserPlayerSkill userPlayerSkill, bool forMaster = false)
        {
            GameObject newSkillButton = GameObject.Instantiate(SkillButtonPrefab);
            if(forMaster)
            {
                newSkillButton.transform.SetParent(MasterSkillButtonGird.transform);
            }
            else
            {
                newSkillButton.transform.SetParent(SkillButtonGird.transform);
            }
            
            newSkillButton.transform.localScale = Vector3.one;
            PlayerSkillButtonView button = newSkillButton.GetComponent<PlayerSkillButtonView>();
            button.Init(userPlayerSkill);

            return button;
        }

        /// <summary>
        /// Passes the selected skill to every button in both lists, so each button can decide its
        /// own highlight.
        /// </summary>
        public void OnSelectedPlayerSkillChanged()
        {
            foreach(PlayerSkillButtonView view in SkillButtonList)
            {
                view.UpdateSkillHighlight(UserService.UserData.SelectedPlayerSkill);
            }

            foreach (PlayerSkillButtonView view in MasterSkillButtonList)
            {
                view.UpdateSkillHighlight(UserService.UserData.SelectedPlayerSkill);
            }
        }

        public void OnGameActionTypeChanged()
        {
            foreach (PlayerSkillButtonView view in SkillButtonList)
            {
                // Buttons are blocked whenever the action type is anything other than WaveActive,
                // e.g. during WaveLose.
                view.UpdateSkillBlock(UserService.UserData.ActionType != GameActionType.WaveActive);
            }

            foreach (PlayerSkillButtonView view in MasterSkillButtonList)
            {
                view.UpdateSkillBlock(UserService.UserData.ActionType != GameActionType.WaveActive);
            }
        }

        /// <summary>
        /// Coin changes also recompute the upgrade notices, since affordability depends on coins.
        /// The tower notice is left alone in edit or set-up mode; closing edit and confirming
        /// set-up recompute it.
        /// </summary>
        public void OnUserCoinChanged()
        {
            CoinText.text = Converters.ShortenNumberText(UserService.UserData.UserCoin);
            UpgradePlayerSkillNotice.SetActive(UserService.CanUpgradeUnlockedPlayerSkill());
            if (!ViewManager.IsEditMode && !ViewManager.IsTowerSetupMode)
            {
                UpgradeTowerNotice.SetActive(UserService.CanUpgradeAssignedTower());
            }
        }

        /// <summary>
        /// Returns early when the type is unchanged. Both flags compare the old and new type, so
        /// they are computed before CurrentMenuType is overwritten. Going from HUD to Edit and from
        /// Edit to HUD both set changeToEditMode. Each known type activates exactly one container;
        /// any other string hides all five.
        /// </summary>
        public void ToggleMenuContainer(string menuType)
        {
            if(CurrentMenuType == menuType)
            {
                return;
            }

            bool changeToEditMode = CurrentMenuType == "Edit" || menuType == "Edit";
            bool isChangingTowerSetupMode = CurrentMenuType == "TowerSetup" || menuType == "TowerSetup";

            CurrentMenuType = menuType;

            HUDContainer.SetActive(CurrentMenuType == "HUD");
            HUDMasterContainer.SetActive(CurrentMenuType == "HUDMaster");
            MenuContainer.SetActive(CurrentMenuType == "Menu");
            EditContainer.SetActive(CurrentMenuType == "Edit");
            TowerSetupContainer.SetActive(CurrentMenuType == "TowerSetup");

            // In Edit exactly one coin container shows: the normal one outside a master challenge,
            // the master one inside it.
            CoinContainer.gameObject.SetActive((CurrentMenuType == "HUD" || CurrentMenuType == "Edit") && UserService.CurrentMapType != MapType.MasterChallenge);
            MasterCoinContainer.gameObject.SetActive((CurrentMenuType == "HUDMaster" || CurrentMenuType == "Edit") && UserService.CurrentMapType == MapType.MasterChallenge);

            if (CurrentMenuType == "Menu")
            {
                UpdateNewIcon();
            }

            // The top currency view is shown only while the full menu is open.
            ViewManager.ToggleTopCurrencyView(CurrentMenuType == "Menu");
            ViewManager.HUDView.UpdateUIContainer();

            // When switching directly between Edit and TowerSetup both flags are true, but only
            // the edit branch runs. The fade direction inside each handler is read from
            // ViewManager, not from menuType.
            if (changeToEditMode)
            {
                ViewManager.MapView.UpdateMapCamera();
                OnEditModeUpdated();
                PowerStoneContainer.gameObject.SetActive(UserService.CanPowerStoneShow());
            }
            else if(isChangingTowerSetupMode)
            {
                ViewManager.MapView.UpdateMapCamera();
                OnTowerSetupModeUpdated();
            }
        }

        public void UpdateNewIcon()
        {
            // Lights the tower icon when any user tower is still flagged IsNew; it is refreshed
            // only when the Menu container is shown.
            TowerNewIcon.SetActive(UserService.UserTowerDict.Values.Any(x => x.IsNew == true));
        }

        public void OnOpenMenuButtonClick()
        {
            // The menu cannot be opened after a lost wave, nor in the tower set-up, whose overlay
            // covers the HUD until its confirm.
            if(UserService.UserData.ActionType == GameActionType.WaveLose || ViewManager.IsTowerSetupMode)
            {
                return;
            }

            // The menu always opens on the player skill panel, which also sets the player button
            // highlight.
            ToggleMenuContainer("Menu");

            if (MenuInAnimation != null)
            {
                MenuInAnimation.Play(null);
            }

            OnPlayerButtonClick();

            // Finishing UpgradeSkillOpenMenu and starting UpgradeSkillButton happen only while
            // that tutorial step is active.
            if (UserService.IsTutorialStarted(Tutorial.UpgradeSkillOpenMenu))
            {
                UserService.CheckFinishTutorial(Tutorial.UpgradeSkillOpenMenu);
                UserService.CheckStartTutorial(Tutorial.UpgradeSkillButton);
            }
        }

        public void OnOpenEditButtonClick()
        {
            // Edit mode cannot be opened after a lost wave, nor in the tower set-up.
            if (UserService.UserData.ActionType == GameActionType.WaveLose || ViewManager.IsTowerSetupMode)
            {
                return;
            }

            // Clears any selected player skill before switching to Edit, then pauses the game,
            // shows the tower popovers and sets obstacles to half alpha; OnCloseEditButtonClick
            // undoes the last steps.
            SoundManager.PlayButtonGeneral();
            UserService.SelectUserPlayerSkill(null);
            ToggleMenuContainer("Edit");
            UpdateEditModeText();
            ViewManager.PauseGame();
            ViewManager.TowerListView.ShowTowerPopover(true);
            ViewManager.MapView.SetObstacleAlpha(0.5f);

            // Only the first active OpenEdit step is handled; each tracks its funnel event,
            // finishes the current step and starts the next step of the same wave.
            if (UserService.IsTutorialStarted(Tutorial.Wave1OpenEdit))
            {
                TrackEventService.TrackEvent("funnel_a_07_tapeditmenu");
                UserService.CheckFinishTutorial(Tutorial.Wave1OpenEdit);
                UserService.CheckStartTutorial(Tutorial.Wave1SelectTowerSlot);
            }
            else if (UserService.IsTutorialStarted(Tutorial.Wave2OpenEdit))
            {
                TrackEventService.TrackEvent("funnel_a_11_tapeditmenu");
                UserService.CheckFinishTutorial(Tutorial.Wave2OpenEdit);
                UserService.CheckStartTutorial(Tutorial.Wave2UpgradeButton);
            }
            else if (UserService.IsTutorialStarted(Tutorial.Wave3OpenEdit))
            {
                TrackEventService.TrackEvent("funnel_a_17_tapeditmenu");
                UserService.CheckFinishTutorial(Tutorial.Wave3OpenEdit);
                UserService.CheckStartTutorial(Tutorial.Wave3SelectTowerSlot);
            }
        }

        public void UpdateEditModeText()
        {
            // Picks between two localized texts by whether UserService reports that a tower can
            // currently be assigned.
            EditModeDescriptionText.text = UserService.CanAssignUserTower() ?  UserService.GetUIText("EditModeText2") : UserService.GetUIText("EditModeText3");
        }

        public void OnCloseMenuButtonClick()
        {
            SoundManager.PlayButtonClose();
            // Leaving Menu for the HUD also hides the top currency view through
            // ToggleMenuContainer.
            ToggleMenuContainerToHUD();
            ViewManager.ToggleClose(null);

            if (UserService.IsTutorialStarted(Tutorial.UpgradeSkillCloseMenu))
            {
                UserService.CheckFinishTutorial(Tutorial.UpgradeSkillCloseMenu);
                UserService.CheckStartTutorial(Tutorial.UpgradeSkillLikeBubble);
            }
        }

        public void OnPlayerButtonClick()
        {
            // Sound, panel Init and highlight all run only when ViewManager.ToggleShow returns
            // true for that panel.
            if (ViewManager.ToggleShow(ViewManager.PlayerSkillPanelView))
            {
                SoundManager.PlayButtonGeneral();
                ViewManager.PlayerSkillPanelView.Init();
                ToggleHighlight(PlayerButtonBackground);
            }
        }

        public void OnTowerButtonClick()
        {
            if (ViewManager.ToggleShow(ViewManager.TowerCollectionPanelView))
            {
                SoundManager.PlayButtonGeneral();
                ViewManager.TowerCollectionPanelView.Init();
                ToggleHighlight(TowerButtonBackground);
            }
        }

        public void OnEnemyButtonClick()
        {
            if (ViewManager.ToggleShow(ViewManager.EnemyCollectionPanelView))
            {
                SoundManager.PlayButtonGeneral();
                ViewManager.EnemyCollectionPanelView.Init();
                ToggleHighlight(EnemyButtonBackground);
            }
        }

        public void OnStoreButtonClick()
        {
            if (ViewManager.ToggleShow(ViewManager.StorePanelView))
            {
                SoundManager.PlayButtonGeneral();
                ViewManager.StorePanelView.Init();
                ToggleHighlight(StoreButtonBackground);
            }
        }

        /// <summary>
        /// The passed image gets the "down" sprite and the other three get "up". The pressed
        /// button's label drops from y 42 to 38 and its new icon from y 74 to 70, a 4-unit shift.
        /// An image that is none of the four leaves every button up.
        /// </summary>
        public void ToggleHighlight(Image background)
        {
            PlayerButtonBackground.sprite = ViewManager.UIAtlas.GetSprite("button_menu_" + (background == PlayerButtonBackground ? "down" : "up"));
            TowerButtonBackground.sprite = ViewManager.UIAtlas.GetSprite("button_menu_" + (background == TowerButtonBackground ? "down" : "up"));
            EnemyButtonBackground.sprite = ViewManager.UIAtlas.GetSprite("button_menu_" + (background == EnemyButtonBackground ? "down" : "up"));
            StoreButtonBackground.sprite = ViewManager.UIAtlas.GetSprite("button_menu_" + (background == StoreButtonBackground ? "down" : "up"));

            PlayerButtonText.transform.localPosition = new Vector3(0, background == PlayerButtonBackground ? 38f : 42f, 0f);
            TowerButtonText.transform.localPosition = new Vector3(0, background == TowerButtonBackground ? 38f : 42f, 0f);
            EnemyButtonText.transform.localPosition = new Vector3(0, background == EnemyButtonBackground ? 38f : 42f, 0f);
            StoreButtonText.transform.localPosition = new Vector3(0, background == StoreButtonBackground ? 38f : 42f, 0f);

            PlayerNewIcon.transform.localPosition = new Vector3(67, background == PlayerButtonBackground ? 70f : 74f, 0f);
            TowerNewIcon.transform.localPosition = new Vector3(67, background == TowerButtonBackground ? 70f : 74f, 0f);
            EnemyNewIcon.transform.localPosition = new Vector3(67, background == EnemyButtonBackground ? 70f : 74f, 0f);
            StoreNewIcon.transform.localPosition = new Vector3(67, background == StoreButtonBackground ? 70f : 74f, 0f);
        }

        /// <summary>
        /// Does nothing while a master challenge tower is selected. Otherwise it reverses
        /// OnOpenEditButtonClick. The game is not resumed here: leaving Edit runs
        /// OnEditModeUpdated, whose fade-out calls CheckResumeGame when it completes.
        /// </summary>
        public void OnCloseEditButtonClick()
        {
            if (UserService.SelectedMasterChallengeUserTower != null)
            {
                return;
            }

            SoundManager.PlayButtonClose();
            ViewManager.CloseTowerInfoPanel();
            ToggleMenuContainerToHUD();
            ViewManager.TowerListView.ShowTowerPopover(false);
            ViewManager.TowerListView.RefreshTowerBuff();
            ViewManager.MapView.SetObstacleAlpha(1f);
            // Recomputed here because OnUserCoinChanged skips the tower notice while edit mode is
            // on.
            UpgradeTowerNotice.SetActive(UserService.CanUpgradeAssignedTower());

            // As on opening, only the first active CloseEdit step advances, to that wave's
            // LikeBubble step.
            if (UserService.IsTutorialStarted(Tutorial.Wave1CloseEdit))
            {
                TrackEventService.TrackEvent("funnel_a_10_tapexit");
                UserService.CheckFinishTutorial(Tutorial.Wave1CloseEdit);
                UserService.CheckStartTutorial(Tutorial.Wave1LikeBubble);
            }
            else if (UserService.IsTutorialStarted(Tutorial.Wave2CloseEdit))
            {
                TrackEventService.TrackEvent("funnel_a_13_tapexit");
                UserService.CheckFinishTutorial(Tutorial.Wave2CloseEdit);
                UserService.CheckStartTutorial(Tutorial.Wave2LikeBubble);
            }
            else if (UserService.IsTutorialStarted(Tutorial.Wave3CloseEdit))
            {
                TrackEventService.TrackEvent("funnel_a_19_tapexit");
                UserService.CheckFinishTutorial(Tutorial.Wave3CloseEdit);
                UserService.CheckStartTutorial(Tutorial.Wave3LikeBubble);
            }
        }

        /// <summary>
        /// SetUpdate(true) makes DOTween run the fade on unscaled time, so it still plays when the
        /// time scale is zero. Each fade first sets alpha to its starting value, so it always runs
        /// the full 0.2 seconds even if a previous fade was cut short.
        /// </summary>
        public void OnEditModeUpdated()
        {
            if(ViewManager.IsEditMode)
            {
                EditOverlay.alpha = 0;
                EditOverlay.DOFade(1, 0.2f).SetEase(Ease.OutCubic).SetUpdate(true);
            }
            else
            {
                EditOverlay.alpha = 1;
                // The game is asked to resume only after the overlay has fully faded out.
                EditOverlay.DOFade(0, 0.2f).SetEase(Ease.OutCubic).SetUpdate(true).OnComplete(() => 
                {
                    ViewManager.CheckResumeGame();
                });
            }
        }

        /// <summary>
        /// Removes all three kinds of standby enemy views before showing the set-up container, then
        /// pauses and opens the tower popovers, as edit mode does.
        /// </summary>
        public void EnterTowerSetupMode()
        {
            ViewManager.MapView.DespawnStandbyEnemyView();
            ViewManager.MapView.DespawnStaticStandbyEnemyView();
            ViewManager.MapView.DespawnStaticStandbyMasterChallengeEnemyView();
            ToggleMenuContainer("TowerSetup");
            ViewManager.PauseGame();
            ViewManager.TowerListView.ShowTowerPopover(true);
            ViewManager.MapView.SetObstacleAlpha(0.5f);
        }

        /// <summary>
        /// Restores the HUD first and only then sets the action to WaveActive. Through the
        /// ActionType subscription in Init, that change unblocks the skill buttons.
        /// </summary>
        public void OnTowerSetupConfirmButtonClick()
        {
            SoundManager.PlayButtonClose();
            // As when edit closes, the tower info panel does not stay open over the HUD.
            ViewManager.CloseTowerInfoPanel();
            ToggleMenuContainerToHUD();
            ViewManager.TowerListView.ShowTowerPopover(false);
            ViewManager.TowerListView.RefreshTowerBuff();
            ViewManager.MapView.SetObstacleAlpha(1f);
            UpgradeTowerNotice.SetActive(UserService.CanUpgradeAssignedTower());
            UserService.UpdateGameAction(GameActionType.WaveActive);
        }
        
        /// <summary>
        /// Master challenge maps use the HUDMaster container; every other map type uses HUD.
        /// </summary>
        public void ToggleMenuContainerToHUD()
        {
            if(UserService.CurrentMapType == MapType.MasterChallenge)
            {
                ToggleMenuContainer("HUDMaster");
            }
            else
            {
                ToggleMenuContainer("HUD");
            }
        }

        /// <summary>
        /// Same fade pattern as edit mode. When the fade-out completes, Unity's
        /// Resources.UnloadUnusedAssets runs before the resume check.
        /// </summary>
        public void OnTowerSetupModeUpdated()
        {
            if (ViewManager.IsTowerSetupMode)
            {
                TowerSetupOverlay.alpha = 0;
                TowerSetupOverlay.DOFade(1, 0.2f).SetEase(Ease.OutCubic).SetUpdate(true);
            }
            else
            {
                TowerSetupOverlay.alpha = 1;
                TowerSetupOverlay.DOFade(0, 0.2f).SetEase(Ease.OutCubic).SetUpdate(true).OnComplete(() =>
                {
                    Resources.UnloadUnusedAssets();
                    ViewManager.CheckResumeGame();
                });
            }
        }

        /// <summary>
        /// Shows controls step by step as the tutorial advances. The edit button shows once
        /// Wave3LikeBubble is finished or while any wave's OpenEdit step is active, the menu button
        /// only after Wave3LikeBubble, skills after Wave2SkillBubble, and coins after
        /// Wave1LikeBubble. Hidden controls get alpha 0, so the next reveal fades in from 0 to 1.
        /// </summary>
        public void OnTutorialUpdate()
        {
            if(UserService.IsTutorialFinished(Tutorial.Wave3LikeBubble) || 
                UserService.IsTutorialStarted(Tutorial.Wave1OpenEdit) || 
                UserService.IsTutorialStarted(Tutorial.Wave2OpenEdit) ||
                UserService.IsTutorialStarted(Tutorial.Wave3OpenEdit))
            {
                OpenEditButton.gameObject.SetActive(true);
                OpenEditButton.DOFade(1, 0.2f).SetUpdate(true);
            }
            else
            {
                OpenEditButton.alpha = 0;
                OpenEditButton.gameObject.SetActive(false);
            }

            if (UserService.IsTutorialFinished(Tutorial.Wave3LikeBubble))
            {
                OpenMenuButton.gameObject.SetActive(true);
                OpenMenuButton.DOFade(1, 0.2f).SetUpdate(true);
            }
            else
            {
                OpenMenuButton.alpha = 0;
                OpenMenuButton.gameObject.SetActive(false);
            }

            if (UserService.IsTutorialFinished(Tutorial.Wave2SkillBubble))
            {
                
                SkillContainer.gameObject.SetActive(true);
                SkillContainer.DOFade(1, 0.2f).SetUpdate(true);
            }
            else
            {
                SkillContainer.alpha = 0;
                SkillContainer.gameObject.SetActive(false);
            }

            if (UserService.IsTutorialFinished(Tutorial.Wave1LikeBubble))
            {
                // In the master HUD the master coin container is switched on without a fade. When
                // the step is not finished yet, only the normal coin container is hidden and the
                // master one is left as it was.
                if(CurrentMenuType == "HUDMaster")
                {
                    MasterCoinContainer.gameObject.SetActive(true);
                }
                else
                {
                    CoinContainer.gameObject.SetActive(true);
                    CoinContainer.DOFade(1, 0.2f).SetUpdate(true);
                }
            }
            else
            {
                CoinContainer.alpha = 0;
                CoinContainer.gameObject.SetActive(false);
            }
        }

    }
}
