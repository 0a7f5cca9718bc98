/*
 * Renders one server mail row with its title, its message and an icon chosen from the type of the
 * first reward only. Init can be called again on a reused row, because every branch either sets
 * and shows the icon or hides it. Clicking the reward button hands this row to the mail panel,
 * which removes the mail and grants its reward.
 */
using MTD.Business;
using Melsatra;
using UnityEngine;
using UnityEngine.UI;

namespace MTD.Views
{
    public class ServerMailElementView : BaseElementView
    {
        public Text MailMessageText;
        public Text MailTitleText;
        public Image MailCurrencyIcon;

        /// <summary>
        /// Kept so the panel can read the mail id when this row is collected.
        /// </summary>
        public Melsatra.MailService.MailInfo MailInfo { get; set; }
        
        public void Init(Melsatra.MailService.MailInfo mailInfo)
        {
            MailInfo = mailInfo;
            
            MailTitleText.text = MailInfo.Title;
            MailMessageText.text = MailInfo.Message;

            // With no rewards the icon is hidden, so a reused pooled row keeps no stale icon.
            if (MailInfo.RewardList.Count > 0)
            {
                var reward = MailInfo.RewardList[0];
                // Only some reward types have an icon here. Others, such as gem_no_ads or
                // double_speed, which the panel can still grant, fall to default and show no icon.
                switch (reward.RewardType)
                {
                    case "coin":
                        MailCurrencyIcon.sprite = ViewManager.UIAtlas.GetSprite("icon_coin");
                        // SetNativeSize resizes the image to each sprite's own size, so icons of
                        // different dimensions keep their proportions instead of taking the
                        // previous icon's size.
                        MailCurrencyIcon.SetNativeSize();
                        MailCurrencyIcon.gameObject.SetActive(true);
                        break;
                    case "gem":
                        MailCurrencyIcon.sprite = ViewManager.UIAtlas.GetSprite("icon_gem");
                        MailCurrencyIcon.SetNativeSize();
                        MailCurrencyIcon.gameObject.SetActive(true);
                        break;
                    case "learning":
                        MailCurrencyIcon.sprite = ViewManager.UIAtlas.GetSprite("icon_orb");
                        MailCurrencyIcon.SetNativeSize();
                        MailCurrencyIcon.gameObject.SetActive(true);
                        break;
                    case "power_stone":
                        MailCurrencyIcon.sprite = ViewManager.UIAtlas.GetSprite("icon_power");
                        MailCurrencyIcon.SetNativeSize();
                        MailCurrencyIcon.gameObject.SetActive(true);
                        break;
                    case "tower":
                        MailCurrencyIcon.sprite = ViewManager.UIAtlas.GetSprite("icon_tower");
                        MailCurrencyIcon.SetNativeSize();
                        MailCurrencyIcon.gameObject.SetActive(true);
                        break;
                    case "evo_gem":
                        MailCurrencyIcon.sprite = ViewManager.UIAtlas.GetSprite(CurrencyIcon.GetIconName("EvoGem"));
                        MailCurrencyIcon.SetNativeSize();
                        MailCurrencyIcon.gameObject.SetActive(true);
                        break;
                    default:
                        MailCurrencyIcon.gameObject.SetActive(false);
                        break;
                }
            }
            else
            {
                MailCurrencyIcon.gameObject.SetActive(false);
            }
            UpdateScrollRect();
        }
        
        public void OnRewardButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            // The panel decides the outcome: this row goes back to the pool only after the server
            // confirms the removal.
            ViewManager.ServerMailPanelView.CollectMail(this);
        }
    }
}
