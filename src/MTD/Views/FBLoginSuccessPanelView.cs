/*
 * Shows a confirmation panel that closes on OK and then runs the Init callback, if one was given.
 */
using UnityEngine;

namespace MTD.Views
{
    public class FBLoginSuccessPanelView : BasePausePanelView
    {
        System.Action _cb;
        public void Init(System.Action cb)
        {
            _cb = cb;
            RefreshLanguage();
        }
        public void OnBtnOKClick()
        {
            SoundManager.PlayButtonGeneral();
            Close();
            if (_cb != null)
                _cb();
        }
    }
}
