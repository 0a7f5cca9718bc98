using MTD.Business;
using UnityEngine;
using UnityEngine.UI;

namespace MTD.Views
{
	/// <summary>
	/// The tower slot's panel in edit and set-up mode: level, upgrade cost and button, remove
	/// button, lock and empty-slot marks, buff marks, and the tower's idle animation (the map layer
	/// with the towers is hidden in those modes). It follows its tower and hands its buttons on.
	/// </summary>
	public class TowerPopover : MonoBehaviour
	{
		#region Public data members
		public Text TowerLevelText;
		public Text LevelMaxText;
		public Text RemoveText;
		public Text UpgradeCostText;
		public Button UpgradeButton;
		public Button RemoveButton;
		public GameObject MaxContainer;
		public Image UpgradeCostIcon;
		public Image UpgradeBackground;
		public Image LockedSprite;
		public Image EmptySlotFrame;
		public TowerBuffAnimator TowerBuffAnimator;
		public TowerAnimator TowerIdleAnimator;
		#endregion /Public data members

		private TowerView _towerView;

		public void AssignTowerView(TowerView towerView)
		{
			_towerView = towerView;
			TowerBuffAnimator.Init();
		}

		/// <summary>
		/// Shows the tower's idle clip, or nothing on an empty slot.
		/// </summary>
		public void InitTowerIdleAnimator(UserTower userTower)
		{
			TowerIdleAnimator.gameObject.SetActive(userTower != null);
			if (userTower != null)
			{
				TowerIdleAnimator.Init(userTower.TowerId, "Idle", userTower.IsEpiphany);
			}
		}

		public void UpdateRemoveButton(bool show)
		{
			RemoveButton.gameObject.SetActive(show);
		}

		public void OnUpgradeButtonClick()
		{
			_towerView.OnUpgradeButtonClick();
		}

		public void OnRemoveButtonClick()
		{
			_towerView.OnRemoveButtonClick();
		}

		public void LateUpdate()
		{
			if (_towerView != null)
			{
				transform.position = _towerView.transform.position;
			}
		}
	}
}
