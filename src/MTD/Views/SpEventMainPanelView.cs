/*
 * Shows a timed server event for one tower group. Init loads the group for
 * ServerEventService.TowerId, picks the unknown or owned tower display and the waiting or started
 * layout, and starts looping DOTween glow and glitter tweens. Update polls the event remain time
 * every frame: it switches from waiting to started when the value rises, and closes the panel once
 * a started event reaches zero. Summoning spends ultra stones through UserService.GachaTowerPiece,
 * plays the gacha animation, then refreshes the tower art, stars and buttons. Close kills the
 * tweens, releases tower sprites and fires the Init callback once.
 */
using DG.Tweening;
using Melsatra;
using MTD;
using MTD.Business;
using MTD.Services;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MTD.Views
{
    public class SpEventMainPanelView : BasePausePanelView
    {
        public Image ImageGlow;
        public GameObject UnknownTowerContainer;
        public Image ImageUnknownTower;
        public Image[] ImageUnknownGlitter;
        public GameObject OwnedTowerContainer;
        public Image[] ImageKnownGlitter;
        public Image ImageKnownTower;
        public List<Image> ImageStars;
        public GameObject SpStartedContainer;
        public Image ImageUltraStone1;
        public Text SpTimeRemainText;
        public Text UltraStoneValueText;
        public GameObject SpWaitingContainer;
        public Text SpStartRemainText;
        public Image ImageUltraStone2;
        public Text SummonAmountText;
        public Button BtnSummon;
        public Button BtnOkay;

        private Action _cb;
        /// <summary>
        /// Every tween started by RestartAnimation is kept here so that StopAllAnimation can kill
        /// it; the list is created lazily through TweenerList.
        /// </summary>
        private List<Tweener> _tweenerList;

        private bool _isEventStarted;
        /// <summary>
        /// The last remain time read from ServerEventService. Update compares against it both to
        /// redraw the countdown and to detect the switch from waiting to started.
        /// </summary>
        private long _lastEventRemainTime;
        private UserTowerGroup _userTowerGroup;
        /// <summary>
        /// True from the moment a summon is spent until the gacha animation callback finishes, so
        /// Update does not close the panel mid-animation.
        /// </summary>
        private bool _isSummoning = false;

        private List<Tweener> TweenerList
        {
            get
            {
                if (_tweenerList == null)
                {
                    _tweenerList = new List<Tweener>();
                }
                return _tweenerList;
            }
        }

        public void Init(Action cb = null)
        {
            _cb = cb;
            _userTowerGroup = UserService.GetUserTowerGroupByTowerId(ServerEventService.TowerId);
            ImageUnknownTower.sprite = ImageKnownTower.sprite = ViewManager.GetTowerRawSprite(_userTowerGroup);
            ImageUltraStone1.sprite = ImageUltraStone2.sprite = ViewManager.UIAtlas.GetSprite(_userTowerGroup.UltraStoneSpriteName);
            UnknownTowerContainer.gameObject.SetActive(!_userTowerGroup.IsOwned);
            OwnedTowerContainer.gameObject.SetActive(_userTowerGroup.IsOwned);
            if (_userTowerGroup.IsOwned)
            {
                ViewManager.UpdateGachaLevelStarList(_userTowerGroup.GachaLevel, ImageStars);
            }
            // Waiting and started are exclusive, so only one container shows. Summon appears only
            // when the event has started and the tower can still level up; otherwise Okay takes
            // its place.
            _isEventStarted = !ServerEventService.IsEventWaitingStart();
            _lastEventRemainTime = ServerEventService.GetEventRemainTime();
            SpStartedContainer.gameObject.SetActive(_isEventStarted);
            SpWaitingContainer.gameObject.SetActive(!_isEventStarted);
            BtnSummon.gameObject.SetActive(_isEventStarted && _userTowerGroup.HasNextGachaLevel);
            BtnOkay.gameObject.SetActive(!BtnSummon.gameObject.activeSelf);
            UpdateSummonAmountAndRemain();
            UpdateRemainTime();
            // Redraws the stone count and cost text whenever UltraCurrency changes. The
            // subscription is registered with AddDisposable.
            AddDisposable(PropertyWeakSubscription.Subscribe(_userTowerGroup,
                () => _userTowerGroup.UltraCurrency,
                UpdateSummonAmountAndRemain));
            // RestartAnimation reads IsOwned to choose which glitter set to animate.
            RestartAnimation();
            RefreshLanguage();
        }

        private void UpdateSummonAmountAndRemain()
        {
            // NextPieceCount is written only while a next gacha level exists. At max level the
            // cost text keeps its old value and the Summon button is hidden.
            if (_userTowerGroup.HasNextGachaLevel)
            {
                SummonAmountText.text = _userTowerGroup.NextPieceCount.ToString();
            }
            UltraStoneValueText.text = string.Format(UserService.GetUIText("UltraStoneValueText"), _userTowerGroup.UltraCurrency);
        }

        private void UpdateRemainTime()
        {
            // Before the start, the remain value is shown bare as a countdown to the start. After
            // the start, it is wrapped in the SpTimeRemainText format.
            if (!_isEventStarted)
            {
                SpStartRemainText.text = Converters.UnitTimerText((int)_lastEventRemainTime, true, 3);
            }
            else
            {
                SpTimeRemainText.text = string.Format(UserService.GetUIText("SpTimeRemainText"), Converters.UnitTimerText((int)_lastEventRemainTime, true, 3));
            }
        }

        void Update()
        {
            // Acts only on frames where the service reports a remain time different from the
            // cached one.
            if (this.gameObject.activeSelf && _lastEventRemainTime != ServerEventService.GetEventRemainTime())
            {
                // A rise in remain time is treated as the waiting countdown ending and the event
                // countdown beginning, for example 1 followed by a larger value. The panel
                // switches to the started layout in place.
                if (_lastEventRemainTime < ServerEventService.GetEventRemainTime())
                {
                    _isEventStarted = true;
                    SpStartedContainer.gameObject.SetActive(_isEventStarted);
                    SpWaitingContainer.gameObject.SetActive(!_isEventStarted);
                    BtnSummon.gameObject.SetActive(_isEventStarted && _userTowerGroup.HasNextGachaLevel);
                    BtnOkay.gameObject.SetActive(!BtnSummon.gameObject.activeSelf);
                }
                _lastEventRemainTime = ServerEventService.GetEventRemainTime();
                UpdateRemainTime();
                // A started event at zero closes the panel unless a summon animation is running;
                // the animation callback repeats this check afterwards.
                if (_isEventStarted && !_isSummoning && _lastEventRemainTime <= 0)
                {
                    OnCloseButtonClick();
                }
            }
        }

        private void StopAllAnimation()
        {
            for (int i = 0; i < TweenerList.Count; i++)
            {
                // Kill(false) stops each tween without jumping to its end values. Clearing the
                // list keeps restarts from accumulating tweens.
                TweenerList[i].Kill(false);
            }
            TweenerList.Clear();
        }

        public override void Close()
        {
            StopAllAnimation();
            // Sprite references are dropped before RemoveAllTowerRawSprite releases the raw tower
            // sprites.
            ImageUnknownTower.sprite = ImageKnownTower.sprite = null;
            ViewManager.RemoveAllTowerRawSprite();
            base.Close();
            if (_cb != null)
            {
                // The callback is cleared before it is invoked, so a second Close, including one
                // triggered from inside the callback, does not call it again.
                var cb = _cb;
                _cb = null;
                cb();
            }
        }

        public void OnBtnHowToPlayClick()
        {
            ViewManager.SpEventHowPanelView.Show(true);
            ViewManager.SpEventHowPanelView.Init(() => { });
        }

        public void OnBtnSummonNowClick()
        {
            _isSummoning = false;
            // Without enough ultra stones, the currency store opens with the required amount and
            // nothing is spent.
            if (_userTowerGroup.UltraCurrency < _userTowerGroup.NextPieceCount)
            {
                ViewManager.CurrencyStorePanelView.Show(true);
                ViewManager.CurrencyStorePanelView.Init("Stone", _userTowerGroup.NextPieceCount);
            }
            else
            {
                _isSummoning = true;
                // Spends NextPieceCount of "Stone" as type "Ultra" for the group's current tower
                // id; the returned result feeds ShowGachaAnimation.
                var result = UserService.GachaTowerPiece("Stone", _userTowerGroup.NextPieceCount, "Ultra", _userTowerGroup.CurrentUserTower.TowerId);
                // The event id is padded to two digits, so id 7 gives eventsummon_07.
                TrackEventService.TrackEvent(string.Format("eventsummon_{0:00}", ServerEventService.EventId));
                ViewManager.ShowGachaAnimation(result, () =>
                {
                    RestartAnimation();

                    // The unknown view is swapped for the owned one only if it was showing, which
                    // is the first successful summon of an unowned tower.
                    if (UnknownTowerContainer.gameObject.activeSelf)
                    {
                        UnknownTowerContainer.gameObject.SetActive(!_userTowerGroup.IsOwned);
                        OwnedTowerContainer.gameObject.SetActive(_userTowerGroup.IsOwned);
                    }
                    ImageUnknownTower.sprite = ImageKnownTower.sprite = ViewManager.GetTowerRawSprite(_userTowerGroup);
                    ViewManager.UpdateGachaLevelStarList(_userTowerGroup.GachaLevel, ImageStars);
                    UpdateSummonAmountAndRemain();

                    // Once the top gacha level is reached, Summon is replaced by Okay.
                    if (!_userTowerGroup.HasNextGachaLevel)
                    {
                        BtnSummon.gameObject.SetActive(false);
                        BtnOkay.gameObject.SetActive(true);
                    }
                    _isSummoning = false;
                    // The event that ended during the animation closes the panel now, as Update
                    // sees no further change of the remain time.
                    if (_isEventStarted && _lastEventRemainTime <= 0)
                    {
                        OnCloseButtonClick();
                    }
                });
            }
        }

        private void RestartAnimation()
        {
            StopAllAnimation();
            ImageGlow.rectTransform.rotation = Quaternion.identity;
            // The glow turns 90 degrees every 2 seconds and keeps incrementing forever.
            // SetUpdate(true) runs the tweens on unscaled time, independent of Time.timeScale.
            TweenerList.Add(ImageGlow.transform.DORotate(new Vector3(0.0f, 0.0f, 90.0f), 2.0f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental).SetUpdate(true));
            if (!_userTowerGroup.IsOwned)
            {
                for (int i = 0; i < ImageUnknownGlitter.Length; i++)
                {
                    ImageUnknownGlitter[i].color = Color.white;
                    // Each glitter fades out over 1 second and back, offset by 0.3 s per index:
                    // index 0 starts at once and index 2 after 0.6 s. The color was reset to
                    // opaque white just before, so a restart begins fully visible.
                    TweenerList.Add(ImageUnknownGlitter[i].DOFade(0.0f, 1.0f).SetDelay(0.3f * i).SetLoops(-1, LoopType.Yoyo).SetUpdate(true));
                }
            }
            else
            {
                for (int i = 0; i < ImageKnownGlitter.Length; i++)
                {
                    ImageKnownGlitter[i].color = Color.white;
                    TweenerList.Add(ImageKnownGlitter[i].DOFade(0.0f, 1.0f).SetDelay(0.3f * i).SetLoops(-1, LoopType.Yoyo).SetUpdate(true));
                }
            }
        }

        public void OnBtnMonsterDetailClick()
        {
            ViewManager.TowerDetailPanelView.Show(true);
            ViewManager.TowerDetailPanelView.Init(_userTowerGroup, true, true);
        }

        public void OnBtnOkayClick()
        {
            SoundManager.PlayButtonGeneral();
            Close();
        }
    }
}
