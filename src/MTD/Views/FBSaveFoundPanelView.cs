/*
 * Offers a choice between a save found on the server and the progress on the device, each shown by
 * an FBSaveElementView. Picking one hides this panel and opens the restore confirmation.
 * Confirming the server save checks the version, quits the running game, writes the cloud data
 * into the local database and reloads MainScene. Keeping the device save, or declining an update,
 * closes the panel and runs the caller's callback. Cancelling the confirmation shows this panel
 * again.
 */
#region

using System;
using MTD.Business;
using MTD.Models;
using MTD.Services;
using Melsatra;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

#endregion

namespace MTD.Views
{
    public class FBSaveFoundPanelView : BasePausePanelView
    {
        public FBSaveElementView ServerSave;
        public FBSaveElementView CurrentSave;

        private FBSaveDataInfo _data;
        private Action _cb;

        /// <summary>
        /// _data is kept because the restore path reads its Version and Data only after the user
        /// has chosen.
        /// </summary>
        public void Init(FBSaveDataInfo data, Action cb)
        {
            _cb = cb;
            _data = data;
            ServerSave.Init(data, ElementCB);
            CurrentSave.Init(null, ElementCB);
            RefreshLanguage();
        }

        private void ElementCB(bool isServerSave)
        {
            SoundManager.PlayButtonGeneral();
            gameObject.SetActive(false);
            ViewManager.FBRestoreSavePanelView.Show();
            ViewManager.FBRestoreSavePanelView.Init(_data, isServerSave, (restore) =>
            {
                if(restore)
                {
                    if (isServerSave)
                    {
                        var verion = MTDApplicationDetails.CurrentDetails.GetApplicationVersion();
                        var loadedVersion = ApplicationDetails.GetApplicationVersion(_data.Version);

                        // Only the major and minor parts are compared. App 1.4 with save 1.5
                        // blocks the restore, while app 2.0 with save 1.9, or app 1.4 with save
                        // 1.4.7, goes ahead.
                        if (verion[0] < loadedVersion[0] || (verion[0] == loadedVersion[0] && verion[1] < loadedVersion[1]))
                        {
                            ViewManager.YesNoAlertPanelView.Show();
                            ViewManager.YesNoAlertPanelView.Init(string.Empty,
                            UserService.GetUIText("SaveVersionNotMatchText"),
                            UserService.GetUIText("DownloadText"),
                            UserService.GetUIText("RejectText"),
                            (yes) =>
                            {
                                if(yes)
                                {
                                    // Accepting leaves this panel open behind the store page, so
                                    // the choice can be made again.
                                    this.gameObject.SetActive(true);
                                    Common.GoToStorePage();
                                }
                                else
                                {
                                    Close();
                                }
                            }, false);
                            return;
                        }

                        // The flag is cleared, the game is quit and the database is restored, in
                        // this order, before MainScene loads. This path does not call Close, so
                        // the Init callback is not run.
                        FacebookService.IsFoundSave = false;
                        GameObject.Find("ProjectRoot").GetComponent<ProjectRoot>().QuitGame();
                        CommonCloud.RestoreDatabaseFromCloud(_data.Data);
                        SceneManager.LoadScene("MainScene");
                    }
                    else
                    {
                        Close();
                    }
                }
                else
                {
                    this.gameObject.SetActive(true);
                }
            });
        }

        public override void RefreshLanguage()
        {
            ServerSave.RefreshLanguage();
            CurrentSave.RefreshLanguage();
            base.RefreshLanguage();
        }

        public override void Close()
        {
            // ElementCB deactivates this object before the confirmation, so Close re-activates it
            // before base.Close runs.
            this.gameObject.SetActive(true);
            base.Close();
            FacebookService.IsFoundSave = false;

            if(_cb != null)
            {
                _cb();
            }
        }
    }
}
