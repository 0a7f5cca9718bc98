/*
 * Displays one store product row. Init sets the icon with a glitter prefab, an optional flag
 * label, and a buy button showing either a localized store price or a currency cost, then calls
 * Resubscribe. Resubscribe fills the content area by product type; for the game speed item it also
 * subscribes to EnabledGameSpeed to swap the buy button for a purchased marker. OnBuyButtonClick
 * either starts an in-app purchase, guarded by the store panel's IsPurchasing flag, or spends
 * currency and opens the earn panel. RefreshLanguage re-reads the localized name, price and flag
 * texts.
 */
using Melsatra;
using MTD;
using MTD.Business;
using MTD.Services;
using UnityEngine;
using UnityEngine.UI;

namespace MTD.Views
{
    public class StoreElementView : BaseElementView, IStoreElementView
    {
        public Image ProductIcon;
        public Image ProductFlag;
        public Text ProductFlagText;
        public GameObject CurrencyContainer;
        public Image CurrencyIcon;
        public Text CurrencyText;
        public Text StoreProductNameText;
        public GameObject DescriptionContainer;
        public Text StoreProductDescriptionText;
        public Button BuyButton;
        public Text BuyIAPText;
        public Image BuyCurrencyIcon;
        public Text BuyCurrencyText;
        public GameObject PurchasedBlock;

        /// <summary>
        /// The product Amount cast to long, used for the shortened amount label of currency
        /// products.
        /// </summary>
        private long _totalAmount;

        public StoreProduct StoreProduct { get; set; }

        public void Init(StoreProduct storeProduct)
        {
            UpdateScrollRect();
            StoreProduct = storeProduct;
            ProductIcon.sprite = ViewManager.IconAtlas.GetSprite(storeProduct.Icon);
            ProductIcon.SetNativeSize();
            //set glitter
            GameObject glitterPrefab = Resources.Load("Views/UI/StoreProduct/Glitter" + StoreProduct.StoreProductId) as GameObject;
            if (glitterPrefab == null)
            {
                glitterPrefab = Resources.Load("Views/UI/StoreProduct/Glitter101") as GameObject;
            }
            // The instance is parented under the icon, centered and reset to unit scale so that it
            // sits on the icon.
            var glitter = Instantiate(glitterPrefab);
            glitter.GetComponent<RectTransform>().SetParent(ProductIcon.transform);
            glitter.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            glitter.transform.localScale = Vector3.one;

            switch (storeProduct.FlagType)
            {
                case "BestValue":
                    ProductFlag.gameObject.SetActive(true);
                    ProductFlag.sprite = ViewManager.UIAtlas.GetSprite("shop_flag_green");
                    ProductFlagText.text = UserService.GetUIText("BestValueText");
                    break;
                case "Popular":
                    ProductFlag.gameObject.SetActive(true);
                    ProductFlag.sprite = ViewManager.UIAtlas.GetSprite("shop_flag_yellow");
                    ProductFlagText.text = UserService.GetUIText("PopularText");
                    break;
                // Products without a known flag hide both the flag image and its text.
                default:
                    ProductFlag.gameObject.SetActive(false);
                    ProductFlagText.gameObject.SetActive(false);
                    break;
            }

            if (storeProduct.PurchaseType == "IAP")
            {
                BuyCurrencyIcon.gameObject.SetActive(false);
                BuyCurrencyText.gameObject.SetActive(false);
                BuyIAPText.gameObject.SetActive(true);
                var iapService = Melsatra.SC.Resolve<IAPService>();
                // A localized price from the IAP service is preferred; an empty result falls back
                // to the USDText format filled with PurchaseCost.
                string locale = iapService.GetIapLocalePriceString(StoreProduct.Sku);
                if (string.IsNullOrEmpty(locale))
                {
                    BuyIAPText.text = string.Format(UserService.GetUIText("USDText"), storeProduct.PurchaseCost);
                }
                else
                {
                    BuyIAPText.text = locale;
                }
            }
            else
            {
                BuyCurrencyIcon.gameObject.SetActive(true);
                BuyCurrencyText.gameObject.SetActive(true);
                BuyIAPText.gameObject.SetActive(false);
                // Non-IAP products are priced in the currency named by PurchaseType and shown with
                // that currency's icon.
                BuyCurrencyIcon.sprite = ViewManager.UIAtlas.GetSprite(MTD.Business.CurrencyIcon.GetIconName(storeProduct.PurchaseType));
                BuyCurrencyText.text = storeProduct.PurchaseCost.ToString();
            }

            Resubscribe();
        }

        public void Resubscribe()
        {
            // Disposables are cleared first so that repeated calls from StorePanelView.Init do not
            // stack subscriptions.
            ClearDisposables();
            switch (StoreProduct.ProductType)
            {
                case "Coin":
                case "Gem":
                case "Orb":
                case "PowerStone":
                case "EvoGem":
                    // All five currency product types share one layout: localized name, shortened
                    // amount, currency icon and currency color.
                    StoreProductNameText.text = UserService.GetOtherText("StoreProductName", StoreProduct.StoreProductId);
                    _totalAmount = (long)StoreProduct.Amount;
                    CurrencyContainer.gameObject.SetActive(true);
                    DescriptionContainer.gameObject.SetActive(false);
                    CurrencyIcon.sprite = ViewManager.UIAtlas.GetSprite(MTD.Business.CurrencyIcon.GetIconName(StoreProduct.ProductType));
                    CurrencyText.text = Converters.ShortenNumberText(_totalAmount);
                    CurrencyText.color = CommonUIFunction.GetCurrencyColor(StoreProduct.ProductType);
                    break;
                case "GameSpeed":
                    CurrencyContainer.gameObject.SetActive(false);
                    DescriptionContainer.gameObject.SetActive(true);
                    StoreProductDescriptionText.text = UserService.GetOtherText("StoreProductDescription", StoreProduct.StoreProductId);
                    // The game speed product reacts to EnabledGameSpeed. Its handler is also
                    // called once directly so that the current state shows without waiting for a
                    // change.
                    AddDisposable(PropertyWeakSubscription.Subscribe(UserService.UserStats,
                        () => UserService.UserStats.EnabledGameSpeed,
                        OnEnabledGameSpeedChanged));
                    OnEnabledGameSpeedChanged();
                    break;
                default:
                    break;
            }
        }

        public void OnEnabledGameSpeedChanged()
        {
            // The buy button and the purchased block are opposites, so an already enabled game
            // speed cannot be bought again.
            BuyButton.gameObject.SetActive(!UserService.UserStats.EnabledGameSpeed);
            PurchasedBlock.gameObject.SetActive(UserService.UserStats.EnabledGameSpeed);
        }

        public void OnBuyButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            if (StoreProduct.PurchaseType == "IAP")
            {
                // With CheatBuyIAP set, the reward is granted without the IAP service. Game speed
                // is enabled with a success alert, the four listed currency types open the earn
                // panel, and any other type does nothing.
                if (UserService.CheatBuyIAP)
                {
                    switch (StoreProduct.ProductType)
                    {
                        case "GameSpeed":
                            UserService.EnableGameSpeed();
                            ViewManager.AlertPanelView.Show(true);
                            ViewManager.AlertPanelView.Init(UserService.GetUIText("BundlePurchaseSuccessText"), false, null);
                            break;
                        case "Coin":
                        case "Gem":
                        case "Orb":
                        case "PowerStone":
                            ViewManager.EarnPanelView.Show(true);
                            ViewManager.EarnPanelView.Init(StoreProduct.ProductType, (long)StoreProduct.Amount, false, (System.Action)null);
                            break;
                    }
                }
                else
                {
                    // IsPurchasing on the shared store panel is set before Purchase, so further
                    // buy taps across the store are ignored while it stays set.
                    if (!ViewManager.StorePanelView.IsPurchasing)
                    {
                        ViewManager.StorePanelView.IsPurchasing = true;
                        var iapService = Melsatra.SC.Resolve<IAPService>();
                        iapService.Purchase(StoreProduct.Sku);
                    }
                }
            }
            else
            {
                // PurchaseCost is cast to int for both the check and the spend; the earn panel
                // then shows the product amount.
                if (UserService.CanSpendCurrency(StoreProduct.PurchaseType, (int)StoreProduct.PurchaseCost))
                {
                    UserService.SpendCurrency(StoreProduct.PurchaseType, (int)StoreProduct.PurchaseCost);
                    ViewManager.EarnPanelView.Show(true);
                    ViewManager.EarnPanelView.Init(StoreProduct.ProductType, (long)StoreProduct.Amount, false, (System.Action)null);
                }
                else if (StoreProduct.PurchaseType == "Gem")
                {
                    ViewManager.CurrencyStorePanelView.Show(true);
                    ViewManager.CurrencyStorePanelView.Init(StoreProduct.PurchaseType, (int)StoreProduct.PurchaseCost);
                }
            }
        }

        public override void RefreshLanguage()
        {
            StoreProductNameText.text = UserService.GetOtherText("StoreProductName", StoreProduct.StoreProductId);
            // The price text is refreshed only while the IAP price label is showing, which Init
            // arranges for IAP products.
            if (BuyIAPText.isActiveAndEnabled)
            {
                var iapService = Melsatra.SC.Resolve<IAPService>();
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
            // Flag texts follow the same mapping as Init; unflagged products need no update.
            switch (StoreProduct.FlagType)
            {
                case "BestValue":
                    ProductFlagText.text = UserService.GetUIText("BestValueText");
                    break;
                case "Popular":
                    ProductFlagText.text = UserService.GetUIText("PopularText");
                    break;
            }
            base.RefreshLanguage();
        }
    }
}
