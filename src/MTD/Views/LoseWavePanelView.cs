/*
 * Wave-lost panel that shows the black-out overlay, plays the lose sound, sets its background by
 * map level, reports a failure event and shows the wave reached with a new-record marker. Its two
 * buttons open the time-warp panel or the try-again panel, and each panel is shown before its Init
 * runs.
 */
using Melsatra;
using UnityEngine;
using UnityEngine.UI;

namespace MTD.Views
{
    public class LoseWavePanelView : BasePausePanelView
    {
        public Image WaveBg;

        public Text TitleText;

        public Text NewRecordText;

        public Text TryAgainBonusText;

        public void Init()
        {
            ViewManager.TransitionOverlayView.ShowBlackOutOverlay();
            SoundManager.Play("sfx_lose_wave");

            Business.Map map = UserService.GetMap(UserService.UserData.CurrentMapId);

            switch (map.MapLevel)
            {
                case "Normal":
                    WaveBg.sprite = ViewManager.UIAtlas.GetSprite("prestige_wave_bg");
                    break;

                case "Hard":
                    WaveBg.sprite = ViewManager.UIAtlas.GetSprite("prestige_wave_bg_hard");
                    break;
            }

            string eventKey = string.Format("fail_{0:00}_{1:00}", UserService.UserData.CurrentMapId, UserService.UserData.CurrentWave);
            TrackEventService.TrackEvent(eventKey);

            TitleText.text = string.Format(UserService.GetUIText("WaveText"), UserService.UserData.CurrentWave);
            // The retry bonus config value is multiplied by 100 before it goes into the localized
            // text; for example, 0.25 becomes "25".
            TryAgainBonusText.text = string.Format(UserService.GetUIText("LoseWavePanelText3"), (UserService.GetGeneralConfig("RetryBonusAmount") * 100).ToString());

            Business.UserMap userMap = UserService.GetUserMap(UserService.UserData.CurrentMapId);
            // The comparison is strictly greater, so reaching the record wave again does not show
            // the marker.
            NewRecordText.gameObject.SetActive(UserService.UserData.CurrentWave > userMap.WaveRecord);

            RefreshLanguage();
        }

        public void OnTimeWarpButtonClick()
        {
            SoundManager.PlayButtonGeneral();

            ViewManager.TimeWarpPanelView.Show(true);
            ViewManager.TimeWarpPanelView.Init();
        }

        public void OnTryAgainButtonClick()
        {
            SoundManager.PlayButtonGeneral();

            ViewManager.TryAgainPanelView.Show(true);
            ViewManager.TryAgainPanelView.Init();
        }
    }
}
