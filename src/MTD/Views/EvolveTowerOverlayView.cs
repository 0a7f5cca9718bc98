/*
 * Plays a tower evolution reveal over the gacha panel. Init subscribes to the Spine events once,
 * stores the tower group and callback, and fades in the dark overlay and skip controls. It then
 * resets every animated piece and starts GlowAnimation. GlowAnimation shows the previous
 * evolution's tower, fades the marks in stages and pops the tower and banner into place. It then
 * queues the Spine clip. The clip's "evolve" event swaps in the current tower, and its completion
 * reveals the confirm button. Tweens run with SetUpdate(true) and Update advances Spine on
 * unscaled time, so the reveal plays even when game time is stopped.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using System.Collections.Generic;
using System.Linq;
using MTD.Business;
using MTD.Services;
namespace MTD.Views
{
    public class EvolveTowerOverlayView : BasePanelView
    {
        public List<Image> MarkList;
        public CanvasGroup TowerContainer;
        public Image RarityBackground;
        public Image RotateBg;
        public Image TowerIcon;
        public Image TowerRarityFrame;
        public CanvasGroup BannerContainer;
        public Image TowerRarityBanner;
        public Text TowerNameText;

        public Image BlackOverlay;
        public Image WhiteOverlay;
        public CanvasGroup ConfirmButton;

        public Button SkipButton;
        public Image ImageSkipBg;
        public Image ImageSkipIcon;

        public SkeletonGraphic Animator;

        /// <summary>
        /// One-shot callback for when the player confirms; OnConfirmButtonClick clears it before
        /// invoking.
        /// </summary>
        private Action _cb;
        /// <summary>
        /// Set after the first Init so the Spine handlers are subscribed only once; without it,
        /// each reopen would add another subscription and the handlers would fire several times per
        /// event.
        /// </summary>
        private bool _init;
        private UserTowerGroup _userTowerGroup;

        /// <summary>
        /// Can be called on each reopen of the overlay; everything except the event subscription is
        /// reset here.
        /// </summary>
        public void Init(UserTowerGroup utg, Action cb = null)
        {
            if (!_init)
            {
                Animator.AnimationState.Event += OnEvent;
                Animator.AnimationState.Complete += OnComplete;
                _init = true;
            }
            _userTowerGroup = utg;
            _cb = cb;
            SoundManager.StopMusic();

            // Alpha is forced to zero first so each reopen fades from transparent to 0.5 over 0.4
            // s rather than from whatever the last run left.
            BlackOverlay.color = new Color(0, 0, 0, 0);
            BlackOverlay.DOFade(0.5f, 0.4f).SetEase(Ease.OutQuad).SetUpdate(true);

            ImageSkipBg.color = new Color(1, 1, 1, 0);
            ImageSkipBg.DOFade(0.5f, 0.4f).SetEase(Ease.OutQuad).SetUpdate(true);

            ImageSkipIcon.color = new Color(1, 1, 1, 0);
            ImageSkipIcon.DOFade(0.5f, 0.4f).SetEase(Ease.OutQuad).SetUpdate(true);

            ConfirmButton.gameObject.SetActive(false);
            // The skip control is only offered once the player has finished the "Wave3LikeBubble"
            // tutorial step.
            SkipButton.gameObject.SetActive(UserService.IsTutorialFinished("Wave3LikeBubble"));

            // Paired with OnGachaAnimation(false) in OnConfirmButtonClick.
            ViewManager.TowerGachaPanelView.OnGachaAnimation(true);

            FacebookService.SaveData(success =>
            {
                Debug.Log("save facebook in evolve success:" + success);
            });

            // Must run before the coroutine starts, because GlowAnimation fades the marks, tower
            // and banner up from the zero alpha set here.
            ResetAnimationObject();
            StartCoroutine(GlowAnimation());

            RefreshLanguage();
        }

        /// <summary>
        /// The "evolve" event is keyed inside the Spine clip and marks the moment the
        /// previous-level tower is replaced by the current one.
        /// </summary>
        public void OnEvent(Spine.TrackEntry trackEntry, Spine.Event e)
        {
            if (e.Data.Name == "evolve")
            {
                ShowTowerImage(_userTowerGroup.CurrentUserTower);
            }
        }

        /// <summary>
        /// Rarity is lowercased to build atlas sprite names; for example, "Epic" gives
        /// "frame_tower_epic" and "banner_tower_epic_large".
        /// </summary>
        private void ShowTowerImage(UserTower ut)
        {
            TowerIcon.sprite = ViewManager.GetTowerRawSprite(ut);
            TowerRarityFrame.sprite = ViewManager.UIAtlas.GetSprite($"frame_tower_{ut.Tower.Rarity.ToLower()}");
            TowerNameText.text = UserService.GetTowerText("Name", ut.TowerId);
            RarityBackground.color = CommonUIFunction.GetRarityColor(ut.Tower.Rarity);
            TowerRarityBanner.sprite = ViewManager.UIAtlas.GetSprite($"banner_tower_{ut.Tower.Rarity.ToLower()}_large");
        }

        /// <summary>
        /// Only the clip named "animation", queued at the end of GlowAnimation, reveals confirm; at
        /// that point the skip button is hidden because nothing is left to skip.
        /// </summary>
        public void OnComplete(Spine.TrackEntry trackEntry)
        {
            if (trackEntry.Animation.name == "animation")
            {
                SoundManager.Play("sfx_general_ui_2");
                ConfirmButton.gameObject.SetActive(true);
                // Alpha restarts at 0 so the 0.8 threshold in OnConfirmButtonClick ignores taps
                // during most of the 0.15 s fade.
                ConfirmButton.alpha = 0;
                ConfirmButton.DOFade(1, 0.15f).SetUpdate(true);
                SkipButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The timeline uses real-time waits. Marks 1 and 2 fade in at 0.8 s and marks 0 and 3 at
        /// 1.4 s. Mark 4 fades to 0.8 at 2.0 s. At 2.3 s the tower rises from y -280 to -240 and
        /// drops back, 0.15 s each way, while the banner slides from -490 to -505. At 2.7 s the
        /// Spine clip is queued. MarkList needs at least five entries.
        /// </summary>
        private IEnumerator GlowAnimation()
        {
            // Starts on the previous evolution level's tower; for example, EvolutionLevel 3 shows
            // level 2 until the "evolve" event switches to CurrentUserTower.
            ShowTowerImage(_userTowerGroup.GetUserTowerByEvolutionLevel(_userTowerGroup.EvolutionLevel - 1));
            yield return new WaitForSecondsRealtime(0.8f);

            SoundManager.Play("sfx_summon_normal");
            MarkList[1].DOFade(1, 0.5f).SetEase(Ease.OutQuad).SetUpdate(true);
            MarkList[2].DOFade(1, 0.5f).SetEase(Ease.OutQuad).SetUpdate(true);
            yield return new WaitForSecondsRealtime(0.6f);

            MarkList[0].DOFade(1, 0.5f).SetEase(Ease.OutQuad).SetUpdate(true);
            MarkList[3].DOFade(1, 0.5f).SetEase(Ease.OutQuad).SetUpdate(true);
            yield return new WaitForSecondsRealtime(0.6f);

            MarkList[4].DOFade(0.8f, 0.6f).SetEase(Ease.OutQuad).SetUpdate(true);
            yield return new WaitForSecondsRealtime(0.3f);

            // Kept invisible during the pop; it fades in at the same moment the Spine clip starts.
            RotateBg.color = new Color(1, 1, 1, 0);

            TowerContainer.transform.localPosition = new Vector3(0, -280, 0);
            TowerContainer.transform.DOLocalMoveY(-240, 0.15f).SetEase(Ease.OutQuad).OnComplete(() =>
            {
                SoundManager.Play("sfx_gacha_common_tower");
                TowerContainer.transform.DOLocalMoveY(-280, 0.15f).SetEase(Ease.InQuad).SetUpdate(true);
            }).SetUpdate(true);
            TowerContainer.DOFade(1, 0.4f).SetUpdate(true);

            BannerContainer.transform.localPosition = new Vector3(0, -490, 0);
            BannerContainer.transform.DOLocalMoveY(-505, 0.2f).SetEase(Ease.OutQuad).SetUpdate(true);
            BannerContainer.DOFade(1, 0.2f).SetUpdate(true);

            SoundManager.Play("sfx_general_ui_1");
            yield return new WaitForSecondsRealtime(0.4f);
            RotateBg.DOFade(1, 0.15f).SetUpdate(true);
            // Queued on track 0 behind the empty animation set in ResetAnimationObject; its event
            // and completion drive OnEvent and OnComplete.
            Animator.AnimationState.AddAnimation(0, "animation", false, 0);

            yield break;
        }

        public void Update()
        {
            // Turns 0.6 degrees per frame in the negative z direction, so the spin speed follows
            // the frame rate.
            if (RotateBg.gameObject.activeSelf)
            {
                RotateBg.transform.localEulerAngles = new Vector3(0, 0, RotateBg.transform.localEulerAngles.z - 0.6f);
            }

            // Spine is advanced here with unscaled delta time so the clip keeps running while
            // Time.timeScale is zero.
            Animator.Update(Time.unscaledDeltaTime);
        }


        private void ResetAnimationObject()
        {
            foreach (var image in MarkList)
            {
                image.color = new Color(1, 1, 1, 0);
            }
            TowerContainer.alpha = 0;
            BannerContainer.alpha = 0;
            // Clears track 0 immediately so a clip left from a previous reveal cannot fire
            // "evolve" or complete early.
            Animator.AnimationState.SetEmptyAnimation(0, 0);
            ConfirmButton.alpha = 0;
        }

        public void OnConfirmButtonClick()
        {
            // Ignores taps until the button is both active and at least 0.8 opaque, which happens
            // only after OnComplete's fade or OnSkipAnimation.
            if (!ConfirmButton.gameObject.activeSelf || ConfirmButton.alpha < 0.8f)
            {
                return;
            }

            BlackOverlay.DOFade(0, 0.2f).SetUpdate(true);
            TowerIcon.sprite = null;
            // The icon sprite is cleared before the raw tower sprites are released, so the image
            // no longer references them.
            ViewManager.RemoveAllTowerRawSprite();

            SoundManager.PlayButtonGeneral();
            Close();
            ViewManager.TowerGachaPanelView.OnGachaAnimation(false);
            SoundManager.ResumeMusic();
            if (_cb != null)
            {
                // The field is cleared before the call, so a second tap or a re-entrant call
                // cannot run the callback twice.
                var action = _cb;
                _cb = null;
                action();
            }
        }

        public void OnSkipAnimation()
        {
            // Stops GlowAnimation, then kills every DOTween tween in the application, not only
            // this view's, before the final state is set by hand.
            StopAllCoroutines();
            DOTween.KillAll();

            for (int i = 0; i < MarkList.Count(); i++)
            {
                // Mark 4 ends at 0.8 alpha to match its target in GlowAnimation; the others end
                // fully opaque.
                if (i != 4)
                {
                    MarkList[i].color = new Color(1, 1, 1, 1);
                }
                else
                {
                    MarkList[i].color = new Color(1, 1, 1, 0.8f);
                }
            }
            // Goes straight to the current tower, skipping the previous-level image that the
            // "evolve" event would have replaced.
            ShowTowerImage(_userTowerGroup.CurrentUserTower);
            RotateBg.transform.localPosition = Vector3.zero;
            RotateBg.transform.localScale = Vector3.one;
            ImageSkipBg.color = ImageSkipIcon.color = RotateBg.color = new Color(1, 1, 1, 1);
            TowerContainer.alpha = 1;
            BannerContainer.transform.localPosition = new Vector3(0, -505, 0);
            BannerContainer.alpha = 1;
            TowerContainer.transform.localPosition = new Vector3(0, -280, 0);
            // The overlay lands at 0.3 alpha here, while Init fades it to 0.5.
            BlackOverlay.color = new Color(0, 0, 0, 0.3f);
            WhiteOverlay.color = new Color(1, 1, 1, 0);
            // Each call moves the object to the end of the sibling order, so the final draw order
            // is frame, then rotating background, then icon on top.
            TowerRarityFrame.GetComponent<RectTransform>().SetAsLastSibling();
            RotateBg.GetComponent<RectTransform>().SetAsLastSibling();
            TowerIcon.GetComponent<RectTransform>().SetAsLastSibling();

            RotateBg.color = new Color(1, 1, 1, 1);

            ConfirmButton.gameObject.SetActive(true);
            // Full alpha at once, so the confirm gate passes on the first tap after skipping.
            ConfirmButton.alpha = 1f;
            SkipButton.gameObject.SetActive(false);
        }
    }
}
