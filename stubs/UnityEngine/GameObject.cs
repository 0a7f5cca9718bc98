// Stand-in for the Unity engine (UnityEngine.GameObject): the objects of the stand-in's scene, their
// components, activation with the messages it sends, Find by name and by tag.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		// Every object of the loaded scene, in creation order; assets (prefabs) are not in it.
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		internal readonly bool asset;

		public GameObject(string name) : this(name, true, null)
		{
		}

		internal GameObject(string name, bool active, Transform parent, bool asset = false)
		{
			this.name = name;
			activeSelf = active;
			this.asset = asset || (parent != null && parent.gameObject.asset);
			// Each object here gets a RectTransform as its first component, which transform reads
			// back, while Unity gives a plain Transform to an object that is not UI.
			components.Add(new RectTransform { gameObject = this });
			if (parent != null)
			{
				transform.SetParent(parent, false);
			}
			if (!this.asset)
			{
				all.Add(this);
			}
		}

		public Transform transform { get { return (Transform)components[0]; } }

		public GameObject gameObject { get { return this; } }

		public string tag { get; set; } = "Untagged";

		public bool activeSelf { get; private set; }

		public bool activeInHierarchy
		{
			get { return activeSelf && !destroyed && (transform.parent == null ? !asset : transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (activeSelf == value)
			{
				return;
			}
			bool was = activeInHierarchy;
			activeSelf = value;
			if (was != activeInHierarchy)
			{
				Activate(this, value);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T), false);
		}

		internal Component AddComponent(Type type, bool fromScene)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			if (fromScene)
			{
				SceneContent.FillComponent(c);
			}
			if (activeInHierarchy && c is MonoBehaviour b)
			{
				Enable(b);
			}
			return c;
		}

		public T GetComponent<T>()
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public T[] GetComponents<T>()
		{
			return components.OfType<T>().ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			if (!activeInHierarchy)
			{
				return default(T);
			}
			T found = GetComponent<T>();
			foreach (Transform child in transform.children)
			{
				if (found != null)
				{
					break;
				}
				found = child.gameObject.GetComponentInChildren<T>();
			}
			return found;
		}

		public T GetComponentInParent<T>()
		{
			T found = GetComponent<T>();
			return found != null || transform.parent == null ? found : transform.parent.gameObject.GetComponentInParent<T>();
		}

		// A name with '/' is a path down the hierarchy, e.g. "TowerSlot_5/TowerView(Clone)".
		public static GameObject Find(string name)
		{
			string[] path = name.Split('/');
			return all.FirstOrDefault(g => Named(g.transform, path, path.Length - 1) && g.activeInHierarchy);
		}

		static bool Named(Transform t, string[] path, int i)
		{
			return t != null && t.gameObject.name == path[i] && (i == 0 || Named(t.parent, path, i - 1));
		}

		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws. Likewise
		/// the tag setter takes any string, where Unity rejects a tag that is not defined.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			return all.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
		}

		// Sends Awake and OnEnable to the behaviours that have just become active in this tree.
		internal static void Awaken(GameObject go)
		{
			if (!go.activeInHierarchy)
			{
				return;
			}
			foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
			{
				if (!b.destroyed && go.activeInHierarchy)
				{
					Enable(b);
				}
			}
			foreach (Transform child in go.transform.children.ToList())
			{
				Awaken(child.gameObject);
			}
		}

		static void Enable(MonoBehaviour b)
		{
			if (!b.awoken)
			{
				b.awoken = true;
				PlayerLoop.Send(b, "Awake");
			}
			if (b.enabledField && !b.onEnabled && !b.destroyed)
			{
				b.onEnabled = true;
				PlayerLoop.Send(b, "OnEnable");
				PlayerLoop.QueueStart(b);
			}
		}

		internal static void Activate(GameObject go, bool active)
		{
			if (active)
			{
				Awaken(go);
			}
			else
			{
				Deactivate(go);
			}
		}

		static void Deactivate(GameObject go)
		{
			foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
			{
				b.StopAllCoroutines();
				if (b.onEnabled)
				{
					b.onEnabled = false;
					PlayerLoop.Send(b, "OnDisable");
				}
			}
			foreach (Transform child in go.transform.children.ToList())
			{
				if (child.gameObject.activeSelf)
				{
					Deactivate(child.gameObject);
				}
			}
		}

		internal static void End(Component c)
		{
			if (c is MonoBehaviour b)
			{
				b.StopAllCoroutines();
				if (b.onEnabled)
				{
					b.onEnabled = false;
					PlayerLoop.Send(b, "OnDisable");
				}
				if (b.awoken)
				{
					PlayerLoop.Send(b, "OnDestroy");
				}
			}
			c.destroyed = true;
		}

		internal void DestroyTree()
		{
			if (destroyed)
			{
				return;
			}
			foreach (Transform child in transform.children.ToList())
			{
				child.gameObject.DestroyTree();
			}
			foreach (Component c in components.ToList())
			{
				End(c);
			}
			transform.SetParent(null);
			destroyed = true;
			all.Remove(this);
		}
	}
}
