/*
 * Displays a breakable obstacle whose health is drawn in four visual stages, each a third of its
 * base health. Init reads health from the UserObstacle, works out base health and the skeleton
 * skin from the CoinObstacleLevelUp player skill, and subscribes to the obstacle's
 * RestoreTriggerBySkill property. TakeDamage lowers local health, removes the obstacle through
 * UserService when it breaks, and plays the hit or break animation for the stage crossed. Restores
 * run as one coroutine at a time, since each start first stops the others. TriggerRestoreObstacle
 * waits until no enemy is near, while the skill trigger waits until the game is unpaused; both end
 * in ResetObstacle.
 */
using MTD.Business;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Spine.Unity;

namespace MTD.Views
{
    public class ObstacleView : BaseView
    {
        #region Public data members
        public ObstacleAnimator ObstacleAnimator;
        public BoxCollider ObstacleCollider;
        public Spine.Unity.SkeletonDataAsset[] ObstacleDataAssets;
        #endregion /Public data members

        #region Properties and data members
        /// <summary>
        /// Current health, kept locally and written back to the UserObstacle only through
        /// UpdateUserObstacle.
        /// </summary>
        private int _health;
        /// <summary>
        /// Full health used for the stage thresholds and for restores; set by UpdateBaseHealth.
        /// </summary>
        private int _baseHealth;
        /// <summary>
        /// Whether ResetObstacle plays the Restore animation before looping Stage1.
        /// </summary>
        private bool _animate;

        public UserObstacle UserObstacle { get; set; }
        #endregion /Properties and data members

        #region Init methods
        public void Init(UserObstacle userObstacle)
        {
            UserObstacle = userObstacle;
            _health = UserObstacle.Health;
            UpdateBaseHealth();

            ResetSkeletonData();

            // A broken obstacle, with health 0 or less, starts with its collider off.
            ObstacleCollider.enabled = (_health > 0);

            // Stage thresholds with base health 90: health above 60 is Stage1, 31 to 60 is Stage2,
            // 1 to 30 is Stage3, and 0 or less is Stage4.
            if (_health > _baseHealth * 2.0f / 3.0f)
            {
                ObstacleAnimator.Init("Stage1", null);
            }
            else if (_health <= _baseHealth * 2.0f / 3.0f && _health > _baseHealth * 1.0f / 3.0f)
            {
                ObstacleAnimator.Init("Stage2", null);
            }
            else if (_health <= _baseHealth * 1.0f / 3.0f && _health > 0)
            {
                ObstacleAnimator.Init("Stage3", null);
            }
            else
            {
                ObstacleAnimator.Init("Stage4", null);
            }

            // Weak property subscription held as a disposable; any change to RestoreTriggerBySkill
            // calls OnTriggerRestoreBySkill.
            AddDisposable(Melsatra.PropertyWeakSubscription.Subscribe(UserObstacle, () => UserObstacle.RestoreTriggerBySkill, OnTriggerRestoreBySkill));
        }
        #endregion /Init methods

        #region Private methods
        private void UpdateBaseHealth()
        {
            // When the player has an upgrade of this skill, its Amount, truncated to int, replaces
            // the obstacle's own Health as full health.
            UserPlayerSkill userPlayerSkill = UserService.GetUserPlayerSkill(PlayerSkillId.CoinObstacleLevelUp);
            if (userPlayerSkill != null && userPlayerSkill.CurrentPlayerSkillUpgrade != null)
            {
                _baseHealth = (int)userPlayerSkill.CurrentPlayerSkillUpgrade.Amount;
            }
            else
            {
                _baseHealth = UserObstacle.Obstacle.Health;
            }
        }

        private void ResetSkeletonData()
        {
            UserPlayerSkill userPlayerSkill = UserService.GetUserPlayerSkill(PlayerSkillId.CoinObstacleLevelUp);
            // The skin index is upgrade Level minus one, so level 1 uses the first asset; a level
            // beyond the array keeps the current skeleton.
            if (userPlayerSkill != null && userPlayerSkill.CurrentPlayerSkillUpgrade != null && (userPlayerSkill.CurrentPlayerSkillUpgrade.Level - 1) < ObstacleDataAssets.Length)
            {
                // The animator is initialised with empty names when it has no SkeletonAnimation
                // yet, so the asset can be assigned below.
                if (ObstacleAnimator.SkeletonAnimation == null)
                {
                    ObstacleAnimator.Init(string.Empty, string.Empty);
                }

                ObstacleAnimator.SkeletonAnimation.skeletonDataAsset = ObstacleDataAssets[userPlayerSkill.CurrentPlayerSkillUpgrade.Level-1];
                // Clearing the asset and calling Initialize(true) rebuilds the skeleton from the
                // newly assigned data.
                ObstacleAnimator.SkeletonAnimation.skeletonDataAsset.Clear();
                ObstacleAnimator.SkeletonAnimation.Initialize(true);
            }
        }

        private void OnTriggerRestoreBySkill()
        {
            // Cancels any restore already waiting so that only this one runs.
            StopAllCoroutines();
            _animate = true;

            // Base health and skin are recomputed first because the skill upgrade may have changed
            // them; health is then filled and persisted at once.
            UpdateBaseHealth();

            ResetSkeletonData();
            _health = _baseHealth;

            UpdateUserObstacle();

            // Only the visual reset is deferred, until a frame where the game is not paused.
            StartCoroutine(RestoreBySkill());
        }

        private IEnumerator RestoreBySkill()
        {
            while (true)
            {
                // While Time.timeScale is 0 this polls once per frame end; the reset runs on the
                // first unpaused frame.
                if (Time.timeScale > 0.0f)
                {
                    ResetObstacle();
                    break;
                }
                else
                {
                    yield return new WaitForEndOfFrame();
                }
            }
        }
        #endregion /Private methods

        #region Public methods
        /// <summary>
        /// Picks an animation from the stage before and after the hit. A hit on a dead obstacle
        /// does nothing.
        /// </summary>
        public void TakeDamage(int damage)
        {
            if (IsDead())
            {
                return;
            }

            var previousHealth = _health;
            _health -= damage;
            // At 0 or below, the obstacle is removed from user data and its collider is disabled.
            if (_health <= 0)
            {
                Debug.Log("obstacle " + UserObstacle.Slot.ToString() + " break!");
                UserService.RemoveUserObstacle(UserObstacle);
                ObstacleCollider.enabled = false;
            }

            // A single hit can skip stages: with base 90, going from 70 to 25 plays only
            // Stage2Break and then loops Stage3.
            if (previousHealth > _baseHealth * 2.0f / 3.0f)
            {
                if (_health > _baseHealth * 2.0f / 3.0f)
                {
                    ObstacleAnimator.StopAnimation();
                    ObstacleAnimator.PlayAnimation("Stage1Hit");
                    ObstacleAnimator.AppendAnimation("Stage1", true);
                }
                else if (_health > _baseHealth / 3.0f)
                {
                    ObstacleAnimator.StopAnimation();
                    ObstacleAnimator.PlayAnimation("Stage1Break");
                    ObstacleAnimator.AppendAnimation("Stage2", true);
                }
                else if (_health > 0)
                {
                    ObstacleAnimator.StopAnimation();
                    ObstacleAnimator.PlayAnimation("Stage2Break");
                    ObstacleAnimator.AppendAnimation("Stage3", true);
                }
                else
                {
                    ObstacleAnimator.StopAnimation();
                    ObstacleAnimator.PlayAnimation("Stage3Break");
                    ObstacleAnimator.AppendAnimation("Stage4", true);
                }
            }
            else if (previousHealth > _baseHealth / 3.0f)
            {
                if (_health > _baseHealth / 3.0f)
                {
                    ObstacleAnimator.StopAnimation();
                    ObstacleAnimator.PlayAnimation("Stage2Hit");
                    ObstacleAnimator.AppendAnimation("Stage2", true);
                }
                else if (_health > 0)
                {
                    ObstacleAnimator.StopAnimation();
                    ObstacleAnimator.PlayAnimation("Stage2Break");
                    ObstacleAnimator.AppendAnimation("Stage3", true);
                }
                else
                {
                    ObstacleAnimator.StopAnimation();
                    ObstacleAnimator.PlayAnimation("Stage3Break");
                    ObstacleAnimator.AppendAnimation("Stage4", true);
                }
            }
            else if (previousHealth > 0)
            {
                if (_health > 0)
                {
                    ObstacleAnimator.StopAnimation();
                    ObstacleAnimator.PlayAnimation("Stage3Hit");
                    ObstacleAnimator.AppendAnimation("Stage3", true);
                }
                else
                {
                    ObstacleAnimator.StopAnimation();
                    ObstacleAnimator.PlayAnimation("Stage3Break");
                    ObstacleAnimator.AppendAnimation("Stage4", true);
                }
            }
        }

        /// <summary>
        /// Tints the skeleton white with the given alpha, so the SkeletonAnimation must already
        /// exist.
        /// </summary>
        public void SetAlpha(float alpha)
        {
            ObstacleAnimator.SkeletonAnimation.skeleton.SetColor(new Color(1.0f, 1.0f, 1.0f, alpha));
        }

        public bool IsDead()
        {
            return _health <= 0;
        }

        /// <summary>
        /// True whenever health is below full base health, including when the obstacle is broken.
        /// </summary>
        public bool IsTakenDamage()
        {
            return _health < _baseHealth;
        }

        /// <summary>
        /// Persists the local health through UserService.
        /// </summary>
        public void UpdateUserObstacle()
        {
            UserService.SetUserObstacleHealth(UserObstacle, _health);
        }

        /// <summary>
        /// Cancels pending restores and starts polling for a moment with no enemy nearby; animate
        /// chooses whether the Restore animation plays.
        /// </summary>
        public void TriggerRestoreObstacle(bool animate = true)
        {
            StopAllCoroutines();
            _animate = animate;
            StartCoroutine(CheckRestoreObstacle());
        }

        /// <summary>
        /// Refills health, persists it and re-enables the collider. It then plays Restore and loops
        /// Stage1, or plays Stage1 directly.
        /// </summary>
        private void ResetObstacle()
        {
            _health = _baseHealth;
            UpdateUserObstacle();
            ObstacleCollider.enabled = true;
            if (_animate)
            {
                ObstacleAnimator.PlayAnimation("Restore");
                ObstacleAnimator.AppendAnimation("Stage1", true);
            }
            else
            {
                ObstacleAnimator.PlayAnimation("Stage1", true);
            }
        }

        public IEnumerator CheckRestoreObstacle()
        {
            while (true)
            {
                // Looks for any collider tagged "Enemy" within 99.75 units. While one is present,
                // the obstacle stays in Stage4 and checks again every 0.1 seconds of scaled time.
                var enemyColliders = Physics.OverlapSphere(transform.position, 99.75f);
                if (!enemyColliders.Any(x => x.tag == "Enemy"))
                {
                    ResetObstacle();
                    break;
                }

                if (ObstacleAnimator.CurrentAnimation != "Stage4")
                {
                    ObstacleAnimator.PlayAnimation("Stage4", true);
                }

                yield return new WaitForSeconds(0.1f);
            }
        }
        #endregion /Public methods
    }
}
