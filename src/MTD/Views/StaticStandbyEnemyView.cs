/*
 * A standby enemy that can cast a spell removing random towers, and whose periodic skill uses the
 * AttackFrozen animation. CastSpell pauses the periodic skill and plays the cast. Its "cast_spell"
 * event opens the element effect panel, whose callback picks towers in DoCast and sends one effect
 * to each, half a second apart. Each tower reports back through TowerDisappear. When the count
 * reaches zero, buffs are refreshed and, 1.5 seconds later, the caller's callback runs and the
 * periodic skill resumes.
 */
using MTD.Business;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MTD.Views
{
    public class StaticStandbyEnemyView : StandbyEnemyView
    {
        #region Properties and data members
        /// <summary>
        /// Callback passed to CastSpell, run when the cast's towers are gone or when none were
        /// chosen.
        /// </summary>
        private System.Action _finishCB;
        /// <summary>
        /// True from CastSpell until FinishTowerDisappearCallback, blocking the periodic skill
        /// meanwhile.
        /// </summary>
        private bool _stopActiveSkill = false;
        /// <summary>
        /// Towers still to disappear for the current cast; TowerDisappear counts it down.
        /// </summary>
        private int _affectTowerCount = 0;
        #endregion /Properties and data members

        #region Methods
        public virtual void UseSkill()
        {
            CastSpell();
        }

        public void CastSpell(System.Action cb = null)
        {
            _stopActiveSkill = true;
            _finishCB = cb;
            EnemyAnimator.PlayAnimation(StaticEnemyAnimationType.CastSpell);
            EnemyAnimator.AppendAnimation("Idle", true);
        }

        /// <summary>
        /// Does not forward to the base handler, so "skill_attack" events are ignored here; the
        /// periodic skill acts through "attack_frozen".
        /// </summary>
        public override void OnEnemyAnimatorEvent(string eventName)
        {
            switch (eventName)
            {
                case "cast_spell":
                    ViewManager.ElementEffectPanelView.Show(true);
                    // DoCast runs only when the panel calls back, after the player is set to loop
                    // Panic.
                    ViewManager.ElementEffectPanelView.Init(ElementEffectPanelView.PlayIndex.Enemy, () => 
                    {
                        ViewManager.MapView.ResetYawnCountdown();
                        ViewManager.MapView.LoopPlayerAnimation("Panic");
                        DoCast();
                    });
                    break;
                case "attack_frozen":
                    UseEnemySkill();
                    break;
            }
        }

        protected override bool UpdateActiveEnemySkill()
        {
            // The periodic skill waits while the enemy is not idling, while the skill choice or
            // skill damage panel is showing, or while a cast is in progress.
            if (EnemyAnimator.CurrentAnimation != GetAnimationName("Idle") ||
                ViewManager.ChooseSkillPanelView.isActiveAndEnabled ||
                ViewManager.SkillDamagePanelView.isActiveAndEnabled ||
                _stopActiveSkill)
            {
                return false;
            }

            return base.UpdateActiveEnemySkill();
        }

        protected override void PlaySkillAttackAnimation()
        {
            EnemyAnimator.PlayAnimation(StaticEnemyAnimationType.AttackFrozen);
            EnemyAnimator.AppendAnimation("Idle", true);
        }

        private void DoCast()
        {
            // UserService is asked for the count with a flag that is true on wave 1.
            _affectTowerCount = UserService.GetRemoveTowerCount(UserService.UserData.CurrentWave == 1);
            List<TowerView> validTower = new List<TowerView>();

            foreach(TowerView tv in ViewManager.TowerListView.TowerViewList)
            {
                if (tv.UserTower != null)
                {
                    validTower.Add(tv);
                }
            }

            // Clamped to the occupied towers: a count of 5 with 3 occupied towers affects all 3.
            if (_affectTowerCount > validTower.Count)
            {
                _affectTowerCount = validTower.Count;
            }

            List<TowerView> affectTowerList = new List<TowerView>();

            // Picks without repeats by removing each chosen tower from validTower.
            for (int i = 0; i < _affectTowerCount; i++)
            {
                int randomIndex = UnityEngine.Random.Range(0, validTower.Count);
                var tv = validTower[randomIndex];
                affectTowerList.Add(tv);
                validTower.Remove(tv);
            }

            validTower.Clear();
            validTower = null;

            // With nothing to hit, for instance a zero or negative count, the cast finishes at
            // once.
            if (affectTowerList == null || affectTowerList.Count == 0)
            {
                FinishTowerDisappearCallback();
                return;
            }

            StartCoroutine(CastTower(affectTowerList));
        }

        private IEnumerator CastTower(List<TowerView> affectTowerList)
        {
            foreach (TowerView tv in affectTowerList)
            {
                // Registers TowerDisappear as this tower's removal callback before its effect is
                // sent.
                tv.SetRemoveTowerCB(TowerDisappear);
                var enemySkillEffect = EffectManager.SpawnEnemySkill(Enemy.EnemySkill.GetSkillPrefabName(), FirePoint, _facingRight);
                enemySkillEffect.Seek(tv.transform, Enemy.EnemySkill);
                yield return new WaitForSeconds(0.5f);
            }
        }

        private void TowerDisappear()
        {
            _affectTowerCount--;

            // Only the last tower to disappear refreshes tower buffs and starts the 1.5-second
            // wait before finishing.
            if (_affectTowerCount <= 0)
            {
                ViewManager.TowerListView.RefreshTowerBuff();
                StartCoroutine(FinishTowerDisappear());
            }
        }

        private IEnumerator FinishTowerDisappear()
        {
            yield return new WaitForSeconds(1.5f);

            FinishTowerDisappearCallback();
        }

        private void FinishTowerDisappearCallback()
        {
            if (_finishCB != null)
            {
                // The callback is cleared before it is invoked, so it runs at most once.
                var cb = _finishCB;
                _finishCB = null;
                cb();
            }
            _stopActiveSkill = false;
        }

        /// <summary>
        /// SummonElementi and SummonElementus only play their animation and queue Idle; this class
        /// handles no animator event for them.
        /// </summary>
        public void SummonElementi()
        {
            EnemyAnimator.PlayAnimation(StaticEnemyAnimationType.SummonElementi);
            EnemyAnimator.AppendAnimation("Idle", true);
        }

        public void SummonElementus()
        {
            EnemyAnimator.PlayAnimation(StaticEnemyAnimationType.SummonElementus);
            EnemyAnimator.AppendAnimation("Idle", true);
        }

        #endregion /Methods
    }
}
