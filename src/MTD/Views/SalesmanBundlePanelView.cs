using MTD.Business;
using MTD.Services;
using UnityEngine.UI;

namespace MTD.Views
{
    /// <summary>
    /// The salesman's seller bundle, bought with real money. Its purchase also turns on the game
    /// speed, so that flag tells on closing whether he leaves happy or sad.
    /// </summary>
    public class SalesmanBundlePanelView : BasePausePanelView
    {
        public Text BundleNameText;
        public Text CoinText;
        public Text GemText;
        public Text BuyButtonText;
        private StoreProduct _storeProduct;

        public void Init()
        {
            RefreshLanguage();
            _storeProduct = UserService.GetSellerStoreProduct();
            // Having seen the seller bundle opens the later starter bundles.
            UserService.EnableSellerBundleShow();
            BundleNameText.text = UserService.GetOtherText(OtherTextType.StoreProductName, _storeProduct.StoreProductId);
            var storeProductBundle = UserService.GetStoreProductBundle(_storeProduct.StoreProductId);
            CoinText.text = Converters.ShortenNumberText(storeProductBundle.CoinAmount) + " " + UserService.GetUIText("CoinsText");
            GemText.text = Converters.ShortenNumberText(storeProductBundle.GemAmount) + " " + UserService.GetUIText("GemsText");
            var priceString = Melsatra.SC.Resolve<IAPService>().GetIapLocalePriceString(_storeProduct.Sku);
            BuyButtonText.text = string.IsNullOrEmpty(priceString) ? string.Format(UserService.GetUIText("USDText"), _storeProduct.PurchaseCost) : priceString;
        }

        public void OnBuyButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            if (UserService.CheatBuyIAP)
            {
                UserService.EarnUserStoreProductSellerBundle(_storeProduct);
                Close();
            }
            else if (!ViewManager.StorePanelView.IsPurchasing)
            {
                // The store's grant for the seller bundle is EarnUserStoreProductSellerBundle.
                ViewManager.StorePanelView.IsPurchasing = true;
                Melsatra.SC.Resolve<IAPService>().Purchase(_storeProduct.Sku);
            }
        }

        public override void Close()
        {
            base.Close();
            UserService.UpdateSalesmanAction(UserService.UserStats.EnabledGameSpeed ? NpcActionType.Leave : NpcActionType.LeaveSadly);
        }
    }
}
