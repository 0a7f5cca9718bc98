/*
 * An enemy that walks its waypoints at half speed until it reaches the hero spot, then stands idle
 * and uses its active skill on a timer. Update does nothing outside the WaveActive state. While a
 * target waypoint exists it moves; once GetNextWaypoint clears the target at HeroSpot, it calls
 * UpdateActiveEnemySkill instead. The skill animation's "skill_attack" event either summons a
 * weighted-random enemy wave or falls back to UseEnemySkill. PlaySkillAttackAnimation and
 * UpdateActiveEnemySkill are virtual, letting subclasses change the animation and the firing
 * conditions.
 */
using DG.Tweening;
using MTD.Business;
using System.Linq;
using UnityEngine;

namespace MTD.Views
{
	public class StandbyEnemyView : BaseEnemyView
	{
		#region Private methods
		protected override void GetNextWaypoint()
		{
			// Arriving at HeroSpot ends the path: the target is cleared so Update switches to
			// skill timing, and the enemy loops Idle.
			if (_currentWaypoint.name == MapTargetType.HeroSpot)
			{
				_targetWaypoint = null;
				EndPath();
				EnemyAnimator.PlayAnimation("Idle", true);
				UpdateEnemySortingOrder();
				return;
			}

			// MapView chooses the next waypoint and may update _goDown through the ref argument.
			_targetWaypoint = ViewManager.MapView.GetNextWaypoint(EnemyWave, _currentWaypoint, ref _goDown);
		}

		protected virtual void PlaySkillAttackAnimation()
		{
			EnemyAnimator.PlayAnimation("SkillAttack");
			EnemyAnimator.AppendAnimation("Idle", true);
		}

		protected virtual bool UpdateActiveEnemySkill()
		{
			// A skill without a positive StandbySpeed never fires while standing by.
			if(ActiveEnemySkill != null && ActiveEnemySkill.StandbySpeed > 0.0f)
			{
				if (_enemySkillCooldown > 0.0f)
				{
					_enemySkillCooldown -= Time.deltaTime;
				}
				if (_enemySkillCooldown <= 0.0f)
				{
					// Skills that UserService marks as targeted wait for a tower target. Meanwhile
					// the cooldown stays at zero or below, so the skill fires on the first frame a
					// target is set.
					if (!UserService.IsTargetEnemySkill(ActiveEnemySkill.EnemySkillType) || _targetTowerView != null)
					{
						PlaySkillAttackAnimation();
						// The cooldown is the inverse of the rate: StandbySpeed 0.25 gives 4
						// seconds between casts.
						_enemySkillCooldown = 1.0f / ActiveEnemySkill.StandbySpeed;
						return true;
					}
				}
			}

			return false;
		}
		#endregion /Private methods

		#region Monobehaviour methods
		public override void Update()
		{
			if (UserService.UserData.ActionType != GameActionType.WaveActive)
			{
				return;
			}

			if (_targetWaypoint == null)
			{
				UpdateActiveEnemySkill();
				return;
			}

			var targetDirection = _targetWaypoint.position - transform.position;
			var movement = _movementSpeed * Time.deltaTime / 2.0f; // standby speed is 50 percent of normal speed

			transform.Translate(targetDirection.normalized * movement);

			if (Vector3.Distance(transform.position, _targetWaypoint.position) <= movement)
			{
				GoToTargetWayPoint(_targetWaypoint);
				GetNextWaypoint();
			}
		}

		public override void OnEnemyAnimatorEvent(string eventName)
		{
			switch (eventName)
			{
				case "skill_attack":
					switch (ActiveEnemySkill.EnemySkillType)
					{
						case EnemyAnimationType.Summon:
						case EnemyAnimationType.SummonForward:
							// When MapView refuses another summon, the event is dropped and
							// nothing spawns.
							if(!ViewManager.MapView.CanSummonEnemy())
							{
								return;
							}

							// Weighted pick: with weights 1 and 3 and Random.value 0.5, currentWeight is
							// 2, skips the first (2 > 1), leaving 1, and picks the second.
							var totalWeight = SummonEnemyWaveList.Sum(x => x.SummonWeight);
							var currentWeight = Random.value * totalWeight;

							EnemyWave summonEnemyWave = null;
							foreach (var enemyWave in SummonEnemyWaveList)
							{
								if (currentWeight <= enemyWave.SummonWeight)
								{
									summonEnemyWave = enemyWave;
									break;
								}
								else
								{
									currentWeight -= enemyWave.SummonWeight;
								}
							}
							// summonEnemyWave stays null when SummonEnemyWaveList is empty, which
							// logs a warning.
							if (summonEnemyWave != null)
							{
								if (ActiveEnemySkill.EnemySkillType == EnemyAnimationType.Summon)
								{
									// Summon spawns at HeroSpot and heads for Waypoint_3.
									ViewManager.MapView.SummonEnemy(summonEnemyWave, ViewManager.MapView.WaypointDict[MapTargetType.HeroSpot].position,
										ViewManager.MapView.WaypointDict[MapTargetType.HeroSpot], ViewManager.MapView.WaypointDict[MapTargetType.Waypoint_3]);
								}
								else if (ActiveEnemySkill.EnemySkillType == EnemyAnimationType.SummonForward)
								{
									// SummonForward picks Waypoint_3 or Waypoint_2 with even odds
									// and sends the summon on toward Waypoint_1.
									var summonSpot = (Random.value > 0.5f) ? ViewManager.MapView.WaypointDict[MapTargetType.Waypoint_3] : ViewManager.MapView.WaypointDict[MapTargetType.Waypoint_2];
									ViewManager.MapView.SummonEnemy(summonEnemyWave, summonSpot.position,
										summonSpot, ViewManager.MapView.WaypointDict[MapTargetType.Waypoint_1]);
								}
							}
							else
							{
								Debug.LogWarning("no summon type enemy assigned to Map " + EnemyWave.MapId + ", wave " + EnemyWave.Wave + ", summoner id " + EnemyWave.EnemyId);
							}
							break;
						default:
							// Every other skill type goes through the inherited UseEnemySkill.
							UseEnemySkill();
							break;
					}
					break;
			}
		}
		#endregion /Monobehaviour methods
	}
}
