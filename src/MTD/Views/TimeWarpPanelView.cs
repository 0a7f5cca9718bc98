/*
 * Offers a restart menu after a wave is lost. Init works out the most recent checkpoint wave from
 * the user's current wave, writes the wave labels and decides which buttons are visible and where
 * the checkpoint button sits. The two restart handlers then close the lose-wave panel, record the
 * wave, retry from wave 1 or from the checkpoint, restore obstacles, music and overlay, and return
 * to tower setup. Init must run before the checkpoint handler, which reads the cached checkpoint.
 */
using MTD.Business;
using UnityEngine;
using UnityEngine.UI;

namespace MTD.Views
{
    public class TimeWarpPanelView : BasePanelView
    {
        private int _lastCheckPoint;
        public Image RotateBg;
        public Button SelectMapButton;
        public Button FirstWaveButton;
        public Text FirstWaveText;
        public Button LastCheckPointButton;
        public Text LastCheckPointText;

        public void Init()
        {
            // Checkpoints start every ten waves (1, 11, 21, …). A multiple of ten still belongs to
            // the block that ends with it: wave 20 gives (19)/10*10+1 = 11, while wave 23 gives
            // 2*10+1 = 21.
            if(UserService.UserData.CurrentWave % 10 == 0)
                _lastCheckPoint = (UserService.UserData.CurrentWave - 1) / 10 * 10 + 1;
            else
                _lastCheckPoint = UserService.UserData.CurrentWave / 10 * 10 + 1;

            FirstWaveText.text = string.Format(UserService.GetUIText("WaveText"), 1);
            LastCheckPointText.text = string.Format(UserService.GetUIText("WaveText"), _lastCheckPoint);

            var userMap = UserService.GetUserMap(1);
            // The first-wave button appears only while map 1 has never been completed and the
            // checkpoint is past wave 1. Otherwise it would repeat the checkpoint button.
            FirstWaveButton.gameObject.SetActive(userMap.CompleteCount == 0 && _lastCheckPoint > 1);
            SelectMapButton.gameObject.SetActive(userMap.CompleteCount > 0);
            // The checkpoint button moves 135 units right when another button sits beside it, and
            // is centred when it stands alone.
            LastCheckPointButton.GetComponent<RectTransform>().anchoredPosition = FirstWaveButton.gameObject.activeSelf || SelectMapButton.gameObject.activeSelf ? new Vector2(135, 0) : Vector2.zero;

            RefreshLanguage();
        }

        public void OnSelectMapButtonClick()
        {
            ViewManager.NewSelectMapPanelView.Init(false);
            ViewManager.NewSelectMapPanelView.Show(true);
        }

        public void OnFirstWaveButtonClick()
        {
            ViewManager.LoseWavePanelView.Close();
            UserService.CheckUpdateWaveRecord();
            UserService.Retry(1, false);
            ViewManager.MapView.RestoreAllObstacleView(false);
            SoundManager.PlayMusic("background_music");
            ViewManager.TransitionOverlayView.ShowBlackOutOverlay(null);
            ViewManager.MainMenuView.EnterTowerSetupMode();
            Close();
        }

        public void OnHalfProgressButtonClick()
        {
            ViewManager.LoseWavePanelView.Close();
            UserService.CheckUpdateWaveRecord();
            // Uses the checkpoint cached by the last Init.
            UserService.Retry(_lastCheckPoint, false);
            ViewManager.MapView.RestoreAllObstacleView(false);
            SoundManager.PlayMusic("background_music");
            ViewManager.TransitionOverlayView.ShowBlackOutOverlay(null);
            ViewManager.MainMenuView.EnterTowerSetupMode();
            Close();
        }

        public void Update()
        {
            // Turns the background 0.6 degrees clockwise each frame, so its speed follows the
            // frame rate.
            if (RotateBg.gameObject.activeSelf)
                RotateBg.transform.localEulerAngles = new Vector3(0f, 0f, RotateBg.transform.localEulerAngles.z - 0.6f);
        }
    }
}
