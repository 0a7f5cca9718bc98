/*
 * Wave-lost panel that darkens the screen with the black-out overlay, plays the lose sound and
 * picks its background by the current map's level. It then offers retrying the same map or
 * returning to map selection. A map whose level is neither Normal nor Hard keeps the existing
 * background.
 */
using Melsatra;
using UnityEngine;
using UnityEngine.UI;

namespace MTD.Views
{
    public class LoseElementWavePanelView : BasePausePanelView
    {
        public Image WaveBg;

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

            RefreshLanguage();
        }

        public void OnBtnTryAgainClick()
        {
            SoundManager.PlayButtonGeneral();
            ViewManager.NewSelectMapPanelView.SelectMap(UserService.UserData.CurrentMapId);
        }

        public void OnBtnSelectMapClick()
        {
            SoundManager.PlayButtonGeneral();
            ViewManager.NewSelectMapPanelView.Init();
            ViewManager.NewSelectMapPanelView.Show(true);
        }
    }
}
