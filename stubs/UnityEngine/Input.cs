// Engine stand-in: Input (touches set by the host), Physics.Raycast (hits what the host points at), Camera, Gizmos, GL.
using System.Linq;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Menu = 319, Mouse0 = 323, Mouse1 = 324 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		public static Touch[] touches { get { return Engine.Touches.ToArray(); } }
		public static int touchCount { get { return Engine.Touches.Length; } }
		public static Touch GetTouch(int index) { return Engine.Touches[index]; }
		/// <summary>
		/// Always reports LandscapeLeft, whatever the host does, unlike Unity, which reports the
		/// device's real orientation.
		/// </summary>
		public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.LandscapeLeft; } }
		/// <summary>
		/// Only the single key the host put in Engine.KeyUp counts as released in a frame, not the
		/// keyboard state Unity reads.
		/// </summary>
		public static bool GetKeyUp(KeyCode key) { return key == Engine.KeyUp; }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2), AllLayers = ~0, IgnoreRaycastLayer = 1 << 2;

		// There is no scene geometry: a ray hits the object the host pointed at (Engine.PointAt), if its layer is in the mask.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = default(RaycastHit);
			GameObject go = Engine._pointed;
			if (go == null || !go.active || ((1 << go.layer) & layerMask) == 0 || (go.collider != null && !go.collider.enabled)) return false;
			// Only the distance to the pointed spot is tested, not the ray's direction, so a ray
			// aimed elsewhere still hits. The normal is just the reversed ray, and an object with
			// no collider gets a detached one made up for the hit.
			float d = Vector3.Distance(ray.origin, Engine._pointedAt);
			if (d > distance) return false;
			hitInfo.collider = go.collider ?? new Collider { _gameObject = go };
			hitInfo.point = Engine._pointedAt;
			hitInfo.distance = d;
			hitInfo.normal = -ray.direction;
			return true;
		}
		public static bool Raycast(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { return Raycast(ray, out RaycastHit _, distance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask); }
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f, orthographicSize = 5f;
		public bool orthographic;

		public static Camera main { get { GameObject go = GameObject.FindWithTag("MainCamera"); return go == null ? null : go.GetComponent<Camera>(); } }
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		// A plain pinhole camera over the screen size: enough for rays and screen positions to be consistent.
		public Ray ScreenPointToRay(Vector3 p)
		{
			float nx = p.x / Screen.width * 2f - 1f, ny = p.y / Screen.height * 2f - 1f;
			if (orthographic)
				return new Ray(transform.TransformPoint(new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, 0f)), transform.forward);
			float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Ray(transform.position, transform.TransformDirection(new Vector3(nx * t * aspect, ny * t, 1f)));
		}
		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (w - transform.position);
			float sx, sy;
			if (orthographic) { sx = l.x / (orthographicSize * aspect); sy = l.y / orthographicSize; }
			else { float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * l.z; sx = l.x / (t * aspect); sy = l.y / t; }
			return new Vector3((sx + 1f) * 0.5f * Screen.width, (sy + 1f) * 0.5f * Screen.height, l.z);
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		/// <summary>
		/// These gizmo calls draw nothing, where Unity would draw in the scene view.
		/// </summary>
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	public static class GL
	{
		public static void InvalidateState() { }
	}
}
