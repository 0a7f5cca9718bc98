using System;
using UnityEngine.UI;

namespace MTD.Views
{
    /// <summary>
    /// How-to-play page of the special event; the callback runs when the page is closed.
    /// </summary>
    public class SpEventHowPanelView : BasePausePanelView
    {
        public Image EnemyIcon;
        private Action _callback;

        public void Init(Action callback)
        {
            _callback = callback;
            var enemy = UserService.GetEnemy(ServerEventService.EnemyId);
            EnemyIcon.gameObject.SetActive(enemy != null);
            if (enemy != null)
            {
                EnemyIcon.sprite = ViewManager.IconAtlas.GetSprite(enemy.Icon);
            }
            RefreshLanguage();
        }

        public override void Close()
        {
            base.Close();
            // Cleared before it runs, so a Close from inside the callback does not run it twice.
            var cb = _callback;
            _callback = null;
            if (cb != null)
            {
                cb();
            }
        }
    }
}
