// Stand-in for the Unity engine (cameras, renderers, sprites, textures, particles, Resources, input,
// layers, gizmos, SpriteAtlas): nothing is drawn; objects keep what the scripts set, and missing art is
// a blank asset named by its path or name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public float aspect { get; set; } = 16f / 9f;
		public int cullingMask { get; set; } = -1;

		// Screen and world coincide: the stand-in has no screen.
		public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
		public Ray ScreenPointToRay(Vector3 pos) { return new Ray(new Vector3(pos.x, pos.y, transform.position.z), Vector3.forward); }
	}

	public sealed class Canvas : Behaviour
	{
		public static void ForceUpdateCanvases() { }
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
	}

	public class Renderer : Component
	{
		public int sortingOrder { get; set; }
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
	}

	public sealed class ParticleSystem : Component
	{
	}

	public sealed class Sprite : Object
	{
	}

	public class Texture : Object
	{
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height) { }
	}

	public static class ImageConversion
	{
		public static bool LoadImage(this Texture2D tex, byte[] data) { return data != null && data.Length > 0; }
	}

	public class AsyncOperation : YieldInstruction
	{
	}

	public static class Resources
	{
		public static Object Load(string path) { return Load<GameObject>(path); }

		public static T Load<T>(string path) where T : Object
		{
			if (typeof(T) == typeof(GameObject))
			{
				return (T)(Object)SceneContent.Prefab(path);
			}
			var asset = (T)Activator.CreateInstance(typeof(T), true);
			asset.name = path;
			return asset;
		}

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	// No finger touches the stand-in's screen: taps come from the host as calls to the handlers.
	// A finger on the screen (screen and world coincide): Click presses it for the next frame.
	public static class Input
	{
		static int downFrame = -1;

		public static Vector3 mousePosition { get; private set; }

		public static void Click(Vector3 position)
		{
			mousePosition = position;
			downFrame = PlayerLoop.frame + 1;
		}

		public static bool GetMouseButtonDown(int button) { return button == 0 && PlayerLoop.frame == downFrame; }
	}

	public struct LayerMask
	{
		static readonly List<string> layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

		public static int NameToLayer(string layerName)
		{
			if (!layers.Contains(layerName))
			{
				layers.Add(layerName);
			}
			return layers.IndexOf(layerName);
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}

namespace UnityEngine.U2D
{
	public sealed class SpriteAtlas : Object
	{
		public Sprite GetSprite(string name) { return new Sprite { name = name }; }
	}
}
