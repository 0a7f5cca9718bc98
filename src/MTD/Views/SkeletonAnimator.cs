using System;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace MTD.Views
{
	/// <summary>
	/// Plays named clips of the Spine skeleton on this object on track 0 and hands the events the
	/// clips raise to one callback by name. The map's animators derive from it.
	/// </summary>
	public class SkeletonAnimator : MonoBehaviour
	{
		#region Properties and data members
		private Action<string> _eventCallback;
		private Spine.AnimationState _hookedState;

		public SkeletonAnimation SkeletonAnimation { get; private set; }

		/// <summary>
		/// The clip playing now; empty when nothing plays.
		/// </summary>
		public string CurrentAnimation
		{
			get
			{
				TrackEntry entry = SkeletonAnimation != null ? SkeletonAnimation.AnimationState.GetCurrent(0) : null;
				return entry != null && entry.Animation != null ? entry.Animation.Name : string.Empty;
			}
		}
		#endregion /Properties and data members

		#region Init methods
		/// <summary>
		/// An empty clip name leaves the track as it is, an empty skin keeps the current one; the
		/// clip given loops.
		/// </summary>
		public void Init(string animationName, string skinName)
		{
			InitSkeleton(null);

			if (!string.IsNullOrEmpty(skinName))
			{
				SetSkin(skinName);
			}
			if (!string.IsNullOrEmpty(animationName))
			{
				PlayAnimation(animationName, true);
			}
		}

		/// <summary>
		/// Finds or adds the skeleton, with the renderer Spine's skeleton component requires; a data
		/// name loads that skeleton. The events are hooked once per animation state.
		/// </summary>
		protected void InitSkeleton(string skeletonDataName)
		{
			if (SkeletonAnimation == null)
			{
				SkeletonAnimation = GetComponent<SkeletonAnimation>();
				if (SkeletonAnimation == null)
				{
					SkeletonAnimation = gameObject.AddComponent<SkeletonAnimation>();
				}
				if (GetComponent<Renderer>() == null)
				{
					gameObject.AddComponent<Renderer>();
				}
				SkeletonAnimation.Initialize(false);
			}

			if (skeletonDataName != null)
			{
				SkeletonAnimation.skeletonDataAsset = Resources.Load<SkeletonDataAsset>(skeletonDataName);
				SkeletonAnimation.Initialize(true);
			}

			if (_hookedState != SkeletonAnimation.AnimationState)
			{
				_hookedState = SkeletonAnimation.AnimationState;
				_hookedState.Event += OnEvent;
				_hookedState.Complete += OnComplete;
			}
		}

		protected void SetSkin(string skinName)
		{
			SkeletonAnimation.skeleton.SetSkin(skinName);
			SkeletonAnimation.skeleton.SetSlotsToSetupPose();
		}
		#endregion /Init methods

		#region Public methods
		public void PlayAnimation(string animationName, bool loop = false)
		{
			SkeletonAnimation.AnimationState.SetAnimation(0, animationName, loop);
		}

		/// <summary>
		/// Queued after the clips already on the track; it starts when the one before completes.
		/// </summary>
		public void AppendAnimation(string animationName, bool loop = false)
		{
			SkeletonAnimation.AnimationState.AddAnimation(0, animationName, loop, 0f);
		}

		/// <summary>
		/// Clears the track and the queue, so CurrentAnimation is empty until the next clip.
		/// </summary>
		public void StopAnimation()
		{
			SkeletonAnimation.AnimationState.ClearTracks();
		}

		/// <summary>
		/// The art faces left; true turns it to the right by mirroring this object only, so fire
		/// points beside it keep their place.
		/// </summary>
		public void FlipAnimation(bool right)
		{
			var scale = transform.localScale;
			scale.x = Mathf.Abs(scale.x) * (right ? -1f : 1f);
			transform.localScale = scale;
		}

		public void SetEventCallback(Action<string> callback)
		{
			_eventCallback = callback;
		}

		/// <summary>
		/// Length of a clip in seconds at time scale 1; 0 for a clip the skeleton does not have.
		/// </summary>
		public float GetAnimationDuration(string animationName)
		{
			var animation = SkeletonAnimation.skeleton.Data.FindAnimation(animationName);
			return animation != null ? animation.Duration : 0f;
		}
		#endregion /Public methods

		#region Private methods
		private void OnEvent(TrackEntry trackEntry, Spine.Event e)
		{
			if (_eventCallback != null)
			{
				_eventCallback(e.Data.Name);
			}
		}

		protected virtual void OnComplete(TrackEntry trackEntry)
		{
		}
		#endregion /Private methods
	}
}
