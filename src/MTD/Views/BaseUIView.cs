/*
 * Relocalizes each non-null Text in UITextList, using the Text object's name as the UI text key.
 */
using System.Collections.Generic;
using UnityEngine.UI;

namespace MTD.Views
{
    public abstract class BaseUIView : BaseView
    {
        public List<Text> UITextList = new List<Text>();

        public virtual void RefreshLanguage()
        {
            foreach (var x in UITextList)
            {
                if(x != null)
                {
                    x.text = UserService.GetUIText(x.name);
                }
            }
        }
    }
}
