/*
 * Shows the user's coin, gem, orb and power-stone balances as shortened text. Init binds to the
 * shared UserData and subscribes one handler per balance property so each text follows later
 * changes. It then calls every handler once to fill the texts immediately. The subscriptions are
 * registered through AddDisposable, and the power-stone and orb backgrounds are shown one at a
 * time.
 */
using MTD.Business;
using Melsatra;
using UnityEngine;
using UnityEngine.UI;

namespace MTD.Views
{
    public class TopCurrencyView : BasePanelView
    {
        public Text CoinText;
        public Text GemText;
        public Text OrbText;
        public Text PowerStoneText;
        public GameObject PowerStoneBg;
        public GameObject OrbBg;

        public UserData UserData
        {
            get;
            set;
        }

        public void Init()
        {
            // The handlers read this property, so they depend on Init having set it first.
            UserData = UserService.UserData;
            AddDisposable(PropertyWeakSubscription.Subscribe<UserData, long>(UserData, () => UserData.UserCoin, OnUserCoinChanged));
            AddDisposable(PropertyWeakSubscription.Subscribe<UserData, long>(UserData, () => UserData.UserGem, OnUserGemChanged));
            AddDisposable(PropertyWeakSubscription.Subscribe<UserData, long>(UserData, () => UserData.UserOrb, OnUserOrbChanged));
            AddDisposable(PropertyWeakSubscription.Subscribe<UserData, long>(UserData, () => UserData.UserPowerStone, OnUserPowerStoneChanged));
            // Fills the texts with the current values right away instead of waiting for the first
            // change.
            OnUserCoinChanged();
            OnUserGemChanged();
            OnUserOrbChanged();
            OnUserPowerStoneChanged();
            UpdateShowPowerStone();
        }

        public void UpdateShowPowerStone()
        {
            PowerStoneBg.SetActive(UserService.CanPowerStoneShow());
            // Reads the activeSelf value just set above, so the orb background is shown exactly
            // when the power stone is hidden.
            OrbBg.SetActive(!PowerStoneBg.activeSelf);
        }

        public void OnUserCoinChanged()
        {
            CoinText.text = Converters.ShortenNumberText(UserData.UserCoin);
        }

        public void OnUserGemChanged()
        {
            GemText.text = Converters.ShortenNumberText(UserData.UserGem);
        }

        public void OnUserOrbChanged()
        {
            OrbText.text = Converters.ShortenNumberText(UserData.UserOrb);
        }

        public void OnUserPowerStoneChanged()
        {
            PowerStoneText.text = Converters.ShortenNumberText(UserData.UserPowerStone);
        }
    }
}
