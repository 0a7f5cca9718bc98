using UnityEngine;

namespace MTD.Views
{
    /// <summary>
    /// Cross-promotion page; each game button passes the store link of its game.
    /// </summary>
    public class MoreGamePanelView : BasePausePanelView
    {
        public void Init()
        {
            RefreshLanguage();
        }

        public void OnGameButtonClick(string url)
        {
            SoundManager.PlayButtonGeneral();
            Application.OpenURL(url);
        }
    }
}
