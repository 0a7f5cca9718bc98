using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace MTD.Views
{
    /// <summary>
    /// Full-screen transitions over the map. They run on unscaled time, since most of them come
    /// while the game is paused, and each callback continues the flow that asked for it.
    /// </summary>
    public class TransitionOverlayView : BaseUIView
    {
        public CanvasGroup BlackOverlay;
        public CanvasGroup WhiteOverlay;
        public CanvasGroup CompleteWaveOverlay;
        public Text CompleteWaveText;
        public CanvasGroup HeroAttackOverlay;
        public Text HeroNameText;
        public CanvasGroup NPCAppearOverlay;
        public CanvasGroup UnlockSkillOverlay;
        public RectTransform UnlockSkillHighlight;

        const float FadeTime = 0.3f;
        const float BannerTime = 1.5f;

        static void Done(Action callback)
        {
            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Fades in, stays, fades out and hides, then the callback.
        /// </summary>
        void ShowBanner(CanvasGroup overlay, Action callback)
        {
            overlay.gameObject.SetActive(true);
            overlay.alpha = 0;
            overlay.DOFade(1, FadeTime).SetUpdate(true).OnComplete(() =>
            {
                overlay.DOFade(0, FadeTime).SetDelay(BannerTime).SetUpdate(true).OnComplete(() =>
                {
                    overlay.gameObject.SetActive(false);
                    Done(callback);
                });
            });
        }

        /// <summary>
        /// The screen goes black at once and clears, hiding the map being reset behind it.
        /// </summary>
        public void ShowBlackOutOverlay(Action callback = null)
        {
            BlackOverlay.gameObject.SetActive(true);
            BlackOverlay.alpha = 1;
            BlackOverlay.DOFade(0, 0.5f).SetUpdate(true).OnComplete(() =>
            {
                BlackOverlay.gameObject.SetActive(false);
                Done(callback);
            });
        }

        /// <summary>
        /// Banner of a cleared wave, before the wave moves on.
        /// </summary>
        public void ShowCompleteWaveOverlay(Action callback)
        {
            CompleteWaveText.text = UserService.GetUIText("CompleteWaveText").Replace("[AMOUNT]", UserService.UserData.CurrentWave.ToString());
            ShowBanner(CompleteWaveOverlay, callback);
        }

        /// <summary>
        /// Banner naming the hero that comes to attack.
        /// </summary>
        public void ShowHeroAttackOverlay(int enemyId)
        {
            HeroNameText.text = UserService.GetEnemyText("Name", enemyId);
            ShowBanner(HeroAttackOverlay, null);
        }

        /// <summary>
        /// Darkens the map edge while a visitor walks in; false clears it.
        /// </summary>
        public void ShowNPCAppearOverlay(bool show)
        {
            NPCAppearOverlay.gameObject.SetActive(true);
            NPCAppearOverlay.DOFade(show ? 1 : 0, FadeTime).SetUpdate(true).OnComplete(() =>
            {
                NPCAppearOverlay.gameObject.SetActive(show);
            });
        }

        /// <summary>
        /// Points at the skill button that the cleared wave unlocked.
        /// </summary>
        public void ShowUnlockSkillButtonOverlay(PlayerSkillButtonView skillButton, Action callback)
        {
            UnlockSkillHighlight.position = skillButton.transform.position;
            ShowBanner(UnlockSkillOverlay, callback);
        }

        /// <summary>
        /// Whitens the screen over the given seconds; the callback runs at full white, then it
        /// clears.
        /// </summary>
        public void ShowWhiteOverlay(float duration, Action callback)
        {
            WhiteOverlay.gameObject.SetActive(true);
            WhiteOverlay.alpha = 0;
            WhiteOverlay.DOFade(1, duration).SetUpdate(true).OnComplete(() =>
            {
                Done(callback);
                WhiteOverlay.DOFade(0, 0.5f).SetUpdate(true).OnComplete(() =>
                {
                    WhiteOverlay.gameObject.SetActive(false);
                });
            });
        }
    }
}
