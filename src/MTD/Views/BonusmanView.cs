/*
 * Runs the bonusman as a state machine on UserBonusman.ActionType. Init subscribes
 * OnActionTypeChanged to that property, and each change picks an animation, then either a waypoint
 * path or the bonus panel. Update walks toward _targetWaypoint each frame, and GetNextWaypoint
 * writes the next state back through UserService at the path's end, which fires the handler again.
 * _path, _wayPointIndex and _targetWaypoint are shared by Move, GetNextWaypoint and Update; a null
 * target means standing still.
 */
using MTD.Business;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MTD.Views
{
	/// <summary>
	/// The bonusman, the salesman's twin driven by UserBonusman.ActionType: walks in between waves,
	/// hands over his bonus (shown and granted by EarnPanelView), then walks out.
	/// </summary>
	public class BonusmanView : BaseView
	{
		#region Public data members
		public NpcAnimator BonusmanAnimator;
		public UserBonusman UserBonusman { get; set; }
		#endregion /Public data members

		#region Properties and data members
		private List<Transform> _path;
		private Transform _targetWaypoint;
		private int _wayPointIndex;
		/// <summary>
		/// Units per second before Update halves it, so the bonusman covers 50 units a second.
		/// </summary>
		private float _movementSpeed = 100;
		#endregion /Properties and data members

		#region Init methods
		public void Init()
		{
			UserBonusman = UserService.UserBonusman;
			BonusmanAnimator.Init(string.Empty, string.Empty);

			// Dropped first so that calling Init again leaves one subscription instead of stacking
			// handlers.
			ClearDisposables();
			AddDisposable(Melsatra.PropertyWeakSubscription.Subscribe(UserBonusman, () => UserBonusman.ActionType, OnActionTypeChanged));
		}
		#endregion /Init methods

		#region Public methods
		public void Move(List<Transform> path)
		{
			_wayPointIndex = 0;
			_path = path;
			// Throws on an empty path; with the Come path the first target is NpcEntrance, reached
			// from wherever he stands.
			_targetWaypoint = _path.First();
			UpdateCharacterOrientation();
		}

		/// <summary>
		/// Back at the entrance and in Cooldown at once, without starting the wave.
		/// </summary>
		public void ResetPosition()
		{
			_wayPointIndex = 0;
			_targetWaypoint = null;
			transform.position = ViewManager.MapView.WaypointDict[MapTargetType.NpcEntrance].position;
			UserService.UpdateBonusmanAction(NpcActionType.Cooldown, false, false);
		}

		public void OnActionTypeChanged()
		{
			switch (UserBonusman.ActionType)
			{
				case NpcActionType.Come:
					ViewManager.TransitionOverlayView.ShowNPCAppearOverlay(true);
					BonusmanAnimator.PlayAnimation("Walk", true);
					Move(new List<Transform>() { ViewManager.MapView.WaypointDict[MapTargetType.NpcEntrance], ViewManager.MapView.WaypointDict[MapTargetType.NpcTriggerSpot], ViewManager.MapView.WaypointDict[MapTargetType.NpcSpot] });
					break;
				case NpcActionType.Active:
					ViewManager.TowerListView.TowerClearTargetAndDebuff();
					BonusmanAnimator.PlayAnimation("Idle", true);
					ViewManager.EarnPanelView.Show(true);
					ViewManager.EarnPanelView.Init(UserBonusman.Bonus, true);
					// Active lasts a single step: the bonus panel opens and the state moves
					// straight on to Leave in the same call.
					UserService.UpdateBonusmanAction(NpcActionType.Leave, true);
					break;
				case NpcActionType.Leave:
					BonusmanAnimator.PlayAnimation("Walk", true);
					Move(new List<Transform>() { ViewManager.MapView.WaypointDict[MapTargetType.NpcSpot], ViewManager.MapView.WaypointDict[MapTargetType.NpcEntrance] });
					break;
				case NpcActionType.LeaveSadly:
					BonusmanAnimator.PlayAnimation("WalkSad", true);
					Move(new List<Transform>() { ViewManager.MapView.WaypointDict[MapTargetType.NpcSpot], ViewManager.MapView.WaypointDict[MapTargetType.NpcEntrance] });
					break;
			}
		}
		#endregion /Public methods

		#region Private methods
		private void GetNextWaypoint()
		{
			// True once the last point is reached; for the three-point Come path that happens at
			// index 2.
			if (_wayPointIndex >= _path.Count - 1)
			{
				// Stops Update's walking before the new state is written.
				_targetWaypoint = null;
				switch (UserBonusman.ActionType)
				{
					case NpcActionType.Come:
						UserService.UpdateBonusmanAction(NpcActionType.Active);
						break;
					case NpcActionType.Leave:
					case NpcActionType.LeaveSadly:
						UserService.UpdateBonusmanAction(NpcActionType.Cooldown);
						break;
				}
			}
			else
			{
				_wayPointIndex++;
				_targetWaypoint = _path[_wayPointIndex];
				UpdateCharacterOrientation();
			}
		}

		private void UpdateCharacterOrientation()
		{
			// Facing changes only on a horizontal difference, so a purely vertical leg keeps the
			// last facing.
			if (_targetWaypoint.position.x != transform.position.x)
			{
				BonusmanAnimator.FlipAnimation(_targetWaypoint.position.x > transform.position.x);
			}
		}
		#endregion /Private methods

		#region Monobehaviour methods
		/// <summary>
		/// Walks at half of _movementSpeed, as the salesman does.
		/// </summary>
		public void Update()
		{
			if (_targetWaypoint == null)
			{
				return;
			}

			var movement = _movementSpeed * Time.deltaTime / 2.0f;
			transform.Translate((_targetWaypoint.position - transform.position).normalized * movement);

			// Snaps onto the point once it is within one frame's step, so he never overshoots and
			// swings around it; at 0.02 s a frame that step is 1 unit.
			if (Vector3.Distance(transform.position, _targetWaypoint.position) <= movement)
			{
				transform.position = _targetWaypoint.position;
				GetNextWaypoint();
			}
		}

		public void OnDestroy()
		{
			ClearDisposables();
		}
		#endregion /Monobehaviour methods
	}
}
