/*
 * Draws one tower group as a card in the collection. Init stores the group, sets the icon and the
 * rarity frame and banner sprites, then calls Resubscribe. Resubscribe draws lock state, level,
 * rarity colours, the exclusivity badge, and gacha stars or piece progress. It also subscribes to
 * the group's IsNew and EvolutionLevel properties so the new marker and icon follow changes. Each
 * call adds fresh subscriptions, and the collection panel clears them in UpdateElementView and
 * Close. Clicking an unlocked card opens the tower detail panel.
 */
using System.Collections.Generic;
using MTD.Business;
using Melsatra;
using UnityEngine;
using UnityEngine.UI;

namespace MTD.Views
{
    public class TowerCollectionElementView : BaseElementView
    {
        public Image TowerIcon;
        public Image TowerRarityFrame;
        public Image LockedSprite;

        public Image RarityLevelBackground;
        public Text TowerLevelText;

        public Image RarityBackground;
        public Image RarityForeground;
        public GameObject NewIcon;

        public GameObject ExclusiveContainer;

        public GameObject SkillLevelContainer;
        
        public Image TowerRarityBanner;

        public List<Image> SkillLevelStarList;

        public Image TowerPieceIcon;
        public Image SkillLevelProgress;
        public Text SkillLevelText;

        public GameObject UltraLevelContainer;
        public List<Image> UltraSkillLevelStarList;
        private UserTowerGroup _userTowerGroup;

        public void Init(UserTowerGroup utg)
        {
            UpdateScrollRect();
            this._userTowerGroup = utg;
            // Draws the icon once now. Afterwards the EvolutionLevel subscription redraws it.
            OnEvolutionLevelChanged();
            // Sprite names are built from the lower-cased rarity, e.g. "Epic" gives
            // "frame_tower_epic" and "frame_tower_epic_banner_s".
            TowerRarityFrame.sprite = ViewManager.UIAtlas.GetSprite("frame_tower_" + this._userTowerGroup.Rarity.ToLower());
            TowerRarityBanner.sprite = ViewManager.UIAtlas.GetSprite("frame_tower_" + this._userTowerGroup.Rarity.ToLower() + "_banner_s");
            Resubscribe();
        }

        /// <summary>
        /// Returns 0 before Init, so the panel's unlocked count treats an uninitialised card as
        /// locked.
        /// </summary>
        public int GachaLevel
        {
            get
            {
                return _userTowerGroup != null ? _userTowerGroup.GachaLevel : 0;
            }
        }
        
        public UserTowerGroup UserTowerGroup
        {
            get
            {
                return _userTowerGroup;
            }
        }

        private bool _isUnlocked;
        private bool _hasTowerPieceUnlocked;
        public void Resubscribe()
        {
            // A tower counts as unlocked once its gacha level is above zero. This flag also gates
            // the click handler.
            this._isUnlocked = _userTowerGroup.GachaLevel > 0;
            LockedSprite.gameObject.SetActive(!this._isUnlocked);
            // A locked tower shows a black silhouette.
            TowerIcon.color = !this._isUnlocked && !this._hasTowerPieceUnlocked ? Color.black : Color.white;
            RarityLevelBackground.gameObject.SetActive(this._isUnlocked);
            RarityLevelBackground.color = CommonUIFunction.GetRarityLevelBackgroundColor(this._userTowerGroup.Rarity);
            TowerLevelText.text = _userTowerGroup.TotalLevel.ToString();

            RarityBackground.color = CommonUIFunction.GetRarityColor(this._userTowerGroup.Rarity);
            RarityForeground.color = CommonUIFunction.GetRarityForegroundColor(this._userTowerGroup.Rarity);

            // The exclusive badge appears only on locked towers whose BlockGachaType is exactly
            // "FinishMap" or "BundleOrFinishMap".
            ExclusiveContainer.SetActive(!this._isUnlocked &&
                (_userTowerGroup.BlockGachaType == "FinishMap" ||
                 _userTowerGroup.BlockGachaType == "BundleOrFinishMap"));

            // Both level containers are hidden first so that a redraw after a state change cannot
            // leave the wrong one visible.
            SkillLevelContainer.SetActive(false);
            UltraLevelContainer.SetActive(false);
            if (this._isUnlocked)
            {
                // Ultra towers show only their own star row, with no piece progress.
                if (_userTowerGroup.Rarity == "Ultra")
                {
                    UltraLevelContainer.SetActive(true);
                    ViewManager.UpdateGachaLevelStarList(_userTowerGroup.GachaLevel, this.UltraSkillLevelStarList);
                }
                else
                {
                    SkillLevelContainer.SetActive(true);
                    ViewManager.UpdateGachaLevelStarList(_userTowerGroup.GachaLevel, this.SkillLevelStarList);

                    // Legendary cards swap in a fixed piece icon sprite.
                    if (this._userTowerGroup.Rarity == "Legendary")
                        this.TowerPieceIcon.sprite = ViewManager.UIAtlas.GetSprite("frame_tower_unknown_rare_s");

                    if (this._userTowerGroup.HasNextGachaLevel)
                    {
                        this.SkillLevelText.text = string.Format("{0}/{1}", this._userTowerGroup.CurrentPieceCount, this._userTowerGroup.NextPieceCount);
                        // The float cast avoids integer division. For example, 3 of 10 pieces
                        // fills 0.3 of the bar rather than 0.
                        this.SkillLevelProgress.fillAmount = (float)this._userTowerGroup.CurrentPieceCount / this._userTowerGroup.NextPieceCount;
                        SkillLevelProgress.gameObject.SetActive(true);
                    }
                    else
                    {
                        // At max gacha level the count is replaced by localized text and the bar
                        // is hidden.
                        this.SkillLevelText.text = UserService.GetUIText("GachaMaxText");
                        this.SkillLevelProgress.gameObject.SetActive(false);
                    }
                }
            }

            AddDisposable(PropertyWeakSubscription.Subscribe<UserTowerGroup, bool>(_userTowerGroup, () => _userTowerGroup.IsNew, OnIsNewChanged));
            AddDisposable(PropertyWeakSubscription.Subscribe<UserTowerGroup, int>(_userTowerGroup, () => _userTowerGroup.EvolutionLevel, OnEvolutionLevelChanged));
            // Draws the new marker now. Later changes arrive through the subscription above.
            this.OnIsNewChanged();
        }

        public void OnIsNewChanged()
        {
            NewIcon.SetActive(this._userTowerGroup.IsNew);
        }

        public void OnEvolutionLevelChanged()
        {
            this.TowerIcon.sprite = ViewManager.GetTowerSprite(this._userTowerGroup);
            Common.AdjustSpriteImage(TowerIcon);
        }

        public void OnTowerButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            // Locked cards only play the click sound.
            if (_isUnlocked)
            {
                ViewManager.TowerDetailPanelView.Show(true);
                // The detail panel is shown before it is initialised with this card's group.
                ViewManager.TowerDetailPanelView.Init(this._userTowerGroup, true, true);
                ViewManager.TowerCollectionPanelView.ToggleGlowDot(false);
            }
        }
    }
}
