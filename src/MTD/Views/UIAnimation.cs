using System;
using DG.Tweening;
using UnityEngine;

namespace MTD.Views
{
    /// <summary>
    /// Transition-in of a panel or menu: it pops from a slightly smaller scale to full size on
    /// unscaled time, so it also plays while the game is paused.
    /// </summary>
    public class UIAnimation : MonoBehaviour
    {
        public float StartScale = 0.9f;
        public float Duration = 0.2f;

        public void Play(Action callback = null)
        {
            transform.localScale = Vector3.one * StartScale;
            transform.DOScale(1f, Duration).SetEase(Ease.OutBack).SetUpdate(true).OnComplete(() =>
            {
                if (callback != null)
                {
                    callback();
                }
            });
        }
    }
}
