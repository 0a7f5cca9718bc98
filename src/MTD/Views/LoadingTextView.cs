/*
 * Animated loading label that picks a localized word from the saved or device language. It cycles
 * one, two and three trailing dots every half second of real time. The coroutine started by Init
 * loops only while the object is active.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace MTD.Views
{
    public class LoadingTextView : BasePanelView
    {
        private string _loading;

        public Text LoadingText;

        /// <summary>
        /// Dot-count index from 0 to 2. The modulo below wraps it, so the frames run 0, 1, 2, 0,
        /// and so on.
        /// </summary>
        private int _loadAnimationFrame;

        public void Init()
        {
            if (!PlayerPrefs.HasKey("language"))
            {
                if (Application.systemLanguage == SystemLanguage.ChineseTraditional)
                    _loading = "載入中";
                else if (Application.systemLanguage == SystemLanguage.ChineseSimplified)
                    _loading = "载入中";
                else
                    _loading = "Loading";
            }
            else
            {
                string language = PlayerPrefs.GetString("language");

                if (language == "zhTW")
                    _loading = "載入中";
                else if (language == "zhCN")
                    _loading = "载入中";
                else
                    _loading = "Loading";
            }

            StartCoroutine(LoadingAnimation());
        }

        public IEnumerator LoadingAnimation()
        {
            while (this.gameObject.activeSelf)
            {
                switch (_loadAnimationFrame)
                {
                    case 0:
                        LoadingText.text = _loading + ".";
                        break;
                    case 1:
                        LoadingText.text = _loading + "..";
                        break;
                    case 2:
                        LoadingText.text = _loading + "...";
                        break;
                }

                _loadAnimationFrame = (_loadAnimationFrame + 1) % 3;

                // A realtime wait keeps the dots moving even when the time scale is zero.
                yield return new WaitForSecondsRealtime(0.5f);
            }
        }
    }
}
