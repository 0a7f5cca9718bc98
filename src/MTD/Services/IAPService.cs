using System;
using System.Collections.Generic;
using Billing;
using Melsatra;
using MTD.Business;
using MTD.Managers;

namespace MTD.Services
{
	/// <summary>
	/// In-app purchases through the store's billing. A store view locks
	/// ViewManager.StorePanelView.IsPurchasing before Purchase; the store's answer unlocks it and,
	/// when paid, grants the product as the views' CheatBuyIAP branches do.
	/// </summary>
	public class IAPService
	{
		IUserService UserService
		{
			get { return SC.Resolve<IUserService>(); }
		}

		ViewManager ViewManager
		{
			get { return SC.Resolve<ViewManager>(); }
		}

		/// <summary>
		/// Empty while the store has no local price; the views then show the configured cost.
		/// </summary>
		public string GetIapLocalePriceString(string sku)
		{
			return BillingStore.GetLocalizedPrice(sku);
		}

		public void Purchase(string sku)
		{
			BillingStore.Purchase(sku, paid => OnPurchased(sku, paid));
		}

		void OnPurchased(string sku, bool paid)
		{
			ViewManager.StorePanelView.IsPurchasing = false;
			if (!paid)
			{
				return;
			}

			StoreProduct storeProduct = UserService.GetStoreProductBySku(sku);
			switch (storeProduct.ProductType)
			{
				case ProductType.GameSpeed:
					UserService.EnableGameSpeed();
					ShowSuccess(false, null);
					break;
				case ProductType.Bundle:
					UserService.EarnUserStoreProductBundle(storeProduct);
					ShowSuccess(true, () =>
					{
						if (UserService.CanAssignUserTower())
						{
							ViewManager.MainMenuView.OnOpenEditButtonClick();
						}
					});
					break;
				case ProductType.PackageBundle:
					UserService.EarnStoreProductPackageBundle(storeProduct);
					ShowSuccess(false, null);
					break;
				case ProductType.SellerBundle:
					UserService.EarnUserStoreProductSellerBundle(storeProduct);
					ShowSuccess(false, null);
					break;
				default:
					// Currency packs. One bought in the currency store closes it, and an event stone
					// pack (EventId set by CurrencyStoreElementView) credits the event's stones.
					if (ViewManager.CurrencyStorePanelView.gameObject.activeSelf)
					{
						ViewManager.CurrencyStorePanelView.Close();
					}
					ViewManager.EarnPanelView.Show(true);
					if (storeProduct.EventId > 0)
					{
						ViewManager.EarnPanelView.Init(storeProduct.EventId, (int)storeProduct.Amount);
					}
					else
					{
						ViewManager.EarnPanelView.Init(storeProduct.ProductType, (long)storeProduct.Amount);
					}
					break;
			}
		}

		void ShowSuccess(bool needResumeGame, Action callback)
		{
			ViewManager.AlertPanelView.Show(true);
			ViewManager.AlertPanelView.Init(UserService.GetUIText("BundlePurchaseSuccessText"), needResumeGame, callback);
		}

		/// <summary>
		/// Gives back the lasting purchase (game speed) the store says was paid.
		/// </summary>
		public void Restore(Action<bool> callback)
		{
			BillingStore.Restore((success, skus) =>
			{
				foreach (string sku in skus)
				{
					StoreProduct storeProduct = UserService.GetStoreProductBySku(sku);
					if (storeProduct != null && storeProduct.ProductType == ProductType.GameSpeed && !UserService.UserStats.EnabledGameSpeed)
					{
						UserService.EnableGameSpeed();
					}
				}
				callback(success);
			});
		}
	}
}
