// Stand-in for the Spine runtime's Unity part (spine-unity, namespace Spine.Unity): the skeleton
// components keep a Skeleton and an AnimationState (see Spine.cs) and advance the state on the
// player loop; nothing is drawn. A SkeletonDataAsset's name picks the skeleton's lines in
// animations.txt.
using UnityEngine;

namespace Spine.Unity
{
	public class SkeletonDataAsset : UnityEngine.Object
	{
		SkeletonData _data;

		public SkeletonData GetSkeletonData(bool quiet)
		{
			return _data ?? (_data = new SkeletonData { Name = name });
		}

		public void Clear()
		{
			_data = null;
		}
	}

	public static class SkeletonExtensions
	{
		public static void SetColor(this Skeleton skeleton, Color color)
		{
			skeleton.R = color.r;
			skeleton.G = color.g;
			skeleton.B = color.b;
			skeleton.A = color.a;
		}
	}

	// The skeleton and state of one component; the state is kept across Initialize(true), so
	// handlers added to it stay.
	class SkeletonHolder
	{
		internal Skeleton skeleton;
		internal AnimationState state;

		internal void Initialize(SkeletonDataAsset asset, string skinName, bool overwrite)
		{
			if (state != null && !overwrite)
			{
				return;
			}
			SkeletonData data = asset != null ? asset.GetSkeletonData(true) : new SkeletonData();
			skeleton = new Skeleton(data);
			if (!string.IsNullOrEmpty(skinName))
			{
				skeleton.SetSkin(skinName);
			}
			if (state == null)
			{
				state = new AnimationState(data);
			}
			else
			{
				state.ClearTracks();
			}
		}
	}

	public class SkeletonRenderer : MonoBehaviour
	{
		internal readonly SkeletonHolder holder = new SkeletonHolder();

		public SkeletonDataAsset skeletonDataAsset;

		public string initialSkinName;

		public Skeleton skeleton;

		public Skeleton Skeleton
		{
			get
			{
				Initialize(false);
				return skeleton;
			}
		}

		public virtual void Initialize(bool overwrite)
		{
			holder.Initialize(skeletonDataAsset, initialSkinName, overwrite);
			skeleton = holder.skeleton;
		}

		public virtual void Awake()
		{
			Initialize(false);
		}
	}

	public class SkeletonAnimation : SkeletonRenderer
	{
		public float timeScale = 1f;

		public AnimationState AnimationState
		{
			get
			{
				Initialize(false);
				return holder.state;
			}
		}

		public virtual void Update()
		{
			Update(Time.deltaTime);
		}

		public virtual void Update(float deltaTime)
		{
			AnimationState.Update(deltaTime * timeScale);
		}
	}

	public class SkeletonGraphic : UnityEngine.UI.Graphic
	{
		readonly SkeletonHolder _holder = new SkeletonHolder();

		public SkeletonDataAsset skeletonDataAsset;

		public string initialSkinName;

		public float timeScale = 1f;

		/// <summary>Plays on unscaled time, so a paused game (timeScale 0) does not stop it.</summary>
		public bool unscaledTime;

		public Skeleton Skeleton
		{
			get
			{
				Initialize(false);
				return _holder.skeleton;
			}
		}

		public AnimationState AnimationState
		{
			get
			{
				Initialize(false);
				return _holder.state;
			}
		}

		public virtual void Initialize(bool overwrite)
		{
			_holder.Initialize(skeletonDataAsset, initialSkinName, overwrite);
		}

		public virtual void Update()
		{
			Update(unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
		}

		public virtual void Update(float deltaTime)
		{
			AnimationState.Update(deltaTime * timeScale);
		}
	}
}
