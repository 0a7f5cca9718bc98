/*
 * Fills the salesman's offer panel from UserService.UserSalesman: the dialog and description by
 * offer id, the icon of what is received, and the receive and cost amounts. Buying checks the
 * coins and spends CostAmount. It then closes the panel, opens the earn panel with the reward, and
 * sends the salesman off with Leave. Without enough coins an alert shows and the panel stays open.
 * The close button sends him off with LeaveSadly instead.
 */
using MTD.Business;
using UnityEngine;
using UnityEngine.UI;

namespace MTD.Views
{
    /// <summary>
    /// The salesman's offer: CostAmount coins for ReceiveAmount of the offer's currency. Buying
    /// sends him away happy, refusing sends him away sad.
    /// </summary>
    public class SalesmanPanelView : BasePausePanelView
    {
        public Text DialogText;
        public Text DescriptionText;
        public Image ReceiveIcon;
        public Text ReceiveAmountText;
        public Text CostAmountText;

        public void Init()
        {
            RefreshLanguage();
            var salesman = UserService.UserSalesman;
            var offer = salesman.SalesmanOffer;
            DialogText.text = UserService.GetOtherText(OtherTextType.SalesmanOfferDialog, offer.SalesmanOfferId);
            DescriptionText.text = UserService.GetOtherText(OtherTextType.SalesmanOfferDescription, offer.SalesmanOfferId);
            // Event stones show the event tower's stone; the other offers show their currency.
            ReceiveIcon.sprite = ViewManager.UIAtlas.GetSprite(offer.OfferType == OfferType.Stone
                ? UserService.GetUserTowerGroupByTowerId(UserService.GetUserEvent(offer.EventId).Event.TowerId).UltraStoneSpriteName
                : CurrencyIcon.GetIconName(offer.OfferType));
            // Receive amount is prefixed with "x" to read as a quantity.
            ReceiveAmountText.text = "x" + Converters.ShortenNumberText(salesman.ReceiveAmount);
            CostAmountText.text = Converters.ShortenNumberText(salesman.CostAmount);
        }

        /// <summary>
        /// The reward panel credits the reward when it is shown.
        /// </summary>
        public void OnBuyButtonClick()
        {
            var salesman = UserService.UserSalesman;
            // When coins fall short the salesman's action is left unchanged, so he stays and the
            // offer can be taken later.
            if (!UserService.CanSpendCoin(salesman.CostAmount))
            {
                SoundManager.PlayButtonClose();
                ViewManager.AlertPanelView.Show(true);
                ViewManager.AlertPanelView.Init(string.Format(UserService.GetUIText("NotEnoughText"), UserService.GetUIText("CoinsText")));
                return;
            }

            SoundManager.PlayButtonUpgrade();
            // Coins are spent before the panel closes. Close itself sets no salesman action, so a
            // purchase does not also send him away sad.
            UserService.SpendCoin(salesman.CostAmount);
            Close();
            // The earn panel is shown before Init gives it the reward.
            ViewManager.EarnPanelView.Show(true);
            if (salesman.SalesmanOffer.OfferType == OfferType.Stone)
            {
                // Stone offers credit by event id, with the amount cast to int.
                ViewManager.EarnPanelView.Init(salesman.SalesmanOffer.EventId, (int)salesman.ReceiveAmount);
            }
            else
            {
                ViewManager.EarnPanelView.Init(salesman.SalesmanOffer.OfferType, salesman.ReceiveAmount);
            }
            UserService.UpdateSalesmanAction(NpcActionType.Leave);
        }

        public override void OnCloseButtonClick()
        {
            base.OnCloseButtonClick();
            // Runs after the base close, so only a refusal through the close button marks the
            // salesman as leaving sadly.
            UserService.UpdateSalesmanAction(NpcActionType.LeaveSadly);
        }
    }
}
