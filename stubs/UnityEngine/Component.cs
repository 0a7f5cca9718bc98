// Stand-in for the Unity engine (UnityEngine.Component, Behaviour, MonoBehaviour): components on the
// stand-in's GameObjects; MonoBehaviour messages and coroutines run on the PlayerLoop.
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform { get { return gameObject.transform; } }

		public string tag
		{
			get { return gameObject.tag; }
			set { gameObject.tag = value; }
		}

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return gameObject.GetComponentInChildren<T>();
		}

		public T GetComponentInParent<T>()
		{
			return gameObject.GetComponentInParent<T>();
		}
	}

	public class Behaviour : Component
	{
		internal bool enabledField = true;
		internal bool onEnabled;

		public bool enabled
		{
			get { return enabledField; }
			set
			{
				if (enabledField == value)
				{
					return;
				}
				enabledField = value;
				var b = this as MonoBehaviour;
				if (b == null || !gameObject.activeInHierarchy)
				{
					return;
				}
				if (value)
				{
					GameObject.Awaken(gameObject);
				}
				else if (onEnabled)
				{
					onEnabled = false;
					PlayerLoop.Send(b, "OnDisable");
				}
			}
		}

		public bool isActiveAndEnabled
		{
			get { return enabledField && !destroyed && gameObject.activeInHierarchy; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		/// <summary>
		/// There is no check that the GameObject is active; Unity refuses to start a coroutine on
		/// an inactive object and logs an error.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var c = new Coroutine(this, routine);
			PlayerLoop.coroutines.Add(c);
			c.Step();
			return c;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null)
			{
				routine.done = true;
			}
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in PlayerLoop.coroutines)
			{
				if (c.owner == this)
				{
					c.done = true;
				}
			}
		}
	}
}
