using MTD.Business;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MTD.Views
{
	/// <summary>
	/// Base of every enemy on the map: takes its wave row, walks the waypoints MapView gives, faces
	/// where it goes and casts its skill at the nearest tower in reach or on the map.
	/// </summary>
	public class BaseEnemyView : BaseView
	{
		#region Public data members
		public EnemyAnimator EnemyAnimator;
		public Transform FirePoint;

		public EnemyWave EnemyWave { get; set; }
		public Enemy Enemy { get; set; }
		public EnemySkill ActiveEnemySkill { get; set; }
		public List<EnemyWave> SummonEnemyWaveList { get; set; }
		#endregion /Public data members

		#region Properties and data members
		protected Transform _currentWaypoint;
		protected Transform _targetWaypoint;
		protected bool _goDown;
		protected float _movementSpeed;
		protected float _enemySkillCooldown;
		protected TowerView _targetTowerView;
		protected bool _facingRight;
		#endregion /Properties and data members

		#region Init methods
		/// <summary>
		/// Without a target waypoint the first one is asked of MapView. Pooled views are reused, so
		/// everything a previous life left is reset here.
		/// </summary>
		public virtual void Init(EnemyWave enemyWave, Transform initialWaypoint, Transform targetWaypoint = null, bool goDown = false)
		{
			StopAllCoroutines();

			EnemyWave = enemyWave;
			Enemy = UserService.GetEnemy(enemyWave.EnemyId);
			ActiveEnemySkill = Enemy.EnemySkill;
			SummonEnemyWaveList = UserService.GetSummonEnemyWaveList(enemyWave);
			// Speed is in world units per second, as the salesman's.
			_movementSpeed = enemyWave.Speed;
			// Skill speed is casts per second while walking, so the first cast waits one period.
			_enemySkillCooldown = ActiveEnemySkill != null && ActiveEnemySkill.Speed > 0 ? 1f / ActiveEnemySkill.Speed : 0f;
			_targetTowerView = null;
			_goDown = goDown;
			_currentWaypoint = initialWaypoint;

			EnemyAnimator.Init(Enemy.EnemyId, GetAnimationName("Walk"));
			EnemyAnimator.SetEventCallback(OnEnemyAnimatorEvent);

			if (targetWaypoint != null)
			{
				_targetWaypoint = targetWaypoint;
				FaceTargetWaypoint();
				UpdateEnemySortingOrder();
			}
			else
			{
				GetNextWaypoint();
			}

			if (ActiveEnemySkill != null && UserService.IsTargetEnemySkill(ActiveEnemySkill.EnemySkillType))
			{
				StartCoroutine(UpdateTargetTowerCoroutine());
			}
		}
		#endregion /Init methods

		#region Public methods
		/// <summary>
		/// Every enemy skeleton names its clips alike, so the base name is the clip name.
		/// </summary>
		public string GetAnimationName(string animationName)
		{
			return animationName;
		}

		public float GetAnimationDuration(string animationName)
		{
			return EnemyAnimator.GetAnimationDuration(GetAnimationName(animationName));
		}

		public void GoToTargetWayPoint(Transform waypoint)
		{
			transform.position = waypoint.position;
			_currentWaypoint = waypoint;
		}

		/// <summary>
		/// The route is over: the enemy stops where it is.
		/// </summary>
		public virtual void EndPath()
		{
			_targetWaypoint = null;
		}

		/// <summary>
		/// Lower on the map draws in front; towers use 500 plus 10 per row, a row being about two
		/// range units high.
		/// </summary>
		public void UpdateEnemySortingOrder()
		{
			EnemyAnimator.GetComponent<Renderer>().sortingOrder = 500 - (int)System.Math.Round(transform.position.y / 66.5f * 5f);
		}

		public virtual void OnEnemyAnimatorEvent(string eventName)
		{
			if (eventName == "skill_attack")
			{
				UseEnemySkill();
			}
		}

		/// <summary>
		/// A skill aimed at one tower is sent at the target tower; buffs, heals and the slow of all
		/// towers are cast through the map.
		/// </summary>
		public virtual void UseEnemySkill()
		{
			if (ActiveEnemySkill == null)
			{
				return;
			}

			if (UserService.IsTargetEnemySkill(ActiveEnemySkill.EnemySkillType))
			{
				if (_targetTowerView != null && _targetTowerView.UserTower != null)
				{
					var effect = EffectManager.SpawnEnemySkill(ActiveEnemySkill.GetSkillPrefabName(), FirePoint, _facingRight);
					effect.Seek(_targetTowerView.transform, ActiveEnemySkill);
				}
			}
			else
			{
				ViewManager.MapView.CastEnemySkill(ActiveEnemySkill);
			}
		}
		#endregion /Public methods

		#region Protected methods
		protected virtual void GetNextWaypoint()
		{
			_targetWaypoint = ViewManager.MapView.GetNextWaypoint(EnemyWave, _currentWaypoint, ref _goDown);
			if (_targetWaypoint == null)
			{
				EndPath();
				return;
			}

			FaceTargetWaypoint();
			UpdateEnemySortingOrder();
		}

		/// <summary>
		/// Moves speed world units a second towards the target waypoint; on arrival the next one is
		/// asked for.
		/// </summary>
		protected void WalkToTargetWaypoint(float speed)
		{
			var movement = speed * Time.deltaTime;
			transform.Translate((_targetWaypoint.position - transform.position).normalized * movement);

			if (Vector3.Distance(transform.position, _targetWaypoint.position) <= movement)
			{
				GoToTargetWayPoint(_targetWaypoint);
				GetNextWaypoint();
			}
		}

		private void FaceTargetWaypoint()
		{
			if (_targetWaypoint.position.x != transform.position.x)
			{
				_facingRight = _targetWaypoint.position.x > transform.position.x;
				EnemyAnimator.FlipAnimation(_facingRight);
			}
		}

		/// <summary>
		/// Keeps the target tower while it holds a tower and stays in reach, else takes the nearest
		/// one in reach; a skill range of 0 reaches the whole map.
		/// </summary>
		private IEnumerator UpdateTargetTowerCoroutine()
		{
			while (true)
			{
				if (_targetTowerView == null || _targetTowerView.UserTower == null || !IsInSkillRange(_targetTowerView))
				{
					_targetTowerView = ViewManager.TowerListView.TowerViewList
						.Where(x => x.UserTower != null && IsInSkillRange(x))
						.OrderBy(x => Vector3.Distance(x.transform.position, transform.position))
						.FirstOrDefault();
				}
				yield return new WaitForSeconds(0.1f);
			}
		}

		private bool IsInSkillRange(TowerView towerView)
		{
			return ActiveEnemySkill.Range <= 0 || Vector3.Distance(towerView.transform.position, transform.position) <= ActiveEnemySkill.Range * 66.5f;
		}
		#endregion /Protected methods

		#region Monobehaviour methods
		/// <summary>
		/// Walks only while a wave is active.
		/// </summary>
		public virtual void Update()
		{
			if (UserService.UserData.ActionType != GameActionType.WaveActive || _targetWaypoint == null)
			{
				return;
			}

			WalkToTargetWaypoint(_movementSpeed);
		}
		#endregion /Monobehaviour methods
	}
}
