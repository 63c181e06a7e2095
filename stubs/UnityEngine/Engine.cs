// Engine stand-in: the frame loop (Engine), Time, and the message calls by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public const float Step = 1f / 30f;
		public static Func<string, bool> SceneBuilder;
		public static Func<string, Object> PrefabBuilder;
		public static string ResourcesRoot = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static string DataFolder = "saves";
		public static RuntimePlatform Platform = RuntimePlatform.WindowsEditor;
		public static Touch[] Touches = new Touch[0];
		public static bool QuitRequested;
		public static KeyCode KeyUp;	// the key released this frame (the host's back key)
		// Exceptions thrown by game code during messages; logged and kept going, as Unity does.
		public static readonly List<Exception> Errors = new List<Exception>();

		internal static readonly List<GameObject> Objects = new List<GameObject>();
		internal static GameObject _pointed;
		internal static Vector3 _pointedAt;
		static readonly List<KeyValuePair<Object, float>> _destroyQueue = new List<KeyValuePair<Object, float>>();
		static bool _busy;
		static string _pendingLevel;

		public static void PointAt(GameObject go, Vector3 point) { _pointed = go; _pointedAt = point; }

		public static void Run(float seconds)
		{
			int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / Step));
			for (int i = 0; i < frames && !QuitRequested; i++) Frame();
		}

		/// <summary>
		/// Each frame sends Start, Update, due Invoke calls, coroutine steps and LateUpdate. Unlike
		/// Unity, it never sends FixedUpdate, OnGUI or any rendering or physics message.
		/// </summary>
		public static void Frame()
		{
			_busy = true;
			Time.frameCount++;
			// The frame length is always Step (1/30 s) times timeScale, rather than the real,
			// varying frame time Unity measures. For example, at timeScale 0.5 every frame adds
			// 1/60 s to Time.time.
			Time.deltaTime = Step * Time.timeScale;
			Time.time += Time.deltaTime;
			// realtimeSinceStartup advances by exactly one Step per frame and ignores timeScale,
			// instead of reading a real clock as Unity does.
			Time.realtimeSinceStartup += Step;
			foreach (MonoBehaviour b in Live())
				if (b._awoken && !b._started && b._enabled) { b._started = true; Call(b, "Start", null, false); }
			foreach (MonoBehaviour b in Live())
				if (b._started && b._enabled) Call(b, "Update", null, false);
			foreach (MonoBehaviour b in Behaviours(false))
				foreach (var inv in b._invokes.Where(i => i.At <= Time.time).ToArray())
				{
					if (b._destroyed || !b._invokes.Contains(inv)) continue;
					if (inv.Repeat > 0f) inv.At += inv.Repeat; else b._invokes.Remove(inv);
					Call(b, inv.Method, null, false);
				}
			foreach (MonoBehaviour b in Live())
				foreach (Coroutine co in b._coroutines.ToArray())
					if (!co._done && co._lastFrame != Time.frameCount && Ready(co) && !b._destroyed && b._gameObject._active) Resume(b, co);
			foreach (MonoBehaviour b in Live())
				if (b._started && b._enabled) Call(b, "LateUpdate", null, false);
			foreach (var d in _destroyQueue.Where(d => d.Value <= Time.time).ToArray())
			{
				_destroyQueue.Remove(d);
				if (!d.Key._destroyed) DestroyNow(d.Key);
			}
			_busy = false;
			LoadPendingLevel();
		}

		static void LoadPendingLevel()
		{
			if (_pendingLevel == null) return;
			string level = _pendingLevel;
			_pendingLevel = null;
			LoadLevel(level);
		}

		static IEnumerable<MonoBehaviour> Behaviours(bool activeOnly)
		{
			return Objects.Where(g => !activeOnly || g._active).SelectMany(g => g._components.OfType<MonoBehaviour>()).ToArray();
		}
		static IEnumerable<MonoBehaviour> Live() { return Behaviours(true).Where(b => !b._destroyed && b._gameObject._active); }

		public static void Reset()
		{
			foreach (GameObject go in Objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
			Objects.Clear();
			_destroyQueue.Clear();
			_pendingLevel = null;
			_busy = false;
			_building = 0;
			Touches = new Touch[0];
			_pointed = null;
			QuitRequested = false;
			Errors.Clear();
			PlayerPrefs._values = null;
			Resources._prefabs.Clear();
			Application.loadedLevelName = "";
			Time.time = Time.deltaTime = Time.realtimeSinceStartup = 0f;
			Time.timeScale = 1f;
			Random.seed = 0;
			Time.frameCount = 0;
		}

		public static void Pause(bool paused) { foreach (MonoBehaviour b in Live()) Call(b, "OnApplicationPause", paused, true); }

		internal static void LoadLevel(string name)
		{
			// As in Unity, a level asked for during a frame (or while a level loads) loads once that is over.
			if (_busy) { _pendingLevel = name; return; }
			_busy = true;
			foreach (GameObject go in Objects.ToArray())
				if (go.transform.parent == null && !go._dontDestroy && !go._destroyed) DestroyNow(go);
			Application.loadedLevelName = name;
			var survivors = Live().ToArray();
			bool built = false;
			Build(() => built = SceneBuilder != null && SceneBuilder(name));
			if (!built) Debug.LogWarning("No scene named " + name);
			foreach (MonoBehaviour b in survivors) Call(b, "OnLevelWasLoaded", Application.loadedLevel, true);
			_busy = false;
			LoadPendingLevel();
		}

		internal static void Quit()
		{
			foreach (MonoBehaviour b in Live()) Call(b, "OnApplicationQuit", null, false);
			PlayerPrefs.Save();
			QuitRequested = true;
		}

		#region objects
		static int _building;

		// Runs build with Awake/OnEnable held back, then wakes the active objects it made: as a scene loads in Unity,
		// every object gets its fields (set by build) before its Awake. LoadLevel and Resources.Load build this way.
		public static void Build(Action build)
		{
			_building++;
			try { build(); }
			finally { _building--; }
			if (_building > 0) return;
			foreach (GameObject g in Objects.ToArray())
				if (g._active && g._live)
					foreach (MonoBehaviour b in g._components.OfType<MonoBehaviour>().ToArray())
						if (!b._awoken && !b._destroyed) Wake(b);
		}

		internal static void Register(GameObject root)
		{
			var all = new List<GameObject>();
			void Walk(GameObject g) { all.Add(g); foreach (Transform c in g.transform._children) Walk(c.gameObject); }
			Walk(root);
			foreach (GameObject g in all) if (!g._live) { g._live = true; Objects.Add(g); }
			foreach (GameObject g in all) if (g._active) ActiveChanged(g);
		}

		internal static void Added(Component c)
		{
			if (c is MonoBehaviour b && c._gameObject._active) Wake(b);
		}

		static void Wake(MonoBehaviour b)
		{
			if (_building > 0) return;
			if (!b._awoken) { b._awoken = true; Call(b, "Awake", null, false); }
			if (b._enabled && !b._destroyed && b._gameObject._active) Call(b, "OnEnable", null, false);
		}

		internal static void ActiveChanged(GameObject go)
		{
			foreach (MonoBehaviour b in go._components.OfType<MonoBehaviour>().ToArray())
			{
				if (go._active) Wake(b);
				else if (b._awoken)
				{
					if (b._enabled) Call(b, "OnDisable", null, false);
					b.StopAllCoroutines();
				}
			}
		}

		internal static void Unlist(GameObject go) { go._live = false; Objects.Remove(go); }

		internal static void QueueDestroy(Object obj, float at) { _destroyQueue.Add(new KeyValuePair<Object, float>(obj, at)); }

		internal static void DestroyNow(Object obj)
		{
			if (obj._destroyed) return;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform._children.ToArray()) DestroyNow(child.gameObject);
				foreach (MonoBehaviour b in go._components.OfType<MonoBehaviour>().ToArray()) Retire(b);
				foreach (Component c in go._components) c._destroyed = true;
				go.transform.Detach();
				Unlist(go);
			}
			else if (obj is Transform t) { DestroyNow(t.gameObject); return; }
			else if (obj is Component c)
			{
				if (c is MonoBehaviour b) Retire(b);
				c._gameObject._components.Remove(c);
			}
			obj._destroyed = true;
		}

		static void Retire(MonoBehaviour b)
		{
			if (b._awoken && b._enabled && b._gameObject._active && b._gameObject._live) Call(b, "OnDisable", null, false);
			if (b._awoken) Call(b, "OnDestroy", null, false);
			b.StopAllCoroutines();
			b.CancelInvoke();
		}
		#endregion

		#region messages and coroutines
		static readonly Dictionary<string, MethodInfo[]> _methods = new Dictionary<string, MethodInfo[]>();

		static MethodInfo[] Methods(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			if (_methods.TryGetValue(key, out var found)) return found;
			// As in Unity, the most derived class that declares the name is the one that answers.
			var list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && list.Count == 0; t = t.BaseType)
				list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1));
			return _methods[key] = list.ToArray();
		}

		// Calls the named method (public or private) on b; a method returning IEnumerator starts as a coroutine.
		internal static bool Call(MonoBehaviour b, string name, object value, bool withValue)
		{
			MethodInfo[] ms = Methods(b.GetType(), name);
			if (ms.Length == 0) return false;
			object result = Invoke(b, ms, value, withValue);
			// Any message whose method returns IEnumerator is started as a coroutine here, Awake
			// and Update included, although Unity does not let those two run as coroutines.
			if (result is IEnumerator e) b.StartCoroutine(e);
			return true;
		}

		internal static object Invoke(MonoBehaviour b, string name, object value)
		{
			MethodInfo[] ms = Methods(b.GetType(), name);
			if (ms.Length == 0) { Debug.LogError("No method " + name + " on " + b.GetType().Name); return null; }
			return Invoke(b, ms, value, value != null);
		}

		static object Invoke(MonoBehaviour b, MethodInfo[] ms, object value, bool withValue)
		{
			MethodInfo m = ms.FirstOrDefault(x => x.GetParameters().Length == 1 && withValue && (value == null ? !x.GetParameters()[0].ParameterType.IsValueType : x.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
				?? ms.FirstOrDefault(x => x.GetParameters().Length == 0) ?? ms[0];
			object[] args = m.GetParameters().Length == 0 ? null : new[] { value ?? (m.GetParameters()[0].ParameterType.IsValueType ? Activator.CreateInstance(m.GetParameters()[0].ParameterType) : null) };
			try { return m.Invoke(b, args); }
			catch (TargetInvocationException ex) { Fail(ex.InnerException); return null; }
		}

		static void Fail(Exception ex)
		{
			Errors.Add(ex);
			Debug.LogError(ex.ToString());
		}

		static bool Ready(Coroutine co)
		{
			switch (co._waitingOn)
			{
				case WaitForSeconds _: return Time.time >= co._resumeAt;
				case WWW w: return w.isDone;
				case Coroutine c: return c._done;
				default: return true;
			}
		}

		internal static void Resume(MonoBehaviour b, Coroutine co)
		{
			co._lastFrame = Time.frameCount;
			bool more;
			try { more = co._routine != null && co._routine.MoveNext(); }
			catch (Exception ex) { Fail(ex); more = false; }
			if (!more || co._done) { co._done = true; b._coroutines.Remove(co); return; }
			object current = co._routine.Current;
			if (current is IEnumerator nested) current = b.StartCoroutine(nested);
			if (current is WaitForSeconds wait) co._resumeAt = Time.time + wait._seconds;
			co._waitingOn = current;
		}
		#endregion
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		/// <summary>
		/// fixedTime mirrors time, and fixedDeltaTime is fixed at Engine.Step with no setter. In
		/// Unity, fixedDeltaTime defaults to 0.02 and can be assigned.
		/// </summary>
		public static float fixedTime { get { return time; } }
		public static float fixedDeltaTime { get { return Engine.Step; } }
	}
}
