/*
 * An enemy view whose cast animation fires a "cast_spell" event, which makes it pick one ready
 * hidden skill at random and launch its effect. A skill is ready when its cooldown counter is
 * zero. Destroying a rock aims at a random obstacle that is still alive. The other skills aim at a
 * random slot that holds a user tower. Cooldowns are kept per skill type across calls: every call
 * lowers each counter that is not zero, and the chosen skill's counter is reset to its Weight.
 */
using UnityEngine;
using MTD.Business;
using Melsatra;
using System.Collections.Generic;
using System;

namespace MTD.Views
{
	public class StaticStandbyMasterChallengeEnemyView : StandbyEnemyView
	{
		/// <summary>
		/// Calls left before each skill type can be chosen again. It is created lazily through
		/// SkillCoolDownTurnDictionary.
		/// </summary>
		private Dictionary<string, int> _skillCoolDownTurnDictionary;
		#region view property

		private string FireSkillPrefabName 
		{
			get
			{
				return string.Format("Enemy{0}FireSkill", Enemy.EnemyId);
			}
		}

		private string IceSkillPrefabName 
		{
			get
			{
				return string.Format("Enemy{0}IceSkill", Enemy.EnemyId);
			}
		}

		private string LightingSkillPrefabName 
		{
			get
			{
				return string.Format("Enemy{0}LightingSkill", Enemy.EnemyId);
			}
		}

		#endregion

		#region override method

		/// <summary>
		/// The cast plays once and then loops Idle. Its "cast_spell" event is what calls
		/// UseEnemySkill.
		/// </summary>
		protected override void PlaySkillAttackAnimation()
		{
			EnemyAnimator.PlayAnimation("CastSpell", false);
			EnemyAnimator.AppendAnimation("Idle", true);
		}

		public override void OnEnemyAnimatorEvent(string eventName)
		{
			switch (eventName)
			{
				case "cast_spell":
					UseEnemySkill();
					break;
			}
		}


		#endregion
		private Dictionary<string, int> SkillCoolDownTurnDictionary
		{
			get
			{
				if(_skillCoolDownTurnDictionary == null)
				{
					_skillCoolDownTurnDictionary = new Dictionary<string, int>();
				}
				return _skillCoolDownTurnDictionary;
			}
		}
		/// <summary>
		/// With Weight 2, the call that picks a skill sets its counter to 2. The next two calls
		/// lower it to 1 and then 0, and the skill is ready again on the fourth call.
		/// </summary>
		public override void UseEnemySkill()
		{
			var obstacleViewList = new List<ObstacleView>();
			foreach(ObstacleView obstacleView in ViewManager.MapView.ObstacleViewList)
			{
				if(!obstacleView.IsDead())
				{
					obstacleViewList.Add(obstacleView);
				}
			}


			var hiddenSkillPool = new List<EnemySkill>();
			var hiddenSkill = Enemy.GetHiddenSkill();

			// If two hidden skills share a type, their shared counter is checked or lowered once
			// for each entry.
			foreach(var skill in hiddenSkill)
			{
				if(!SkillCoolDownTurnDictionary.ContainsKey(skill.EnemySkillType))
				{
					SkillCoolDownTurnDictionary[skill.EnemySkillType] = 0;
				}

				if(SkillCoolDownTurnDictionary[skill.EnemySkillType] == 0)
				{
					// The rock skill is offered only while a live obstacle exists, so the index
					// taken at the Seek call below always has at least one obstacle to choose
					// from.
					if(skill.EnemySkillType != "DestroysVerticalRock" 
						|| obstacleViewList.Count > 0)
					{
						hiddenSkillPool.Add(skill);
					}
				}
				else
				{
					SkillCoolDownTurnDictionary[skill.EnemySkillType]--;
				}
			}

			if(hiddenSkillPool.Count == 0)
			{
				return;
			}

			var selectedSkill = hiddenSkillPool[UnityEngine.Random.Range(0, hiddenSkillPool.Count)];

			// The cooldown is set before any target is checked. A tower skill chosen when no slot
			// holds a tower still enters cooldown.
			SkillCoolDownTurnDictionary[selectedSkill.EnemySkillType] = selectedSkill.Weight;

			if(selectedSkill.EnemySkillType == "DestroysVerticalRock")
			{
				// use attack on rock

				EnemySkillEffect fireSkillEffect = EffectManager.SpawnEnemySkill(FireSkillPrefabName, FirePoint, _facingRight);
				fireSkillEffect.Seek(obstacleViewList[UnityEngine.Random.Range(0, obstacleViewList.Count)].transform, selectedSkill);
			}
			else
			{
				// use attack on tower

				TowerView targetTower = null;

				var towerList = new List<TowerView>();

				for(var i = 0; i < ViewManager.TowerListView.TowerViewList.Count; i++)
				{
					if(ViewManager.TowerListView.TowerViewList[i].UserTower != null)
					{
						towerList.Add(ViewManager.TowerListView.TowerViewList[i]);
					}
				}

				if(towerList.Count == 0)
				{
					return;
				}

				targetTower = towerList[UnityEngine.Random.Range(0, towerList.Count)];

				// A tower skill type other than these two spawns nothing, but its cooldown has
				// already been applied.
				if(selectedSkill.EnemySkillType == "FreezeTower")
				{
					EnemySkillEffect iceSkillEffect = EffectManager.SpawnEnemySkill(IceSkillPrefabName, FirePoint, _facingRight);
					iceSkillEffect.Seek(targetTower.transform, selectedSkill);
				}
				else if(selectedSkill.EnemySkillType == "StunTower")
				{
					EnemySkillEffect lightingSkillEffect = EffectManager.SpawnEnemySkill(LightingSkillPrefabName, FirePoint, _facingRight);
					lightingSkillEffect.Seek(targetTower.transform, selectedSkill);
				}
			}
		}

	}
}
