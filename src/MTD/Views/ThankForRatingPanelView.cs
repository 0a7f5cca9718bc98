/*
 * Asks for feedback after a rating: sending opens the mail link from Common.GetMailMessage and
 * reports true to the optional callback, while the close button reports false.
 */
using MTD;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace MTD.Views
{
    public class ThankForRatingPanelView : BasePausePanelView
    {
        private Action<bool> _cb;

        public void Init(Action<bool> cb = null)
        {
            _cb = cb;
            RefreshLanguage();
        }

        public void OnSendFeedbackClick()
        {
            SoundManager.PlayButtonGeneral();
            Application.OpenURL(Common.GetMailMessage());
            if (_cb != null)
            {
                _cb(true);
            }
            Close();
        }

        /// <summary>
        /// The callback receives false before the base close runs.
        /// </summary>
        public override void OnCloseButtonClick()
        {
            if (_cb != null)
            {
                _cb(false);
            }
            base.OnCloseButtonClick();
        }
    }
}
