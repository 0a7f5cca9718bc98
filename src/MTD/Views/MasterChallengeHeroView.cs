/*
 * Enemy view for a hero that, once per Init, fires a randomly targeted area skill after a
 * five-second cooldown. UpdateActiveEnemySkill counts the cooldown down and, when the hero is
 * idling or walking, plays the SkillAttack animation. The animator's "skill_attack" event then
 * calls UseEnemySkill, which picks a random lane or row and sends one skill effect to each live
 * obstacle or occupied tower in it. The _skillUsed flag links these steps and is reset only in
 * Init.
 */
using MTD.Business;
using System.Collections.Generic;
using UnityEngine;

namespace MTD.Views
{
	public class MasterChallengeHeroView : EnemyView
	{
		#region Properties and data members
		/// <summary>
		/// Set once the skill animation has started, which keeps the skill to a single use until
		/// the next Init.
		/// </summary>
		private bool _skillUsed;
		#endregion /Properties and data members

		#region Init methods
		public override void Init(EnemyWave enemyWave, Transform initialWaypoint, Transform targetWaypoint = null, bool goDown = false)
		{
			base.Init(enemyWave, initialWaypoint, targetWaypoint, goDown);

			_skillUsed = false;
			// Five seconds of game time must pass before the skill can start;
			// UpdateActiveEnemySkill counts this down.
			_enemySkillCooldown = 5.0f;
		}
		#endregion /Init methods

		#region Virtual Methods
		/// <summary>
		/// Routes animator events by name; names not listed here are ignored.
		/// </summary>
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
		#endregion /Virtual Methods

		#region Private methods
		public override void UseEnemySkill()
		{
			switch (Enemy.EnemySkill.EnemySkillType)
			{
				case EnemyAnimationType.DestroysVerticalRock:
					// Random.Range with ints excludes the upper bound, so selectedLane is 0 to 3,
					// and each value maps to a fixed set of indices into MapView.ObstacleViewList.
					int selectedLane = Random.Range(0, 4);
					List<int> obstacleViewIndexList = new List<int>();
					switch (selectedLane)
					{
						case 0:
							obstacleViewIndexList.Add(3);
							break;
						case 1:
							obstacleViewIndexList.Add(0);
							obstacleViewIndexList.Add(4);
							obstacleViewIndexList.Add(6);
							break;
						case 2:
							obstacleViewIndexList.Add(1);
							obstacleViewIndexList.Add(5);
							obstacleViewIndexList.Add(7);
							break;
						case 3:
							obstacleViewIndexList.Add(2);
							obstacleViewIndexList.Add(8);
							break;
					}
					// Obstacles already destroyed are skipped, so a lane with no live obstacles
					// spawns no effect.
					for (int i = 0; i < obstacleViewIndexList.Count; i++)
					{
						if (!ViewManager.MapView.ObstacleViewList[obstacleViewIndexList[i]].IsDead())
						{
							var effect = EffectManager.SpawnEnemySkill(Enemy.EnemySkill.GetSkillPrefabName(), FirePoint, _facingRight);
							effect.Seek(ViewManager.MapView.ObstacleViewList[obstacleViewIndexList[i]].transform, Enemy.EnemySkill);
						}
					}
					break;
				case EnemyAnimationType.FreezesVerticalTower:
					// lane is 0 to 2, and towers whose list index modulo 3 equals it are hit: lane
					// 1 selects indices 1, 4, 7 and so on. Slots with no UserTower are skipped.
					int lane = Random.Range(0, 3);
					for (int i = 0; i < ViewManager.TowerListView.TowerViewList.Count; i++)
					{
						if (i % 3 == lane && ViewManager.TowerListView.TowerViewList[i].UserTower != null)
						{
							var effect = EffectManager.SpawnEnemySkill(Enemy.EnemySkill.GetSkillPrefabName(), FirePoint, _facingRight);
							effect.Seek(ViewManager.TowerListView.TowerViewList[i].transform, Enemy.EnemySkill);
						}
					}
					break;
				case EnemyAnimationType.StunsHorizontalTower:
					// row is 0 to 2, and integer division groups indices in threes, so row 1
					// selects indices 3, 4 and 5. Empty slots are again skipped.
					int row = Random.Range(0, 3);
					for (int i = 0; i < ViewManager.TowerListView.TowerViewList.Count; i++)
					{
						if (i / 3 == row && ViewManager.TowerListView.TowerViewList[i].UserTower != null)
						{
							var effect = EffectManager.SpawnEnemySkill(Enemy.EnemySkill.GetSkillPrefabName(), FirePoint, _facingRight);
							effect.Seek(ViewManager.TowerListView.TowerViewList[i].transform, Enemy.EnemySkill);
						}
					}
					break;
			}
		}
		#endregion /Private methods

		#region Protected methods
		/// <summary>
		/// Returns true only on the frame the skill animation is started; after that it returns
		/// false until Init resets _skillUsed.
		/// </summary>
		protected override bool UpdateActiveEnemySkill()
		{
			if (_skillUsed)
			{
				return false;
			}

			// The cooldown is decremented by frame time, so it follows Time.timeScale and stands
			// still while the game is paused.
			if (_enemySkillCooldown > 0.0f)
			{
				_enemySkillCooldown -= Time.deltaTime;
			}

			if (_enemySkillCooldown <= 0)
			{
				// If the cooldown expires mid-attack, the skill waits for the next Idle or Walk
				// frame.
				if (EnemyAnimator.CurrentAnimation == GetAnimationName("Idle") || EnemyAnimator.CurrentAnimation == GetAnimationName("Walk"))
				{
					// SkillAttack replaces the current animation, then Walk is queued to loop so
					// the hero walks on after the skill.
					EnemyAnimator.StopAnimation();
					EnemyAnimator.PlayAnimation(GetAnimationName("SkillAttack"));
					EnemyAnimator.AppendAnimation(GetAnimationName("Walk"), true);
					_skillUsed = true;
					return true;
				}
			}
			return false;
		}
		#endregion /Protected methods
	}
}
