using System.Collections;
using Melsatra;
using MTD.Business;
using UnityEngine;
using UnityEngine.UI;

namespace MTD.Views
{
    /// <summary>
    /// A player skill on the HUD: a tap selects it (or clears it), the map tap then casts it.
    /// After a cast the skill cools down for its level's cooldown time, then it is ready again.
    /// Skills are blocked outside a running wave.
    /// </summary>
    public class PlayerSkillButtonView : BaseView
    {
        public Image SkillIcon;
        public Image CooldownMask;
        public GameObject Highlight;
        public GameObject BlockOverlay;
        public GameObject LockedIcon;

        bool _blocked;
        float _cooldownRemain;

        public UserPlayerSkill UserPlayerSkill { get; set; }

        public void Init(UserPlayerSkill userPlayerSkill)
        {
            UserPlayerSkill = userPlayerSkill;
            SkillIcon.sprite = ViewManager.IconAtlas.GetSprite(userPlayerSkill.PlayerSkill.Icon);
            AddDisposable(PropertyWeakSubscription.Subscribe(userPlayerSkill, () => userPlayerSkill.ActionType, OnActionTypeChanged));
            OnActionTypeChanged();
            AddDisposable(PropertyWeakSubscription.Subscribe(userPlayerSkill, () => userPlayerSkill.IsUnlocked, OnUnlockedChanged));
            OnUnlockedChanged();
        }

        public void OnUnlockedChanged()
        {
            LockedIcon.SetActive(!UserPlayerSkill.IsUnlocked);
        }

        public void OnActionTypeChanged()
        {
            StopAllCoroutines();
            CooldownMask.fillAmount = 0;
            if (UserPlayerSkill.ActionType == SkillActionType.Cooldown)
            {
                _cooldownRemain = UserPlayerSkill.CurrentPlayerSkillUpgrade.CooldownTime;
                StartCoroutine(Cooldown());
            }
        }

        /// <summary>
        /// A hidden button's cooldown stops with its coroutine (the HUD is hidden in edit and in
        /// the menu); shown again, it goes on from where it stood.
        /// </summary>
        public void OnEnable()
        {
            if (UserPlayerSkill != null && UserPlayerSkill.ActionType == SkillActionType.Cooldown)
            {
                StartCoroutine(Cooldown());
            }
        }

        /// <summary>
        /// Counts down on game time, so the cooldown stands still while the game is paused.
        /// </summary>
        IEnumerator Cooldown()
        {
            float total = UserPlayerSkill.CurrentPlayerSkillUpgrade.CooldownTime;
            while (_cooldownRemain > 0)
            {
                CooldownMask.fillAmount = _cooldownRemain / total;
                yield return null;
                _cooldownRemain -= Time.deltaTime;
            }
            CooldownMask.fillAmount = 0;
            UserService.UpdatePlayerSkill(UserPlayerSkill);
        }

        public void UpdateSkillHighlight(UserPlayerSkill selectedPlayerSkill)
        {
            Highlight.SetActive(selectedPlayerSkill == UserPlayerSkill);
        }

        public void UpdateSkillBlock(bool block)
        {
            _blocked = block;
            BlockOverlay.SetActive(block);
        }

        public void OnSkillButtonClick()
        {
            if (_blocked || !UserPlayerSkill.IsUnlocked || UserPlayerSkill.ActionType != SkillActionType.Idle)
            {
                return;
            }

            SoundManager.PlayButtonGeneral();
            UserService.SelectUserPlayerSkill(UserService.UserData.SelectedPlayerSkill == UserPlayerSkill ? null : UserPlayerSkill);

            // The skill lesson goes on to the cast once the button is pressed.
            if (UserService.IsTutorialStarted(Tutorial.Wave2SkillButton))
            {
                UserService.CheckFinishTutorial(Tutorial.Wave2SkillButton);
                UserService.CheckStartTutorial(Tutorial.Wave2SkillCast);
            }
        }

        public void OnDestroy()
        {
            ClearDisposables();
        }
    }
}
