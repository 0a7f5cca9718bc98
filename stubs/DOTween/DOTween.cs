// Stand-in for DOTween (Demigiant, namespace DG.Tweening): the tweens the views start. A tween
// takes its target from the value it has when the tween starts (after its delay) to the end value
// over its duration, on the engine stand-in's player loop, in scaled time or, after
// SetUpdate(true), in unscaled time; then it loops or completes and calls OnComplete.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum Ease
	{
		Linear,
		InQuad,
		OutQuad,
		OutCubic,
		OutBack
	}

	public enum LoopType
	{
		Restart,
		Yoyo,
		Incremental
	}

	public enum RotateMode
	{
		Fast
	}

	public abstract class Tween
	{
		internal float delay;
		internal bool unscaled;
		internal int loops = 1;
		internal LoopType loopType;
		internal Ease ease = Ease.OutQuad;
		internal TweenCallback onComplete;
		internal bool killed;
		internal abstract void Step(float dt);
		internal abstract void Complete();
	}

	public class Tweener : Tween
	{
		readonly UnityEngine.Object _target;
		readonly float _duration;
		// Reads the start value and gives the setter for a progress k (0..1 for one run; above
		// 1 for the later runs of an incremental loop).
		readonly Func<Action<float>> _begin;
		Action<float> _set;
		float _elapsed;
		int _loop;
		bool _fresh = true;

		internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> begin)
		{
			_target = target;
			_duration = duration;
			_begin = begin;
			DOTween.active.Add(this);
			DOTween.Hook();
		}

		float Progress(float t)
		{
			switch (loopType)
			{
				case LoopType.Yoyo:
					return _loop % 2 == 0 ? Eased(t) : 1f - Eased(t);
				case LoopType.Incremental:
					return _loop + Eased(t);
				default:
					return Eased(t);
			}
		}

		float Eased(float t)
		{
			switch (ease)
			{
				case Ease.Linear:
					return t;
				case Ease.InQuad:
					return t * t;
				case Ease.OutCubic:
					return 1f - (1f - t) * (1f - t) * (1f - t);
				case Ease.OutBack:
					const float s = 1.70158f;
					return 1f + (s + 1f) * (t - 1f) * (t - 1f) * (t - 1f) + s * (t - 1f) * (t - 1f);
				default:
					return t * (2f - t);
			}
		}

		internal override void Step(float dt)
		{
			// A tween made during a frame starts on the next one; one whose target is destroyed
			// ends without completing.
			if (_fresh)
			{
				_fresh = false;
				return;
			}
			if (_target == null)
			{
				killed = true;
				return;
			}
			if (delay > 0f)
			{
				delay -= dt;
				if (delay > 0f)
				{
					return;
				}
				dt = -delay;
			}
			if (_set == null)
			{
				_set = _begin();
			}
			_elapsed += dt;
			while (_elapsed >= _duration)
			{
				_set(Progress(1f));
				_loop++;
				if (loops >= 0 && _loop >= loops)
				{
					killed = true;
					onComplete?.Invoke();
					return;
				}
				_elapsed = _duration > 0f ? _elapsed - _duration : 0f;
			}
			_set(Progress(_elapsed / _duration));
		}

		internal override void Complete()
		{
			if (_set == null)
			{
				_set = _begin();
			}
			_set(loopType == LoopType.Incremental ? Math.Max(loops, 1) : (loopType == LoopType.Yoyo && loops % 2 == 0 ? 0f : 1f));
			killed = true;
			onComplete?.Invoke();
		}
	}

	public static class DOTween
	{
		internal static readonly List<Tween> active = new List<Tween>();
		static bool _hooked;

		internal static void Hook()
		{
			if (!_hooked)
			{
				_hooked = true;
				PlayerLoop.Updated += Update;
			}
		}

		static void Update()
		{
			foreach (Tween t in active.ToList())
			{
				if (!t.killed)
				{
					t.Step(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
				}
			}
			active.RemoveAll(t => t.killed);
		}

		public static int KillAll(bool complete = false)
		{
			List<Tween> list = active.Where(t => !t.killed).ToList();
			foreach (Tween t in list)
			{
				t.Kill(complete);
			}
			active.RemoveAll(t => t.killed);
			return list.Count;
		}
	}

	public static class TweenExtensions
	{
		public static void Kill(this Tween t, bool complete = false)
		{
			if (t.killed)
			{
				return;
			}
			if (complete)
			{
				t.Complete();
			}
			t.killed = true;
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
		{
			t.unscaled = isIndependentUpdate;
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			t.delay = delay;
			return t;
		}

		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.ease = ease;
			return t;
		}

		/// <summary>loops -1 repeats for ever.</summary>
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			t.loops = loops;
			t.loopType = loopType;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}
	}

	public static class ShortcutExtensions
	{
		static Vector3 Lerp(Vector3 a, Vector3 b, float k)
		{
			return a + (b - a) * k;
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return new Tweener(target, duration, () =>
			{
				Vector3 start = target.localScale;
				return k => target.localScale = Lerp(start, endValue, k);
			});
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return target.DOScale(Vector3.one * endValue, duration);
		}

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return new Tweener(target, duration, () =>
			{
				float start = target.localPosition.y;
				return k =>
				{
					Vector3 p = target.localPosition;
					float y = start + (endValue - start) * k;
					target.localPosition = new Vector3(p.x, snapping ? (float)Math.Round(y) : y, p.z);
				};
			});
		}

		/// <summary>Turns the euler angles by the difference to endValue (the UI parents here are
		/// not rotated, so local and world angles agree).</summary>
		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return new Tweener(target, duration, () =>
			{
				Vector3 start = target.localEulerAngles;
				return k => target.localEulerAngles = Lerp(start, endValue, k);
			});
		}

		/// <summary>Moves the position by random offsets up to strength, changed vibrato times a
		/// second and fading out; it ends where it began.</summary>
		public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
		{
			return new Tweener(target, duration, () =>
			{
				Vector3 start = target.position;
				int step = -1;
				Vector3 offset = Vector3.zero;
				return k =>
				{
					if (k >= 1f)
					{
						target.position = start;
						return;
					}
					int s = (int)(k * duration * vibrato);
					if (s != step)
					{
						step = s;
						offset = new Vector3(strength.x * UnityEngine.Random.Range(-1f, 1f), strength.y * UnityEngine.Random.Range(-1f, 1f), strength.z * UnityEngine.Random.Range(-1f, 1f));
					}
					Vector3 p = start + offset * (fadeOut ? 1f - k : 1f);
					target.position = snapping ? new Vector3((float)Math.Round(p.x), (float)Math.Round(p.y), (float)Math.Round(p.z)) : p;
				};
			});
		}
	}

	/// <summary>The UI module's fades (Image, Text and SkeletonGraphic are Graphics).</summary>
	public static class DOTweenModuleUI
	{
		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
		{
			return new Tweener(target, duration, () =>
			{
				float start = target.alpha;
				return k => target.alpha = start + (endValue - start) * k;
			});
		}

		public static Tweener DOFade(this UnityEngine.UI.Graphic target, float endValue, float duration)
		{
			return new Tweener(target, duration, () =>
			{
				float start = target.color.a;
				return k =>
				{
					Color c = target.color;
					target.color = new Color(c.r, c.g, c.b, start + (endValue - start) * k);
				};
			});
		}
	}
}
