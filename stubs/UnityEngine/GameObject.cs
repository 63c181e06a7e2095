// Engine stand-in: GameObject (components, Unity 3 activation, messages, Find).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _active = true, _isPrefab, _live;
		public string tag = "Untagged";
		public int layer;

		internal GameObject(string name, bool register)
		{
			this.name = name;
			var t = new Transform { _gameObject = this };
			_components.Add(t);
			if (register) Engine.Register(this);
		}
		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }

		public Transform transform { get { return (Transform)_components[0]; } }
		public GameObject gameObject { get { return this; } }

		// Unity 3: `active` is this object's own flag; SetActiveRecursively sets it on the whole hierarchy.
		public bool active { get { return _active; } set { SetActive(value); } }
		public void SetActive(bool value)
		{
			if (_active == value) return;
			_active = value;
			if (_live) Engine.ActiveChanged(this);
		}
		public void SetActiveRecursively(bool value)
		{
			SetActive(value);
			foreach (Transform child in transform._children.ToArray()) child.gameObject.SetActiveRecursively(value);
		}

		public Component GetComponent(Type type) { return _components.FirstOrDefault(type.IsInstanceOfType); }
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component[] GetComponents(Type type) { return _components.Where(type.IsInstanceOfType).ToArray(); }
		public T[] GetComponents<T>() where T : Component { return _components.OfType<T>().ToArray(); }
		public Component GetComponentInChildren(Type type) { return GetComponentsInChildren(type).FirstOrDefault(); }
		public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			var found = new List<Component>();
			Collect(type, includeInactive, found);
			return found.ToArray();
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		void Collect(Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !_active) return;
			found.AddRange(_components.Where(type.IsInstanceOfType));
			foreach (Transform child in transform._children) child.gameObject.Collect(type, includeInactive, found);
		}

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c._gameObject = this;
			_components.Add(c);
			if (_live) Engine.Added(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }


		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool found = false;
			if (_active) foreach (Component c in _components.ToArray()) found |= c is MonoBehaviour b && Engine.Call(b, methodName, value, true);
			if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
		}
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			// The options argument is ignored and nothing is logged when no object in the
			// hierarchy answers, whereas Unity logs an error under RequireReceiver.
			SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
			foreach (Transform child in transform._children.ToArray()) child.gameObject.BroadcastMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
		}
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			// As with BroadcastMessage, options is ignored and a missing receiver is never
			// reported, unlike Unity under RequireReceiver.
			for (Transform t = transform; t != null; t = t.parent) t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
		}
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		public static GameObject Find(string name)
		{
			if (name.Contains('/'))
			{
				string[] parts = name.Trim('/').Split(new[] { '/' }, 2);
				GameObject root = Engine.Objects.FirstOrDefault(g => g._active && g.transform.parent == null && g.name == parts[0]);
				Transform t = root == null ? null : parts.Length > 1 ? root.transform.Find(parts[1]) : root.transform;
				return t != null && t.gameObject._active ? t.gameObject : null;
			}
			return Engine.Objects.FirstOrDefault(g => g._active && g.name == name);
		}
		/// <summary>
		/// An undefined tag simply matches nothing and gives null here, unlike Unity, which throws
		/// for a tag that is not defined.
		/// </summary>
		public static GameObject FindWithTag(string tag) { return Engine.Objects.FirstOrDefault(g => g._active && g.tag == tag); }
		/// <summary>
		/// An undefined tag gives an empty array here instead of the exception Unity throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.Objects.Where(g => g._active && g.tag == tag).ToArray(); }
	}
}
