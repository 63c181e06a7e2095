// Engine stand-in: Component, Behaviour, MonoBehaviour (coroutines, Invoke), yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject _gameObject;

		public GameObject gameObject { get { return _gameObject; } }
		public Transform transform { get { return _gameObject.transform; } }
		public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }
		public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }

		public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return _gameObject.GetComponent<T>(); }
		public Component[] GetComponents(Type type) { return _gameObject.GetComponents(type); }
		public T[] GetComponents<T>() where T : Component { return _gameObject.GetComponents<T>(); }
		public Component GetComponentInChildren(Type type) { return _gameObject.GetComponentInChildren(type); }
		public T GetComponentInChildren<T>() where T : Component { return _gameObject.GetComponentInChildren<T>(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return _gameObject.GetComponentsInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component { return _gameObject.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { _gameObject.SendMessage(methodName, value, options); }
		public void SendMessage(string methodName, SendMessageOptions options) { _gameObject.SendMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { _gameObject.BroadcastMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { _gameObject.BroadcastMessage(methodName, null, options); }
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { _gameObject.SendMessageUpwards(methodName, value, options); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { _gameObject.SendMessageUpwards(methodName, null, options); }

		public Renderer renderer { get { return _gameObject.renderer; } }
		public Collider collider { get { return _gameObject.collider; } }
		public AudioSource audio { get { return _gameObject.audio; } }
		public Camera camera { get { return _gameObject.camera; } }
		public Rigidbody rigidbody { get { return _gameObject.rigidbody; } }
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;
		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (this is MonoBehaviour b && b._awoken && _gameObject._active && _gameObject._live)
					Engine.Call(b, value ? "OnEnable" : "OnDisable", null, false);
			}
		}
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float _seconds;
		public WaitForSeconds(float seconds) { _seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly IEnumerator _routine;
		internal readonly string _method;
		internal object _waitingOn;
		internal float _resumeAt;
		internal int _lastFrame;
		internal bool _done;
		internal Coroutine(IEnumerator routine, string method) { _routine = routine; _method = method; }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool _awoken, _started;
		internal readonly List<Coroutine> _coroutines = new List<Coroutine>();
		internal readonly List<Invocation> _invokes = new List<Invocation>();
		internal sealed class Invocation { public string Method; public float At, Repeat; }

		public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }
		/// <summary>
		/// Unity refuses with an error when the object is inactive, but this stub starts the
		/// routine anyway and runs it to its first yield.
		/// </summary>
		Coroutine StartCoroutine(IEnumerator routine, string method)
		{
			var co = new Coroutine(routine, method);
			_coroutines.Add(co);
			Engine.Resume(this, co);
			return co;
		}
		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			return StartCoroutine((IEnumerator)Engine.Invoke(this, methodName, value), methodName);
		}
		public void StopCoroutine(string methodName) { foreach (Coroutine c in _coroutines.Where(c => c._method == methodName).ToArray()) Stop(c); }
		public void StopAllCoroutines() { foreach (Coroutine c in _coroutines.ToArray()) Stop(c); }
		void Stop(Coroutine c) { c._done = true; _coroutines.Remove(c); }

		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			_invokes.Add(new Invocation { Method = methodName, At = Time.time + time, Repeat = repeatRate });
		}
		public void CancelInvoke() { _invokes.Clear(); }
		public void CancelInvoke(string methodName) { _invokes.RemoveAll(i => i.Method == methodName); }
		public bool IsInvoking() { return _invokes.Count > 0; }
		public bool IsInvoking(string methodName) { return _invokes.Any(i => i.Method == methodName); }
	}
}
