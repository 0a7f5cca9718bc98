/*
 * Lists the user's server mail and collects rewards from it, reusing row objects through a queue
 * pool. Init asks ServerMailService for the list and builds one row per mail in the callback.
 * CollectMail asks the mail service to remove one mail; once it answers with the removed mail, the
 * first reward is granted and the row returns to the pool. Close pools every visible row and
 * empties List, so the next Init starts from an empty list. The loading text is shown around each
 * server request and hidden in its callback.
 */
using System.Collections;
using System.Collections.Generic;
using MTD.Services;
using Melsatra;
using UnityEngine;
using UnityEngine.UI;

namespace MTD.Views
{
    public class ServerMailPanelView : BasePanelView
    {
        /// <summary>
        /// Filled lazily by the ServerMailService property; read it through that property, not
        /// through this field.
        /// </summary>
        private ServerMailService _ServerMailService;
        
        public Text MailCountText;
        public LayoutGroup ServerMailElementGrid;
        public GameObject ServerMailElementPrefab;

        /// <summary>
        /// Parent for pooled rows that are not in use, which keeps them out of the visible grid.
        /// </summary>
        public RectTransform CacheElementObject;
        public Text NoMailText;

        /// <summary>
        /// Used only in the count label, for example 12 mails show as "12 / 30"; nothing here stops
        /// the list from growing past it.
        /// </summary>
        public const int MAX_MAIL_COUNT = 30;
        
        public List<ServerMailElementView> List = new List<ServerMailElementView>();
        public Queue<ServerMailElementView> CacheQueue = new Queue<ServerMailElementView>();

        public ServerMailService ServerMailService
        {
            get
            {
                // Resolved through SC on first access and cached, so later reads skip the lookup.
                if (_ServerMailService == null)
                {
                    _ServerMailService = SC.Resolve<ServerMailService>();
                }

                return _ServerMailService;
            }
        }

        public void Init()
        {
            NoMailText.gameObject.SetActive(false);
            ViewManager.ShowLoadingText(true);
            // List is not cleared here; Close empties it, so rows from an earlier opening are not
            // kept. RefreshLanguage runs again at the end of the callback so that rows added here
            // pick up the current language.
            ServerMailService.GetMailList(mailInfoList =>
            {
                for (int i = 0; i < mailInfoList.Count; i++)
                {
                    var go = GetCacheElement();
                    go.transform.SetParent(ServerMailElementGrid.transform);
                    go.transform.localScale = Vector3.one;
                    var serverMailView = go.GetComponent<ServerMailElementView>();
                    serverMailView.Init(mailInfoList[i]);
                    
                    List.Add(serverMailView);
                }

                UpdateMailCount();
                ViewManager.ShowLoadingText(false);
                RefreshLanguage();
            }, false);

            // This runs right after the request is made, possibly before its callback has added
            // any rows.
            var scrollContent = GetComponentInChildren<VerticalLayoutGroup>().GetComponent<RectTransform>();
            scrollContent.anchoredPosition = new Vector2(scrollContent.anchoredPosition.x, 0);
            
            RefreshLanguage();
        }

        private void UpdateMailCount()
        {
            MailCountText.text = $"{List.Count} / {MAX_MAIL_COUNT}";
            
            NoMailText.gameObject.SetActive(List.Count == 0);
        }

        void CacheElement(ServerMailElementView view)
        {
            view.transform.SetParent(CacheElementObject.transform);
            CacheQueue.Enqueue(view);
        }

        /// <summary>
        /// A pooled row is detached from the cache parent with SetParent(null); the caller then
        /// attaches it to the grid and resets its scale.
        /// </summary>
        ServerMailElementView GetCacheElement()
        {
            if (CacheQueue.Count > 0)
            {
                var view = CacheQueue.Dequeue();
                view.transform.SetParent(null);
                return view;
            }

            var go = Instantiate(ServerMailElementPrefab);
            go.transform.localScale = Vector3.one;
            return go.GetComponent<ServerMailElementView>();
        }

        public void CollectMail(ServerMailElementView view)
        {
            ViewManager.ShowLoadingText(true);
                                        
            Melsatra.MailService.MailService.Instance.RemoveMail(view.MailInfo.MailId, mailInfo =>
            {
                // A null result leaves the row and the count unchanged; only the log records it.
                if (mailInfo != null)
                {
                    Melsatra.MailService.MailRewardInfo mailRewardInfo = null;
                    // Only the first reward is granted, which matches the icon the row shows.
                    if (mailInfo.RewardList.Count > 0)
                    {
                        mailRewardInfo = mailInfo.RewardList[0];
                        CollectMailReward(mailRewardInfo);
                    }
                    CacheElement(view);
                    List.Remove(view);

                    UpdateMailCount();
                }
                else
                {
                    Debug.Log("mail info is null maybe server problem");
                }

                ViewManager.ShowLoadingText(false);
            });
        }

        void CollectMailReward(Melsatra.MailService.MailRewardInfo mailRewardInfo)
        {
            if (mailRewardInfo == null)
            {
                return;
            }

            // Maps each reward type to the currency key the earn panel shows. gem and gem_no_ads
            // both show as Gem, and types not listed do nothing here.
            switch (mailRewardInfo.RewardType)
            {
                case "coin":
                    ViewManager.EarnPanelView.Show(true);
                    ViewManager.EarnPanelView.Init("Coin", mailRewardInfo.RewardValue, false, null);
                    break;
                case "learning":
                    ViewManager.EarnPanelView.Show(true);
                    ViewManager.EarnPanelView.Init("Orb", mailRewardInfo.RewardValue, false, null);
                    break;
                case "power_stone":
                    ViewManager.EarnPanelView.Show(true);
                    ViewManager.EarnPanelView.Init("PowerStone", mailRewardInfo.RewardValue, false, null);
                    break;
                case "evo_gem":
                    ViewManager.EarnPanelView.Show(true);
                    ViewManager.EarnPanelView.Init("EvoGem", mailRewardInfo.RewardValue, false, null);
                    break;
                case "gem":
                case "gem_no_ads":
                    ViewManager.EarnPanelView.Show(true);
                    ViewManager.EarnPanelView.Init("Gem", mailRewardInfo.RewardValue, false, null);
                    break;
                case "tower":
                    // Gives a free piece of the tower whose id is RewardValue.
                    ViewManager.ShowGachaAnimation(UserService.GachaTowerPiece("Coin", 0, "Common", (int)mailRewardInfo.RewardValue), null);
                    break;
                case "double_speed":
                    // double_speed enables the game speed option and reuses the bundle purchase
                    // success text for its alert.
                    UserService.EnableGameSpeed();
                    ViewManager.AlertPanelView.Show(true);
                    ViewManager.AlertPanelView.Init(UserService.GetUIText("BundlePurchaseSuccessText"), false, null);
                    break;

            }
        }

        public override void Close()
        {
            // Every row is pooled before List is cleared, so no row object is lost and the next
            // Init can reuse them all.
            for (int i = 0; i < List.Count; i++)
            {
                CacheElement(List[i]);
            }
            List.Clear();
            
            base.Close();
        }
        
        public override void RefreshLanguage()
        {
            foreach(var view in List)
            {
                view.RefreshLanguage();
            }
            
            base.RefreshLanguage();
        }
    }
}
