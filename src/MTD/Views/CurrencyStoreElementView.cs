/*
 * Fills one store card for a product and handles its buy button. Init shows the product icon with
 * a glitter effect, a flag for BestValue or Popular, and the reward amount with its icon. The
 * price is either a store-localized IAP price or a cost in an in-game currency. OnBuyButtonClick
 * follows the same IAP or currency split. IAP goes through the IAP service, or straight to the
 * earn panel when CheatBuyIAP is set, while a currency price is spent at once and the reward is
 * granted through EarnPanelView. RefreshLanguage only recomputes the price text.
 */
using UnityEngine;
using UnityEngine.UI;
using MTD.Business;
using MTD.Services;

namespace MTD.Views
{
    public class CurrencyStoreElementView : BaseUIView
    {
				public Image ProductIcon;
				public Image ProductFlag;
        public Text ProductFlagText;
        public Image CurrencyIcon;
        public Text CurrencyText;
        public Text StoreProductNameText;
        public Text BuyIAPText;
        public Image BuyCurrencyIcon;
        public Text BuyCurrencyText;
        public Image StoneIcon;

				/// <summary>
				/// Product shown by this card. Init sets it and both the click and refresh handlers
				/// read it, so neither may run before Init.
				/// </summary>
				public StoreProduct StoreProduct { get; set; }

				/// <summary>
				/// Glitter instance from the last Init, kept so the next Init can destroy it.
				/// </summary>
				private GameObject _glitterObject;

        public void Init(StoreProduct storeProduct, bool showBestvalue)
        {
        		StoreProduct = storeProduct;
        		ProductIcon.sprite = ViewManager.IconAtlas.GetSprite(storeProduct.Icon);
        		ProductIcon.SetNativeSize();

						// Each product can have its own glitter prefab, named by product id, with
						// Glitter101 as the fallback. The effect of an earlier Init is destroyed
						// first, so a reused card keeps one.
						GameObject glitterPrefab = Resources.Load("Views/UI/StoreProduct/Glitter" + StoreProduct.StoreProductId.ToString()) as GameObject;

						if (glitterPrefab == null)
          {
          	glitterPrefab = Resources.Load("Views/UI/StoreProduct/Glitter101") as GameObject;
          }

          if (_glitterObject != null)
          {
          	Destroy(_glitterObject);
          }
          // The instance is parented under the product icon, moved to its anchor origin and given
          // unit scale, so it sits on the icon whatever transform the prefab carries.
          GameObject glitterObject = Instantiate(glitterPrefab);
          _glitterObject = glitterObject;
          glitterObject.GetComponent<RectTransform>().SetParent(ProductIcon.transform);
          glitterObject.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
					glitterObject.transform.localScale = Vector3.one;
						
		      // Only the flag types "BestValue" and "Popular" show a flag, green and yellow
		      // respectively; any other value hides both the flag image and its text.
		      switch (storeProduct.FlagType)
		      {
		      		case "BestValue":
		      		{
		      				ProductFlag.gameObject.SetActive (true);
		      				ProductFlagText.gameObject.SetActive (true);
		            	ProductFlag.sprite = ViewManager.UIAtlas.GetSprite ("shop_flag_green");
			            	ProductFlagText.text = UserService.GetUIText("BestValueText");
		      				break;
		      		}
		      		case "Popular":
		      		{
		      				ProductFlag.gameObject.SetActive (true);
		      				ProductFlagText.gameObject.SetActive (true);
		            	ProductFlag.sprite = ViewManager.UIAtlas.GetSprite ("shop_flag_yellow");
			            	ProductFlagText.text = UserService.GetUIText("PopularText");
		      				break;
		      		}
		      		default:
		      		{
		      				ProductFlag.gameObject.SetActive (false);
		      				ProductFlagText.gameObject.SetActive (false);
		      				break;
		      		}
		      }
		      
		      // Hidden first, and only the Stone case below turns it back on, so a reused card
		      // does not keep a stone icon from an earlier product.
		      StoneIcon.gameObject.SetActive(false);
		      
		      // The five currency types share one branch that takes the icon name from the product
		      // type. A product type not listed here leaves the name, icon and amount text as they
		      // were.
		      switch (StoreProduct.ProductType)
					{
							case "Coin":
						  case "Gem":
						  case "Orb":
						  case "PowerStone":
						  case "EvoGem":
						  {
						  	  StoreProductNameText.text = UserService.GetOtherText ("StoreProductName", StoreProduct.StoreProductId);
							  	  CurrencyIcon.sprite = ViewManager.UIAtlas.GetSprite(
																															MTD.Business.CurrencyIcon.GetIconName(StoreProduct.ProductType));
									CurrencyText.text = Converters.ShortenNumberText((long)StoreProduct.Amount);
								  CurrencyText.color = CommonUIFunction.GetCurrencyColor(StoreProduct.ProductType);
						  	  break;
						  }
						  case "Stone":
						  {
									StoreProductNameText.text = UserService.GetOtherText ("StoreProductName", StoreProduct.StoreProductId);
										// Stone products take their icon from the tower group of
										// the current server event's tower. The event id is
										// written onto the product itself, and OnBuyButtonClick
										// later checks EventId > 0 to credit event stones instead
										// of a currency.
										UserTowerGroup towerGroup = UserService.GetUserTowerGroupByTowerId(ServerEventService.TowerId);
										CurrencyIcon.sprite = ViewManager.UIAtlas.GetSprite(towerGroup.UltraStoneSpriteName);
										CurrencyText.text = Converters.ShortenNumberText((long)StoreProduct.Amount);
										CurrencyText.color = CommonUIFunction.GetCurrencyColor(StoreProduct.ProductType);
										storeProduct.EventId = ServerEventService.EventId;
										StoneIcon.gameObject.SetActive(true);
										StoneIcon.sprite = CurrencyIcon.sprite;
									
										// Products 1001 and 1002 place the stone icon at x 38 and
										// all others at x 23; the current y is kept.
										if (StoreProduct.StoreProductId == 1001 || StoreProduct.StoreProductId == 1002)
										{
											StoneIcon.rectTransform.anchoredPosition = new Vector2(38, StoneIcon.rectTransform.anchoredPosition.y);
										}
										else
										{
											StoneIcon.rectTransform.anchoredPosition = new Vector2(23, StoneIcon.rectTransform.anchoredPosition.y);
										}
									
						  	  break;
						  }
					}
        		
        		// IAP cards show only the text price; any other purchase type shows a currency
        		// icon and a cost.
        		if (storeProduct.PurchaseType == "IAP")
            {
                BuyCurrencyIcon.gameObject.SetActive(false);
                BuyCurrencyText.gameObject.SetActive(false);
                BuyIAPText.gameObject.SetActive(true); 
                
                IAPService iapService = Melsatra.SC.Resolve<IAPService>();
                string localPrice = iapService.GetIapLocalePriceString(StoreProduct.Sku);

                // When the IAP service returns null or an empty string for the SKU, the USDText
                // template is formatted with PurchaseCost instead.
                if (string.IsNullOrEmpty(localPrice))
                {
                    BuyIAPText.text = string.Format(UserService.GetUIText("USDText"), StoreProduct.PurchaseCost);
                }
                else
                {
                    BuyIAPText.text = localPrice;
                }
            }
            else
            {
                BuyCurrencyIcon.gameObject.SetActive(true);
                BuyCurrencyText.gameObject.SetActive(true);
                BuyIAPText.gameObject.SetActive(false);
                
                // For a non-IAP card, PurchaseType names the currency to spend, and its icon comes
                // from the same icon-name lookup used for rewards.
                BuyCurrencyIcon.sprite = ViewManager.UIAtlas.GetSprite(
																														MTD.Business.CurrencyIcon.GetIconName(storeProduct.PurchaseType));
								BuyCurrencyText.text = storeProduct.PurchaseCost.ToString();
            }
        }
				
				public void OnBuyButtonClick()
				{
						SoundManager.PlayButtonGeneral();
						
						if (StoreProduct.PurchaseType == "IAP")
						{
								// With CheatBuyIAP set, no purchase is made. The store closes and
								// the earn panel is shown and initialized, which credits the
								// reward. A product whose EventId was set by the Stone branch of
								// Init is granted as event stones; any other is granted as its
								// ProductType currency.
								if (UserService.CheatBuyIAP)
								{
									  ViewManager.CurrencyStorePanelView.Close();
									  ViewManager.EarnPanelView.Show(true);
									  
										if (StoreProduct.EventId > 0)
										{
											ViewManager.EarnPanelView.Init(StoreProduct.EventId, (int)StoreProduct.Amount);
									  }
									  else
									  {
									  	ViewManager.EarnPanelView.Init(StoreProduct.ProductType, (long)StoreProduct.Amount);
									  }
								}
								else
								if (!ViewManager.StorePanelView.IsPurchasing)
	        			{
							  	ViewManager.StorePanelView.IsPurchasing = true;
							  	IAPService iapService = Melsatra.SC.Resolve<IAPService>();
								  iapService.Purchase(StoreProduct.Sku);
	        			}
						}
						else
						{
							// The cost is cast to int for both the check and the spend. When the
							// user cannot afford it, nothing happens here and no message is shown.
							if (UserService.CanSpendCurrency(StoreProduct.PurchaseType, (int)StoreProduct.PurchaseCost))
	          	{
	          		UserService.SpendCurrency(StoreProduct.PurchaseType, (int)StoreProduct.PurchaseCost);
	          		// Show runs before Init, and Init is the step that credits the amount through
	          		// UserService.EarnCurrency.
	          		ViewManager.EarnPanelView.Show(true);
									ViewManager.EarnPanelView.Init(StoreProduct.ProductType, (long)StoreProduct.Amount);
	          	}
						}
				}
				
				/// <summary>
				/// Recomputes the IAP price text the same way Init does, with the same USD
				/// fallback. Non-IAP cards also get the text, but it stays hidden on them.
				/// </summary>
				public override void RefreshLanguage ()
        {
          IAPService iapService = Melsatra.SC.Resolve<IAPService>();
          string localPrice = iapService.GetIapLocalePriceString(StoreProduct.Sku);

          if (string.IsNullOrEmpty(localPrice))
          {
              BuyIAPText.text = string.Format(UserService.GetUIText("USDText"), StoreProduct.PurchaseCost);
          }
          else
          {
              BuyIAPText.text = localPrice;
          }
					base.RefreshLanguage();
				}
    }
}
