/*
 * Shows one tower group as a selectable row in the tower selection panel. Init fills the frame,
 * rarity colours, level, attack and skill texts and star row from the group, then fades the
 * content in. It also subscribes so the icon is redrawn whenever EvolutionLevel changes. The row
 * hides itself when the group has no gacha level or is the group already in the target slot, and
 * overlays mark towers that cannot be selected or are already placed. A click is checked against
 * those same rules before the panel's callback runs.
 */
using System.Collections.Generic;
using DG.Tweening;
using MTD;
using MTD.Business;
using Melsatra;
using UnityEngine;
using UnityEngine.UI;

namespace MTD.Views
{
    public class SelectTowerElementView : BaseElementView
    {
        public CanvasGroup Content;
        
        public Image TowerRarityFrame;
        public Image TowerIcon;
        public Image RarityBackground;
        public Image RarityForeground;
        public Text TowerLevelText;
        
        public Text AttackDescriptionText;
        public Text SkillNameText;
        public Text SkillDescriptionText;
        public List<Image> SkillLevelStarList;
        public GameObject PlacedContainer;
        public GameObject CantSelectContainer;
        
        private UserTowerGroup _userTowerGroup;
        private System.Action<UserTowerGroup> _selectCB;

        /// <summary>
        /// Zero until Init sets a group; the panel finds an existing row for a group by comparing
        /// this id.
        /// </summary>
        public int CurrentTowerId
        {
            get { return _userTowerGroup?.TowerId ?? 0; }
        }

        public void Init(UserTowerGroup userTowerGroup, bool diffTower, System.Action<UserTowerGroup> selectCB)
        {
            UpdateScrollRect();
            
            this._userTowerGroup = userTowerGroup;
            this._selectCB = selectCB;
            
            OnEvolutionLevelChanged();
            
            TowerRarityFrame.sprite = ViewManager.UIAtlas.GetSprite("frame_tower_" + _userTowerGroup.Rarity.ToLower());
            RarityBackground.color = CommonUIFunction.GetRarityColor(_userTowerGroup.Rarity);
            RarityForeground.color = CommonUIFunction.GetRarityForegroundColor(_userTowerGroup.Rarity);
            
            // diffTower is false for the group already in the target slot, so that row is hidden;
            // a GachaLevel of 0 also hides it.
            gameObject.SetActive(_userTowerGroup.GachaLevel > 0 && diffTower);
            TowerLevelText.text = UserService.GetUIText("LevelText") + " " + _userTowerGroup.TotalLevel;
            AttackDescriptionText.text = ViewManager.GetTowerAttackDescription(_userTowerGroup.CurrentUserTower);
            SkillNameText.text = ViewManager.GetTowerSkillName(_userTowerGroup.CurrentUserTower);
            SkillDescriptionText.text = ViewManager.GetTowerSkillDescription(_userTowerGroup.CurrentUserTower);
            CantSelectContainer.SetActive(!_userTowerGroup.CurrentUserTower.CanSelect);
            // The placed marker appears only for a selectable tower that already has a slot; an
            // unselectable tower shows the can't-select overlay instead.
            PlacedContainer.gameObject.SetActive(UserService.GetUserTowerSlot(_userTowerGroup.CurrentUserTower) != null &&
                                                 _userTowerGroup.CurrentUserTower.CanSelect);
            
            ViewManager.UpdateGachaLevelStarList(_userTowerGroup.GachaLevel, SkillLevelStarList);

            //content animation
            Content.alpha = 0.0f;
            Content.DOFade(1.0f, 0.4f).SetUpdate(true);
            
            // The subscription is held as a disposable of this view; the panel clears it in Close,
            // and a later Init adds it again.
            AddDisposable(PropertyWeakSubscription.Subscribe<UserTowerGroup, int>(_userTowerGroup, () => _userTowerGroup.EvolutionLevel, OnEvolutionLevelChanged));
        }

        public void OnEvolutionLevelChanged()
        {
            TowerIcon.sprite = ViewManager.GetTowerSprite(_userTowerGroup);
            Common.AdjustSpriteImage(TowerIcon);
        }

        /// <summary>
        /// Mirrors the overlays: unselectable towers are ignored, and a tower already in a slot can
        /// be picked again only in tower setup mode. After the callback, the empty-slot frames of
        /// every tower view are redrawn.
        /// </summary>
        public void OnSelectButtonClick()
        {
            if( !_userTowerGroup.CurrentUserTower.CanSelect )
                return;
            
            if (UserService.GetUserTowerSlot(_userTowerGroup.CurrentUserTower) != null && !ViewManager.IsTowerSetupMode)
                return;

            SoundManager.Play("sfx_place_tower");
            
            _selectCB?.Invoke(_userTowerGroup);

            foreach (var towerView in ViewManager.TowerListView.TowerViewList)
            {
                towerView.UpdateEmptySlotFrame();
            }
        }
    }
}
