/*
 * Drives the invite-friends reward panel. Init builds one row per invite tier from 1 to 20 that
 * has a reward, but only on the first call. It also records the first two tower-reward tiers for
 * the header's middle and end slots. UpdateUI syncs every row, the header slots and the progress
 * bar with FacebookService.AcceptedInviteCount. It runs after building, after each claim and after
 * a server check, which Init triggers at most once per 300 s of real time. The invite button runs
 * the login flow first when needed, then sends the invite.
 */
using MTD.Business;
using MTD.Services;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MTD.Views
{
    public class FBInviteFriendPanelView : BasePausePanelView
    {
        #region Component

        //Tower Invite
        public Image ImageMiddleTower;
        public Image ImageMiddleGlow;
        public Image ImageMiddleCollected;
        public Text TextMiddleCount;
        public Image ImageEndTower;
        public Image ImageEndGlow;
        public Image ImageEndCollected;
        public Text TextEndCount;
        //Bar
        public Image ImageInviteBar;
        public Text TextInvitedCount;
        //BtnInvite
        public Text TextInviteOrClaim;
        public GameObject FBInviteFriendElementPrefab;
        public GameObject GridLayout;

        #endregion

        #region Private Fields

        /// <summary>
        /// Starts at 0. An Init at 120 s after launch skips the server check, one at 400 s runs it
        /// and stores 400, and one at 600 s skips again.
        /// </summary>
        private float _lastUpdateTime;
        private List<FBInviteFriendElementView> _elementList;

        #endregion

        #region Const
        private const int MiddleTowerIndex = 10;
        private const int EndTowerIndex = 10;

        #endregion

        #region Intermediary Data

        /// <summary>
        /// 0 means "not assigned yet"; tiers start at 1, so 0 never matches a real tier.
        /// </summary>
        private int _middleTowerIndex;
        private int _endTowerIndex;

        #endregion

        #region Properties

        private List<FBInviteFriendElementView> ElementList
        {
            get
            {
                if (_elementList == null)
                {
                    _elementList = new List<FBInviteFriendElementView>();
                }

                return _elementList;
            }
        }

        #endregion

        public void Init()
        {
            // Rows are created only once; later calls reuse them and only refresh state and text.
            if (ElementList.Count == 0)
            {
                var maxInviteCount = 20;
                for (int i = 1; i <= maxInviteCount; i++)
                {
                    var inviteInfo = UserService.GetUserFriendInvite(i);
                    if (inviteInfo != null && inviteInfo.FriendInvite != null)
                    {
                        var elementObject = Instantiate(FBInviteFriendElementPrefab);
                        elementObject.transform.SetParent(GridLayout.transform, false);
                        var element = elementObject.GetComponent<FBInviteFriendElementView>();
                        element.Init(inviteInfo, FacebookService.AcceptedInviteCount, ClaimCB);
                        ElementList.Add(element);

                        if (inviteInfo.FriendInvite.RewardType == "tower")
                        {
                            var rewardTower = UserService.GetUserTower(inviteInfo.FriendInvite.RewardAmount);

                            // The first tower tier fills the middle slot and the second fills the
                            // end slot. Any later tower tiers get rows but no header slot.
                            if (_middleTowerIndex == 0)
                            {
                                _middleTowerIndex = i;
                                TextMiddleCount.text = i.ToString();
                                ImageMiddleTower.sprite = ViewManager.GetTowerSprite(rewardTower);
                            }
                            else if (_endTowerIndex == 0)
                            {
                                _endTowerIndex = i;
                                TextEndCount.text = i.ToString();
                                ImageEndTower.sprite = ViewManager.GetTowerSprite(rewardTower);
                            }
                        }
                    }
                }
            }

            UpdateUI();

            Debug.Log("current time:" + Time.realtimeSinceStartup);
            Debug.Log("last update time:" + _lastUpdateTime);

            // After 5 mins
            if (Time.realtimeSinceStartup - _lastUpdateTime > 300)
            {
                // The timestamp is stored before the request, so another Init within 300 s does
                // not start a second check while this one is pending.
                _lastUpdateTime = Time.realtimeSinceStartup;
                FacebookService.CheckInviteSuccess(() =>
                {
                    UpdateUI();
                });
            }

            RefreshLanguage();
        }

        /// <summary>
        /// The State 2 guard stops a reward from being granted twice. UpdateUI runs in either case,
        /// so the row's button and the header refresh after the claim.
        /// </summary>
        private void ClaimCB(FBInviteFriendElementView fev)
        {
            var userFriendInvite = fev.UserFriendInvite;
            if (userFriendInvite.State != 2)
            {
                // The row is marked claimed before the reward is shown.
                UserService.ChangeInviteToClaimState(userFriendInvite);

                if (userFriendInvite.FriendInvite.RewardType == "tower")
                {
                    // The tower id travels in RewardAmount, and the resulting list is shown
                    // through the gacha animation.
                    var gachaList = UserService.GachaTowerPiece("Coin", 0, "Common",
                        userFriendInvite.FriendInvite.RewardAmount);
                    ViewManager.ShowGachaAnimation(gachaList);
                }
                else
                {
                    // The earn panel is shown before Init; for a reward type other than coin, gem
                    // or orb, it stays open without being initialised.
                    ViewManager.EarnPanelView.Show();
                    if (userFriendInvite.FriendInvite.RewardType == "coin")
                    {
                        ViewManager.EarnPanelView.Init("Coin", userFriendInvite.FriendInvite.RewardAmount);
                    }
                    else if (userFriendInvite.FriendInvite.RewardType == "gem")
                    {
                        ViewManager.EarnPanelView.Init("Gem", userFriendInvite.FriendInvite.RewardAmount);
                    }
                    else if (userFriendInvite.FriendInvite.RewardType == "orb")
                    {
                        ViewManager.EarnPanelView.Init("Orb", userFriendInvite.FriendInvite.RewardAmount);
                    }
                }
            }

            UpdateUI();
        }

        public override void RefreshLanguage()
        {
            base.RefreshLanguage();
            TextInviteOrClaim.text = UserService.GetUIText("InviteFriendsText");
            foreach (var element in ElementList)
            {
                element.RefreshLanguage();
            }
        }

        private void UpdateUI()
        {
            string inviteNeededText = UserService.GetUIText("InviteRewardMessageText");
            foreach (var element in ElementList)
            {
                element.UpdateClaimState(FacebookService.AcceptedInviteCount);
                // Header slots are matched by comparing each row's invite amount with the tier
                // numbers recorded in Init.
                if (element.InviteAmount == _middleTowerIndex)
                {
                    TextMiddleCount.gameObject.SetActive(!element.Claimed);
                    ImageMiddleCollected.gameObject.SetActive(element.Claimed);
                }
                else if (element.InviteAmount == _endTowerIndex)
                {
                    TextEndCount.gameObject.SetActive(!element.Claimed);
                    ImageEndCollected.gameObject.SetActive(element.Claimed);
                }
            }
            var invitedCount = FacebookService.AcceptedInviteCount;
            // The goal is the last row's invite amount, as tiers can skip amounts (1, 3, 5, ...).
            // The count is capped at it so the bar never goes past full; with a last tier of 20
            // and 25 accepted it shows 20/20. With no rows the fill divides by zero.
            var inviteGoal = ElementList.Count > 0 ? ElementList[ElementList.Count - 1].InviteAmount : 0;
            if (invitedCount > inviteGoal)
                invitedCount = inviteGoal;
            ImageInviteBar.fillAmount = ((float)invitedCount) / inviteGoal;
            TextInvitedCount.text = string.Format("{0}/{1}", invitedCount, inviteGoal);
        }

        AppsFlyerService _appsFlyerService;
        /// <summary>
        /// Resolved lazily and cached; while it is still null, each access tries again.
        /// </summary>
        AppsFlyerService AppsFlyerService
        {
            get
            {
                if (_appsFlyerService == null)
                    Melsatra.SC.TryResolve(out _appsFlyerService);
                return _appsFlyerService;
            }
        }

        private void InviteFriend()
        {
            FacebookService.InviteFriend(
                UserService.GetUIText("FbInviteFriendsTitle"),
                UserService.GetUIText("FbInviteFriendsTitle"),
                success =>
                {
                    // The invite event is tracked only when the invite succeeded and the tracking
                    // service could be resolved.
                    if (success && AppsFlyerService != null)
                    {
                        AppsFlyerService.TrackEvent("facebook_invite", new Dictionary<string, string>());
                    }
                }
            );
        }

        public void OnBtnInviteOrClaimClick()
        {
            SoundManager.PlayButtonGeneral();
            // The panel hides while the login flow runs. On return it reappears and pauses the
            // game again, and it invites only if the login actually succeeded.
            if (!FacebookService.IsLoggedIn)
            {
                gameObject.SetActive(false);
                ViewManager.ShowFBLogin(false, () =>
                {
                    gameObject.SetActive(true);
                    ViewManager.PauseGame();
                    if (FacebookService.IsLoggedIn)
                        InviteFriend();
                });
            }
            else
            {
                InviteFriend();
            }
        }

        public override void Close()
        {
            base.Close();
            // Refreshes the HUD invite button so it reflects claims made while the panel was open.
            ViewManager.HUDView.UpdateFBInviteButton();
        }
    }
}
