// Stand-in for the Unity engine (UnityEngine.Object): names, Instantiate and Destroy over the
// stand-in's scene. A destroyed object compares equal to null, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName;

		// A component's name is its GameObject's.
		public string name
		{
			get { return this is Component c ? c.gameObject.name : objectName; }
			set
			{
				if (this is Component c)
				{
					c.gameObject.name = value;
				}
				else
				{
					objectName = value;
				}
			}
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			GameObject source = original as GameObject ?? (original as Component).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject copy = Clone(source, null, map);
			foreach (KeyValuePair<Object, Object> pair in map.ToList())
			{
				if (pair.Value is Component c)
				{
					CopyFields((Component)pair.Key, c, map);
				}
			}
			copy.name = source.name + "(Clone)";
			SceneContent.Fill(copy);
			GameObject.Awaken(copy);
			return (T)map[original];
		}

		static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(source.name, source.activeSelf, parent);
			copy.tag = source.tag;
			map[source] = copy;
			Transform t = copy.transform;
			t.localPosition = source.transform.localPosition;
			t.localRotation = source.transform.localRotation;
			t.localScale = source.transform.localScale;
			map[source.transform] = t;
			foreach (Component c in source.components.Skip(1))
			{
				var cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.gameObject = copy;
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in source.transform.children)
			{
				Clone(child.gameObject, t, map);
			}
			return copy;
		}

		// Copies what Unity serializes (public fields, the enabled flag and a button's wiring);
		// references into the copied hierarchy point at the copies.
		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Behaviour b)
			{
				((Behaviour)to).enabledField = b.enabledField;
			}
			if (from is UI.Button button)
			{
				((UI.Button)to).onClickHandler = button.onClickHandler;
			}
			// Only public fields that are not readonly are copied, so a private field marked
			// SerializeField keeps its default in the copy, unlike Unity, which clones it.
			foreach (FieldInfo f in SceneContent.SerializedFields(from.GetType()))
			{
				object value = f.GetValue(from);
				if (value is Object o && map.TryGetValue(o, out Object mapped))
				{
					value = mapped;
				}
				else if (value is IList list && !(value is Array) && f.FieldType.IsGenericType)
				{
					var copy = (IList)Activator.CreateInstance(f.FieldType);
					foreach (object item in list)
					{
						copy.Add(item is Object io && map.TryGetValue(io, out Object m) ? m : item);
					}
					value = copy;
				}
				f.SetValue(to, value);
			}
		}

		/// <summary>
		/// Destruction happens at once here, with OnDisable and OnDestroy sent during this call,
		/// whereas Unity delays it until after the current Update loop.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if (obj is GameObject go)
			{
				go.DestroyTree();
			}
			else if (obj is Component c && !c.destroyed)
			{
				c.gameObject.components.Remove(c);
				GameObject.End(c);
			}
			else if (obj != null)
			{
				obj.destroyed = true;
			}
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return o != null;
		}

		public override bool Equals(object other)
		{
			return other is Object o ? this == o : other == null && destroyed;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header)
		{
		}
	}
}
