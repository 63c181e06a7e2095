// Engine stand-in: Object (names, Instantiate by cloning, Destroy, Find) and the attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool _destroyed;
		internal bool _dontDestroy;
		string _name;

		public virtual string name { get { return _name; } set { _name = value; } }
		/// <summary>
		/// RuntimeHelpers.GetHashCode is not guaranteed unique across live objects, unlike Unity's
		/// instance IDs. Two objects can therefore share an ID, and with it a hash code, here.
		/// </summary>
		public int GetInstanceID() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		static bool Dead(Object o) { return o is null || o._destroyed; }
		public static bool operator ==(Object a, Object b) { return Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object other ? this == other : o == null && Dead(this); }
		public override int GetHashCode() { return GetInstanceID(); }
		public static implicit operator bool(Object o) { return !Dead(o); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (!Dead(obj)) Engine.QueueDestroy(obj, Time.time + t); }
		public static void DestroyImmediate(Object obj) { if (!Dead(obj)) Engine.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj is Component c ? c.gameObject : obj as GameObject;
			if (go != null) go.transform.root.gameObject._dontDestroy = true;
			obj._dontDestroy = true;
		}

		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in Engine.Objects.ToArray())
			{
				if (!go.active) continue;
				if (type.IsAssignableFrom(typeof(GameObject))) found.Add(go);
				found.AddRange(go._components.Where(c => type.IsInstanceOfType(c)));
			}
			return found.ToArray();
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		// Clones the GameObject hierarchy (of a GameObject or a component's GameObject) with its components.
		// Public fields are copied (as Unity serializes them), arrays and lists as copies; references into the cloned hierarchy are remapped.
		public static Object Instantiate(Object original) { return Clone(original, null, null); }

		static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!(original is GameObject) && !(original is Component))
			{
				Object copy = (Object)original.GetType().GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject root = CloneShell(src, null, map);
			root.name = src.name + "(Clone)";
			if (src._isPrefab) root._active = true;
			if (position != null) { root.transform.position = position.Value; root.transform.rotation = rotation.Value; }
			foreach (var pair in map)
				if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
			Engine.Register(root);
			return map[original];
		}

		static GameObject CloneShell(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, false) { tag = src.tag, layer = src.layer, _active = src._active };
			map[src] = go;
			Transform st = src.transform, t = go.transform;
			map[st] = t;
			t._localPosition = st._localPosition; t._localRotation = st._localRotation; t._localScale = st._localScale;
			if (parent != null) { t._parent = parent; parent._children.Add(t); }
			else { t.position = st.position; t.rotation = st.rotation; }
			foreach (Component c in src._components)
				if (!(c is Transform))
				{
					var nc = (Component)Activator.CreateInstance(c.GetType(), true);
					nc._gameObject = go;
					if (c is Behaviour b) ((Behaviour)nc)._enabled = b._enabled;
					go._components.Add(nc);
					map[c] = nc;
				}
			foreach (Transform child in st._children) CloneShell(child.gameObject, t, map);
			return go;
		}

		static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();
		/// <summary>
		/// Only public fields are copied, and not readonly or dictionary-typed ones, from the
		/// runtime type down to Component. Unity's Instantiate also copies private fields marked
		/// SerializeField, which stay at their constructed defaults in clones made here.
		/// </summary>
		internal static FieldInfo[] SerializedFields(Type type)
		{
			if (_fields.TryGetValue(type, out var f)) return f;
			var list = new List<FieldInfo>();
			for (Type t = type; t != typeof(Component); t = t.BaseType)
				list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)
					.Where(fi => !fi.IsDefined(typeof(NonSerializedAttribute)) && !fi.IsInitOnly && !typeof(IDictionary).IsAssignableFrom(fi.FieldType)));
			return _fields[type] = list.ToArray();
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Renderer r) ((Renderer)to)._materials = r._materials.ToArray();
			foreach (FieldInfo f in SerializedFields(from.GetType())) f.SetValue(to, Remap(f.GetValue(from), map));
		}

		/// <summary>
		/// A plain class instance that is not an Object, array or generic list comes back as the
		/// same reference, so clone and original share it. Unity gives the clone its own copy of a
		/// serializable class field.
		/// </summary>
		static object Remap(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o) return map.TryGetValue(o, out var m) ? m : o;
			if (value is Array arr)
			{
				var copy = (Array)arr.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object e in list) copy.Add(Remap(e, map));
				return copy;
			}
			return value;
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Method)] public class ContextMenu : Attribute { public ContextMenu(string name) { } }
}
