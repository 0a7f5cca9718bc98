// Stand-in for the Unity engine (UnityEngine.SceneManagement.SceneManager): a scene is a set-up action
// registered by name (its content, in code); LoadScene ends every object and runs the set-up again at
// the start of the next frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static string pending;

		public static void Register(string sceneName, Action setUp)
		{
			scenes[sceneName] = setUp;
		}

		public static void LoadScene(string sceneName)
		{
			if (!scenes.ContainsKey(sceneName))
			{
				throw new ArgumentException("Scene '" + sceneName + "' is not registered.");
			}
			pending = sceneName;
		}

		internal static void EndAll()
		{
			foreach (GameObject g in GameObject.all.Where(g => g.transform.parent == null).ToList())
			{
				g.DestroyTree();
			}
		}

		internal static void LoadPending()
		{
			string scene = pending;
			pending = null;
			if (scene == null)
			{
				return;
			}
			EndAll();
			scenes[scene]();
		}
	}
}
