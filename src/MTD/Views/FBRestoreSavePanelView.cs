/*
 * Summarises a save, either the server's (last update time, coins, gems) or the current local
 * data. It reports the player's yes or no through a one-shot callback.
 */
using MTD.Business;
using MTD.Services;
using UnityEngine;
using UnityEngine.UI;

namespace MTD.Views
{
    public class FBRestoreSavePanelView : BasePanelView
    {
        public Text DateText;
        public Text CoinsText;
        public Text GemsText;

        FBSaveDataInfo _data;
        bool _isServerSave;
        System.Action<bool> _cb;

        public void Init(FBSaveDataInfo data, bool isServerSave, System.Action<bool> cb)
        {
            _isServerSave = isServerSave;
            _data = data;
            _cb = cb;

            long coins;
            long gems;
            if (_isServerSave)
            {
                coins = _data.Coins;
                gems = _data.Gems;
                // LastServerUpdatedTime is treated as seconds since the Unix epoch in UTC and
                // converted to the device's local time before formatting.
                var dt = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
                dt = dt.AddSeconds(_data.LastServerUpdatedTime).ToLocalTime();
                DateText.text = string.Format("{0}: {1}", UserService.GetUIText("DateText"), dt.ToString("MMM dd, yyyy (HH:mm)"));
            }
            else
            {
                DateText.text = UserService.GetUIText("CurrentSaveText");
                coins = UserService.UserData.UserCoin;
                gems = UserService.UserData.UserGem;
            }
            CoinsText.text = string.Format("{0}: {1}", UserService.GetUIText("CoinsText"), coins);
            GemsText.text = string.Format("{0}: {1}", UserService.GetUIText("GemsText"), gems);
            RefreshLanguage();
        }

        public void OnBtnYesClick()
        {
            OnBtnClick(true);
        }

        public void OnBtnNoClick()
        {
            OnBtnClick(false);
        }

        /// <summary>
        /// Closes before invoking. The callback is cleared first, so a double tap reports only one
        /// choice.
        /// </summary>
        public void OnBtnClick(bool yes)
        {
            SoundManager.PlayButtonGeneral();
            Close();
            if (_cb != null)
            {
                var cb = _cb;
                _cb = null;
                cb(yes);
            }
        }
    }
}
