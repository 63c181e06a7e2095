// Stands in for iTween (the Hashtable-driven tween plug-in): a small working replacement for MoveTo, ScaleTo, ColorTo, LookTo and Stop.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Each call adds one iTween component to the target; it waits "delay", then eases from the values
/// it finds to the asked ones over "time" seconds of Time.deltaTime, and sends "oncomplete" (with
/// "oncompleteparams") to "oncompletetarget" (the target by default) at the end of each run.
/// </summary>
public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeInSine, easeInCubic, easeOutExpo, easeOutBack }
	public enum LoopType { none, loop, pingPong }

	#region Member
	private string _kind;
	private Hashtable _args;
	private float _time = 1f, _delay, _elapsed;
	private EaseType _easeType = EaseType.easeOutExpo;
	private LoopType _loopType = LoopType.none;
	private bool _isLocal, _started, _reverse, _stopped;
	private Vector3 _from, _to;
	private Quaternion _fromRot, _toRot;
	private Color[] _fromColors;
	private Renderer[] _renderers;
	#endregion

	/// <summary>
	/// A trailing key without a value is dropped here, while iTween logs an error and returns null
	/// when the argument count is odd.
	/// </summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
			h[args[i]] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move"); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale"); }
	public static void ColorTo(GameObject target, Hashtable args) { Launch(target, args, "color"); }
	public static void LookTo(GameObject target, Hashtable args) { Launch(target, args, "look"); }

	public static void Stop(GameObject target)
	{
		foreach (iTween t in target.GetComponents<iTween>())
			t.dispose();
	}

	static void Launch(GameObject target, Hashtable args, string kind)
	{
		// A new tween replaces a running one of the same kind, as iTween's conflict check does.
		foreach (iTween t in target.GetComponents<iTween>())
			if (t._kind == kind) t.dispose();
		iTween tween = target.AddComponent<iTween>();
		tween._kind = kind;
		tween._args = (Hashtable)args.Clone();
		// Only these five keys are read at launch; iTween's speed, ignoretimescale, onstart and
		// onupdate keys have no effect here.
		if (args.Contains("time")) tween._time = Convert.ToSingle(args["time"]);
		if (args.Contains("delay")) tween._delay = Convert.ToSingle(args["delay"]);
		// easetype and looptype must be enum values here; iTween also accepts their names as
		// strings, which this cast rejects with an exception.
		if (args.Contains("easetype")) tween._easeType = (EaseType)args["easetype"];
		if (args.Contains("looptype")) tween._loopType = (LoopType)args["looptype"];
		if (args.Contains("islocal")) tween._isLocal = (bool)args["islocal"];
	}

	void dispose()
	{
		_stopped = true;
		Destroy(this);
	}

	void Update()
	{
		if (_stopped) return;
		if (_delay > 0f) { _delay -= Time.deltaTime; return; }
		if (!_started) { _started = true; readFromAndTo(); }

		_elapsed += Time.deltaTime;
		float t = _time <= 0f ? 1f : Mathf.Clamp01(_elapsed / _time);
		apply(ease(_reverse ? 1f - t : t));
		if (t < 1f) return;

		if (_args.Contains("oncomplete"))
		{
			GameObject receiver = _args.Contains("oncompletetarget") ? (GameObject)_args["oncompletetarget"] : gameObject;
			receiver.SendMessage((string)_args["oncomplete"], _args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
		}
		if (_loopType == LoopType.none || _time <= 0f)
			dispose();
		else
		{
			_elapsed = 0f;
			if (_loopType == LoopType.pingPong) _reverse = !_reverse;
		}
	}

	#region private
	float arg(string key, float current)
	{
		return _args.Contains(key) ? Convert.ToSingle(_args[key]) : current;
	}

	Vector3 argVector(Vector3 current)
	{
		return new Vector3(arg("x", current.x), arg("y", current.y), arg("z", current.z));
	}

	void readFromAndTo()
	{
		Transform tr = transform;
		switch (_kind)
		{
		case "move":
			_from = _isLocal ? tr.localPosition : tr.position;
			_to = _args.Contains("position") ? (Vector3)_args["position"] : argVector(_from);
			break;
		case "scale":
			_from = tr.localScale;
			_to = _args.Contains("scale") ? (Vector3)_args["scale"] : argVector(_from);
			break;
		case "look":
			_fromRot = tr.rotation;
			object lookTarget = _args["looktarget"];
			Vector3 point = lookTarget is Transform ? ((Transform)lookTarget).position : (Vector3)lookTarget;
			_toRot = point == tr.position ? _fromRot : Quaternion.LookRotation(point - tr.position);
			break;
		case "color":
			bool includeChildren = !_args.Contains("includechildren") || (bool)_args["includechildren"];
			_renderers = includeChildren ? GetComponentsInChildren<Renderer>() : GetComponents<Renderer>();
			_fromColors = new Color[_renderers.Length];
			for (int i = 0; i < _renderers.Length; i++)
				_fromColors[i] = _renderers[i].material.color;
			break;
		}
	}

	void apply(float v)
	{
		Transform tr = transform;
		switch (_kind)
		{
		case "move":
			if (_isLocal) tr.localPosition = _from + (_to - _from) * v;
			else tr.position = _from + (_to - _from) * v;
			break;
		case "scale":
			tr.localScale = _from + (_to - _from) * v;
			break;
		case "look":
			tr.rotation = Quaternion.Slerp(_fromRot, _toRot, Mathf.Clamp01(v));
			break;
		// Only renderer material colours change here; iTween's ColorTo also tweens GUITexture,
		// GUIText and Light colours.
		case "color":
			for (int i = 0; i < _renderers.Length; i++)
			{
				Color from = _fromColors[i];
				Color to = _args.Contains("color") ? (Color)_args["color"] : new Color(arg("r", from.r), arg("g", from.g), arg("b", from.b), arg("a", from.a));
				_renderers[i].material.color = new Color(
					from.r + (to.r - from.r) * v, from.g + (to.g - from.g) * v,
					from.b + (to.b - from.b) * v, from.a + (to.a - from.a) * v);
			}
			break;
		}
	}

	float ease(float t)
	{
		switch (_easeType)
		{
		case EaseType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
		case EaseType.easeInCubic: return t * t * t;
		case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
		case EaseType.easeOutBack:
			const float s = 1.70158f;
			t -= 1f;
			return t * t * ((s + 1f) * t + s) + 1f;
		default: return t;
		}
	}
	#endregion
}
