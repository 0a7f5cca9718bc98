/*
 * Fills a "not enough currency" dialog with up to two product cards for the missing currency. Init
 * reads the user's balance, picks the first product that would cover the cost and the largest
 * product, creates a card for each and refreshes their prices. Close destroys the cards and
 * empties List, which Init never does, so Close must run before the next Init.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using MTD.Services;
using MTD.Business;
using System.Linq;

namespace MTD.Views
{
    public class CurrencyStorePanelView : BasePanelView
    {
      	public Text TitleText;
      	public LayoutGroup StoreElementGrid;
      	public GameObject StoreElementPrefab;
      	public Text DialogText;
				/// <summary>
				/// Cards created by Init and destroyed by Close; RefreshLanguage forwards to each.
				/// </summary>
				public List<CurrencyStoreElementView> List = new List<CurrencyStoreElementView>();
				
				public void Init(string currencyType, long currencyCost)
				{
						TitleText.text = string.Format(UserService.GetUIText("NotEnoughText"), UserService.GetUIText(currencyType + "sText"));
						
						// Currency types missing from the switch, such as Coin or Orb, keep a
						// balance of 0, as does Stone when no tower group is found.
						long userCurrency = 0;

						switch (currencyType)
						{
								case "Gem":
								{
										userCurrency = UserService.UserData.UserGem;
										break;
								}

								case "PowerStone":
								{
										userCurrency = UserService.UserData.UserPowerStone;
										break;
								}

								case "EvoGem":
								{
										userCurrency = UserService.UserData.UserEvolutionStone;
										break;
								}

								case "Stone":
								{
									UserTowerGroup towerGroup = UserService.GetUserTowerGroupByTowerId(ServerEventService.TowerId);
										if (towerGroup != null)
										{
												userCurrency = towerGroup.UltraCurrency;
										}

										break;
								}
						}
				
						// firstProduct is the first enabled product, in list order, whose amount
						// plus the balance reaches the cost. For example, with a balance of 30, a
						// cost of 100 and gem products of 50, 120 and 500 in that order, 50+30 is
						// 80 and falls short, so 120 is picked. secondProduct is the largest
						// enabled product, here 500.
						StoreProduct firstProduct = UserService.StoreProductList.FirstOrDefault(x => x.ProductType == currencyType && x.Amount + userCurrency >= currencyCost && !x.Disable);
						StoreProduct secondProduct = UserService.StoreProductList.Where(x => x.ProductType == currencyType && !x.Disable)
																					.OrderByDescending(x => x.Amount).FirstOrDefault();

						if (firstProduct != null)
						{
								List.Add(CreateElementView(firstProduct, true));
						}
						
						if (secondProduct != null)
						{
								// When both picks are the same product, the largest remaining
								// product with a different id is shown instead, so one product is
								// never shown twice.
								if (firstProduct != secondProduct)
								{
									List.Add(CreateElementView(secondProduct, false));
								}
								else
								{
									//get next highest product
									secondProduct = UserService.StoreProductList.Where(x => x.ProductType == currencyType && x.StoreProductId != firstProduct.StoreProductId && !x.Disable)
																					.OrderByDescending(x => x.Amount).FirstOrDefault();
									if (secondProduct != null)
									{
											List.Add(CreateElementView(secondProduct, false));
									}
								}
						}

					  RefreshLanguage();
				}
				
				public CurrencyStoreElementView CreateElementView(StoreProduct storeProduct, bool showBestValue)
        {
            GameObject element = Instantiate(StoreElementPrefab);
            element.transform.SetParent(StoreElementGrid.transform);
            // Scale is reset after parenting so the card keeps its prefab size inside the grid.
            element.transform.localScale = Vector3.one;

            var elementView = element.GetComponent<CurrencyStoreElementView>();
            elementView.Init(storeProduct, showBestValue);
						return elementView;
        }
				
				public override void Close()
        {
        		foreach (var v in List)
        		{
        				v.ClearDisposables();
        				Destroy(v.gameObject);
        		}
        		
        		List.Clear();
						base.Close();
        }

				public override void RefreshLanguage()
        {
						foreach (var v in List)
						{
								v.RefreshLanguage();
						}
						base.RefreshLanguage();
				}
    }
}
