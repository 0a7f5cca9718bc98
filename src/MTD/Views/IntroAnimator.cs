using System;
using Spine.Unity;
using UnityEngine;

namespace MTD.Views
{
	/// <summary>
	/// Plays the opening story once on a UI skeleton, in unscaled time because the intro panel
	/// pauses the game; its "finish" event ends the intro.
	/// </summary>
	public class IntroAnimator : MonoBehaviour
	{
		private Action<string> _eventCallback;

		public SkeletonGraphic SkeletonGraphic { get; private set; }

		public void Init()
		{
			SkeletonGraphic = GetComponent<SkeletonGraphic>();
			if (SkeletonGraphic == null)
			{
				SkeletonGraphic = gameObject.AddComponent<SkeletonGraphic>();
			}
			SkeletonGraphic.unscaledTime = true;
			SkeletonGraphic.AnimationState.Event += (trackEntry, e) =>
			{
				if (_eventCallback != null)
				{
					_eventCallback(e.Data.Name);
				}
			};
			SkeletonGraphic.AnimationState.SetAnimation(0, "animation", false);
		}

		public void SetEventCallback(Action<string> callback)
		{
			_eventCallback = callback;
		}
	}
}
