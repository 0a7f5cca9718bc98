/*
 * Fills a detail panel for one tower group and keeps it updated while it is open. Init writes
 * every field from the group. It then subscribes to the group's Level and ExtraLevel and to the
 * user's evolution stone count, and calls OnLevelChanged and OnEvolutionStoneChange once so the
 * panel starts filled. The subscriptions are held as disposables and are cleared at the start of
 * Init, on prev/next navigation and on Close, so switching towers leaves no handlers bound to the
 * previous group. The button handlers upgrade the tower, evolve it, or step to a neighbouring
 * group by calling Init again with the same prev/next setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Melsatra;
using MTD.Business;

namespace MTD.Views
{
    public class TowerDetailPanelView : BasePanelView
    {
        public TowerAnimator TowerAnimator;
        public Image TowerRarityTop;
        public Image TowerRarityBg;
        public Text TowerNameText;
        public Text TowerRarityText;
        public Text TowerDescriptionText;
        public Text TowerLevelText;
        public Text AttackDescriptionText;
        public Image SkillIcon;
        public Text SkillNameText;
        public Text SkillDescriptionText;
        public List<Image> GachaLevelStarList;
        public Image TowerPieceIcon;
        public Image GachaLevelProgress;
        public Text GachaLevelText;
        public Text GachaLevelMultiplierText;
        public Button PrevButton;
        public Button NextButton;
        public ParticleSystem EpiphanyEffect;

        public GameObject ImageEvolveBg;
        public GameObject ImageNotAvailable;
        public GameObject ImageCompleteEvolve;

        public Text TextEvolutionStoneRequire;
        public Image ImageEvolutionBar;

        /// <summary>
        /// Group shown now. Init sets it and every handler reads it, so the handlers assume Init
        /// has already run.
        /// </summary>
        private UserTowerGroup _userTowerGroup;
        /// <summary>
        /// Kept so that prev/next navigation calls Init again with the same button visibility.
        /// </summary>
        private bool _showPrevNextBtn;

        /// <summary>
        /// Maps a rarity name to the color that goes into the rarity label as hex. Each of the five
        /// known names has a fixed opaque color, and any other string, null included, falls back to
        /// white.
        /// </summary>
        public Color GetRarityTextColor(string rarity)
        {
            switch (rarity)
            {
                case "Common":
                    return new Color32(194, 228, 255, 255);

                case "Rare":
                    return new Color32(116, 236, 255, 255);

                case "Epic":
                    return new Color32(255, 138, 255, 255);

                case "Legendary":
                    return new Color32(251, 241, 74, 255);

                case "Ultra":
                    return new Color32(152, 222, 247, 255);

                default:
                    return Color.white;
            }
        }

		/// <summary>
		/// showPrevNextBtn false hides the navigation buttons. showEvolve false hides the evolution
		/// bar and both evolution status images. Init can be called repeatedly on the same
		/// instance.
		/// </summary>
		public void Init(UserTowerGroup utg, bool showPrevNextBtn = true, bool showEvolve = true)
        {
            // Dropping the earlier subscriptions first keeps a repeated Init from stacking
            // handlers on the old group.
            ClearDisposables();
            _userTowerGroup = utg;
            _showPrevNextBtn = showPrevNextBtn;
            TowerAnimator.Init(_userTowerGroup.TowerId, "IdleUI", _userTowerGroup.IsEpiphany);
            // Sprite names are built from the lowercased rarity, e.g. Epic gives frame_epic_top
            // and frame_epic_bg.
            TowerRarityTop.sprite = ViewManager.UIAtlas.GetSprite("frame_" + _userTowerGroup.Rarity.ToLower() + "_top");
            TowerRarityBg.sprite = ViewManager.UIAtlas.GetSprite("frame_" + _userTowerGroup.Rarity.ToLower() + "_bg");
            // The RarityText template receives the rarity color as hex and a localized name looked
            // up as the rarity plus Text, e.g. RareText.
            TowerRarityText.text = string.Format(UserService.GetUIText("RarityText"), CommonUIFunction.ColorToHex(GetRarityTextColor(_userTowerGroup.Rarity)), UserService.GetUIText(_userTowerGroup.Rarity + "Text"));
            TowerNameText.text = UserService.GetTowerText("Name", _userTowerGroup.TowerId);
            TowerDescriptionText.text = UserService.GetTowerText("Description", _userTowerGroup.TowerId);
            SkillIcon.sprite = ViewManager.IconAtlas.GetSprite(_userTowerGroup.CurrentUserTower.TowerSkill.Icon);
            SkillNameText.text = ViewManager.GetTowerSkillName(_userTowerGroup.CurrentUserTower);

            ViewManager.UpdateGachaLevelStarList(_userTowerGroup.GachaLevel, GachaLevelStarList);

            // Legendary and every other non-Ultra rarity use a shared unknown frame. Ultra takes
            // its sprite name from the group itself.
            if (_userTowerGroup.Rarity == "Legendary")
            {
                TowerPieceIcon.sprite = ViewManager.UIAtlas.GetSprite("frame_tower_unknown_rare_s");
            }
            else if (_userTowerGroup.Rarity == "Ultra")
            {
                TowerPieceIcon.sprite = ViewManager.UIAtlas.GetSprite(_userTowerGroup.UltraStoneSpriteName);
            }
            else
            {
                TowerPieceIcon.sprite = ViewManager.UIAtlas.GetSprite("frame_tower_unknown_s");
            }

            if (_userTowerGroup.HasNextGachaLevel)
            {
                if (_userTowerGroup.Rarity == "Ultra")
                {
                    // Ultra progress counts UltraCurrency, not pieces, and the bar is full once
                    // the currency is above the target.
                    GachaLevelText.text = string.Format("{0}/{1}", _userTowerGroup.UltraCurrency, _userTowerGroup.NextPieceCount);
                    if(_userTowerGroup.UltraCurrency > _userTowerGroup.NextPieceCount)
                    {
                        GachaLevelProgress.fillAmount = 1;
                    } else
                    {
                        GachaLevelProgress.fillAmount = (float)_userTowerGroup.UltraCurrency / (float)_userTowerGroup.NextPieceCount;
                    }
                }
                else
                {
                    // Other rarities show pieces owned over pieces needed, e.g. 30/60 gives a
                    // half-filled bar.
                    GachaLevelText.text = string.Format("{0}/{1}", _userTowerGroup.CurrentPieceCount, _userTowerGroup.NextPieceCount);
                    GachaLevelProgress.fillAmount = (float)_userTowerGroup.CurrentPieceCount / (float)_userTowerGroup.NextPieceCount;
                }
                GachaLevelProgress.gameObject.SetActive(true);
            }
            else
            {
                // At max gacha level the counter becomes a localized max label and the progress
                // bar is hidden.
                GachaLevelText.text = UserService.GetUIText("GachaMaxText");
                GachaLevelProgress.gameObject.SetActive(false);
            }

            // The bonus is shown as a percent over the base, so a multiplier of 1.25 gives 25. A
            // bonus type outside the four listed leaves the text from the previous Init unchanged.
            var gachaLevelMultiplier = UserService.GetTowerGachaLevelMultiplier(_userTowerGroup.CurrentUserTower);
            switch (_userTowerGroup.GachaLevelBonusType)
            {
                case "Attack":
                    GachaLevelMultiplierText.text = string.Format(UserService.GetUIText("TowerDetailPanelText1"), Converters.FloatText((gachaLevelMultiplier - 1) * 100));
                    break;

                case "Skill":
                case "SkillDuration":
                    GachaLevelMultiplierText.text = string.Format(UserService.GetUIText("TowerDetailPanelText2"), Converters.FloatText((gachaLevelMultiplier - 1) * 100));
                    break;

                case "Speed":
                    GachaLevelMultiplierText.text = string.Format(UserService.GetUIText("TowerDetailPanelText3"), Converters.FloatText((gachaLevelMultiplier - 1) * 100));
                    break;
            }
            // Level and ExtraLevel both feed TotalLevel, so a change to either one rewrites the
            // level, attack and skill texts.
            AddDisposable(_userTowerGroup.Subscribe(() => _userTowerGroup.Level, OnLevelChanged));
            AddDisposable(_userTowerGroup.Subscribe(() => _userTowerGroup.ExtraLevel, OnLevelChanged));
            AddDisposable(UserService.UserData.Subscribe(() => UserService.UserData.UserEvolutionStone, OnEvolutionStoneChange));
            // Called directly so the texts are filled now rather than on the first change.
            OnLevelChanged();
            // Navigation is offered only when requested and when more than one tower has a gacha
            // level above zero.
            if (!_showPrevNextBtn || UserService.UserTowerDict.Values.Count(x => x.GachaLevel > 0) <= 1)
            {
                PrevButton.gameObject.SetActive(false);
                NextButton.gameObject.SetActive(false);
            }
            else
            {
                PrevButton.gameObject.SetActive(true);
                NextButton.gameObject.SetActive(true);
            }
            EpiphanyEffect.gameObject.SetActive(_userTowerGroup.IsEpiphany);
            // Marks the group as read. Close later refreshes the main menu new icon and the
            // collection glow dot.
            UserService.ReadTower(_userTowerGroup);

            // Four outcomes. With evolution left and showEvolve true, the bar shows. With
            // showEvolve false, everything is hidden. Otherwise the group has no evolution left
            // and shows the completed image when IsEvolveTower is set, or the not-available image
            // when it is not.
            ImageEvolveBg.SetActive(_userTowerGroup.HaveEvolution && showEvolve);
            if (ImageEvolveBg.activeSelf || !showEvolve)
            {
                ImageNotAvailable.SetActive(false);
                ImageCompleteEvolve.SetActive(false);
            }
            else
            {
                ImageNotAvailable.SetActive(!_userTowerGroup.IsEvolveTower);
                ImageCompleteEvolve.SetActive(_userTowerGroup.IsEvolveTower);
            }
            // Runs after the visibility is set so the stone bar reflects the current count.
            OnEvolutionStoneChange();
            RefreshLanguage();
        }

        public void OnLevelChanged()
        {
            TowerLevelText.text = UserService.GetUIText("LevelText") + " " + _userTowerGroup.TotalLevel;
            AttackDescriptionText.text = ViewManager.GetTowerAttackDescription(_userTowerGroup.CurrentUserTower);
            SkillDescriptionText.text = ViewManager.GetTowerSkillDescription(_userTowerGroup.CurrentUserTower);
        }

        public void OnEvolutionStoneChange()
        {
            // The null check covers calls from the stone subscription. Groups without evolution
            // keep whatever the bar already held.
            if (_userTowerGroup != null && _userTowerGroup.HaveEvolution)
            {
                TextEvolutionStoneRequire.text = string.Format("{0}/{1}", Converters.ShortenNumberText(UserService.UserData.UserEvolutionStone), Converters.ShortenNumberText(_userTowerGroup.NextEvolutionStoneRequire));
                // The ratio is capped at 1 so a surplus still reads as full, e.g. 150 stones
                // against 100 needed gives 1.5, which is shown as 1.
                var ratio = (float)UserService.UserData.UserEvolutionStone / (float)_userTowerGroup.NextEvolutionStoneRequire;
                if (ratio > 1)
                {
                    ratio = 1;
                }
                ImageEvolutionBar.fillAmount = ratio;
            }
        }

        /// <summary>
        /// Steps to the previous group in UserService's ordering, keeping the navigation setting
        /// but always showing evolution.
        /// </summary>
        public void OnPrevButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            ClearDisposables();
			Init(UserService.GetPrevUserTowerGroup(_userTowerGroup), _showPrevNextBtn, true);
        }

        /// <summary>
        /// Same as the previous button, but steps to the next group.
        /// </summary>
        public void OnNextButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            ClearDisposables();
			Init(UserService.GetNextUserTowerGroup(_userTowerGroup), _showPrevNextBtn, true);
        }

        public void OnUpgradeButtonClick()
        {
            // When the group has no next level nothing happens, not even a sound.
            if (UserService.TowerHaveNextLevel(_userTowerGroup))
            {
                SoundManager.PlayButtonUpgrade();
                UserService.UpgradeTower(_userTowerGroup.CurrentUserTower);
                // Checked after the upgrade, so the event fires on the upgrade that lands exactly
                // on total level 400.
                if(_userTowerGroup.TotalLevel == 400)
                {
                    TrackEventService.TrackEvent("reachlevel_400", _userTowerGroup.TowerId.ToString());
                }
            }
        }

        public void OnBtnEvolveClick()
        {
            SoundManager.PlayButtonGeneral();
            // The evolution cost is spent as EvoGem. When the balance is short, the currency store
            // opens instead, preloaded with the required amount.
            if (UserService.CanSpendCurrency("EvoGem", _userTowerGroup.NextEvolutionStoneRequire))
            {
                if (UserService.EvolutionTowerGroup(_userTowerGroup))
                {
                    // The detail panel closes first. The gacha panel is then shown and inited with
                    // its container visible, but only if it is not already active. The evolve
                    // overlay runs on top, and its callback re-sorts and refreshes the gacha
                    // panel's evolve grid.
                    Close();

                    if (!ViewManager.TowerGachaPanelView.isActiveAndEnabled)
                    {
                        ViewManager.TowerGachaPanelView.Show();
                        ViewManager.TowerGachaPanelView.Init(true);
                    }
                    ViewManager.EvolveTowerOverlayView.Show();
                    ViewManager.EvolveTowerOverlayView.Init(_userTowerGroup, () =>
                    {
                        ViewManager.TowerGachaPanelView.UpdateEvolveElement();
                    });
                }
            }
            else
            {
                ViewManager.CurrencyStorePanelView.Show();
                ViewManager.CurrencyStorePanelView.Init("EvoGem", _userTowerGroup.NextEvolutionStoneRequire);
            }
        }

        /// <summary>
        /// Before the base close, refreshes the main menu and collection indicators and drops the
        /// subscriptions, so the hidden panel no longer reacts to level or stone changes.
        /// </summary>
        public override void Close()
        {
            ViewManager.MainMenuView.UpdateNewIcon();
            ClearDisposables();
			ViewManager.TowerCollectionPanelView.UpdateGlowDot();
			base.Close();
		}
    }
}
