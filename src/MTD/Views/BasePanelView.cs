/*
 * Base panel: Show activates the panel and registers it on the view manager's panel stack, and
 * Close disposes it, deactivates it and removes it from the stack.
 */
using UnityEngine;
using UnityEngine.UI;
using MTD.Managers;

namespace MTD.Views
{
    public class BasePanelView : BaseUIView
    {
        public UIAnimation TransitionInAnimation = null;

        public bool IsShowing()
        {
            return gameObject.activeSelf;
        }

        public virtual void Show(bool resetSkill = true)
        {
            if(UserService != null && resetSkill)
            {
                // Clears the selected player skill unless the caller passes false.
                UserService.SelectUserPlayerSkill(null);
            }
            
            // Only an inactive panel is pushed, so showing an open panel again adds no second
            // stack entry; the transition still replays.
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
                if (ViewManager != null)
                {
                    ViewManager.AddShowPanelToStack(this);
                }
            }

            if (TransitionInAnimation != null)
            {
                TransitionInAnimation.Play();
            }
        }

        public virtual void Close()
        {
            Dispose();
            gameObject.SetActive(false);
            if (ViewManager != null)
            {
                ViewManager.RemoveShowPanelInStack(this);
            }
            StopAllCoroutines();
        }

        public virtual void OnCloseButtonClick()
        {
            SoundManager.PlayButtonClose();
            Close();
        }
        
    }
}
