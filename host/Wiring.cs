using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
	// What a scene file would hold: a GameObject with a component whose serialized fields are filled in.
	// A field of a scene singleton's type points at that singleton; any other GameObject, Transform or
	// component field gets a child object named after the field; arrays, lists, strings and serializable
	// classes are never null, as Unity's deserializer leaves them.
	public static class Wiring
	{
		private static readonly Dictionary<Type, Component> _singletons = new Dictionary<Type, Component>();

		// Fields ("Type.field") a scene leaves unset: the game fills them at run time.
		private static readonly HashSet<string> _unset = new HashSet<string>();

		// Component types the game makes from prefabs at run time: a field of such a type is a run-time link,
		// left empty (unless it points at a component on the owner or up its hierarchy).
		public static readonly HashSet<Type> RunTimeTypes = new HashSet<Type>();

		// Arrays ("Type.field") the scene gives a length (each element a child named field + index), and the
		// components the scene puts on the object of a GameObject (or element) field.
		private static readonly Dictionary<string, int> _sizes = new Dictionary<string, int>();
		private static readonly Dictionary<string, Type[]> _parts = new Dictionary<string, Type[]>();

		public static void BeginScene () { _singletons.Clear(); }

		/// <summary>The array field of T gets n elements, each object with the given components.</summary>
		public static void Size<T> (string field, int n, params Type[] parts)
		{
			_sizes[typeof(T).Name + "." + field] = n;
			Parts<T>(field, parts);
		}

		/// <summary>The object made for the field of T carries these components.</summary>
		public static void Parts<T> (string field, params Type[] parts) { _parts[typeof(T).Name + "." + field] = parts; }

		/// <summary>Fields of type T that Fill leaves empty.</summary>
		public static void Unset<T> (params string[] fields)
		{
			foreach (string f in fields) {
				_unset.Add(typeof(T).Name + "." + f);
			}
		}

		/// <summary>A top-level scene object with component T; later fields of type T point at it.</summary>
		public static T Root<T> (string name = null) where T : Component
		{
			return (T)Root(typeof(T), name);
		}

		public static Component Root (Type type, string name = null)
		{
			GameObject go = new GameObject(name ?? type.Name);
			Component c = go.GetComponent(type) ?? go.AddComponent(type);
			_singletons[type] = c;
			return c;
		}

		/// <summary>
		/// Fills the serialized fields of every component on go that are still empty. A prefab (inScene false)
		/// cannot point at scene objects: its fields of a singleton's type stay empty.
		/// </summary>
		public static void Fill (GameObject go, int depth = 4, bool inScene = true)
		{
			foreach (Component c in go.GetComponents<Component>()) {
				FillObject(c, go, depth, inScene);
			}
		}

		public static T Child<T> (GameObject parent, string name) where T : Component
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			return typeof(T) == typeof(Transform) ? go.GetComponent<T>() : (go.GetComponent<T>() ?? go.AddComponent<T>());
		}

		private static void FillObject (object target, GameObject owner, int depth, bool inScene)
		{
			for (Type t = target.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly || f.IsNotSerialized || f.GetValue(target) != null || _unset.Contains(t.Name + "." + f.Name)) {
						continue;
					}
					_sizes.TryGetValue(t.Name + "." + f.Name, out int size);
					_parts.TryGetValue(t.Name + "." + f.Name, out Type[] parts);
					object value = Make(f.FieldType, f.Name, owner, depth, inScene, size, parts);
					if (value != null) {
						f.SetValue(target, value);
					}
				}
			}
		}

		private static object Make (Type type, string name, GameObject owner, int depth, bool inScene, int size = 0, Type[] parts = null)
		{
			if (type == typeof(string)) {
				return "";
			}
			if (type.IsArray) {
				Array a = Array.CreateInstance(type.GetElementType(), size);
				for (int i = 0; i < size; i++) {
					a.SetValue(Make(type.GetElementType(), name + i, owner, depth, inScene, 0, parts), i);
				}
				return a;
			}
			if (type == typeof(Material)) {
				return new Material((Shader)null);
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				System.Collections.IList list = (System.Collections.IList)Activator.CreateInstance(type);
				for (int i = 0; i < size; i++) {
					list.Add(Make(type.GetGenericArguments()[0], name + i, owner, depth, inScene, 0, parts));
				}
				return list;
			}
			if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) {
				if (_singletons.TryGetValue(type, out Component single)) {
					return inScene ? single : null;
				}
				// A field of a type found on the owner or up its hierarchy points there (a button's panel, card, book).
				for (Transform up = owner.transform; up != null && type != typeof(Transform) && type != typeof(GameObject); up = up.parent) {
					Component near = up.GetComponent(type);
					if (near != null) {
						return near;
					}
				}
				if (depth <= 0 || type.IsAbstract || type.IsInterface || (parts == null && RunTimeTypes.Any(r => r.IsAssignableFrom(type)))) {
					return null;
				}
				GameObject child = new GameObject(name);
				child.transform.parent = owner.transform;
				foreach (Type part in parts ?? Type.EmptyTypes) {
					child.AddComponent(part);
				}
				object made = type == typeof(GameObject) ? child
					: type == typeof(Transform) ? child.transform
					: (object)(child.GetComponent(type) ?? child.AddComponent(type));
				if (child.GetComponent<GUI3D>() != null) {
					// A button: the mesh the finger touches.
					child.AddComponent<BoxCollider>();
					child.AddComponent<Renderer>();
				}
				Fill(child, depth - 1, inScene);
				return made;
			}
			if (type.IsClass && !type.IsAbstract && type.IsSerializable && !typeof(Object).IsAssignableFrom(type)
				&& !typeof(Delegate).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null) {
				object o = Activator.CreateInstance(type);
				if (depth > 0) {
					FillObject(o, owner, depth - 1, inScene);
				}
				return o;
			}
			return null;
		}
	}
}
