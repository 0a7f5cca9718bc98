/*
 * Shows a time-limited bundle offer. Init fills in the name, the coin and gem amounts, the
 * included tower with its rarity and idle animation, and the price and value texts, then
 * subscribes to the bundle's RemainTime. Each remain time change rewrites the countdown and closes
 * the panel when it reaches zero. Buying either grants the bundle directly when CheatBuyIAP is set
 * or starts an in-app purchase guarded by the store panel's IsPurchasing flag.
 */
using MTD;
using MTD.Business;
using MTD.Services;
using Melsatra;
using UnityEngine;
using UnityEngine.UI;

namespace MTD.Views
{
    public class StoreProductBundlePanelView : BasePausePanelView
    {
        public UserStoreProductBundle UserStoreProductBundle { get; set; }

        public Text BundleNameText;
        public Text RemainTimeText;
        public Image StoreProductSprite;
        public Text TowerNameText;
        public Text TowerRarityText;
        public TowerAnimator TowerAnimator;
        public Text BundleValueText;
        public Text BundleDiscountText;
        public Text GemText;
        public Text CoinText;
        public Text BuyButtonText;

        public void Init(UserStoreProductBundle userStoreProductBundle)
        {
            UserStoreProductBundle = userStoreProductBundle;
            BundleNameText.text = UserService.GetOtherText("StoreProductName", UserStoreProductBundle.StoreProductId);

            var storeProductBundle = UserService.GetStoreProductBundle(UserStoreProductBundle.StoreProductId);
            CoinText.text = Converters.ShortenNumberText(storeProductBundle.CoinAmount) + " " + UserService.GetUIText("CoinsText");
            GemText.text = Converters.ShortenNumberText(storeProductBundle.GemAmount) + " " + UserService.GetUIText("GemsText");
            TowerNameText.text = UserService.GetTowerText("Name", storeProductBundle.TowerId);
            // The rarity label key is the tower's Rarity followed by "Text".
            TowerRarityText.text = UserService.GetUIText(UserService.GetTower(storeProductBundle.TowerId).Rarity + "Text");
            TowerAnimator.Init(storeProductBundle.TowerId, "IdleUI", false);
            // The artwork sprite name is starter_pack_ followed by the product id.
            StoreProductSprite.sprite = ViewManager.UIAtlas.GetSprite("starter_pack_" + storeProductBundle.StoreProductId);
            StoreProductSprite.SetNativeSize();
            var iapService = Melsatra.SC.Resolve<IAPService>();

            var priceString = iapService.GetIapLocalePriceString(UserStoreProductBundle.StoreProduct.Sku);
            var bonusPriceString = iapService.GetIapLocalePriceString(UserStoreProductBundle.StoreProduct.BonusSku);

            // Localized prices are used only when both the main and the bonus SKU prices exist, so
            // the two labels never mix localized and USD formats. The bonus SKU price is shown as
            // the bundle value.
            if (!string.IsNullOrEmpty(priceString) && !string.IsNullOrEmpty(bonusPriceString))
            {
                BundleValueText.text = bonusPriceString;
                BuyButtonText.text = priceString;
            }
            else
            {
                BundleValueText.text = string.Format(UserService.GetUIText("USDText"), UserStoreProductBundle.StoreProduct.BundleValue);
                BuyButtonText.text = string.Format(UserService.GetUIText("USDText"), UserStoreProductBundle.StoreProduct.PurchaseCost);
            }

            BundleDiscountText.text = string.Format(UserService.GetUIText("StoreProductBundlePanelText2"), UserStoreProductBundle.StoreProduct.BundleDiscount);
            AddDisposable(PropertyWeakSubscription.Subscribe(UserStoreProductBundle,
                 () => UserStoreProductBundle.RemainTime,
                OnRemainTimeChanged));
            // Called once directly so that the countdown shows before the first change.
            OnRemainTimeChanged();
            RefreshLanguage();
        }


        public void OnRemainTimeChanged()
        {
            RemainTimeText.text = string.Format(UserService.GetUIText("StoreProductBundlePanelText1"), Converters.UnitTimerText(UserStoreProductBundle.RemainTime, true, 2));
            // Only an exact zero closes the panel.
            if (UserStoreProductBundle.RemainTime == 0)
            {
                Close();
            }
        }

        public void OnBuyButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            if (UserService.CheatBuyIAP)
            {
                UserService.EarnUserStoreProductBundle(UserStoreProductBundle.StoreProduct);
                ViewManager.AlertPanelView.Show(true);
                // When the alert's callback runs, the main menu edit view opens if
                // CanAssignUserTower returns true.
                ViewManager.AlertPanelView.Init(UserService.GetUIText("BundlePurchaseSuccessText"), true, () =>
                {
                    if (UserService.CanAssignUserTower())
                    {
                        ViewManager.MainMenuView.OnOpenEditButtonClick();
                    }
                });
            }
            else
            {
                if (!ViewManager.StorePanelView.IsPurchasing)
                {
                    ViewManager.StorePanelView.IsPurchasing = true;
                    var iapService = Melsatra.SC.Resolve<IAPService>();
                    iapService.Purchase(UserStoreProductBundle.StoreProduct.Sku);
                }
            }
        }
    }
}
