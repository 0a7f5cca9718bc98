using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MTD.Views
{
    /// <summary>
    /// Full-screen element spell: the effect of the given index plays for Duration seconds of real
    /// time, then the panel closes and the callback continues the flow.
    /// </summary>
    public class ElementEffectPanelView : BasePanelView
    {
        public enum PlayIndex
        {
            Enemy
        }

        public List<GameObject> EffectList = new List<GameObject>();
        public float Duration = 1.5f;

        public void Init(PlayIndex playIndex, Action callback)
        {
            for (int i = 0; i < EffectList.Count; i++)
            {
                EffectList[i].SetActive(i == (int)playIndex);
            }
            StartCoroutine(Play(callback));
        }

        private IEnumerator Play(Action callback)
        {
            yield return new WaitForSecondsRealtime(Duration);
            Close();
            if (callback != null)
            {
                callback();
            }
        }
    }
}
