/*
 * Panel that pauses the game once shown and runs the view manager's resume check after it closes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MTD.Views
{
    public class BasePausePanelView : BasePanelView
    {
        public override void Show(bool resetSkill = true)
        {
            base.Show(resetSkill);
            ViewManager.PauseGame();
        }

        public override void Close()
        {
            base.Close();
            ViewManager.CheckResumeGame();
        }
    }
}
