/*
 * Extends the finish panel for element maps with the run's total damage, the rank it reaches and
 * the rank reward, all read from the current map's level and UserData.TotalDamage. Scores go to a
 * Facebook leaderboard chosen by level: mode 2 for "Hard", 1 for anything else. The ranking button
 * either opens the leaderboard or, when logged out, starts a login and submits the current damage
 * once it succeeds.
 */
using MTD.Business;
using MTD.Services;
using UnityEngine;
using UnityEngine.UI;

namespace MTD.Views
{
    public class FinishElementMapPanelView : FinishMapPanelView
    {
        public Text RankText;
        public Text DamageText;
        public Text RewardValueText;

        public override void Init()
        {
            // base.Init sets up the overlay, sound, description and cached user map before these
            // labels are filled.
            base.Init();
            var map = UserService.GetMap(UserService.UserData.CurrentMapId);
            DamageText.text = $"{UserService.GetUIText("DamageText")}: {Converters.ShortDamageNumber(UserService.UserData.TotalDamage)}";
            RankText.text = $"{UserService.GetUIText("RankText")} {UserService.GetRank(map.MapLevel, UserService.UserData.TotalDamage)}";
            var award = UserService.GetRankReward(map.MapLevel, UserService.UserData.TotalDamage);
            RewardValueText.text = $"+{award}";

            // A logged-in player's new best goes to its board, as the log-in branch submits it.
            var maxDamage = map.MapLevel == "Hard" ? UserService.UserData.ElementHardMaxDamage : UserService.UserData.ElementNormalMaxDamage;
            // The submission needs TotalDamage to equal the stored best for this level, so a run
            // below that best submits nothing here.
            if (FacebookService.IsLoggedIn && maxDamage == UserService.UserData.TotalDamage)
            {
                FacebookService.SubmitScore(map.MapLevel == "Hard" ? 2 : 1, maxDamage);
            }
        }

        public void OnBtnSelectMapClick()
        {
            SoundManager.PlayButtonGeneral();
            ViewManager.NewSelectMapPanelView.Init();
            ViewManager.NewSelectMapPanelView.Show();
        }

        public void OnBtnRankingClick()
        {
            SoundManager.PlayButtonGeneral();

            if (!FacebookService.IsLoggedIn)
            {
                // After a login the leaderboard is not opened. The callback only submits this
                // run's damage, and only for "Element" maps, whether or not it is the best.
                ViewManager.ShowFBLogin(false, () =>
                {
                    if (FacebookService.IsLoggedIn)
                    {
                        var map = UserService.GetMap(UserService.UserData.CurrentMapId);

                        if (map.MapType == "Element")
                        {
                            var mode = 0;

                            if(map.MapLevel == "Hard")
                            {
                                mode = 2;
                            }
                            else
                            {
                                mode = 1;
                            }

                            FacebookService.SubmitScore(mode, UserService.UserData.TotalDamage);
                        }
                    }
                });
            }
            else
            {
                var map = UserService.GetMap(UserService.UserData.CurrentMapId);
                // Show comes before Init here, the reverse of the order used by the map-select
                // button.
                ViewManager.LeaderboardPanelView.Show();
                ViewManager.LeaderboardPanelView.Init(map);
            }
        }
    }
}
