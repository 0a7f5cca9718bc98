using MTD.Business;
using MTD.Services;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MTD.Views
{
	/// <summary>
	/// A fighting enemy of the wave: walks the route, breaks the obstacles in its way, casts its
	/// skill, takes the towers' and the player's hits and pays on death. At Exit it steals the
	/// chest and the wave is lost, unless it only passes through (those leave the map at the end).
	/// </summary>
	public class EnemyView : BaseEnemyView
	{
		#region Properties and data members
		// How near an obstacle an enemy stops to attack it, in world units (3/4 of a range unit).
		private const float ObstacleAttackDistance = 50f;

		private long _health;
		private long _maxHealth;
		private bool _dying;
		private float _burnDamage;
		private ObstacleView _targetObstacle;
		private Collider _collider;
		// Buffs (Defence, Speed, Attack, Protect) and debuffs (Freeze, Stun, Slow, DefenceBreak,
		// Burn) with the seconds they have left.
		private readonly List<Debuff> _buffList = new List<Debuff>();
		#endregion /Properties and data members

		#region Init methods
		public override void Init(EnemyWave enemyWave, Transform initialWaypoint, Transform targetWaypoint = null, bool goDown = false)
		{
			_maxHealth = enemyWave.Health;
			_health = _maxHealth;
			_dying = false;
			_burnDamage = 0f;
			_targetObstacle = null;
			_buffList.Clear();
			_collider = GetComponent<Collider>();
			_collider.enabled = true;

			base.Init(enemyWave, initialWaypoint, targetWaypoint, goDown);
		}
		#endregion /Init methods

		#region Public methods
		public bool CanTarget()
		{
			return !_dying && _health > 0;
		}

		public Vector3 GetPosition()
		{
			return transform.position;
		}

		public bool IsDead()
		{
			return _dying;
		}

		/// <summary>
		/// A critical hit doubles the attack; defence then takes its share unless ignored. Nothing
		/// hurts a dying enemy or one under a Protect buff.
		/// </summary>
		public void TakeDamage(long attack, bool critical, bool ignoreDefence, bool fromRight, string element)
		{
			if (_dying || HasBuff("Protect"))
			{
				return;
			}

			long damage = critical ? attack * 2 : attack;
			if (!ignoreDefence)
			{
				damage = (long)(damage * (1f - GetDefence()));
			}
			_health -= damage;

			// Element maps rank the damage dealt over the map.
			if (UserService.CurrentMapType == MapType.Element)
			{
				UserService.UserData.TotalDamage += damage;
			}

			if (_health <= 0)
			{
				OnHealthDepleted();
			}
		}

		/// <summary>
		/// The skill's attack is the tower's attack times AttackMultiplier; the skill type adds its
		/// timed effect or, for HealthPercentage, a share of the health left.
		/// </summary>
		public void TakeTowerSkill(UserTower userTower, bool fromRight)
		{
			var towerSkill = userTower.TowerSkill;
			long attack = (long)(userTower.CorrectCurrentTowerUpgrade.Attack * towerSkill.AttackMultiplier);

			switch (towerSkill.TowerSkillType)
			{
				case TowerSkillType.Stun:
				case TowerSkillType.AOEStun:
					AddBuff("Stun", towerSkill.Duration, 0);
					break;
				case TowerSkillType.Freeze:
				case TowerSkillType.AOEFreeze:
					AddBuff("Freeze", towerSkill.Duration, 0);
					break;
				case TowerSkillType.Slow:
				case TowerSkillType.AOESlow:
					AddBuff("Slow", towerSkill.Duration, towerSkill.Amount);
					break;
				case TowerSkillType.DefenceBreak:
				case TowerSkillType.AOEDefenceBreak:
					AddBuff("DefenceBreak", towerSkill.Duration, towerSkill.Amount);
					break;
				case TowerSkillType.HealthPercentage:
				case TowerSkillType.AOEHealthPercentage:
					attack += (long)(_health * towerSkill.Amount);
					break;
				case TowerSkillType.Burn:
				case TowerSkillType.AOEBurn:
					// Burns for Amount times the attack each second.
					AddBuff("Burn", towerSkill.Duration, attack * towerSkill.Amount);
					break;
			}

			TakeDamage(attack, false, false, fromRight, towerSkill.Element);
		}

		/// <summary>
		/// Damage by skill level from the final attack damage tables; freezing skills also hold the
		/// enemy for the upgrade's Duration.
		/// </summary>
		public void TakePlayerSkill(UserPlayerSkill userPlayerSkill)
		{
			switch (userPlayerSkill.PlayerSkillId)
			{
				case PlayerSkillId.AOEDamage:
				case PlayerSkillId.MasterAOEDamage:
					TakeDamage(GetSkillDamage(UserService.FinalAttackDamageDictionary, userPlayerSkill.Level), false, false, false, null);
					break;
				case PlayerSkillId.AOEFreeze:
				case PlayerSkillId.MasterAOEFreeze:
					AddBuff("Freeze", userPlayerSkill.CurrentPlayerSkillUpgrade.Duration, 0);
					TakeDamage(GetSkillDamage(UserService.IceFinalAttackDamageDictionary, userPlayerSkill.Level), false, false, false, null);
					break;
				case PlayerSkillId.AOEIgnoreDefence:
				case PlayerSkillId.MasterAOEIgnoreDefence:
					TakeDamage(GetSkillDamage(UserService.FinalAttackDamageDictionary, userPlayerSkill.Level), false, true, false, null);
					break;
			}
		}

		/// <summary>
		/// Heals Amount of the full health, never above it.
		/// </summary>
		public void TakeHealing(EnemySkill enemySkill)
		{
			if (!_dying)
			{
				_health = System.Math.Min(_maxHealth, _health + (long)(_maxHealth * enemySkill.Amount));
			}
		}

		/// <summary>
		/// Buff skills cast on all enemies: DefenceBuff, SpeedBuff, DefenceSpeedBuff, Charge (a
		/// speed burst), ChargeAndAttackBuff and ProtectBuff (no damage while it lasts).
		/// </summary>
		public void AddToEnemySkillBuffList(string enemySkillType, float amount, int duration)
		{
			switch (enemySkillType)
			{
				case "DefenceBuff":
					AddBuff("Defence", duration, amount);
					break;
				case "SpeedBuff":
				case "Charge":
					AddBuff("Speed", duration, amount);
					break;
				case "DefenceSpeedBuff":
					AddBuff("Defence", duration, amount);
					AddBuff("Speed", duration, amount);
					break;
				case "ChargeAndAttackBuff":
					AddBuff("Speed", duration, amount);
					AddBuff("Attack", duration, amount);
					break;
				case "ProtectBuff":
					AddBuff("Protect", duration, amount);
					break;
			}
		}

		/// <summary>
		/// The hit effect follows the enemy; the ground effect stays where the hit landed.
		/// </summary>
		public void AttachImpactEffect(GameObject impactEffect, Transform target, GameObject impactEffectGround)
		{
			if (impactEffect != null)
			{
				EffectManager.SpawnEffect(impactEffect, target, Vector3.zero);
			}
			if (impactEffectGround != null)
			{
				EffectManager.SpawnEffect(impactEffectGround, target.position);
			}
		}

		/// <summary>
		/// Killed: pays its rewards, plays Die and leaves the wave when the clip ends.
		/// </summary>
		public void Die()
		{
			if (_dying)
			{
				return;
			}

			_dying = true;
			_collider.enabled = false;
			Pay();

			EnemyAnimator.SkeletonAnimation.timeScale = 1f;
			EnemyAnimator.PlayAnimation(GetAnimationName("Die"));
			StartCoroutine(DespawnAfter(GetAnimationDuration("Die")));
		}

		/// <summary>
		/// An attack on the obstacle in the way, on the attack clip's "attack" event.
		/// </summary>
		public void UseEnemyAttack()
		{
			if (_targetObstacle != null && !_targetObstacle.IsDead())
			{
				var enemyAttack = EffectManager.SpawnEnemyAttack("Enemy" + EnemyWave.EnemyId + "Attack", FirePoint, _facingRight);
				enemyAttack.Seek(_targetObstacle, (int)GetAttack());
			}
		}

		/// <summary>
		/// A SmallExplode enemy blows itself up on the obstacle in its way; it pays nothing.
		/// </summary>
		public void Explode()
		{
			if (_targetObstacle != null && !_targetObstacle.IsDead())
			{
				_targetObstacle.TakeDamage((int)GetAttack());
			}
			Leave();
		}

		/// <summary>
		/// Summoners call one enemy of their wave, picked by SummonWeight, at their own place and
		/// heading for their own next waypoint; other skills work as in the base.
		/// </summary>
		public override void UseEnemySkill()
		{
			if (ActiveEnemySkill.EnemySkillType == "Summon" || ActiveEnemySkill.EnemySkillType == "SummonForward")
			{
				var summonEnemyWave = SummonEnemyWaveList.PickByWeight(x => x.SummonWeight);
				if (summonEnemyWave != null)
				{
					ViewManager.MapView.SummonEnemy(summonEnemyWave, transform.position, _currentWaypoint, _targetWaypoint, _goDown);
				}
				return;
			}

			base.UseEnemySkill();
		}

		public override void OnEnemyAnimatorEvent(string eventName)
		{
			switch (eventName)
			{
				case "attack":
					UseEnemyAttack();
					break;
				case "explode":
					Explode();
					break;
				case "skill_attack":
					UseEnemySkill();
					break;
			}
		}

		/// <summary>
		/// An enemy that passes through leaves the map here: gone from the wave, unpaid.
		/// </summary>
		public override void EndPath()
		{
			base.EndPath();
			Leave();
		}
		#endregion /Public methods

		#region Protected methods
		protected virtual void OnHealthDepleted()
		{
			Die();
		}

		/// <summary>
		/// Reaching Exit steals the chest unless the enemy only passes through. A step down from
		/// Waypoint_i crosses obstacle slot i; an attacking enemy stops at a standing obstacle
		/// there.
		/// </summary>
		protected override void GetNextWaypoint()
		{
			if (_currentWaypoint.name == "Exit" && !PassesThrough())
			{
				_targetWaypoint = null;
				EnemyAnimator.PlayAnimation(GetAnimationName("Idle"), true);
				ViewManager.MapView.LoseGame();
				return;
			}

			base.GetNextWaypoint();

			_targetObstacle = null;
			int slot;
			if (_targetWaypoint != null && EnemyWave.Attack > 0 && _currentWaypoint.name.StartsWith("Waypoint_")
				&& int.TryParse(_currentWaypoint.name.Substring("Waypoint_".Length), out slot) && _targetWaypoint.name == "Waypoint_" + (slot + 4))
			{
				_targetObstacle = ViewManager.MapView.ObstacleViewList.FirstOrDefault(x => x.UserObstacle.Slot == slot && !x.IsDead());
			}
		}

		/// <summary>
		/// Starts the skill clip when the cooldown of walking is over; a skill aimed at a
		/// tower also waits for a target. True on the frame the cast starts.
		/// </summary>
		protected virtual bool UpdateActiveEnemySkill()
		{
			if (ActiveEnemySkill == null || ActiveEnemySkill.Speed <= 0)
			{
				return false;
			}
			// The cooldown runs while the enemy walks, so a cast clip does not eat it up.
			if (EnemyAnimator.CurrentAnimation != GetAnimationName("Walk"))
			{
				return false;
			}
			if (_enemySkillCooldown > 0)
			{
				_enemySkillCooldown -= Time.deltaTime;
				return false;
			}
			if (UserService.IsTargetEnemySkill(ActiveEnemySkill.EnemySkillType) && _targetTowerView == null)
			{
				return false;
			}

			EnemyAnimator.PlayAnimation(GetAnimationName("SkillAttack"));
			EnemyAnimator.AppendAnimation(GetAnimationName("Walk"), true);
			_enemySkillCooldown = 1f / ActiveEnemySkill.Speed;
			return true;
		}
		#endregion /Protected methods

		#region Private methods
		/// <summary>
		/// Defence is a share of damage taken off: the wave's defence plus buffs minus breaks,
		/// between 0 and the DefenceUpperBound config.
		/// </summary>
		private float GetDefence()
		{
			float defence = EnemyWave.Defence + GetBuffAmount("Defence") - GetBuffAmount("DefenceBreak");
			return System.Math.Clamp(defence, 0f, UserService.GetGeneralConfig(GeneralConfigKey.DefenceUpperBound));
		}

		private long GetAttack()
		{
			return (long)(EnemyWave.Attack * (1f + GetBuffAmount("Attack")));
		}

		private static long GetSkillDamage(Dictionary<int, long> damageDictionary, int level)
		{
			long damage;
			return damageDictionary.TryGetValue(level, out damage) ? damage : 0;
		}

		private void AddBuff(string buffType, float duration, float amount)
		{
			_buffList.Add(new Debuff() { DebuffType = buffType, Duration = duration, Amount = amount });
		}

		private bool HasBuff(string buffType)
		{
			return _buffList.Any(x => x.DebuffType == buffType);
		}

		/// <summary>
		/// Buffs of one type do not add up; the strongest counts.
		/// </summary>
		private float GetBuffAmount(string buffType)
		{
			var list = _buffList.Where(x => x.DebuffType == buffType);
			return list.Any() ? list.Max(x => x.Amount) : 0f;
		}

		/// <summary>
		/// Counts the buffs down, burns, and holds the enemy still while frozen or stunned. False
		/// while held.
		/// </summary>
		private bool UpdateBuffs()
		{
			foreach (var buff in _buffList)
			{
				buff.Duration -= Time.deltaTime;
			}
			_burnDamage += GetBuffAmount("Burn") * Time.deltaTime;
			_buffList.RemoveAll(x => x.Duration <= 0);

			if (_burnDamage >= 1f)
			{
				long burn = (long)_burnDamage;
				_burnDamage -= burn;
				TakeDamage(burn, false, true, false, null);
			}

			bool held = HasBuff("Freeze") || HasBuff("Stun");
			EnemyAnimator.SkeletonAnimation.timeScale = held ? 0f : 1f;
			return !held && !_dying;
		}

		/// <summary>
		/// The types that follow the fixed zigzag route of MapView and leave by NpcEntrance.
		/// </summary>
		private bool PassesThrough()
		{
			string enemyType = EnemyWave.EnemyType;
			return enemyType == "Special" || enemyType == "Ultra" || enemyType == "MiddleLong" || enemyType == "ElementBoss"
				|| (enemyType == "Hero" && EnemyWave.Attack == 0);
		}

		/// <summary>
		/// Coin always; orbs and gems of heroes and special enemies only while the wave still owes
		/// them (a retry does not pay them twice); then power stones, evolution gems, the kill count
		/// and, for the event's ultra enemy, its stones.
		/// </summary>
		private void Pay()
		{
			string enemyType = EnemyWave.EnemyType;

			UserService.EnemyEarnCoin(EnemyWave);

			if (enemyType != "Hero" || ViewManager.MapView.CanEarnHeroEnemy())
			{
				int orb = UserService.GetEnemyEarnOrb(EnemyWave);
				if (orb > 0)
				{
					UserService.EarnOrb(orb);
					if (enemyType == "Hero")
					{
						UserService.UpdateHeroEnemyCollectCount(EnemyWave);
					}
				}
			}

			if (enemyType != "Special" || ViewManager.MapView.CanEarnSpecialEnemy())
			{
				int gem = UserService.GetEnemyEarnGem(EnemyWave);
				if (gem > 0)
				{
					UserService.EarnGem(gem);
					if (enemyType == "Special")
					{
						UserService.UpdateSpecialEnemyCollectCount(EnemyWave);
					}
				}
			}

			int powerStone = UserService.GetEnemyEarnPowerStone(EnemyWave);
			if (powerStone > 0)
			{
				UserService.EarnPowerStone(powerStone);
			}

			int evoGem = UserService.GetEnemyEarnEvoGem(EnemyWave);
			if (evoGem > 0)
			{
				UserService.EarnCurrency(CurrencyType.EvoGem, evoGem);
			}

			UserService.UpdateEnemyKillCount(1);

			if (enemyType == "Ultra")
			{
				CatchUltraEnemy();
			}
		}

		/// <summary>
		/// Counts the catch and shows the event stones it drops (EarnPanelView credits them).
		/// </summary>
		private void CatchUltraEnemy()
		{
			var userEvent = UserService.GetUserEvent(ServerEventService.EventId);
			if (userEvent == null)
			{
				return;
			}

			UserService.UpdateUltraStoneAndCaught(userEvent, 0, 1);

			var rate = UserService.GetUltraEnemyRate(userEvent.Event.EnemyRateType, UserService.UserData.CurrentMapId);
			if (rate != null && rate.StoneDropMax > 0)
			{
				ViewManager.EarnPanelView.Show(true);
				ViewManager.EarnPanelView.Init(userEvent.EventId, Random.Range(rate.StoneDropMin, rate.StoneDropMax + 1), true);
			}
		}

		private void Leave()
		{
			_dying = true;
			_collider.enabled = false;
			ViewManager.MapView.DespawnEnemy(this);
		}

		private IEnumerator DespawnAfter(float delay)
		{
			yield return new WaitForSeconds(delay);
			ViewManager.MapView.DespawnEnemy(this);
		}
		#endregion /Private methods

		#region Monobehaviour methods
		/// <summary>
		/// Moves only while the walk clip plays, so skill and attack clips hold the enemy in place.
		/// </summary>
		public override void Update()
		{
			if (UserService.UserData.ActionType != GameActionType.WaveActive || _dying || !UpdateBuffs())
			{
				return;
			}
			if (UpdateActiveEnemySkill() || _targetWaypoint == null)
			{
				return;
			}

			if (_targetObstacle != null && !_targetObstacle.IsDead())
			{
				if (Vector3.Distance(transform.position, _targetObstacle.transform.position) <= ObstacleAttackDistance)
				{
					if (EnemyAnimator.CurrentAnimation == GetAnimationName("Walk"))
					{
						EnemyAnimator.PlayAnimation(GetAnimationName(EnemyWave.EnemyType == "SmallExplode" ? "Explode" : "Attack"), true);
					}
					return;
				}
			}
			else if (EnemyAnimator.CurrentAnimation == GetAnimationName("Attack"))
			{
				EnemyAnimator.PlayAnimation(GetAnimationName("Walk"), true);
			}

			if (EnemyAnimator.CurrentAnimation == GetAnimationName("Walk"))
			{
				WalkToTargetWaypoint(_movementSpeed * System.Math.Max(0f, 1f + GetBuffAmount("Speed") - GetBuffAmount("Slow")));
			}
		}
		#endregion /Monobehaviour methods
	}
}
