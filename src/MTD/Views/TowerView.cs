/*
 * Drives one tower slot on the map: it mirrors the slot's tower and unlock state into an on-map
 * Spine animator and a popover, and during an active wave it runs the tower's targeting, attack
 * and skill timing. Init binds the popover and animators, then Resubscribe wires the property
 * subscriptions and restarts the 0.1 s targeting coroutine; OnTowerChanged runs it again whenever
 * the slot's tower changes. Each frame, Update ticks debuffs, cooldowns and facing and starts
 * attack or skill animations. Those animations' events come back through OnTowerAnimatorEvent,
 * which spawns projectiles and skill effects at the stored targets. Enemy skills arrive through
 * TakeEnemySkill, which adds timed debuffs to a locked list that RefreshDebuff turns into the
 * Frozen, Stunned and SpeedDebuff state and the matching animations.
 */
using UnityEngine;
using UnityEngine.UI;
using Melsatra;
using DG.Tweening;

using MTD.Services;
using MTD.Business;

using Spine.Unity;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

namespace MTD.Views
{
	public class TowerView : BaseView
    {
		public UserTowerSlot UserTowerSlot;
		public UserTower UserTower;

		/// <summary>
		/// Popover spawned in Init and reused for this slot's level text, upgrade and remove
		/// buttons, lock icon and buff frame; every Update* method writes into it, so Init must
		/// have run first.
		/// </summary>
		private TowerPopover _towerPopover;

		public TowerAnimator TowerAnimator;
		public TowerBuffAnimator TowerBuffAnimator;
		public BuffAnimator SlowAnimator;
		/// <summary>
		/// Renderer of the tower's animator, set in Resubscribe only when a tower is present; its
		/// sortingOrder is the base for layering spawned attacks and skill effects, one above it
		/// when facing front and one below when facing back.
		/// </summary>
		private Renderer _towerRenderer;
		public Transform FirePoint;
		public ParticleSystem EpiphanyEffect;

		/// <summary>
		/// _facingBack selects the Back variants of the idle, attack and skill animations;
		/// _facingRight mirrors the sprite and is passed to spawned effects.
		/// </summary>
		private bool _facingBack;
		private bool _facingRight;
		/// <summary>
		/// Last applied epiphany state; OnLevelChanged compares it with UserTower.IsEpiphany and
		/// swaps skin and effect only when it flips.
		/// </summary>
		private bool _isEpiphany;

		/// <summary>
		/// Attack target and the position captured when it was picked or when the attack animation
		/// started; the projectile is launched at both later, from the animation's attack event.
		/// </summary>
		private EnemyView _attackTarget;
		private Vector3 _attackTargetPosition;
		/// <summary>
		/// Seconds until the next attack may start; it goes negative while no target is available,
		/// so the attack starts on the first frame where a target and an idle pose line up.
		/// </summary>
		private float _attackCooldown;

		private EnemyView _skillTarget;
		private Vector3 _skillTargetPosition;
		private float _skillCooldown;
		/// <summary>
		/// Remaining seconds of an active Buff or AttBuff skill; Update counts it down and calls
		/// StopTowerBuff when it reaches zero.
		/// </summary>
		private float _skillDuration;
		/// <summary>
		/// Row chosen for an AOEStraightAttack by the first skill event of a cast and reused by
		/// that cast's later events.
		/// </summary>
		private bool _upperLine;

		/// <summary>
		/// Guards DebuffList for adds, refreshes and the per-frame snapshot.
		/// </summary>
		private object _debuffLock = new object();
		public List<Debuff> DebuffList = new List<Debuff>();

		/// <summary>
		/// Fraction added to the animation time scale by adjacent speed-buff towers, read from
		/// UserService in Resubscribe and RefreshTowerBuff.
		/// </summary>
		public float SpeedBuff { get; set; }
		public bool Stunned { get; set; }
		public bool Frozen { get; set; }
		/// <summary>
		/// Largest Amount among the active slow debuffs, not their sum; it is subtracted from the
		/// time scale and lengthens both cooldowns.
		/// </summary>
		public float SpeedDebuff { get; set; }
		/// <summary>
		/// One-shot callback run after an enemy RemoveTower skill removes this tower.
		/// </summary>
		private System.Action _removeTowerCB;

		/// <summary>
		/// Records a timed debuff and immediately recomputes the derived state, so Frozen or
		/// Stunned take effect in the same frame.
		/// </summary>
		private void AddToDebuffList(string debuffType, float duration, float amount)
		{
			lock (_debuffLock)
			{
				DebuffList.Add(new Debuff() { DebuffType = debuffType, Duration = duration, Amount = amount });
			}

			RefreshDebuff();
		}

		/// <summary>
		/// Rebuilds Frozen, Stunned and SpeedDebuff from the entries whose Duration is still
		/// positive; expired entries stay in the list but no longer count. For each state that has
		/// just ended it also plays the recovery animation, and for buff towers it updates
		/// TowerBuffActive.
		/// </summary>
		private void RefreshDebuff()
		{
			lock (_debuffLock)
			{
				var debuffList = DebuffList.Where(x => x.DebuffType == "Freeze" && x.Duration > 0);
				Frozen = debuffList.Count() > 0;
				// Only a frozen animation is replaced, so a tower that is not showing frozen keeps
				// its current animation; FrozenEnd plays once, then Idle loops.
				if (Frozen == false && TowerAnimator.SkeletonAnimation != null)
				{
					if (TowerAnimator.CurrentAnimation == "FrozenStart" || TowerAnimator.CurrentAnimation == "FrozenLoop")
					{
						TowerAnimator.StopAnimation();
						TowerAnimator.PlayAnimation("FrozenEnd");
						TowerAnimator.AppendAnimation("Idle", true);
					}

				}

				debuffList = DebuffList.Where(x => x.DebuffType == "Stun" && x.Duration > 0);
				Stunned = debuffList.Count() > 0;
				if (Stunned == false && TowerAnimator.SkeletonAnimation != null)
				{
					// A Buff tower coming out of a stun restarts its buff skill, which also resets
					// _skillDuration to the full skill duration; other types return to idle.
					if (TowerAnimator.CurrentAnimation == "Stunned")
					{
						TowerAnimator.StopAnimation();

						if (UserTower.Tower.TowerType == "Buff")
						{
							StartTowerBuff();
						}
						else
						{
							TowerAnimator.PlayAnimation("Idle", true);
						}
					}
				}

				debuffList = DebuffList.Where(x => x.DebuffType == "Speed" && x.Duration > 0);
				// Example: active slows of 0.2 and 0.4 give a SpeedDebuff of 0.4; with no active
				// slow it is 0.
				SpeedDebuff = debuffList.Count() > 0 ? debuffList.Max(x => x.Amount) : 0;
				if (SpeedDebuff > 0 && SlowAnimator.SkeletonAnimation != null)
				{
					// The slow indicator is started only from its ended or idle states and ended
					// only from its start or loop states, so repeated refreshes don't restart it.
					if (SlowAnimator.CurrentAnimation == "BuffEnd" || SlowAnimator.CurrentAnimation == "BuffNone")
					{
						SlowAnimator.StartBuff();
					}
				}
				else if (SpeedDebuff == 0 && SlowAnimator.SkeletonAnimation != null)
				{
					if (SlowAnimator.CurrentAnimation == "BuffStart" || SlowAnimator.CurrentAnimation == "BuffLoop")
					{
						SlowAnimator.EndBuff();
					}
				}

				if (UserTower != null)
				{
					// Buff towers stop granting their buff while frozen or stunned; the tower list
					// rebuilds its buff displays only when this status actually flips.
					if (UserTower.Tower.TowerType == "Buff" || UserTower.Tower.TowerType == "AttBuff")
					{
						bool oldStatus = UserTower.TowerBuffActive;
						UserTower.TowerBuffActive = (!Frozen && !Stunned);
						if (oldStatus != UserTower.TowerBuffActive)
						{
							ViewManager.TowerListView.RefreshTowerBuff();
						}
					}
				}
			}
		}

		/// <summary>
		/// Drops every debuff and, if the tower is then neither frozen nor stunned and isn't
		/// already in Idle or IdleBack, forces it back to rest; Buff towers restart their buff
		/// skill instead of idling.
		/// </summary>
		public void ClearDebuff()
		{
			DebuffList.Clear();
			RefreshDebuff();
			if (UserTower != null && Frozen == false && Stunned == false && TowerAnimator.CurrentAnimation != "Idle" && TowerAnimator.CurrentAnimation != "IdleBack")
			{
				TowerAnimator.StopAnimation();
				if (UserTower.Tower.TowerType == "Buff")
				{
					StartTowerBuff();
				}
				else
				{
					TowerAnimator.PlayAnimation("Idle", true);
				}
			}
		}

		/// <summary>
		/// Must run before any other member that touches the popover, since it spawns the popover;
		/// the popover stays hidden until ShowTowerPopover(true).
		/// </summary>
		public void Init(UserTowerSlot userTowerSlot)
		{
			UserTowerSlot = userTowerSlot;
			// An empty slot has no group, which leaves UserTower null; most members treat null as
			// an empty slot.
			UserTower = UserTowerSlot.UserTowerGroup != null ? UserTowerSlot.UserTowerGroup.CurrentUserTower : null;

			_towerPopover = PopoverManager.SpawnTowerPopover();
			_towerPopover.AssignTowerView(this);
			ShowTowerPopover(false);

			TowerAnimator.SetEventCallback(OnTowerAnimatorEvent);
			TowerBuffAnimator.Init();
			SlowAnimator.Init();

			Resubscribe();
		}

		/// <summary>
		/// Tears down and rebuilds everything tied to the current UserTower: it stops the targeting
		/// coroutine, drops the old subscriptions, then subscribes again and resets combat state.
		/// Init calls it, and OnTowerChanged calls it whenever the slot's tower changes.
		/// </summary>
		public void Resubscribe()
		{
			StopAllCoroutines();
			ClearDisposables();

			// The slot subscriptions are made whether or not a tower is present, so placing a
			// tower later still triggers OnTowerChanged.
			AddDisposable(PropertyWeakSubscription.Subscribe<UserTowerSlot, int>(UserTowerSlot, () => UserTowerSlot.TowerId, OnTowerChanged));
			AddDisposable(PropertyWeakSubscription.Subscribe<UserTowerSlot, bool>(UserTowerSlot, () => UserTowerSlot.Unlocked, OnUnlockedChanged));
			OnUnlockedChanged();

			// A scale of 0 hides the buff and slow indicators on an empty slot.
			TowerBuffAnimator.transform.localScale = Vector3.one * (UserTower != null ? 1f : 0f);
			SlowAnimator.transform.localScale = Vector3.one * (UserTower != null ? 1f : 0f);

			_isEpiphany = false;

			if (UserTower != null)
			{
				if (UserTower.CorrectCurrentTowerUpgrade.Speed <= 0 && UserTower.Tower.CanAttack())
				{
					Debug.LogWarning("Tower " + UserTower.TowerId + " has zero attack speed and is normal type, need to check");
				}

                _isEpiphany = UserTower.IsEpiphany;

				// Changes to Level, ExtraLevel and MasterLevel all go to OnLevelChanged; the
				// direct call below passes false, so the first display skips the level-up tween
				// and effect.
				AddDisposable(PropertyWeakSubscription.Subscribe<UserTower, int>(UserTower, () => UserTower.Level, OnLevelChanged, true));
				AddDisposable(PropertyWeakSubscription.Subscribe<UserTower, int>(UserTower, () => UserTower.ExtraLevel, OnLevelChanged, true));
				AddDisposable(PropertyWeakSubscription.Subscribe<UserTower, int>(UserTower, () => UserTower.MasterLevel, OnLevelChanged, true));
				OnLevelChanged(false);
				TowerAnimator.Init(UserTower.TowerId, "Idle", UserTower.IsEpiphany);
				_towerPopover.InitTowerIdleAnimator(UserTower);

				_towerRenderer = TowerAnimator.GetComponent<Renderer>();
				// Integer division groups the slots by three: slots 1–3 get 500, 4–6 get 510 and
				// 7–9 get 520, so each later group draws above the earlier one.
				_towerRenderer.sortingOrder = 500 + ((UserTowerSlot.Slot - 1) / 3 * 10);

				// Both cooldowns start at one second, so a freshly placed tower waits before its
				// first attack or skill.
				_skillCooldown = 1f;
				_attackCooldown = 1f;
				StartCoroutine(UpdateTargetCoroutine());

				SpeedBuff = UserService.GetTowerBuffSpeedBuff(UserTowerSlot);
			}
			else
			{
				_towerRenderer = null;
			}

			EpiphanyEffect.gameObject.SetActive(_isEpiphany);
			// ClearDebuff resets Frozen, Stunned and SpeedDebuff for the new tower and puts its
			// animation back to rest.
			ClearDebuff();
		}

		/// <summary>
		/// Reads the tower from the slot's group again before Resubscribe, because every later step
		/// depends on the new UserTower.
		/// </summary>
		public void OnTowerChanged()
		{
			UserTower = UserTowerSlot.UserTowerGroup != null ? UserTowerSlot.UserTowerGroup.CurrentUserTower : null;

			Resubscribe();
			UpdatePopoverText();
			UpdateTowerIdleAnimator();
			UpdateUpgradeButton();
			UpdateRemoveButton();
            UpdateBuffTower();
		}

		/// <summary>
		/// The animator is visible only when the slot is unlocked and holds a tower.
		/// </summary>
		public void OnUnlockedChanged()
		{
			TowerAnimator.gameObject.SetActive(UserTower != null && UserTowerSlot.Unlocked);

			UpdatePopoverText();
			UpdateUpgradeButton();
			UpdateLockedIcon();
			UpdateEmptySlotFrame();
		}

		/// <summary>
		/// playAnimation arrives as an object and is cast to bool. False only refreshes the level
		/// text and the upgrade button; true also plays the level-up feedback.
		/// </summary>
		public void OnLevelChanged(object playAnimation)
		{
			if (UserTower != null)
			{
				_towerPopover.TowerLevelText.text = UserService.GetUIText("LevelText") + " " + UserTower.CorrectLevel.ToString();

				if ((bool)playAnimation)
				{
                    // Skin, popover preview and epiphany effect are swapped only when the epiphany
                    // state actually changes on this level-up.
                    if (_isEpiphany != UserTower.IsEpiphany)
                    {
                        _isEpiphany = UserTower.IsEpiphany;
                        TowerAnimator.SetTowerSkin(UserTower.IsEpiphany);
                        _towerPopover.InitTowerIdleAnimator(UserTower);
                        EpiphanyEffect.gameObject.SetActive(_isEpiphany);
                    }
                    // Pops the level text to 1.2x over 0.05 s and back again; SetUpdate(true)
                    // makes both tweens run on unscaled time, so they still play when
                    // Time.timeScale is zero.
                    _towerPopover.TowerLevelText.transform.DOScale(Vector3.one * 1.2f, 0.05f).OnComplete(() => _towerPopover.TowerLevelText.transform.DOScale(Vector3.one, 0.05f).SetUpdate(true)).SetUpdate(true);
					PopoverManager.SpawnTowerLevelUpEffect(_towerPopover.transform);
				}

				UpdateUpgradeButton();
			}
		}

		/// <summary>
		/// Hiding only deactivates the popover; showing refreshes every part of it first, so it
		/// never displays stale state.
		/// </summary>
		public void ShowTowerPopover(bool show)
		{
			_towerPopover.gameObject.SetActive(show);

			if (show)
			{
				UpdatePopoverText();
				UpdateTowerIdleAnimator();
				UpdateUpgradeButton();
				UpdateRemoveButton();
				UpdateLockedIcon();
				UpdateEmptySlotFrame();
				UpdateBuffFrame(null);

				OnLevelChanged(false);
			}
		}

		public void UpdateRemoveButton()
		{
			// Remove is offered only in tower setup mode, and only when the slot has a tower.
			_towerPopover.UpdateRemoveButton(ViewManager.IsTowerSetupMode && UserTower != null);
		}

		public void UpdatePopoverText()
		{
			_towerPopover.TowerLevelText.gameObject.SetActive(UserTower != null);
			_towerPopover.LevelMaxText.text = UserService.GetUIText("LevelMaxText");
			_towerPopover.RemoveText.text = UserService.GetUIText("RemoveText");
		}

		public void UpdateTowerIdleAnimator()
		{
			_towerPopover.InitTowerIdleAnimator(UserTower);
		}

		/// <summary>
		/// Shows either the upgrade button with its cost or the max-level container. It shows
		/// neither for an empty slot, in setup mode, or when the current map can't be found.
		/// </summary>
		public void UpdateUpgradeButton()
		{
            Map map = UserService.GetMap(UserService.UserData.CurrentMapId);

            if (UserTower != null && !ViewManager.IsTowerSetupMode && map != null)
			{
				bool haveNextLevel = false;
                // MasterChallenge maps price upgrades in MasterCoin from the master upgrade table;
                // other maps use the next regular upgrade, or a power stone cost when there is no
                // next regular upgrade.
                if (map.MapType == "MasterChallenge")
                {
                    haveNextLevel = UserService.TowerMasterHaveNextLevel(UserTowerSlot.UserTowerGroup);
                }
                else
                {
                    haveNextLevel = UserService.TowerHaveNextLevel(UserTowerSlot.UserTowerGroup);
                }
                _towerPopover.UpgradeButton.gameObject.SetActive(haveNextLevel);
				_towerPopover.MaxContainer.SetActive(!haveNextLevel);

				if (haveNextLevel)
				{
					bool canSpend = false;
                    if (map.MapType == "MasterChallenge")
                    {
                        _towerPopover.UpgradeCostIcon.sprite = ViewManager.UIAtlas.GetSprite(CurrencyIcon.GetIconName("MasterCoin"));
                        _towerPopover.UpgradeCostText.text = Converters.ShortenNumberText(UserTower.NextMasterTowerUpgrade.MasterCoinAmount);
                        canSpend = UserService.CanSpendCurrency("MasterCoin", UserTower.NextMasterTowerUpgrade.MasterCoinAmount);
                    }
                    else if (UserTower.NextTowerUpgrade != null)
					{
						_towerPopover.UpgradeCostIcon.sprite = ViewManager.UIAtlas.GetSprite("icon_" + UserTower.NextTowerUpgrade.UpgradeCurrencyType.ToLower());
						_towerPopover.UpgradeCostText.text = Converters.ShortenNumberText(UserTower.NextTowerUpgrade.UpgradeCurrencyAmount);
						canSpend = UserService.CanSpendCurrency(UserTower.NextTowerUpgrade.UpgradeCurrencyType, UserTower.NextTowerUpgrade.UpgradeCurrencyAmount);
					}
					else
					{
						_towerPopover.UpgradeCostIcon.sprite = ViewManager.UIAtlas.GetSprite("icon_power");
						long powerStoneCost = UserService.GetUpgradePowerStoneCost(UserTower);
						_towerPopover.UpgradeCostText.text = Converters.ShortenNumberText(powerStoneCost);
						// The power stone path always shows the green button; affordability is
						// checked at click time, where a shortfall opens the store instead.
						canSpend = true;
					}

					_towerPopover.UpgradeCostIcon.SetNativeSize();
					// The button is green with a green outline when the cost is affordable and
					// grey otherwise.
					_towerPopover.UpgradeBackground.sprite = canSpend ? ViewManager.UIAtlas.GetSprite("button_green") : ViewManager.UIAtlas.GetSprite("button_grey");
					_towerPopover.UpgradeCostText.GetComponent<Outline>().effectColor = canSpend ? GameColor.GreenOutline : GameColor.GreyOutline;
				}
			}
			else
			{
				_towerPopover.UpgradeButton.gameObject.SetActive(false);
				_towerPopover.MaxContainer.SetActive(false);
			}
		}

		public void UpdateLockedIcon()
		{
			_towerPopover.LockedSprite.gameObject.SetActive(!UserTowerSlot.Unlocked);
		}

		public void UpdateEmptySlotFrame()
		{
			// The empty frame shows only on an empty slot, and only while towers can be assigned
			// or setup mode is on.
			_towerPopover.EmptySlotFrame.gameObject.SetActive((ViewManager.IsTowerSetupMode || UserService.CanAssignUserTower()) && UserTower == null);
		}

		/// <summary>
		/// Redraws the popover's buff icons from the slot's BuffTowerList. Both icons are first
		/// removed, then each is added again if any listed buff tower of that skill type is
		/// currently active; an empty slot ends with both removed.
		/// </summary>
		public void UpdateBuffFrame(UserTower buffTower)
		{
			_towerPopover.TowerBuffAnimator.transform.localScale = Vector3.one * 0.66f;
			_towerPopover.TowerBuffAnimator.CheckRemoveBuff("Attack");
			_towerPopover.TowerBuffAnimator.CheckRemoveBuff("Speed");

			if (UserTower != null)
			{
				var speedList = UserTowerSlot.BuffTowerList.Where(x => x.CurrentUserTower.TowerSkill.TowerSkillType == "AdjacentSpeedBuff" && x.CurrentUserTower.TowerBuffActive);
				var attackList = UserTowerSlot.BuffTowerList.Where(x => x.CurrentUserTower.TowerSkill.TowerSkillType == "AdjacentAttackBuff" && x.CurrentUserTower.TowerBuffActive);

				if (speedList.Count() > 0)
				{
					_towerPopover.TowerBuffAnimator.CheckAddBuff("Speed");
				}
				else
				{
					_towerPopover.TowerBuffAnimator.CheckRemoveBuff("Speed");
				}

				if (attackList.Count() > 0)
				{
					_towerPopover.TowerBuffAnimator.CheckAddBuff("Attack");
				}
				else
				{
					_towerPopover.TowerBuffAnimator.CheckRemoveBuff("Attack");
				}
			}
		}

		/// <summary>
		/// Returns false only when a power stone shortfall opened the currency store; every other
		/// path returns true, including the one where no next level exists.
		/// </summary>
		public bool OnUpgradeButtonClick()
		{
            if (UserService.CurrentMapType == "MasterChallenge")
            {
                if (UserService.TowerMasterHaveNextLevel(UserTowerSlot.UserTowerGroup))
                {
                    SoundManager.PlayButtonUpgrade();
                    UserService.UpgradeTowerMaster(UserTower);
                }
            }
            else
            {
                if (UserService.TowerHaveNextLevel(UserTowerSlot.UserTowerGroup))
                {
                    SoundManager.PlayButtonUpgrade();

                    long powerStoneCost = UserService.GetUpgradePowerStoneCost(UserTower);
                    // A zero power stone cost skips this check entirely and goes straight to
                    // UserService.UpgradeTower.
                    if (powerStoneCost > 0 && UserService.CanSpendCurrency("PowerStone", powerStoneCost) == false)
                    {
                        ViewManager.CurrencyStorePanelView.Show(true);
                        ViewManager.CurrencyStorePanelView.Init("PowerStone", powerStoneCost);
                        return false;
                    }
                    else
                    {
                        UserService.UpgradeTower(UserTower);

                        int maxLevelAllEpix = 400;

                        // Fires only on the upgrade whose result lands exactly on a total level of
                        // 400.
                        if (UserTower.TotalLevel == maxLevelAllEpix)
                        {
                            TrackEventService.TrackEvent("reachlevel_400", UserTower.TowerId.ToString());
                        }

                        // During the upgrade tutorial, the step finishes once the player can no
                        // longer afford the next upgrade, and the close-edit step then starts.
                        if (UserService.IsTutorialStarted("Wave2UpgradeButton"))
                        {
                            if (!UserService.CanSpendCurrency(UserTower.NextTowerUpgrade.UpgradeCurrencyType, UserTower.NextTowerUpgrade.UpgradeCurrencyAmount))
                            {
                                TrackEventService.TrackEvent("funnel_a_12_taplevelup");
                                UserService.CheckFinishTutorial("Wave2UpgradeButton");
                                UserService.CheckStartTutorial("Wave2CloseEdit");
                            }
                        }
                    }
                }
            } 
			return true;
		}


        /// <summary>
        /// TakeEnemySkill also calls this for a forced removal, so that path plays the button sound
        /// too; afterwards the tower list's buff frames are redrawn and the range display is
        /// hidden.
        /// </summary>
        public void OnRemoveButtonClick()
		{
			SoundManager.PlayButtonGeneral();
            UserService.RemoveTower(UserTowerSlot);
			ViewManager.TowerListView.UpdateBuffFrame(null);
			ViewManager.MapView.HideTowerRange();
		}

        /// <summary>
        /// For Buff and AttBuff towers, collects the slots of every collider tagged Tower within
        /// the skill range (scaled by 66.5) and registers them as receivers of this tower's buff.
        /// Slots whose tower shares this TowerId are skipped, which would include this tower's own
        /// slot; empty slots are kept.
        /// </summary>
        public void UpdateBuffTower()
        {
            if (UserTower == null)
            {
                return;
            }

			if (UserTower.Tower.TowerType == "Buff" || UserTower.Tower.TowerType == "AttBuff")
            {
                Collider[] colliders = Physics.OverlapSphere(transform.position, UserTower.TowerSkill.Range * 66.5f);
                List<UserTowerSlot> towerList = new List<UserTowerSlot>();
                foreach (Collider hitCollider in colliders)
                {
                    if (hitCollider.tag == "Tower")
                    {
                        var towerView = hitCollider.GetComponent<TowerView>();
                        if (towerView.UserTower == null || towerView.UserTower.TowerId != UserTower.TowerId)
                        {
                            towerList.Add(towerView.UserTowerSlot);
                        }
                    }
                }
                UserService.AddToBuffTowerList(UserTowerSlot.UserTowerGroup, towerList);
            }
        }

		/// <summary>
		/// Recomputes this tower's incoming buffs from BuffTowerList: any active AdjacentSpeedBuff
		/// or AdjacentAttackBuff source turns the matching indicator on, and none turns it off.
		/// SpeedBuff is then read again for the animation time scale.
		/// </summary>
		public void RefreshTowerBuff()
		{
			bool isSpeedUp = false;
			bool isAttackUp = false;

			foreach (UserTowerGroup towerGroup in UserTowerSlot.BuffTowerList)
			{
				if (towerGroup.CurrentUserTower.TowerSkill.TowerSkillType == "AdjacentSpeedBuff" && towerGroup.CurrentUserTower.TowerBuffActive)
				{
					isSpeedUp = true;
				}
				if (towerGroup.CurrentUserTower.TowerSkill.TowerSkillType == "AdjacentAttackBuff" && towerGroup.CurrentUserTower.TowerBuffActive)
				{
					isAttackUp = true;
				}
			}

			if (isSpeedUp)
			{
				TowerBuffAnimator.CheckAddBuff("Speed");
			}
			else
			{
				TowerBuffAnimator.CheckRemoveBuff("Speed");
			}

			if (isAttackUp)
			{
				TowerBuffAnimator.CheckAddBuff("Attack");
			}
			else
			{
				TowerBuffAnimator.CheckRemoveBuff("Attack");
			}

			SpeedBuff = UserService.GetTowerBuffSpeedBuff(UserTowerSlot);
		}

		/// <summary>
		/// Handles a tap on the slot. A locked slot just closes the info panel. An occupied slot
		/// opens tower info and the range display unless this tower is already shown. An empty slot
		/// closes info and, when assignment is allowed, either places the preselected
		/// MasterChallenge tower or opens the tower picker.
		/// </summary>
		public void CheckOpenTowerInfo()
		{
			if (UserTowerSlot.Unlocked)
			{
				if (UserTower != null)
				{
					if (ViewManager.TowerInfoView.CurrentTowerView != this)
					{
						ViewManager.TowerInfoView.Show(true);
						ViewManager.TowerInfoView.Init(this);

						if (UserTower.Tower.TowerType == "Buff")
						{
							// Buff towers show no range circles.
							ViewManager.MapView.DisplayTowerRange(transform.position, 0, 0);
						}
                        else if (UserTower.Tower.TowerType == "Special")
                        {
                            ViewManager.MapView.DisplayTowerRange(transform.position, UserTower.TowerSkill.Range, 0);
                        }
                        else
                        {
                            // The first range is the attack range, shown only if the tower attacks
                            // (upgrade speed above 0); the second is the skill range, shown only
                            // if the skill has a speed.
                            ViewManager.MapView.DisplayTowerRange(transform.position, UserTower.CorrectCurrentTowerUpgrade.Speed > 0 ? UserTower.CorrectCurrentTowerUpgrade.Range : 0, UserTower.TowerSkill.Speed > 0 ? UserTower.TowerSkill.Range : 0);
						}
					}
				}
				else
				{
					ViewManager.CloseTowerInfoPanel();
					ViewManager.MapView.HideTowerRange();

					if (UserService.CanAssignUserTower() || ViewManager.IsTowerSetupMode)
					{
						Map map = UserService.GetMap(UserService.UserData.CurrentMapId);

						if (map.MapType == "MasterChallenge")
						{
                            if (UserService.SelectedMasterChallengeUserTower != null)
                            {
                                UserService.AssignTower(UserService.SelectedMasterChallengeUserTower, this.UserTowerSlot);
                                UserService.SetSelectedMasterChallengeUserTower(null);
                                // Runs again on the slot's updated state, so the info panel can
                                // open for the tower just assigned.
                                CheckOpenTowerInfo();
                            }
                        }
						else
						{
							ViewManager.SelectTowerPanelView.Show(true);
							ViewManager.SelectTowerPanelView.Init(UserTowerSlot);
						}
					}
				}
			}
			else
			{
				ViewManager.CloseTowerInfoPanel();
			}
		}

		/// <summary>
		/// Retargets every 0.1 s, but only while an idle animation plays, so the target never
		/// changes in the middle of an attack; Update acts on the results.
		/// </summary>
		public IEnumerator UpdateTargetCoroutine()
		{
			while (true)
			{
				if (TowerAnimator.CurrentAnimation.Contains("Idle"))
				{
					if (UserTower.Tower.CanAttack())
					{
						UpdateTowerAttackTarget();
					}

					UpdateTowerSkillTarget();
				}

				yield return new WaitForSeconds(0.1f);
			}
		}

		/// <summary>
		/// Keeps the current attack target while it is targetable and within Range. Otherwise it
		/// picks the nearest targetable enemy and clears the target when even the nearest one is
		/// out of range. Distances run from the parent's local position to each enemy's local
		/// position. A tower with zero attack speed never gets a target.
		/// </summary>
		public void UpdateTowerAttackTarget()
		{
			if (UserTower.CorrectCurrentTowerUpgrade.Speed > 0)
			{
				if (_attackTarget == null || _attackTarget.CanTarget() == false || Vector3.Distance(transform.parent.localPosition, _attackTarget.transform.localPosition) > UserTower.CorrectCurrentTowerUpgrade.Range)
				{
					float shortestDistance = Mathf.Infinity;
					EnemyView nearestEnemy = null;

					foreach (EnemyView enemyView in ViewManager.MapView.EnemyViewList)
					{
						if (enemyView == null || enemyView.gameObject == null || enemyView.CanTarget() == false)
						{
							continue;
						}

						float distanceToTower = Vector3.Distance(transform.parent.localPosition, enemyView.transform.localPosition);
						if (distanceToTower < shortestDistance)
						{
							shortestDistance = distanceToTower;
							nearestEnemy = enemyView;
						}
					}

					// Example: with a Range of 3 and the nearest enemy at 3.5, the target becomes
					// null rather than an out-of-range enemy.
					if (nearestEnemy != null && shortestDistance <= UserTower.CorrectCurrentTowerUpgrade.Range)
					{
						_attackTarget = nearestEnemy;
						_attackTargetPosition = nearestEnemy.GetPosition();
					}
					else
					{
						_attackTarget = null;
					}
				}
			}
		}

		/// <summary>
		/// Uses the same nearest-enemy rule as UpdateTowerAttackTarget, but against the skill's
		/// speed and range; the skill target position is captured here as well.
		/// </summary>
		public void UpdateTowerSkillTarget()
		{
			if (UserTower.TowerSkill.Speed > 0)
			{
				if (_skillTarget == null || _skillTarget.CanTarget() == false || Vector3.Distance(transform.parent.localPosition, _skillTarget.transform.localPosition) > UserTower.TowerSkill.Range)
				{
					float shortestDistance = Mathf.Infinity;
					EnemyView nearestEnemy = null;

					foreach (EnemyView enemyView in ViewManager.MapView.EnemyViewList)
					{
						if (enemyView == null || enemyView.gameObject == null || enemyView.CanTarget() == false)
						{
							continue;
						}

						float distanceToTower = Vector3.Distance(transform.parent.localPosition, enemyView.transform.localPosition);
						if (distanceToTower < shortestDistance)
						{
							shortestDistance = distanceToTower;
							nearestEnemy = enemyView;
						}
					}

					if (nearestEnemy != null && shortestDistance <= UserTower.TowerSkill.Range)
					{
						_skillTarget = nearestEnemy;
						_skillTargetPosition = _skillTarget.GetPosition();
					}
					else
					{
						_skillTarget = null;
					}
				}
			}
		}

		/// <summary>
		/// Stops the targeting coroutine and drops the property subscriptions when the object is
		/// destroyed.
		/// </summary>
		public void OnDestroy()
		{
			StopAllCoroutines();
			ClearDisposables();
		}

		/// <summary>
		/// Per-frame combat loop, active only during a wave and outside edit and setup modes. Order
		/// matters: debuffs tick first so they expire even while the tower is disabled, then a
		/// frozen or stunned tower stops here, then the skill runs before the normal attack, and
		/// finally the tower faces a target if neither started this frame.
		/// </summary>
		private void Update()
		{
			if (UserService.UserData.ActionType != "WaveActive") //prevent any action outside wave active
			{
				return;
			}

			if (UserTower == null || ViewManager.IsEditMode || ViewManager.IsTowerSetupMode)
			{
				return;
			}

			bool dirty = false;
            List<Debuff> list;
			lock (_debuffLock)
            {
				// Takes a snapshot under the lock so the loop doesn't hold it; the copy shares the
				// Debuff objects, so lowering Duration here changes the entries in DebuffList.
				list = DebuffList.ToList<Debuff>();
			}
            foreach (var debuff in list)
			{
				if (debuff.Duration > 0)
				{
					debuff.Duration -= Time.deltaTime;
					if (debuff.Duration <= 0)
					{
						dirty = true;
					}
				}
			}

			// RefreshDebuff runs only when some debuff crossed zero this frame, not on every
			// frame.
			if (dirty)
			{
				RefreshDebuff();
			}

			if (Stunned || Frozen)
			{
				return;
			}

			// Example: a SpeedBuff of 0.2 and a SpeedDebuff of 0.3 give a time scale of 0.9, so
			// animations and their attack events play 10% slower.
			TowerAnimator.SkeletonAnimation.timeScale = 1 + SpeedBuff - SpeedDebuff;

			bool lookTargetUpdated = false;

			if (UserTower.TowerSkill.Speed > 0)
			{
				if (_skillDuration > 0)
				{
					_skillDuration -= Time.deltaTime;
					if (_skillDuration <= 0)
					{
						StopTowerBuff();
					}
				}

				if (_skillCooldown <= 0)
				{
					// A Buff tower's skill is a looping SkillAttack animation held for the skill's
					// Duration; an AttBuff tower only starts the duration timer and keeps its
					// animation.
					if (UserTower.Tower.TowerType == "Buff" && TowerAnimator.CurrentAnimation.Contains("Idle"))
					{
						StartTowerBuff();
						ResetSkillCooldown();
					}
					else if (UserTower.Tower.TowerType == "AttBuff" && TowerAnimator.CurrentAnimation.Contains("Idle"))
					{
						_skillDuration = UserTower.TowerSkill.Duration;
						ResetSkillCooldown();
					}
					else
					{
						// A target that walked out of skill range is replaced before firing;
						// UpdateTowerSkillTarget may leave it null, and then nothing fires this
						// frame.
						if (_skillTarget != null && Vector3.Distance(transform.parent.localPosition, _skillTarget.transform.localPosition) > UserTower.TowerSkill.Range)
						{
							UpdateTowerSkillTarget();
						}
						if (_skillTarget != null && _skillTarget.CanTarget() && TowerAnimator.CurrentAnimation.Contains("Idle"))
						{
							UpdateLookTarget(_skillTarget);
							lookTargetUpdated = true;

							// The skill animation plays once and then returns to the idle that
							// matches the facing; the actual effect spawns from the animation's
							// skill events.
							TowerAnimator.PlayAnimation(_facingBack ? "SkillAttackBack" : "SkillAttack");
							TowerAnimator.AppendAnimation(_facingBack ? "IdleBack" : "Idle", true);

							_skillTargetPosition = _skillTarget.GetPosition();
							ResetSkillCooldown();
						}
					}
				}

				// The cooldown keeps falling while the tower waits, so the skill fires on the
				// first frame where a target and an idle pose are both available.
				_skillCooldown -= Time.deltaTime;
				// Keeps turning toward the skill target while its animation plays.
				if (TowerAnimator.CurrentAnimation == "SkillAttack" || TowerAnimator.CurrentAnimation == "SkillAttackBack")
				{
					UpdateLookTarget(_skillTarget);
				}
			}

			if (UserTower.Tower.CanAttack())
			{
				if (_attackCooldown <= 0)
				{
					// Applies the same out-of-range replacement as the skill branch, against the
					// attack range.
					if (_attackTarget != null && Vector3.Distance(transform.parent.localPosition, _attackTarget.transform.localPosition) > UserTower.CorrectCurrentTowerUpgrade.Range)
					{
						UpdateTowerAttackTarget();
					}

					if (_attackTarget != null && _attackTarget.CanTarget() && TowerAnimator.CurrentAnimation.Contains("Idle"))
					{
						UpdateLookTarget(_attackTarget);
						lookTargetUpdated = true;

						TowerAnimator.PlayAnimation(_facingBack ? "AttackBack" : "Attack");
						TowerAnimator.AppendAnimation(_facingBack ? "IdleBack" : "Idle", true);

						_attackTargetPosition = _attackTarget.GetPosition();
						ResetAttackCooldown();
					}
				}

				_attackCooldown -= Time.deltaTime;
				if (TowerAnimator.CurrentAnimation == "Attack" || TowerAnimator.CurrentAnimation == "AttackBack")
				{
					UpdateLookTarget(_attackTarget);
				}
			}

			// When no target was forced this frame, UpdateLookTarget turns toward the current
			// attack target, or else the skill target, but only while idle.
			if (lookTargetUpdated == false)
			{
				UpdateLookTarget();
			}
		}

		/// <summary>
		/// The cooldown is the inverse of the effective rate. Without the Speed gacha bonus, a
		/// skill speed of 2 and a SpeedDebuff of 0.25 give 1 / (2 × 0.75) ≈ 0.67 s. With the bonus,
		/// the multiplier's excess over 1 is added: speed 1, multiplier 1.5 and debuff 0.25 give 1
		/// / (1 × 1.25) = 0.8 s.
		/// </summary>
		public void ResetSkillCooldown()
		{
            if (UserTower.Tower.GachaLevelBonusType == "Speed")
            {
                _skillCooldown = 1 / (UserService.GetUserTowerSkillSpeed(UserTowerSlot) * (1 + (UserService.GetTowerGachaLevelMultiplier(UserTower) - 1) - SpeedDebuff));
            }
            else
            {
                _skillCooldown = 1 / (UserService.GetUserTowerSkillSpeed(UserTowerSlot) * (1 - SpeedDebuff));
            }
		}

		/// <summary>
		/// Example: an attack speed of 2 and a SpeedDebuff of 0.5 give 1 / (2 × 0.5) = 1 s between
		/// attacks.
		/// </summary>
		public void ResetAttackCooldown()
		{
			_attackCooldown = 1 / (UserService.GetUserTowerSpeed(UserTowerSlot) * (1 - SpeedDebuff));
		}

		/// <summary>
		/// Turns the tower toward forceTarget or, while idle, toward the attack target first and
		/// the skill target second. Back-facing is decided only while idle, by swapping Idle and
		/// IdleBack; left/right mirroring is applied whenever there is a target. Buff towers never
		/// turn.
		/// </summary>
		public void UpdateLookTarget(EnemyView forceTarget = null)
		{
			Transform lookTarget = null;

			if (forceTarget != null)
			{
				lookTarget = forceTarget.transform;
			}
			else if (TowerAnimator.CurrentAnimation.Contains("Idle"))
			{
				if (_attackTarget != null)
				{
					lookTarget = _attackTarget.transform;
				}
				else if (_skillTarget != null)
				{
					lookTarget = _skillTarget.transform;
				}
			}

			// An AOEStraightAttack skill always fires facing left and doesn't turn during the
			// skill, since its row and spread come from slot positions rather than from the
			// target.
			if (TowerAnimator.CurrentAnimation == "SkillAttack" || TowerAnimator.CurrentAnimation == "SkillAttackBack")
			{
				if (UserTower.TowerSkill.TowerSkillType == "AOEStraightAttack")
				{
					TowerAnimator.FlipAnimation(false);
					_facingRight = false;
					lookTarget = null;
				}
			}

			if (lookTarget != null && UserTower.Tower.TowerType != "Buff")
			{
				if (TowerAnimator.CurrentAnimation.Contains("Idle"))
				{
					Vector3 relative = lookTarget.position - transform.position;
					Quaternion rotation = Quaternion.LookRotation(relative);

					// LookRotation pitches upward for a target higher than the tower, which wraps
					// euler x into the 180–360 range; that case selects the back-facing idle.
					if (rotation.eulerAngles.x >= 180 && rotation.eulerAngles.x < 360)
					{
						if (_facingBack == false)
						{
							TowerAnimator.PlayAnimation("IdleBack", true);
							_facingBack = true;
						}
					}
					else
					{
						if (_facingBack == true)
						{
							TowerAnimator.PlayAnimation("Idle", true);
							_facingBack = false;
						}
					}
				}

				// A target at or to the right of the animator flips it to face right.
				if (lookTarget.position.x >= TowerAnimator.transform.position.x)
				{
					TowerAnimator.FlipAnimation(true);
					_facingRight = true;
				}
				else
				{
					TowerAnimator.FlipAnimation(false);
					_facingRight = false;
				}
			}
		}

		/// <summary>
		/// Maps Spine animation events to effect spawns. Each numbered skill event, in either the
		/// underscored or the plain spelling, passes its number as the prefab suffix and as count;
		/// plain skill_attack uses no suffix and a count of 1. Unknown events are ignored.
		/// </summary>
		public void OnTowerAnimatorEvent(string eventName)
		{
			switch (eventName)
			{
				case "attack":
					UseTowerAttack();
					break;
				case "skill_attack":
					UseTowerSkill(string.Empty, 1);
					break;
				case "skill_attack_2":
					UseTowerSkill("2", 2);
					break;
				case "skill_attack_3":
					UseTowerSkill("3", 3);
					break;
				case "skill_attack_4":
					UseTowerSkill("4", 4);
					break;
				case "skill_attack_5":
					UseTowerSkill("5", 5);
					break;
				case "skill_attack_6":
					UseTowerSkill("6", 6);
					break;
				case "skill_attack_7":
					UseTowerSkill("7", 7);
					break;
				case "skill_attack2":
					UseTowerSkill("2", 2);
					break;
				case "skill_attack3":
					UseTowerSkill("3", 3);
					break;
				case "skill_attack4":
					UseTowerSkill("4", 4);
					break;
				case "skill_attack5":
					UseTowerSkill("5", 5);
					break;
				case "skill_attack6":
					UseTowerSkill("6", 6);
					break;
				case "skill_attack7":
					UseTowerSkill("7", 7);
					break;
			}
		}

		/// <summary>
		/// Fires only if the tower has a renderer and the stored target is still targetable when
		/// the attack frame arrives. Damage, impact radius and the critical roll are read at launch
		/// time, and the prefab is looked up by a name built from the tower id.
		/// </summary>
		public void UseTowerAttack()
		{
			if (_towerRenderer != null && _attackTarget != null && _attackTarget.CanTarget())
			{
				SoundManager.PlayTowerAttackSound(UserTower);
				TowerAttack towerAttack = EffectManager.SpawnTowerAttack("Tower" + UserTower.TowerId.ToString() + "Attack", FirePoint, _facingRight, _facingBack);
                towerAttack.Seek(
                    _attackTarget,
                    _attackTargetPosition,
                    UserTower,
                    UserService.GetUserTowerAttack(UserTowerSlot, UserTower.Tower.Element),
                    UserTower.CorrectCurrentTowerUpgrade.ImpactRadius,
                    _facingBack ? _towerRenderer.sortingOrder - 1 : _towerRenderer.sortingOrder + 1,
                    UserService.IsCritical(UserTowerSlot)
                    );
			}
		}

		/// <summary>
		/// Spawns the skill effect for one skill event. An AOEStraightAttack hits a fixed row in
		/// front of the slot. Area skills fire at the stored target and position even if the target
		/// has since become untargetable, while single-target skills need a live, targetable
		/// target.
		/// </summary>
		public void UseTowerSkill(string suffix = "", int count = 0)
		{
			if (UserTower.TowerSkill.TowerSkillType == "AOEStraightAttack")
			{
				SoundManager.PlayTowerSkillSound(UserTower);
				TowerSkillEffect towerSkillEffect = EffectManager.SpawnTowerSkill("Tower" + UserTower.TowerId.ToString() + "Skill", FirePoint, _facingRight, _facingBack);

				//straight attack from same slot use same line; a target gone since the skill began
				//leaves its last known position
				if (count == 1)
				{
					_upperLine = (_skillTarget != null ? _skillTarget.GetPosition() : _skillTargetPosition).y > transform.position.y;
				}

				bool upperLine = _upperLine;

				float targetY = 0f;
				float targetX = 0f;

				// Each group of three slots maps to two waypoint rows, and _upperLine picks the
				// upper or the lower one; any other slot number leaves targetY at 0.
				switch (UserTowerSlot.Slot)
				{
					case 1:
					case 2:
					case 3:
						if (upperLine)
						{
							targetY = ViewManager.MapView.WaypointDict["Waypoint_3"].transform.position.y;
						}
						else
						{
							targetY = ViewManager.MapView.WaypointDict["Waypoint_7"].transform.position.y;
						}
						break;
					case 4:
					case 5:
					case 6:
						if (upperLine)
						{
							targetY = ViewManager.MapView.WaypointDict["Waypoint_7"].transform.position.y;
						}
						else
						{
							targetY = ViewManager.MapView.WaypointDict["Waypoint_11"].transform.position.y;
						}
						break;
					case 7:
					case 8:
					case 9:
						if (upperLine)
						{
							targetY = ViewManager.MapView.WaypointDict["Waypoint_10"].transform.position.y;
						}
						else
						{
							targetY = ViewManager.MapView.WaypointDict["Waypoint_15"].transform.position.y;
						}
						break;
				}

				// Spreads Amount strips of width ImpactRadius × 66.5 × 2, centred on the tower,
				// one strip per event count. Example: an ImpactRadius of 1 and an Amount of 3 give
				// a width of 133 and a total of 399, so counts 1, 2 and 3 land at x − 133, x and x
				// + 133.
				float width = UserTower.TowerSkill.ImpactRadius * 66.5f * 2;
				float totalWidth = UserTower.TowerSkill.Amount * width;
				targetX = transform.position.x - totalWidth * .5f + ((count - 1) * width) + width * .5f;

				Debug.Log("target x:" + targetX + " target y:" + targetY);

				towerSkillEffect.Seek(null, new Vector3(targetX, targetY, transform.position.z), UserTower, _facingBack ? _towerRenderer.sortingOrder - 1 : _towerRenderer.sortingOrder + 1);
			}
			else if (UserTower.TowerSkill.AOEType == "SurroundCircle" ||
				UserTower.TowerSkill.AOEType == "ForwardLine" ||
				UserTower.TowerSkill.AOEType == "ForwardSquare" ||
				UserTower.TowerSkill.ImpactRadius > 0)
			{
				SoundManager.PlayTowerSkillSound(UserTower);
				TowerSkillEffect towerSkillEffect = EffectManager.SpawnTowerSkill("Tower" + UserTower.TowerId.ToString() + "Skill" + suffix, FirePoint, _facingRight, _facingBack);
				towerSkillEffect.Seek(_skillTarget, _skillTargetPosition, UserTower, _facingBack ? _towerRenderer.sortingOrder - 1 : _towerRenderer.sortingOrder + 1);
			}
			else if (_towerRenderer != null && _skillTarget != null && _skillTarget.CanTarget())
			{
				SoundManager.PlayTowerSkillSound(UserTower);
				TowerSkillEffect towerSkillEffect = EffectManager.SpawnTowerSkill("Tower" + UserTower.TowerId.ToString() + "Skill" + suffix, FirePoint, _facingRight, _facingBack);
				towerSkillEffect.Seek(_skillTarget, _skillTargetPosition, UserTower, _facingBack ? _towerRenderer.sortingOrder - 1 : _towerRenderer.sortingOrder + 1);
			}
		}

		/// <summary>
		/// Forgets both targets; the coroutine or Update picks new ones at the next check.
		/// </summary>
		public void ClearTarget()
		{
			_attackTarget = null;
			_skillTarget = null;
		}

		/// <summary>
		/// Loops SkillAttack for the buff skill's full Duration; Update ends it through
		/// StopTowerBuff when _skillDuration runs out.
		/// </summary>
		public void StartTowerBuff()
		{
			TowerAnimator.StopAnimation();
			TowerAnimator.PlayAnimation("SkillAttack", true);
			_skillDuration = UserTower.TowerSkill.Duration;
		}

		/// <summary>
		/// Returns to idle only if the buff animation is still current, so an animation set just
		/// before, such as Stunned or FrozenStart, stays; the duration is cleared either way.
		/// </summary>
		public void StopTowerBuff()
		{
			if (TowerAnimator.CurrentAnimation == "SkillAttack")
			{
				TowerAnimator.StopAnimation();
				TowerAnimator.PlayAnimation("Idle", true);
			}

			_skillDuration = 0;
		}

		/// <summary>
		/// Applies an enemy skill to this tower, and empty slots ignore it. A positive Duration
		/// means a timed debuff; otherwise the skill is an instant effect.
		/// </summary>
		public void TakeEnemySkill(EnemySkill enemySkill)
		{
            if (UserTower == null)
            {
                return;
            }

            if (enemySkill.Duration > 0) //debuff
            {
                switch (enemySkill.EnemySkillType)
                {
                    //TYPE: Freeze
                    case "FreezeTower":
					case "AOEFreezeTower":
					case "FreezesVerticalTower":
						TowerAnimator.PlayAnimation("FrozenStart");
						TowerAnimator.AppendAnimation("FrozenLoop", true);

						// Runs after the frozen animation is set, so once FrozenStart is current
						// it only clears the buff duration and leaves the frozen animation
						// playing.
						StopTowerBuff();
						AddToDebuffList("Freeze", enemySkill.Duration, 0);
						SoundManager.Play("sfx_freeze");
						break;
					//TYPE: Stunned
					case "StunTower":
					case "AOEStunTower":
					case "AttackAndStunAdjacentTower":
					case "StunsHorizontalTower":
						TowerAnimator.PlayAnimation("Stunned", true);
						StopTowerBuff();
						AddToDebuffList("Stun", enemySkill.Duration, 0);
						break;
					//TYPE: Slow
					case "SlowTower":
					case "SlowAllTower":
						// Amount becomes the slow fraction; overlapping slows don't stack, and
						// only the strongest one applies.
						AddToDebuffList("Speed", enemySkill.Duration, enemySkill.Amount);
						break;
				}
			}
			else //instant effect
            {
                switch (enemySkill.EnemySkillType)
                {
                    //TYPE: Remove
                    case "RemoveTower":
                        // Marks the tower as unselectable before removal, then removes it through
                        // the same path as the remove button.
                        UserTower.CanSelect = false;
                        TowerAnimator.StopAnimation();
                        OnRemoveButtonClick();
                        if (_removeTowerCB != null)
                        {
                            // The callback is cleared before it runs, so it fires at most once,
                            // and a callback set from inside it is kept.
                            System.Action cb = _removeTowerCB;
                            _removeTowerCB = null;
                            cb();
                        }
                        break;

                }
            }
		}

        /// <summary>
        /// Registers the callback run when an enemy skill removes this tower; passing null clears
        /// it.
        /// </summary>
        public void SetRemoveTowerCB(System.Action cb = null)
        {
            _removeTowerCB = cb;
        }
    }
}
