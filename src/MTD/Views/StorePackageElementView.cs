/*
 * Displays a package bundle row in the store. Init looks up the bundle contents by product id,
 * shows gem, coin and orb lines only for amounts above zero, then sets the name and price through
 * RefreshLanguage. Buying works only for IAP products: it either grants the bundle directly when
 * CheatBuyIAP is set or starts a purchase guarded by the store panel's IsPurchasing flag.
 */
using MTD;
using MTD.Business;
using MTD.Services;
using Melsatra;
using UnityEngine;
using UnityEngine.UI;

namespace MTD.Views
{
    public class StorePackageElementView : BaseElementView, IStoreElementView
    {
        public Text StoreProductNameText;
        public Button BuyButton;
        public Text BuyIAPText;
        public Image BuyCurrencyIcon;
        public Text BuyCurrencyText;
        public Text GemText;
        public Text CoinText;
        public Text OrbText;

        public GameObject GemContainer;
        public GameObject CoinContainer;
        public GameObject OrbContainer;

        public StoreProduct StoreProduct { get; set; }

        public void Init(StoreProduct storeProduct)
        {
            UpdateScrollRect();
            StoreProduct = storeProduct;
            var storePackageBundle = UserService.GetStoreProductBundle(storeProduct.StoreProductId);
            // A missing bundle leaves all three containers in their prefab state.
            if (storePackageBundle != null)
            {
                // Each container is shown only for a positive amount, and its text is written only
                // while the container is shown.
                GemContainer.SetActive(storePackageBundle.GemAmount > 0);
                if (GemContainer.activeSelf)
                {
                    GemText.text = storePackageBundle.GemAmount.ToString();
                }

                CoinContainer.SetActive(storePackageBundle.CoinAmount > 0);
                if (CoinContainer.activeSelf)
                {
                    CoinText.text = storePackageBundle.CoinAmount.ToString();
                }

                OrbContainer.SetActive(storePackageBundle.OrbAmount > 0);
                if (OrbContainer.activeSelf)
                {
                    OrbText.text = storePackageBundle.OrbAmount.ToString();
                }
            }

            Resubscribe();
            RefreshLanguage();
        }

        public override void RefreshLanguage()
        {
            base.RefreshLanguage();
            StoreProductNameText.text = UserService.GetOtherText("StoreProductName", StoreProduct.StoreProductId);
            var iapService = Melsatra.SC.Resolve<IAPService>();
            // A localized price from the IAP service wins; otherwise the USDText format is filled
            // with PurchaseCost.
            string locale = iapService.GetIapLocalePriceString(StoreProduct.Sku);
            if (string.IsNullOrEmpty(locale))
            {
                BuyIAPText.text = string.Format(UserService.GetUIText("USDText"), StoreProduct.PurchaseCost);
            }
            else
            {
                BuyIAPText.text = locale;
            }
        }

        public void Resubscribe()
        {
            // Clears any disposables and adds none; StorePanelView calls this on every reopen.
            ClearDisposables();
        }

        public void OnBuyButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            // Tapping buy on a non-IAP package does nothing.
            if (StoreProduct.PurchaseType == "IAP")
            {
                if (UserService.CheatBuyIAP)
                {
                    UserService.EarnStoreProductPackageBundle(StoreProduct);
                    ViewManager.AlertPanelView.Show(true);
                    ViewManager.AlertPanelView.Init(UserService.GetUIText("BundlePurchaseSuccessText"), false, null);
                }
                else
                {
                    if (!ViewManager.StorePanelView.IsPurchasing)
                    {
                        ViewManager.StorePanelView.IsPurchasing = true;
                        var iapService = Melsatra.SC.Resolve<IAPService>();
                        iapService.Purchase(StoreProduct.Sku);
                    }
                }
            }
        }
    }
}
