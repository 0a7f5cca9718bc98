/*
 * Pause panel whose close button returns the main menu to the HUD and closes through the view
 * manager's toggle instead of Close.
 */
using UnityEngine;

namespace MTD.Views
{
    public class BaseTogglePanelView : BasePausePanelView
    {

        public override void OnCloseButtonClick()
        {
            SoundManager.PlayButtonClose();
            ViewManager.MainMenuView.ToggleMenuContainerToHUD();
            ViewManager.ToggleClose(this);
        }
    }
}
