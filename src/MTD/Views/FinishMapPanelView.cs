/*
 * Base end-of-map panel. Init dims the screen, plays the lose-wave sound, loads the current user
 * map and sets the description. The continue button may grant a tower reward before returning to
 * map selection. Subclasses call base.Init first and then add their own labels. Init must run
 * before OnContinueButtonClick, which reads the cached map.
 */
using MTD.Business;
using MTD.Models;
using MTD.Services;
using Melsatra;
using UnityEngine;
using UnityEngine.UI;
using System.Linq.Expressions;

namespace MTD.Views
{
    public class FinishMapPanelView : BasePausePanelView
    {
        private UserMap _currentMap;
        public Text DescriptionText;

        public virtual void Init()
        {
            ViewManager.TransitionOverlayView.ShowBlackOutOverlay();
            SoundManager.Play("sfx_lose_wave");
            _currentMap = UserService.GetUserMap(UserService.UserData.CurrentMapId);

            // "Insane" maps get fixed text, and every other type names the map's boss in the
            // formatted text.
            if (_currentMap.Map.MapType == "Insane")
            {
                DescriptionText.text = UserService.GetUIText("FinishMapPanelText4");
            }
            else
            {
                DescriptionText.text = string.Format(UserService.GetUIText("FinishMapPanelText3"), UserService.GetEnemyText("Name", _currentMap.Map.BossEnemyId));
            }

            RefreshLanguage();
        }

        public void OnContinueButtonClick()
        {
            SoundManager.PlayButtonGeneral();

            // A reward is only considered on the first completion of a map that names a reward
            // tower id above zero.
            if (_currentMap.CompleteCount == 1 && _currentMap.Map.RewardTowerId > 0)
            {
                var giveReward = false;
                var userTower = UserService.GetUserTower(_currentMap.Map.RewardTowerId);

                // No user tower record means no reward. A tower at gacha level 0 qualifies without
                // checking Rewarded. An already levelled tower qualifies only if its
                // BlockGachaType is "BundleOrFinishMap" and this map has not paid out yet.
                if (userTower != null)
                {
                    if (userTower.GachaLevel == 0)
                    {
                        giveReward = true;
                    }
                    else
                    {
                        if (userTower.Tower != null && userTower.Tower.BlockGachaType == "BundleOrFinishMap")
                        {
                            if (!_currentMap.Rewarded)
                            {
                                giveReward = true;
                            }
                        }
                    }
                }

                if (giveReward)
                {
                    // Rewarded is set and saved at most once per map, so the "BundleOrFinishMap"
                    // case cannot pay out twice.
                    if(!_currentMap.Rewarded)
                    {
                        _currentMap.Rewarded = true;
                        UserMapDao.Save(_currentMap);
                    }

                    // The reward is a Legendary piece of that tower, and its gacha results are
                    // animated before map selection opens.
                    var results = UserService.GachaTowerPiece("Coin", 0, "Legendary", _currentMap.Map.RewardTowerId);
                    ViewManager.ShowGachaAnimation(results);
                }
            }

            ViewManager.NewSelectMapPanelView.Init();
            ViewManager.NewSelectMapPanelView.Show();
        }
    }
}
