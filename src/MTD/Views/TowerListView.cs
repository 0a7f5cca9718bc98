/*
 * Keeps one TowerView for each user tower slot. The i-th slot's view is placed under the map's
 * i-th tower slot. Calls are passed on to every view in the list. UpdateTowerViewList creates the
 * views, updates and refreshes their buffs, and then subscribes to coin changes. Changes to either
 * coin balance refresh the upgrade buttons, but only in edit mode.
 */
using UnityEngine;
using MTD.Business;
using System.Collections.Generic;
using Melsatra;
namespace MTD.Views
{
	public class TowerListView : BaseView
	{
		public GameObject TowerViewPrefab;


		public List<TowerView> TowerViewList = new List<TowerView>();

		#region public method

		public void Init()
		{
			UpdateTowerViewList();
		}

		/// <summary>
		/// Without clearTower, the new views are added after those the list already holds. The map
		/// must have at least as many tower slots as the service has user tower slots.
		/// </summary>
		public void UpdateTowerViewList(bool clearTower = false)
		{
			if(clearTower)
			{
				foreach(TowerView tower in TowerViewList)
				{
					Destroy(tower.gameObject);
				}
				TowerViewList.Clear();
				UserService.RemoveAllTower();
			}
			
			var towerCount = 0;
			foreach(UserTowerSlot userTowerSlot in UserService.UserTowerSlotList)
			{
				CreateTowerView(userTowerSlot, ViewManager.MapView.TowerSlotList[towerCount]);
				towerCount++;
			}
			foreach(TowerView towerView in TowerViewList)
			{
				towerView.UpdateBuffTower();

			}
			RefreshTowerBuff();
			Resubscribe();	
		}
		public void Resubscribe()
		{
			// Old subscriptions are disposed first, so repeated calls do not stack handlers.
			// Calling the handler right away syncs the buttons with the current coins.
			ClearDisposables();
			AddDisposable(PropertyWeakSubscription.Subscribe<UserData, long>(UserService.UserData, () => UserService.UserData.UserCoin, OnUserCoinChanged));
			AddDisposable(PropertyWeakSubscription.Subscribe<UserData, long>(UserService.UserData, () => UserService.UserData.UserMasterCoin, OnUserCoinChanged));
			OnUserCoinChanged();
		}
		public void OnUserCoinChanged()
		{
			if(ViewManager.IsEditMode)
			{
				foreach (TowerView towerView in TowerViewList)
				{
					towerView.UpdateUpgradeButton();
				}
			}
		}
		public TowerView CreateTowerView (UserTowerSlot userTowerSlot, Transform parent)
		{
			// Position and scale are reset after reparenting, so the view sits at the slot's
			// origin at unit scale.
			GameObject towerViewObject = Instantiate(TowerViewPrefab);
			towerViewObject.transform.SetParent(parent);
			towerViewObject.transform.localPosition = Vector3.zero;
			towerViewObject.transform.localScale = Vector3.one;
			TowerView towerView = towerViewObject.GetComponent<TowerView>();
			towerView.Init(userTowerSlot);
			TowerViewList.Add(towerView);
			return towerView;
		}

		public void ShowTowerPopover(bool show)
		{
			foreach (TowerView towerView in TowerViewList)
			{
				towerView.ShowTowerPopover(show);
			}
		}

		public void UpdateBuffFrame(UserTower buffTower)
		{
			foreach (TowerView towerView in TowerViewList)
			{
				towerView.UpdateBuffFrame(buffTower);
			}
		}
		public void TowerClearTargetAndDebuff()
		{
			foreach(TowerView towerView in TowerViewList)
			{
				towerView.ClearTarget();
				towerView.ClearDebuff();
			}
		}
		public void TakeEnemySkillAllTower(EnemySkill enemySkill)
		{
			// Views whose slot holds no tower are skipped.
			foreach(TowerView towerView in TowerViewList)
			{
				if(towerView.UserTower != null)
				{
					towerView.TakeEnemySkill(enemySkill);
				}
			}
		}	

		public void RefreshTowerBuff()
		{
			foreach(TowerView towerView in TowerViewList)
			{
				towerView.RefreshTowerBuff();
			}
		}

		#endregion
	}
}
