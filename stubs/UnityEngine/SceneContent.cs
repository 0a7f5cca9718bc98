// Stand-in for the Unity engine's scene and prefab files: the start builds in code what the scene would
// hold. A component that comes from the scene or a prefab gets, for each serialized reference (a public
// field of a GameObject or Component type) that nothing set, a blank child object of the field's name
// carrying that component; an unset array or list is empty. The host finds the scene's objects and
// taps their buttons through it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class SceneContent
	{
		/// <summary>An object of the scene with a component as the scene would hold it.</summary>
		public static T Create<T>(string name, Transform parent = null, bool active = true) where T : Component
		{
			return Add<T>(new GameObject(name, active, parent));
		}

		/// <summary>A component as the scene or a prefab would hold it: its unset references get blanks.</summary>
		public static T Add<T>(GameObject go) where T : Component
		{
			return (T)go.AddComponent(typeof(T), true);
		}

		/// <summary>The objects of the loaded scene, for the host.</summary>
		public static IEnumerable<GameObject> Objects
		{
			get { return GameObject.all.ToList(); }
		}

		/// <summary>
		/// The named active object as GameObject.Find takes it, or name#n for the n-th active one
		/// of that name or path, as the finger picks one of a list's alike elements.
		/// </summary>
		public static GameObject Find(string objectName)
		{
			string[] parts = objectName.Split('#');
			if (parts.Length == 1)
			{
				return GameObject.Find(objectName);
			}
			return Objects.Where(g => g.activeInHierarchy && (Path(g.transform) + "/").EndsWith("/" + parts[0] + "/"))
				.Skip(int.Parse(parts[1]) - 1).FirstOrDefault();
		}

		public static string Path(Transform t)
		{
			return t.parent == null ? t.gameObject.name : Path(t.parent) + "/" + t.gameObject.name;
		}

		/// <summary>
		/// What a finger on a button does: the scene wires the button to its script's public
		/// handler, so the handler runs on the named active object's script, unless its button, or
		/// an object above it, is hidden: the button under the object wired to the handler, else
		/// the script's field named for it (XButton for OnXButtonClick). Text arguments are read as
		/// the handler's parameter types. Null when done, else why not.
		/// </summary>
		public static string Tap(string objectName, string method, params object[] args)
		{
			GameObject target = Find(objectName);
			if (target == null)
			{
				return "No active object " + objectName;
			}
			foreach (MonoBehaviour script in target.GetComponents<MonoBehaviour>())
			{
				MethodInfo m = script.GetType().GetMethods().FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
				if (m == null)
				{
					continue;
				}
				// Its button: the one the scene wires to it, else the field named for it.
				GameObject button = Tree(target).FirstOrDefault(g => g.GetComponent<Button>()?.onClickHandler == method);
				object named = method.StartsWith("On") && method.EndsWith("Click") ? script.GetType().GetField(method.Substring(2, method.Length - 7))?.GetValue(script) : null;
				button = button ?? named as GameObject ?? (named as Component)?.gameObject;
				if (button != null && !button.activeInHierarchy)
				{
					return "Refused: " + button.name + " is hidden";
				}
				object[] values = m.GetParameters().Select((p, i) => !(args[i] is string text) || p.ParameterType == typeof(string) ? args[i]
					: p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, text)
					: Convert.ChangeType(text, p.ParameterType, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
				m.Invoke(script, values);
				return null;
			}
			return "No method " + method + " on " + objectName;
		}

		static IEnumerable<GameObject> Tree(GameObject g)
		{
			return new[] { g }.Concat(g.transform.children.SelectMany(t => Tree(t.gameObject)));
		}

		/// <summary>A prefab: an asset outside the scene, to be copied with Object.Instantiate.</summary>
		public static GameObject Prefab(string name)
		{
			return new GameObject(name, true, null, true);
		}

		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t.Assembly != typeof(Object).Assembly; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					if (!f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly)
					{
						yield return f;
					}
				}
			}
		}

		internal static void Fill(GameObject go)
		{
			foreach (Component c in go.components.ToList())
			{
				FillComponent(c);
			}
			foreach (Transform child in go.transform.children.ToList())
			{
				Fill(child.gameObject);
			}
		}

		internal static void FillComponent(Component c)
		{
			foreach (FieldInfo f in SerializedFields(c.GetType()))
			{
				Type type = f.FieldType;
				// A serialized array or list the scene leaves unset is empty, never null.
				if ((type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))) && f.GetValue(c) == null)
				{
					f.SetValue(c, type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : Activator.CreateInstance(type));
					continue;
				}
				if ((type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)) || type.IsAbstract || (f.GetValue(c) as Object) != null)
				{
					continue;
				}
				// A game component that refers to one of its enclosing objects' components gets that one.
				Component up = null;
				for (Transform t = c.transform.parent; up == null && t != null && type.Assembly != typeof(Object).Assembly; t = t.parent)
				{
					up = t.gameObject.components.FirstOrDefault(type.IsInstanceOfType);
				}
				if (up != null)
				{
					f.SetValue(c, up);
					continue;
				}
				var blank = new GameObject(f.Name, true, c.transform);
				f.SetValue(c, type == typeof(GameObject) ? blank : typeof(Transform).IsAssignableFrom(type) ? blank.transform : (object)blank.AddComponent(type, true));
			}
		}
	}
}
