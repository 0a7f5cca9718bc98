using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MTD.Views
{
    /// <summary>
    /// Star rating. Five stars send the player to the store page; fewer stars, or closing, answer
    /// false so the caller can offer the feedback mail instead.
    /// </summary>
    public class RateUsPanelView : BasePausePanelView
    {
        public List<Image> StarList = new List<Image>();
        private Action<bool> _callback;

        public void Init(Action<bool> callback)
        {
            _callback = callback;
            UpdateStars(0);
            RefreshLanguage();
        }

        /// <summary>
        /// Each star button passes its number, 1 to 5.
        /// </summary>
        public void OnStarButtonClick(int star)
        {
            SoundManager.PlayButtonGeneral();
            UpdateStars(star);
            if (star >= 5)
            {
                Common.GoToStorePage();
            }
            Answer(star >= 5);
        }

        public override void OnCloseButtonClick()
        {
            SoundManager.PlayButtonClose();
            Answer(false);
        }

        private void UpdateStars(int star)
        {
            for (int i = 0; i < StarList.Count; i++)
            {
                StarList[i].sprite = ViewManager.UIAtlas.GetSprite(i < star ? "icon_star_on" : "icon_star_off");
            }
        }

        /// <summary>
        /// The panel closes first, so the callback may open the next panel; the callback is cleared
        /// before it runs, so the caller hears only once.
        /// </summary>
        private void Answer(bool fiveStar)
        {
            var cb = _callback;
            _callback = null;
            Close();
            if (cb != null)
            {
                cb(fiveStar);
            }
        }
    }
}
