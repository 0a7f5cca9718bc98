using System;
using UnityEngine;
using UnityEngine.UI;

namespace MTD.Views
{
    /// <summary>
    /// Two-button dialog; the callback hears true for the yes button and false for the no button.
    /// </summary>
    public class YesNoAlertPanelView : BasePanelView
    {
        public Text TitleText;
        public Text MessageText;
        public Text YesText;
        public Text NoText;
        private Action<bool> _callback;
        private bool _needResumeGame;

        /// <summary>
        /// An empty title hides the title line. As in AlertPanelView, needResumeGame pauses the game
        /// while the dialog is up and resumes it on either answer.
        /// </summary>
        public void Init(string title, string message, string yesText, string noText, Action<bool> callback, bool needResumeGame)
        {
            RefreshLanguage();
            TitleText.gameObject.SetActive(!string.IsNullOrEmpty(title));
            TitleText.text = title;
            MessageText.text = message;
            YesText.text = yesText;
            NoText.text = noText;
            _callback = callback;
            _needResumeGame = needResumeGame;

            if (_needResumeGame)
            {
                ViewManager.PauseGame();
            }
        }

        public void OnYesButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            Answer(true);
        }

        public void OnNoButtonClick()
        {
            SoundManager.PlayButtonClose();
            Answer(false);
        }

        /// <summary>
        /// The dialog closes before the callback, so the callback may open it again with a new
        /// question.
        /// </summary>
        private void Answer(bool yes)
        {
            var cb = _callback;
            _callback = null;
            Close();

            if (_needResumeGame)
            {
                ViewManager.CheckResumeGame();
            }

            if (cb != null)
            {
                cb(yes);
            }
        }
    }
}
