/*
 * Shows the travelling salesman NPC and moves it according to the UserSalesman's action type. Init
 * subscribes to ActionType, and each change selects an animation and a waypoint path. Come walks
 * from the entrance to the NPC spot, while Leave and LeaveSadly walk back. Update steps the NPC
 * toward the current waypoint each frame. At the end of a path, UserService moves Come on to
 * Active and the leaving states on to Cooldown. Active opens the offer or buff-selection panel.
 */
using MTD.Business;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MTD.Views
{
	public class SalesmanView : BaseView
	{
		#region Public data members
		public NpcAnimator SalesmanAnimator;
		public MTD.Business.UserSalesman UserSalesman { get; set; }
		#endregion /Public data members

		#region Properties and data members
		private List<Transform> _path;
		private Transform _targetWaypoint;
		private int _wayPointIndex;
		/// <summary>
		/// Units per second before the halving in Update, so the NPC walks at 50 units per second.
		/// </summary>
		private float _movementSpeed = 100;
		#endregion /Properties and data members

		#region Init methods
		public void Init()
		{
			UserSalesman = UserService.UserSalesman;
			SalesmanAnimator.Init(string.Empty, string.Empty);

			// Earlier subscriptions are disposed first, so repeated Init calls do not subscribe
			// twice.
			ClearDisposables();
			AddDisposable(Melsatra.PropertyWeakSubscription.Subscribe(UserSalesman, () => UserSalesman.ActionType, OnActionTypeChanged));
		}
		#endregion /Init methods

		#region Public methods
		/// <summary>
		/// Starts walking the given path from its first entry; the list must not be empty, since
		/// First throws on an empty sequence.
		/// </summary>
		public void Move(List<Transform> path)
		{
			_wayPointIndex = 0;
			_path = path;
			_targetWaypoint = _path.First();

			UpdateCharacterOrientation();
		}

		public void ResetPosition()
		{
			_wayPointIndex = 0;
			_targetWaypoint = null;
			// Teleports to the entrance with no target, so Update stops moving it, and sets the
			// Cooldown state.
			transform.position = ViewManager.MapView.WaypointDict[MapTargetType.NpcEntrance].position;
			UserService.UpdateSalesmanAction(NpcActionType.Cooldown);
		}
		#endregion /Public methods

		#region Private methods
		public void OnActionTypeChanged()
		{
			switch (UserSalesman.ActionType)
			{
				case NpcActionType.Come:
					ViewManager.TransitionOverlayView.ShowNPCAppearOverlay(true);

					SalesmanAnimator.PlayAnimation("Walk", true);
					Move(new List<Transform>() { ViewManager.MapView.WaypointDict[MapTargetType.NpcEntrance], ViewManager.MapView.WaypointDict[MapTargetType.NpcTriggerSpot], ViewManager.MapView.WaypointDict[MapTargetType.NpcSpot] });
					break;
				case NpcActionType.Active:
					// Towers drop their targets and debuffs when the salesman becomes active.
					ViewManager.TowerListView.TowerClearTargetAndDebuff();
					SalesmanAnimator.PlayAnimation("Idle", true);

					{
						// Master challenge maps offer a buff or tower choice, shown only when a
						// powerup is defined for the current map and wave. Other maps show the
						// bundle panel when there is no SalesmanOffer and the regular panel
						// otherwise.
						if(UserService.CurrentMapType == MapType.MasterChallenge)
						{
							var wavePowerup = UserService.GetWavePowerups(UserService.UserData.CurrentMapId, UserService.UserData.CurrentWave);
							if(wavePowerup != null)
							{
								ViewManager.SelectBuffOrTowerView.Show(true);
								ViewManager.SelectBuffOrTowerView.Init(wavePowerup);
							}
						}
						else
						{
							if (UserSalesman.SalesmanOffer == null)
							{
								ViewManager.SalesmanBundlePanelView.Show(true);
								ViewManager.SalesmanBundlePanelView.Init();
							}
							else
							{
								ViewManager.SalesmanPanelView.Show(true);
								ViewManager.SalesmanPanelView.Init();
							}
						}
					}
					break;
				case NpcActionType.Leave:
					SalesmanAnimator.PlayAnimation("Walk", true);
					Move(new List<Transform>() { ViewManager.MapView.WaypointDict[MapTargetType.NpcSpot], ViewManager.MapView.WaypointDict[MapTargetType.NpcEntrance] });
					break;
				case NpcActionType.LeaveSadly:
					SalesmanAnimator.PlayAnimation("WalkSad", true);
					Move(new List<Transform>() { ViewManager.MapView.WaypointDict[MapTargetType.NpcSpot], ViewManager.MapView.WaypointDict[MapTargetType.NpcEntrance] });
					break;
			}
		}
		#endregion /Private methods

		#region Monobehaviour methods
		public void Update()
		{
			if (_targetWaypoint == null)
			{
				return;
			}

			var targetDirection = _targetWaypoint.position - transform.position;
			var movement = _movementSpeed * Time.deltaTime / 2.0f; // move at half speed

			transform.Translate(targetDirection.normalized * movement);

			// Snaps onto the waypoint once within this frame's step, so it lands exactly on it
			// instead of stepping past. At 60 fps the step is about 0.83 units.
			if (Vector3.Distance(transform.position, _targetWaypoint.position) <= movement)
			{
				transform.position = _targetWaypoint.position;
				GetNextWaypoint();
			}
		}

		private void GetNextWaypoint()
		{
			// At the last index the path is done and the target stays set. Only Come, Leave and
			// LeaveSadly request a new state; other states do nothing here.
			if (_wayPointIndex >= _path.Count - 1)
			{
				// reach final destination
				switch (UserSalesman.ActionType)
				{
					case NpcActionType.Come:
						UserService.UpdateSalesmanAction(NpcActionType.Active);
						break;
					case NpcActionType.Leave:
					case NpcActionType.LeaveSadly:
						UserService.UpdateSalesmanAction(NpcActionType.Cooldown);
						break;
				}
			}
			else
			{
				_wayPointIndex++;
				_targetWaypoint = _path[_wayPointIndex];
				// Matched by GameObject name: when Come turns toward the "NpcSpot" waypoint, the
				// player plays SalesmanEnter.
				if(UserSalesman.ActionType == NpcActionType.Come && _targetWaypoint.name == "NpcSpot")
				{
					ViewManager.MapView.PlayPlayerAnimation("SalesmanEnter");
				}
				UpdateCharacterOrientation();
			}
		}

		private void UpdateCharacterOrientation()
		{
			// update flip
			if (_targetWaypoint != null)
			{
				// Equal x positions leave the current facing unchanged.
				if (_targetWaypoint.transform.position.x > transform.position.x)
				{
					// going right
					SalesmanAnimator.FlipAnimation(true);
				}
				else if (_targetWaypoint.transform.position.x < transform.position.x)
				{
					// going left
					SalesmanAnimator.FlipAnimation(false);
				}
			}
		}

		public void OnDestroy()
		{
			ClearDisposables();
		}
		#endregion /Monobehaviour methods
	}
}
