// Stand-in for the Unity engine's player loop and UnityEngine.Time: the host runs one frame of a given
// length at a time (simulated time); each frame sends Start, Update, resumes coroutines, then calls the
// Updated hooks (for the plug-in stand-ins), then resumes the WaitForEndOfFrame coroutines.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<MonoBehaviour> starts = new List<MonoBehaviour>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static int frame;

		/// <summary>Called once a frame after the scripts' Update and coroutines; Time is the frame's.</summary>
		public static event Action Updated;

		public static void RunFrame(float seconds)
		{
			SceneManager.LoadPending();
			frame++;
			Time.Advance(seconds);
			while (starts.Count > 0)
			{
				List<MonoBehaviour> list = starts.ToList();
				starts.Clear();
				foreach (MonoBehaviour b in list)
				{
					if (!b.started && b.isActiveAndEnabled)
					{
						b.started = true;
						Send(b, "Start");
					}
				}
			}
			foreach (GameObject g in GameObject.all.ToList())
			{
				foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
				{
					if (b.started && b.isActiveAndEnabled)
					{
						Send(b, "Update");
					}
				}
			}
			Resume(false);
			Updated?.Invoke();
			Resume(true);
			coroutines.RemoveAll(c => c.done);
		}

		/// <summary>Runs frames of the given length until that much unscaled game time has passed.</summary>
		public static void Run(float seconds, float frameLength = 1f / 30f)
		{
			for (float t = 0f; t < seconds - 1e-4f; t += frameLength)
			{
				RunFrame(Math.Min(frameLength, seconds - t));
			}
		}

		/// <summary>The app going to the background (true) and back: OnApplicationPause to every script.</summary>
		public static void ApplicationPause(bool paused)
		{
			foreach (GameObject g in GameObject.all.ToList())
			{
				foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
				{
					if (b.isActiveAndEnabled)
					{
						Send(b, "OnApplicationPause", paused);
					}
				}
			}
		}

		static void Resume(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToList())
			{
				if (endOfFrame && c.endOfFrame && !c.done)
				{
					c.endOfFrame = false;
					c.Step();
				}
				else if (!endOfFrame && c.Ready)
				{
					c.Step();
				}
			}
		}

		internal static void QueueStart(MonoBehaviour b)
		{
			if (!b.started)
			{
				starts.Add(b);
			}
		}

		// Calls a message by name, as Unity does: any visibility, declared on the type or a base.
		internal static void Send(MonoBehaviour b, string message, params object[] args)
		{
			Type type = b.GetType();
			if (!methods.TryGetValue((type, message), out MethodInfo m))
			{
				for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == message && x.GetParameters().Length == args.Length);
				}
				methods[(type, message)] = m;
			}
			if (m == null)
			{
				return;
			}
			try
			{
				object result = m.Invoke(b, args);
				if (result is System.Collections.IEnumerator routine)
				{
					b.StartCoroutine(routine);
				}
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException);
			}
		}
	}

	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeScale { get; set; } = 1f;

		internal static void Advance(float seconds)
		{
			unscaledDeltaTime = seconds;
			deltaTime = seconds * timeScale;
			time += deltaTime;
			unscaledTime += seconds;
			realtimeSinceStartup += seconds;
		}
	}
}
