/*
 * Shows one invite-reward row: the number of accepted invites needed, and either a tower reward or
 * a coin, gem or orb amount. Init binds the row's UserFriendInvite, picks sprites and colours by
 * reward type and rarity, and then sets the claim state. The code treats State 2 as claimed.
 * UpdateClaimState shows the claim button only for unclaimed rows whose invite amount has been
 * reached. Tapping the button only hands the row to the callback supplied by the owning panel,
 * which grants the reward.
 */
using MTD.Business;
using UnityEngine;
using UnityEngine.UI;

namespace MTD.Views
{
    public class FBInviteFriendElementView : BaseUIView
    {
        private UserFriendInvite _userFriendInvite;
        private System.Action<FBInviteFriendElementView> _claimCB;

        public Image ImageBg;
        public GameObject CurrencyContainer;
        public Image ImageRewardCurrency;
        public Text TextRewardCurrency;
        public GameObject TowerContainer;
        public Image ImageTower;
        public Text TextRare;
        public GameObject BtnClaim;
        public Image ImageCollectedMask;
        public Text TextCount;

        /// <summary>
        /// Both return defaults (0 and false) before Init has bound an invite, so the panel can
        /// query rows safely at any time.
        /// </summary>
        public int InviteAmount { get { return _userFriendInvite != null ? _userFriendInvite.InviteAmount : 0; } }
        public bool Claimed { get { return _userFriendInvite != null ? _userFriendInvite.State == 2 : false; } }
        public UserFriendInvite UserFriendInvite { get { return _userFriendInvite; } }

        public void Init(UserFriendInvite ufi, int currentInvitedCount, System.Action<FBInviteFriendElementView> claimCB)
        {
            _userFriendInvite = ufi;
            _claimCB = claimCB;
            CurrencyContainer.SetActive(false);
            TowerContainer.SetActive(false);
            TextCount.text = _userFriendInvite.InviteAmount.ToString();

            // For tower rewards, RewardAmount carries the tower id passed to GetUserTower and
            // GetTower, not a quantity.
            if (_userFriendInvite.FriendInvite.RewardType == "tower")
            {
                var userTower = UserService.GetUserTower(_userFriendInvite.FriendInvite.RewardAmount);
                if (userTower != null && userTower.Tower != null)
                {
                    var tower = userTower.Tower;
                    // Only Legendary towers get their own background; every other rarity shares
                    // the common one.
                    if (tower.Rarity == "Legendary")
                        ImageBg.sprite = ViewManager.UIAtlas.GetSprite("addfriend_reward_tower_legendary");
                    else
                        ImageBg.sprite = ViewManager.UIAtlas.GetSprite("addfriend_reward_tower_common");
                    // A rarity outside these four leaves the label colour unchanged.
                    if (tower.Rarity == "Common")
                        TextRare.color = new Color32(193, 227, 255, 255);
                    else if (tower.Rarity == "Rare")
                        TextRare.color = new Color32(115, 235, 255, 255);
                    else if (tower.Rarity == "Epic")
                        TextRare.color = new Color32(255, 138, 255, 255);
                    else if (tower.Rarity == "Legendary")
                        TextRare.color = new Color32(250, 240, 74, 255);
                    ImageTower.sprite = ViewManager.GetTowerSprite(userTower);
                    ImageTower.SetNativeSize();
                }
                // The tower container is shown even when the tower lookup fails, in which case the
                // background and sprite keep their previous values.
                TowerContainer.SetActive(true);
            }
            else
            {
                ImageBg.sprite = ViewManager.UIAtlas.GetSprite("addfriend_reward");
                CurrencyContainer.SetActive(true);
                TextRewardCurrency.text = _userFriendInvite.FriendInvite.RewardAmount.ToString();
                // An unrecognised currency type still shows the amount but keeps the existing icon
                // and colour.
                if (_userFriendInvite.FriendInvite.RewardType == "coin")
                {
                    ImageRewardCurrency.sprite = ViewManager.UIAtlas.GetSprite("icon_coin");
                    TextRewardCurrency.color = new Color32(250, 240, 74, 255);
                }
                else if (_userFriendInvite.FriendInvite.RewardType == "gem")
                {
                    ImageRewardCurrency.sprite = ViewManager.UIAtlas.GetSprite("icon_gem");
                    TextRewardCurrency.color = new Color32(255, 138, 255, 255);
                }
                else if (_userFriendInvite.FriendInvite.RewardType == "orb")
                {
                    ImageRewardCurrency.sprite = ViewManager.UIAtlas.GetSprite("icon_orb");
                    TextRewardCurrency.color = new Color32(174, 249, 75, 255);
                }
            }
            UpdateClaimState(currentInvitedCount);
            RefreshLanguage();
        }

        /// <summary>
        /// For example, a row needing 5 invites hides its button at 4 accepted and shows it at 5.
        /// Once claimed, the button hides and the collected mask shows instead.
        /// </summary>
        public void UpdateClaimState(int currentInvitedCount)
        {
            BtnClaim.SetActive(_userFriendInvite.State != 2
                && _userFriendInvite.InviteAmount <= currentInvitedCount);
            ImageCollectedMask.gameObject.SetActive(_userFriendInvite.State == 2);
        }

        /// <summary>
        /// The rarity label is looked up by the key rarity + "Text", e.g. "EpicText", so it is
        /// re-localised on every language change.
        /// </summary>
        public override void RefreshLanguage()
        {
            base.RefreshLanguage();
            if (_userFriendInvite != null && _userFriendInvite.FriendInvite.RewardType == "tower")
            {
                var tower = UserService.GetTower(_userFriendInvite.FriendInvite.RewardAmount);
                if (tower != null)
                {
                    TextRare.text = UserService.GetUIText(tower.Rarity + "Text");
                }
            }
        }

        /// <summary>
        /// The sound plays even when no callback is set.
        /// </summary>
        public void BtnClick()
        {
            SoundManager.PlayButtonGeneral();
            if (_claimCB != null)
                _claimCB(this);
        }
    }
}
