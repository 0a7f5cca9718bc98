/*
 * Shows a message with a confirm button, can pause the game while open, and runs an optional
 * callback after confirmation.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace MTD.Views
{
    public class AlertPanelView : BasePanelView
    {
        public Text AlertText;
        Action _callback = null;
        bool _needResumeGame;

        public void Init(string alertText, bool needResumeGame = false, Action callback = null)
        {
            AlertText.text = alertText;
            _needResumeGame = needResumeGame;
            _callback = callback;
            
            if (_needResumeGame)
            {
                ViewManager.PauseGame();
            }

            RefreshLanguage();
        }

        public void OnConfirmButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            // Close runs before the resume check and the callback, so both see the panel already
            // gone.
            Close();

            if (_needResumeGame)
            {
                ViewManager.CheckResumeGame();
            }

            if (_callback != null)
            {
                _callback();
            }
        }
    }
}
