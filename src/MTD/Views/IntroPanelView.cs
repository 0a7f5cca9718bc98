/*
 * Plays the intro animation and reports analytics events at its start and end. Init must run
 * first: it registers OnIntroAnimatorEvent, whose "finish" case spawns the player, fades the
 * animation and the panel out, and then starts music, closes and destroys the panel and unloads
 * unused assets.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace MTD.Views
{
    public class IntroPanelView : BasePausePanelView
    {
        public IntroAnimator IntroAnimator;

        public CanvasGroup Panel;

        public void Init()
        {
            TrackEventService.TrackEvent("funnel_a_02_animationplay");
            IntroAnimator.Init();

            IntroAnimator.SetEventCallback(OnIntroAnimatorEvent);
        }

        public void OnPause(bool pause)
        {
            // Pausing takes the skeleton off unscaled time, so a zero time scale freezes it.
            // Unpausing lets it run no matter what the time scale is.
            IntroAnimator.SkeletonGraphic.unscaledTime = !pause;
        }

        public void OnIntroAnimatorEvent(string eventName)
        {
            switch (eventName)
            {
                case "finish":
                    {
                        ViewManager.MapView.SpawnPlayer();

                        // SetUpdate(true) on both fades keeps them running while the game's time
                        // scale is zero.
                        IntroAnimator.SkeletonGraphic.DOFade(0f, 0.59f).SetUpdate(true);

                        TrackEventService.TrackEvent("funnel_a_03_animationend");
                        Panel.DOFade(0f, 0.6f).SetUpdate(true).OnComplete(() => 
                        {
                            SoundManager.PlayMusic("background_music");
                            Close();
                            Destroy(this.gameObject);

                            Resources.UnloadUnusedAssets();
                        });
                    }
                    break;
            }
        }
    }
}
