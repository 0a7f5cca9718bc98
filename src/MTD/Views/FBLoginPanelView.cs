/*
 * Asks the player to connect their account. On connect it hides itself, shows a loading panel,
 * logs in and fetches the server save. The Init callback receives true and the fetched data on
 * success. It receives false and null when the player closes the panel or gives up after a fetch
 * error. A failed login only re-shows this panel. A failed fetch opens a retry dialog, and
 * declining opens a second dialog before giving up.
 */
using MTD.Services;
using System;
using UnityEngine;

namespace MTD.Views
{
    public class FBLoginPanelView : BasePausePanelView
    {
        /// <summary>
        /// Not cleared after use, so it can be invoked on both paths if the panel is later closed
        /// again.
        /// </summary>
        System.Action<bool, FBSaveDataInfo> _cb;

        public void Init(Action<bool, FBSaveDataInfo> cb = null)
        {
            _cb = cb;
            RefreshLanguage();
        }

        public override void OnCloseButtonClick()
        {
            base.OnCloseButtonClick();
            if (_cb != null)
                _cb(false, null);
        }

        public void OnBtnConnectNowClick()
        {
            gameObject.SetActive(false);
            ViewManager.ServerLoadingPanelView.Show();
            ViewManager.ServerLoadingPanelView.Init();
            FacebookService.Login((success) =>
            {
                if (success)
                {
                    FacebookService.GetData((serverSuccess, data) =>
                    {
                        ViewManager.ServerLoadingPanelView.Close();
                        // True when a save came back, and also when the fetch failed, so an
                        // unreachable server is treated as a possible save. A successful fetch
                        // with null data sets it false. It is reset to false only if the player
                        // gives up.
                        FacebookService.IsFoundSave = data != null || !serverSuccess;
                        if (serverSuccess)
                        {
                            Close();
                            if (_cb != null)
                            {
                                _cb(serverSuccess, data);
                            }
                        }
                        else
                        {
                            ViewManager.YesNoAlertPanelView.Show();
                            ViewManager.YesNoAlertPanelView.Init("", UserService.GetUIText("ServerErrorText"),
                                UserService.GetUIText("RetryText"), UserService.GetUIText("NopeText"), yes =>
                                {
                                    if (yes)
                                    {
                                        // Retrying restarts the whole flow, including the login
                                        // call.
                                        OnBtnConnectNowClick();
                                    }
                                    else
                                    {
                                        ViewManager.YesNoAlertPanelView.Show();
                                        // In this second dialog the yes button is "DontTry". A yes
                                        // therefore gives up, and a no retries.
                                        ViewManager.YesNoAlertPanelView.Init("", UserService.GetUIText("NotRetrySaveText"),
                                        UserService.GetUIText("DontTryText"), UserService.GetUIText("TryAgainText"),
                                        yes2 =>
                                        {
                                            if (!yes2)
                                            {
                                                OnBtnConnectNowClick();
                                            }
                                            else
                                            {
                                                FacebookService.IsFoundSave = false;
                                                Close();

                                                if (_cb != null)
                                                {
                                                    _cb(false, null);
                                                }
                                            }
                                        }, false);
                                    }
                                }, false);
                        }
                    });
                }
                else
                {
                    // A failed login re-shows the panel without calling the callback, so the
                    // player can try again or close it.
                    gameObject.SetActive(true);
                    ViewManager.ServerLoadingPanelView.Close();
                }
            });
        }
    }
}
