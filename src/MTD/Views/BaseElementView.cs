/*
 * Base for rows inside a scroll view: a coroutine polls ten times a second and hides the row's
 * first child while the row lies outside the viewport's range, and ClearDisposables drops update
 * jobs and subscriptions.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MTD.Views
{
    public class BaseElementView : BaseUIView
    {
        private ScrollRect _scrollRect;
        private RectTransform _selfRectTransform;
        private RectTransform _scrollRectTransform;
        private GameObject _firstChild;
        private bool _shouldShow;

        public void UpdateScrollRect()
        {
            // The lookup runs once; if no parent scroll rect is found, a later call tries again.
            if(_scrollRect == null)
            {
                _selfRectTransform = GetComponent<RectTransform>();
                _scrollRect = gameObject.GetComponentInParent<ScrollRect>();
                if(_scrollRect != null)
                {
                    _scrollRectTransform = _scrollRect.GetComponent<RectTransform>();
                    // Only the first child is toggled, so the row itself stays active and keeps
                    // its layout slot.
                    _firstChild = this.transform.GetChild(0).gameObject;
                }
            }
        }
        
        public void OnEnable()
        {
            StartCoroutine(UpdateShowElement());
        }

        public void OnDisable()
        {
            // This also stops any other coroutine running on this object.
            StopAllCoroutines();
        }

        private System.Collections.IEnumerator UpdateShowElement()
        {
            while (true)
            {
                if (_scrollRect != null && _firstChild != null)
                {

                    // The row shows while its vertical offset from the scroll rect's pivot is
                    // under the viewport height: with height 800, offsets of -900 or 900 hide it
                    // and -400 shows it.
                    _shouldShow = Mathf.Abs(_scrollRect.transform.InverseTransformPoint(_selfRectTransform.position).y) < _scrollRectTransform.rect.height;

                    if (_shouldShow != _firstChild.activeSelf)
                    { 
                        _firstChild.SetActive(_shouldShow);
                    }
                }
                
                // A real-time wait, so polling ignores Time.timeScale.
                yield return new WaitForSecondsRealtime(0.1f);
            }
        }

        public override void ClearDisposables()
        {
            UpdateManager.ClearUpdateJob(gameObject);
            foreach (var disposable in _disposables)
            {
                disposable.Dispose();
            }
            _disposables.Clear();
        }
    }
}
