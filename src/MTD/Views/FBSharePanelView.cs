/*
 * Shows one button that either shares a post, when the player is already logged in to Facebook, or
 * starts a login. Init fixes the mode from the login state at that moment, and OnBtnClick acts on
 * it. A success closes the panel, records the share or login, and opens the earn panel. Close
 * always runs the optional callback passed to Init.
 */
using System;
using MTD.Services;
using UnityEngine;
using UnityEngine.UI;

namespace MTD.Views
{
    public class FBSharePanelView : BasePausePanelView
    {
        public Text TextTitle;
        public Text TextButton;
        private bool isShare = false;
        private Action _cb;

        public void Init(Action cb = null)
        {
            _cb = cb;
            isShare = FacebookService.IsLoggedIn;

            if (isShare)
            {
                TextTitle.text = UserService.GetUIText("ShareTitleText");
                TextButton.text = UserService.GetUIText("ShareText");
            }
            else
            {
                TextTitle.text = UserService.GetUIText("LoginTitleText");
                TextButton.text = UserService.GetUIText("LoginText");
            }

            RefreshLanguage();
        }

        public void OnBtnClick()
        {
            // A failed or cancelled post leaves the panel open with nothing recorded.
            if(isShare)
            {
                FacebookService.SharePost("http://www.studio.example/game/mtd/share.html", (posted) =>
                {
                    if(posted)
                    {
                        Close();
                        UserService.UpdateFBShare(1);
                        ViewManager.EarnPanelView.Show();
                        ViewManager.EarnPanelView.Init("Gem", 60, true);
                    }
                });
            }
            else
            {
                FacebookService.Login((loggedIn) =>
                {
                    // The attempt is tracked whether it succeeds or fails, tagged as coming from
                    // the share panel.
                    UserService.TapjoyTrackEvent(loggedIn ? "FacebookLogin_Success" : "FacebookLogin_Fail"
                        , 1
                        , 0
                        , "share");

                    if (loggedIn)
                    {
                        // Close runs first, so the Init callback fires before the earn panel
                        // opens. Once that panel finishes, FBLoginShotCut is called.
                        Close();
                        UserService.UpdateFBLogin();
                        ViewManager.EarnPanelView.Show();
                        ViewManager.EarnPanelView.Init("Gem", 60, true, ()=> { ViewManager.FBLoginShotCut(); });
                    }
                });
            }
        }

        public override void Close()
        {
            base.Close();

            if (_cb != null)
            {
                _cb();
            }
        }
    }
}
