/*
 * Shows one save slot's coins, gems and owned-monster count, either from a server save record or,
 * when Init gets null, from the live user data. Init copies the figures into fields, and
 * RefreshLanguage turns them into localized labels, so a language change redraws the same numbers.
 * A click reports back which kind of slot this is.
 */
#region

using System;
using System.Linq;
using MTD.Business;
using MTD.Services;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

#endregion

namespace MTD.Views
{
    public class FBSaveElementView : BaseElementView
    {
        public Text TitleText;
        public Text CoinsText;
        public Text GemsText;
        public Text MonsterCount;

        private Action<bool> _cb;
        private long _coins;
        private long _gems;
        private long _monsterCount;
        private long _serverUpdatedTime;
        private bool _isServerSave;

        public void Init(FBSaveDataInfo data, Action<bool> cb)
        {
            _cb = cb;

            // A null record means the device's own progress. The monster count is the number of
            // owned towers in the user's tower dictionary, and the zero server time later selects
            // the current-save title.
            if(data == null)
            {
                _coins = UserService.UserData.UserCoin;
                _gems = UserService.UserData.UserGem;
                _monsterCount = UserService.UserTowerDict.Values.Where(x => x.IsOwned).Count();
                _serverUpdatedTime = 0;
                _isServerSave = false;
            }
            else
            {
                _coins = data.Coins;
                _gems = data.Gems;
                _monsterCount = data.OwnedTower;
                _serverUpdatedTime = data.LastServerUpdatedTime;
                _isServerSave = true;
            }

            RefreshLanguage();
        }

        public override void RefreshLanguage()
        {
            base.RefreshLanguage();
            CoinsText.text = $"{UserService.GetUIText("CoinsText")}: {_coins}";
            GemsText.text = $"{UserService.GetUIText("GemsText")}: {_gems}";
            MonsterCount.text = $"{UserService.GetUIText("MonsterCountText")}: {_monsterCount}";

            // Zero marks the local slot, so a server record whose time is also zero gets the same
            // title.
            if (_serverUpdatedTime == 0)
            {
                TitleText.text = UserService.GetUIText("CurrentSaveText");
            }
            else
            {
                // The server time is seconds since the Unix epoch in UTC, shown in local time. For
                // example, 86400 becomes Jan 02, 1970 (00:00) UTC before conversion.
                var date = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                date = date.AddSeconds(_serverUpdatedTime).ToLocalTime();
                TitleText.text = $"{UserService.GetUIText("DateText")}: {date.ToString("MMM dd, yyyy (HH:mm)")}";
            }
        }

        public void OnBtnClick()
        {
            // With no callback set, for instance before Init, the click does nothing.
            if(_cb != null)
            {
                _cb(_isServerSave);
            }
        }
    }
}
