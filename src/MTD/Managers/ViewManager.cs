using System;
using System.Collections.Generic;
using System.Linq;
using Melsatra;
using MTD.Business;
using MTD.Services;
using MTD.Views;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace MTD.Managers
{
    /// <summary>
    /// Holds the views and panels, keeps the stack of shown panels that pauses the game, and
    /// follows the game's action type: entering WaveActive starts the wave, FinishMap shows the
    /// finish panel of the map type.
    /// </summary>
    public class ViewManager : MonoBehaviour
    {
        public SpriteAtlas UIAtlas;
        public SpriteAtlas IconAtlas;

        // Views
        public MapView MapView;
        public TowerListView TowerListView;
        public MainMenuView MainMenuView;
        public HUDView HUDView;
        public TopCurrencyView TopCurrencyView;
        public TransitionOverlayView TransitionOverlayView;
        public TutorialView TutorialView;
        public LoadingScreenView LoadingScreenView;
        public LoadingTextView LoadingTextView;
        public IntroPanelView IntroPanelView;
        public TowerInfoView TowerInfoView;
        public EvolveTowerOverlayView EvolveTowerOverlayView;
        public SelectBuffOrTowerView SelectBuffOrTowerView;

        // Menu tabs
        public PlayerSkillPanelView PlayerSkillPanelView;
        public TowerCollectionPanelView TowerCollectionPanelView;
        public EnemyCollectionPanelView EnemyCollectionPanelView;
        public StorePanelView StorePanelView;

        // Panels
        public AchievementPanelView AchievementPanelView;
        public AlertPanelView AlertPanelView;
        public YesNoAlertPanelView YesNoAlertPanelView;
        public EarnPanelView EarnPanelView;
        public CurrencyStorePanelView CurrencyStorePanelView;
        public StoreProductBundlePanelView StoreProductBundlePanelView;
        public TowerDetailPanelView TowerDetailPanelView;
        public TowerGachaPanelView TowerGachaPanelView;
        public SelectTowerPanelView SelectTowerPanelView;
        public LoseWavePanelView LoseWavePanelView;
        public LoseElementWavePanelView LoseElementWavePanelView;
        public LoseMasterWavePanelView LoseMasterWavePanelView;
        public TryAgainPanelView TryAgainPanelView;
        public TimeWarpPanelView TimeWarpPanelView;
        public FinishMapPanelView FinishMapPanelView;
        public FinishElementMapPanelView FinishElementMapPanelView;
        public FinishMasterMapPanelView FinishMasterMapPanelView;
        public NewSelectMapPanelView NewSelectMapPanelView;
        public ChooseSkillPanelView ChooseSkillPanelView;
        public SkillDamagePanelView SkillDamagePanelView;
        public ElementEffectPanelView ElementEffectPanelView;
        public SalesmanPanelView SalesmanPanelView;
        public SalesmanBundlePanelView SalesmanBundlePanelView;
        public RateUsPanelView RateUsPanelView;
        public ThankForRatingPanelView ThankForRatingPanelView;
        public MoreGamePanelView MoreGamePanelView;
        public SettingPanelView SettingPanelView;
        public CloudActionPanelView CloudActionPanelView;
        public ServerMailPanelView ServerMailPanelView;
        public ServerLoadingPanelView ServerLoadingPanelView;
        public LeaderboardPanelView LeaderboardPanelView;
        public SpEventMainPanelView SpEventMainPanelView;
        public SpEventHowPanelView SpEventHowPanelView;
        public FBLoginPanelView FBLoginPanelView;
        public FBLoginSuccessPanelView FBLoginSuccessPanelView;
        public FBSaveFoundPanelView FBSaveFoundPanelView;
        public FBRestoreSavePanelView FBRestoreSavePanelView;
        public FBSharePanelView FBSharePanelView;
        public FBInviteFriendPanelView FBInviteFriendPanelView;

        public const string FacebookPageUrl = "http://www.studio.example/game/mtd/facebook.html";

        /// <summary>
        /// Tutorial steps during which the game stands still: the skill lesson that stops a running
        /// wave until the first cast.
        /// </summary>
        static readonly string[] PausingTutorials =
        {
            Tutorial.Wave2ExclamationBubble, Tutorial.Wave2SkillLightBulb, Tutorial.Wave2SkillBubble,
            Tutorial.Wave2SkillButton, Tutorial.Wave2SkillCast
        };

        readonly List<BasePanelView> _panelStack = new List<BasePanelView>();
        readonly List<IDisposable> _disposables = new List<IDisposable>();
        readonly Dictionary<int, Sprite> _towerRawSprites = new Dictionary<int, Sprite>();
        BaseTogglePanelView _currentTogglePanel;
        IUserService _userService;
        // The map and wave whose StartWave ran; 0 while no wave runs.
        int _startedMapId;
        int _startedWave;

        public IUserService UserService
        {
            get
            {
                if (_userService == null)
                {
                    _userService = SC.Resolve<IUserService>();
                }
                return _userService;
            }
        }

        public bool IsEditMode
        {
            get { return MainMenuView.CurrentMenuType == MenuType.Edit; }
        }

        public bool IsTowerSetupMode
        {
            get { return MainMenuView.CurrentMenuType == MenuType.TowerSetup; }
        }

        /// <summary>
        /// 1, or 2 once the double speed is bought and switched on; the time scale while playing.
        /// </summary>
        public float GameSpeed { get; set; } = 1f;

        /// <summary>
        /// Run by the start once the user data is loaded and the managers are ready: the views
        /// are set up, the view manager follows the user data, and the game starts with the intro
        /// or resumes where it was left.
        /// </summary>
        public void Init()
        {
            TopCurrencyView.Init();
            TopCurrencyView.gameObject.SetActive(false);
            MapView.Init();
            TowerListView.Init();
            HUDView.Init();
            MainMenuView.Init();
            TutorialView.Init();

            UserData userData = UserService.UserData;
            _disposables.Add(PropertyWeakSubscription.Subscribe(userData, () => userData.ActionType, OnGameActionTypeChanged));
            foreach (UserTutorial userTutorial in UserService.UserTutorialDict.Values)
            {
                _disposables.Add(PropertyWeakSubscription.Subscribe(userTutorial, () => userTutorial.ActionType, OnTutorialChanged));
            }

            if (UserService.GetUserTutorial(Tutorial.Wave1Bubble).ActionType == TutorialActionType.None)
            {
                // The intro ends by placing the player, whose chest throw starts the tutorial.
                IntroPanelView.Show();
                IntroPanelView.Init();
            }
            else
            {
                MapView.SpawnPlayer();
                SC.Resolve<SoundManager>().PlayMusic("background_music");
                ResumeGameAction();
            }
        }

        /// <summary>
        /// Continues the saved game: a lost wave or a finished map shows its panel again, a tower
        /// setup reopens, and a master selection brings the salesman again. A visit of the
        /// salesman or bonusman is not saved, so a wave that waited for one starts, as does any
        /// other.
        /// </summary>
        void ResumeGameAction()
        {
            switch (UserService.UserData.ActionType)
            {
                case GameActionType.WaveLose:
                    ShowLoseWavePanel();
                    break;
                case GameActionType.FinishMap:
                    ShowFinishMapPanel();
                    break;
                case GameActionType.TowerSetup:
                    MainMenuView.EnterTowerSetupMode();
                    break;
                case GameActionType.WaitForSelection:
                    // The salesman who brings the power-ups is not saved, so he comes again.
                    UserService.UpdateSalesmanAction(NpcActionType.Come);
                    break;
                case GameActionType.WaitForStart:
                    // Set again, so the tutorial view starts the wave's tutorial.
                    UserService.UpdateGameAction(GameActionType.WaitForStart);
                    break;
                default:
                    UserService.UpdateGameAction(GameActionType.WaveActive);
                    break;
            }
        }

        /// <summary>
        /// The action type notifies on every set, so a WaveActive set during a running wave must
        /// not restart it: StartWave clears the enemies and stops the spawning. A new wave number
        /// or map, or a pass through another state, starts it again.
        /// </summary>
        public void OnGameActionTypeChanged()
        {
            UserData userData = UserService.UserData;
            if (userData.ActionType == GameActionType.WaveActive)
            {
                if (_startedMapId != userData.CurrentMapId || _startedWave != userData.CurrentWave)
                {
                    _startedMapId = userData.CurrentMapId;
                    _startedWave = userData.CurrentWave;
                    MapView.StartWave();
                }
                return;
            }

            _startedMapId = 0;
            _startedWave = 0;
            if (userData.ActionType == GameActionType.FinishMap)
            {
                ShowFinishMapPanel();
            }
        }

        void OnTutorialChanged()
        {
            MainMenuView.OnTutorialUpdate();
            if (IsPausingTutorial())
            {
                PauseGame();
            }
        }

        bool IsPausingTutorial()
        {
            return PausingTutorials.Any(x => UserService.IsTutorialStarted(x));
        }

        #region Panel stack
        public void AddShowPanelToStack(BasePanelView panel)
        {
            _panelStack.Remove(panel);
            _panelStack.Add(panel);
        }

        public void RemoveShowPanelInStack(BasePanelView panel)
        {
            _panelStack.Remove(panel);
        }

        public void PauseGame()
        {
            Time.timeScale = 0f;
        }

        /// <summary>
        /// Play goes on only when no pausing panel is shown, the map is not being edited or set
        /// up, and no pausing tutorial step runs.
        /// </summary>
        public void CheckResumeGame()
        {
            if (_panelStack.Any(x => x is BasePausePanelView) || IsEditMode || IsTowerSetupMode || IsPausingTutorial())
            {
                return;
            }
            Time.timeScale = GameSpeed;
        }

        /// <summary>
        /// Shows a menu tab in place of the open one. False when the tab is already open.
        /// </summary>
        public bool ToggleShow(BaseTogglePanelView panel)
        {
            if (_currentTogglePanel == panel && panel.IsShowing())
            {
                return false;
            }
            if (_currentTogglePanel != null && _currentTogglePanel.IsShowing())
            {
                _currentTogglePanel.Close();
            }
            _currentTogglePanel = panel;
            panel.Show();
            return true;
        }

        /// <summary>
        /// Closes the given panel, or the open menu tab when none is given.
        /// </summary>
        public void ToggleClose(BaseTogglePanelView panel = null)
        {
            BaseTogglePanelView target = panel ?? _currentTogglePanel;
            if (target != null && target.IsShowing())
            {
                target.Close();
            }
            if (target == _currentTogglePanel)
            {
                _currentTogglePanel = null;
            }
        }
        #endregion

        public void ToggleTopCurrencyView(bool show)
        {
            TopCurrencyView.gameObject.SetActive(show);
        }

        public void CloseTowerInfoPanel()
        {
            if (TowerInfoView.IsShowing())
            {
                TowerInfoView.Close();
            }
            MapView.HideTowerRange();
        }

        public void ShowLoseWavePanel()
        {
            switch (UserService.CurrentMapType)
            {
                case MapType.Element:
                    LoseElementWavePanelView.Show();
                    LoseElementWavePanelView.Init();
                    break;
                case MapType.MasterChallenge:
                    LoseMasterWavePanelView.Show();
                    LoseMasterWavePanelView.Init();
                    break;
                default:
                    LoseWavePanelView.Show();
                    LoseWavePanelView.Init();
                    break;
            }
        }

        public void ShowFinishMapPanel()
        {
            switch (UserService.CurrentMapType)
            {
                case MapType.Element:
                    FinishElementMapPanelView.Show();
                    FinishElementMapPanelView.Init();
                    break;
                case MapType.MasterChallenge:
                    FinishMasterMapPanelView.Show();
                    FinishMasterMapPanelView.Init();
                    break;
                default:
                    FinishMapPanelView.Show();
                    FinishMapPanelView.Init();
                    break;
            }
        }

        #region Facebook
        /// <summary>
        /// Login, then the save found on the server or the login confirmation; the callback runs
        /// when that flow ends, also when the player backs out.
        /// </summary>
        public void ShowFBLogin(bool resetSkill, Action callback)
        {
            FBLoginPanelView.Show(resetSkill);
            FBLoginPanelView.Init((success, data) =>
            {
                if (success && data != null)
                {
                    FBSaveFoundPanelView.Show(resetSkill);
                    FBSaveFoundPanelView.Init(data, callback);
                }
                else if (success)
                {
                    FBLoginSuccessPanelView.Show(resetSkill);
                    FBLoginSuccessPanelView.Init(callback);
                }
                else if (callback != null)
                {
                    callback();
                }
            });
        }

        /// <summary>
        /// The part of the login flow after a login made elsewhere (the share panel): the server
        /// save is fetched and offered when there is one.
        /// </summary>
        public void FBLoginShotCut()
        {
            FacebookService facebookService = SC.Resolve<FacebookService>();
            facebookService.GetData((serverSuccess, data) =>
            {
                facebookService.IsFoundSave = data != null;
                if (data != null)
                {
                    FBSaveFoundPanelView.Show();
                    FBSaveFoundPanelView.Init(data, null);
                }
            });
        }

        public void OpenFacebookLink()
        {
            Application.OpenURL(FacebookPageUrl);
        }
        #endregion

        public void ShowLoadingText(bool show)
        {
            if (show)
            {
                LoadingTextView.Show(false);
                LoadingTextView.Init();
            }
            else
            {
                LoadingTextView.Close();
            }
        }

        /// <summary>
        /// The shown views take the new language; hidden panels take it when they are next set
        /// up.
        /// </summary>
        public void RefreshLanguage()
        {
            foreach (var field in GetType().GetFields())
            {
                BaseUIView view = field.GetValue(this) as BaseUIView;
                if (view != null && view.gameObject.activeSelf)
                {
                    view.RefreshLanguage();
                }
            }
        }

        #region Gacha
        /// <summary>
        /// A paid summon: one common piece for the orb price, a rare one for three times that, an
        /// epic one for gems. False when the player cannot pay.
        /// </summary>
        public bool GachaTowerPiece(string gachaType)
        {
            string currencyType;
            long cost;
            string rarity;
            switch (gachaType)
            {
                case TowerGachaType.OrbGacha:
                    currencyType = CurrencyType.Orb;
                    cost = (long)UserService.GetGeneralConfig(GeneralConfigKey.GachaOrb);
                    rarity = TowerRarity.Common;
                    break;
                case TowerGachaType.OrbGachaRare:
                    currencyType = CurrencyType.Orb;
                    cost = (long)UserService.GetGeneralConfig(GeneralConfigKey.GachaOrb) * 3;
                    rarity = TowerRarity.Rare;
                    break;
                case TowerGachaType.GemGachaEpic:
                    currencyType = CurrencyType.Gem;
                    cost = (long)UserService.GetGeneralConfig(GeneralConfigKey.GachaGem);
                    rarity = TowerRarity.Epic;
                    break;
                default:
                    return false;
            }

            if (!UserService.CanSpendCurrency(currencyType, cost))
            {
                return false;
            }

            ShowGachaAnimation(UserService.GachaTowerPiece(currencyType, cost, rarity));
            return true;
        }

        /// <summary>
        /// Shows what a summon gave, one line a result: the tower and its pieces, the currency a
        /// duplicate paid back, and a level reached. The summon panel steps aside meanwhile.
        /// </summary>
        public void ShowGachaAnimation(List<GachaInfo> gachaInfoList, Action callback = null)
        {
            bool fromGachaPanel = TowerGachaPanelView.IsShowing();
            if (fromGachaPanel)
            {
                TowerGachaPanelView.OnGachaAnimation(true);
            }
            SC.Resolve<SoundManager>().Play("sfx_gacha_common_tower");

            List<string> lines = new List<string>();
            foreach (GachaInfo gachaInfo in gachaInfoList)
            {
                string line = UserService.GetTowerText(TowerTextType.Name, gachaInfo.UserTower.TowerId) + " x" + gachaInfo.PieceCount;
                if (gachaInfo.RewardCurrencyAmount > 0)
                {
                    line += " +" + Converters.ShortenNumberText(gachaInfo.RewardCurrencyAmount) + " " + UserService.GetUIText(gachaInfo.RewardCurrencyType + "sText");
                }
                if (gachaInfo.IsGachaLevelUp)
                {
                    line += " " + UserService.GetUIText("LevelText") + " " + gachaInfo.UserTower.GachaLevel;
                }
                lines.Add(line);
            }

            AlertPanelView.Show(false);
            AlertPanelView.Init(string.Join("\n", lines), false, () =>
            {
                if (fromGachaPanel)
                {
                    TowerGachaPanelView.OnGachaAnimation(false);
                }
                if (callback != null)
                {
                    callback();
                }
            });
        }

        public void UpdateGachaLevelStarList(int gachaLevel, List<Image> starList)
        {
            for (int i = 0; i < starList.Count; i++)
            {
                starList[i].gameObject.SetActive(i < gachaLevel);
            }
        }
        #endregion

        #region Tower presentation
        public Sprite GetTowerSprite(UserTower userTower)
        {
            return UIAtlas.GetSprite("tower_" + userTower.TowerId);
        }

        public Sprite GetTowerSprite(UserTowerGroup userTowerGroup)
        {
            return GetTowerSprite(userTowerGroup.CurrentUserTower);
        }

        /// <summary>
        /// The large tower picture, loaded on demand and kept until RemoveAllTowerRawSprite.
        /// </summary>
        public Sprite GetTowerRawSprite(UserTower userTower)
        {
            Sprite sprite;
            if (!_towerRawSprites.TryGetValue(userTower.TowerId, out sprite))
            {
                sprite = Resources.Load<Sprite>("Textures/Towers/tower_" + userTower.TowerId);
                _towerRawSprites[userTower.TowerId] = sprite;
            }
            return sprite;
        }

        public Sprite GetTowerRawSprite(UserTowerGroup userTowerGroup)
        {
            return GetTowerRawSprite(userTowerGroup.CurrentUserTower);
        }

        public void RemoveAllTowerRawSprite()
        {
            _towerRawSprites.Clear();
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// The tower's attack text; {0} attack, {1} attack speed, {2} range.
        /// </summary>
        public string GetTowerAttackDescription(UserTower userTower)
        {
            TowerUpgrade upgrade = userTower.CorrectCurrentTowerUpgrade;
            return string.Format(UserService.GetTowerText(TowerTextType.TowerAttackDescription, userTower.TowerId),
                Converters.ShortenNumberText(UserService.GetUserTowerBaseAttack(userTower)),
                Converters.FloatText(upgrade.Speed), Converters.FloatText(upgrade.Range));
        }

        public string GetTowerSkillName(UserTower userTower)
        {
            return UserService.GetTowerText(TowerTextType.TowerSkillName, userTower.TowerId);
        }

        /// <summary>
        /// The tower's skill text; {0} amount, {1} duration in seconds, {2} attack multiplier in
        /// percent.
        /// </summary>
        public string GetTowerSkillDescription(UserTower userTower)
        {
            TowerSkill skill = userTower.TowerSkill;
            return string.Format(UserService.GetTowerText(TowerTextType.TowerSkillDescription, userTower.TowerId),
                Converters.FloatText(skill.Amount),
                Converters.FloatText(skill.Duration), Converters.FloatText(skill.AttackMultiplier * 100f));
        }
        #endregion
    }
}
