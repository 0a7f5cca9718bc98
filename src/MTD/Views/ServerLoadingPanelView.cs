/*
 * Shows a localized loading label whose trailing dots cycle from none to three, one step every
 * half second of real time, for as long as the panel's object is active.
 */
using System.Collections;
using System.Collections.Generic;
using MTD.Services;
using Melsatra;
using UnityEngine;
using UnityEngine.UI;

namespace MTD.Views
{
    public class ServerLoadingPanelView : BasePanelView
    {
        public Text LoadingText;

        private string _loadingText ;
        private int _loadAnimationFrame;
        
        public void Init()
        {
            _loadingText = UserService.GetUIText("LoadingText");
            _loadAnimationFrame = 0;

            StartCoroutine(LoadingAnimation());
        }

        public IEnumerator LoadingAnimation()
        {
            while (gameObject.activeSelf)
            {
                switch (_loadAnimationFrame)
                {
                    case 0:
                        LoadingText.text = $"{_loadingText}";
                        break;
                    case 1:
                        LoadingText.text = $"{_loadingText}.";
                        break;
                    case 2:
                        LoadingText.text = $"{_loadingText}..";
                        break;
                    case 3:
                        LoadingText.text = $"{_loadingText}...";
                        break;
                }
                
                // Frames run 0, 1, 2, 3 and then wrap: after frame 3 shows three dots, the counter
                // becomes 4 and is reset to 0.
                _loadAnimationFrame++;
                if (_loadAnimationFrame > 3)
                {
                    _loadAnimationFrame = 0;
                }

                // A realtime wait keeps the dots moving even when Time.timeScale is zero.
                yield return new WaitForSecondsRealtime(0.5f);
            }
        }
    }
}
