/*
 * Shows a reward popup and credits the reward as it opens. Each Init overload grants one kind of
 * reward: currency through EarnCurrency, a buff through AddUserBonus, or event stones through
 * UpdateUltraStoneAndCaught. With needResumeGame set, Init pauses the game and the confirm button
 * resumes it. The confirm button also runs the optional callback, once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using MTD.Business;
using MTD.Services;
using MTD.Views;

namespace MTD.Views
{
    public class EarnPanelView : BasePanelView
    {
    		public GameObject CurrencyContainer;
    		public Image RotateBg;
    		public Image CurrencyIcon;
    		public Text CurrencyAmountText;
    		public GameObject BuffContainer;
    		public Image BuffIcon;
    		public Text BuffAmountText;
    		
    		private bool _needResumeGame = false;
    		private Action _cb;
    		
    		public void Init(string currencyType, 
    											long amount, 
    											bool needResumeGame = false, 
    											Action cb = null)
				{
						_cb = cb;
						_needResumeGame = needResumeGame;

						if (_needResumeGame)
						{
							ViewManager.PauseGame();
						}
						
						// An empty currency type skips both the display and the credit, leaving
						// the containers as they were.
						if (currencyType != string.Empty)
						{
							CurrencyContainer.SetActive(true);
							BuffContainer.SetActive(false);
							CurrencyIcon.sprite = ViewManager.UIAtlas.GetSprite(
																														MTD.Business.CurrencyIcon.GetIconName(currencyType));
							CurrencyAmountText.text = "x" + Converters.ShortenNumberText(amount);
							CurrencyAmountText.color = CommonUIFunction.GetCurrencyColor(currencyType);
							
							UserService.EarnCurrency(currencyType, amount);
						}
						
						RefreshLanguage();
				}
				
				public void Init(Bonus buffBonus, bool needResumeGame = false)
				{
						_needResumeGame = needResumeGame;

						if (_needResumeGame)
						{
							ViewManager.PauseGame();
						}
						
						if (buffBonus != null)
						{
							CurrencyContainer.SetActive(false);
							BuffContainer.SetActive(true);
							BuffIcon.sprite = ViewManager.IconAtlas.GetSprite("icon_" + buffBonus.BonusType.ToLower());
							// The shown multiplier is BaseAmount plus one, so a BaseAmount of 2
							// shows "x3".
							BuffAmountText.text = "x" + (buffBonus.BaseAmount + 1).ToString();
							
							UserService.AddUserBonus(buffBonus);
						}
						
						RefreshLanguage();
				}

				public void Init(int eventId, int amount, bool needResumeGame = false, Action cb = null)
				{
						_cb = cb;
						_needResumeGame = needResumeGame;

						if (_needResumeGame)
						{
							ViewManager.PauseGame();
						}
						
						UserEvent userEvent = UserService.GetUserEvent(eventId);
						
						if (userEvent != null)
						{
							CurrencyContainer.SetActive(true);
							BuffContainer.SetActive(false);

								// The icon comes from the tower group of the event's own tower,
								// and the amount is credited as stones for that event with a
								// caught count of 0.
								UserTowerGroup towerGroup = UserService.GetUserTowerGroupByTowerId(userEvent.Event.TowerId);
								CurrencyIcon.sprite = ViewManager.UIAtlas.GetSprite(towerGroup.UltraStoneSpriteName);
							CurrencyAmountText.text = "x" + Converters.ShortenNumberText(amount);
							CurrencyAmountText.color = Color.white;
							
							UserService.UpdateUltraStoneAndCaught(eventId, amount, 0);
						}
						
						RefreshLanguage();
				}
				
    		public void OnConfirmButtonClick()
			  {
					SoundManager.PlayButtonGeneral();
					Close();
					
					if (_needResumeGame)
					{
							ViewManager.CheckResumeGame();
					}
					
					if (_cb != null)
					{
							// The callback is cleared before it runs, so a second confirm click,
							// or a callback that sets up the panel again, does not fire it twice.
							var closureCB = _cb;
							_cb = null;
							closureCB();
					}
			  }
			  
			  public void Update()
				{
						// Turns the background 0.6 degrees clockwise each frame while it is
						// active, so the speed follows frame rate: 36 degrees per second at 60
						// fps.
						if (RotateBg.gameObject.activeSelf)
						{
							RotateBg.transform.localEulerAngles = new Vector3(0f, 0f, RotateBg.transform.localEulerAngles.z - 0.6f);
						}
				}
    }
}
