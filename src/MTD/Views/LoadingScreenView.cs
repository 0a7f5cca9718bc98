/*
 * Full-screen loading view that labels itself in the saved language, or in the device language
 * when none is saved. It blinks between two sprites every 0.4 seconds, with one sprite visible at
 * a time: Init shows the first, and Update swaps them whenever the countdown runs out.
 * PlayCloseAnimation fades the content out over one second on unscaled time and then destroys the
 * object.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace MTD.Views
{
    public class LoadingScreenView : BasePanelView
    {
        public CanvasGroup Content;

        public Image LoadingSprite;

        public Image LoadingSprite2;

        public Text LoadingText;

        /// <summary>
        /// Seconds left until the next sprite swap; it resets to 0.4 after each swap.
        /// </summary>
        private float _countdown = 0.4f;

        public void Init()
        {
            // With no saved language, only a few system languages are matched, and any other falls
            // back to English.
            if (!PlayerPrefs.HasKey("language"))
            {
                if (Application.systemLanguage == SystemLanguage.ChineseTraditional)
                    LoadingText.text = "載入中...";
                else if (Application.systemLanguage == SystemLanguage.ChineseSimplified)
                    LoadingText.text = "载入中...";
                else if (Application.systemLanguage == SystemLanguage.French)
                    LoadingText.text = "Chargement...";
                else if (Application.systemLanguage == SystemLanguage.Portuguese)
                    LoadingText.text = "Carregando...";
                else if (Application.systemLanguage == SystemLanguage.Japanese)
                    LoadingText.text = "ロード中...";
                else if (Application.systemLanguage == SystemLanguage.Korean)
                    LoadingText.text = "불러오는 중...";
                else
                    LoadingText.text = "Loading...";
            }
            else
            {
                // The saved codes cover more languages than the system-language branch; an unknown
                // code falls back to English.
                string language = PlayerPrefs.GetString("language");

                if (language == "zhTW")
                    LoadingText.text = "載入中...";
                else if (language == "zhCN")
                    LoadingText.text = "载入中...";
                else if (language == "FR")
                    LoadingText.text = "Chargement...";
                else if (language == "PTBR")
                    LoadingText.text = "Carregando...";
                else if (language == "JP")
                    LoadingText.text = "ロード中...";
                else if (language == "KR")
                    LoadingText.text = "불러오는 중...";
                else if (language == "Thai")
                    LoadingText.text = "กำลังโหลด...";
                else if (language == "German")
                    LoadingText.text = "Wird geladen";
                else if (language == "Spanish")
                    LoadingText.text = "Cargando";
                else
                    LoadingText.text = "Loading...";
            }

            LoadingSprite.color = new Color(1, 1, 1, 1);
            LoadingSprite2.color = new Color(0, 0, 0, 0);
        }

        public new void Update()
        {
            if (LoadingSprite == null && LoadingSprite2 == null)
                return;
            
            // Uses scaled delta time, so the blinking stops while the time scale is zero.
            _countdown -= Time.deltaTime;

            if (_countdown <= 0)
            {
                _countdown = 0.4f;

                // The first sprite's alpha serves as the state flag. At 1, the first sprite hides
                // and the second shows; otherwise the reverse happens. For example, Init sets
                // alpha to 1, so the swap after 0.4 s shows the second sprite.
                if (LoadingSprite.color.a == 1)
                {
                    LoadingSprite.color = new Color(0, 0, 0, 0);
                    LoadingSprite2.color = new Color(1, 1, 1, 1);
                }
                else
                {
                    LoadingSprite.color = new Color(1, 1, 1, 1);
                    LoadingSprite2.color = new Color(0, 0, 0, 0);
                }
            }
        }

        public void PlayCloseAnimation()
        {
            // SetUpdate(true) keeps the fade running while the game's time scale is zero.
            Content.DOFade(0, 1f).SetUpdate(true).OnComplete(() =>
            {
                Destroy(this.gameObject);
            });
        }
    }
}
