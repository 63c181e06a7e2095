// Engine stand-in: Collider, Renderer, TextMesh, AudioSource, AudioListener, Rigidbody (they keep state; nothing is drawn, heard or simulated).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public virtual Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}
	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		// The world box around the collider's eight corners.
		public override Bounds bounds
		{
			get
			{
				Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
				for (int i = 0; i < 8; i++)
				{
					Vector3 p = transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -size.x : size.x, (i & 2) == 0 ? -size.y : size.y, (i & 4) == 0 ? -size.z : size.z) * 0.5f);
					min = Vector3.Min(min, p); max = Vector3.Max(max, p);
				}
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}
	}

	public class Renderer : Component
	{
		internal Material[] _materials = { new Material((Shader)null) };
		bool _ownMaterials;
		public bool enabled = true;
		// As in Unity, `material(s)` gives this renderer its own copies; `sharedMaterial(s)` the shared ones.
		public Material material { get { return materials.Length > 0 ? _materials[0] : null; } set { sharedMaterial = value; } }
		public Material sharedMaterial { get { return _materials.Length > 0 ? _materials[0] : null; } set { _materials = new[] { value }; _ownMaterials = false; } }
		public Material[] materials
		{
			get
			{
				if (!_ownMaterials) { _materials = _materials.Select(m => m == null ? null : new Material(m)).ToArray(); _ownMaterials = true; }
				return _materials;
			}
			set { sharedMaterials = value; }
		}
		public Material[] sharedMaterials { get { return _materials; } set { _materials = value; _ownMaterials = false; } }
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f, time, minDistance = 1f, maxDistance = 500f;
		public bool loop, mute;
		public bool isPlaying { get; private set; }
		// What was played, for the host and the tests (there is no sound).
		public AudioClip LastPlayed { get; private set; }
		public readonly List<AudioClip> Played = new List<AudioClip>();

		public void Play() { isPlaying = clip != null; Record(clip); }
		public void Play(ulong delay) { Play(); }
		// A one-shot plays at the source's volume times its scale, as the engine mixes it.
		public float LastOneShotVolume { get; private set; }
		public void PlayOneShot(AudioClip c, float volumeScale = 1f) { Record(c); LastOneShotVolume = volume * volumeScale; }
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
		void Record(AudioClip c) { if (c != null) { LastPlayed = c; Played.Add(c); } }
		public static AudioClip LastPlayedAtPoint { get; private set; }
		public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume = 1f) { LastPlayedAtPoint = c; }
	}

	// No physics runs: a force only sets the velocity it would give in one step.
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float mass = 1f;
		public void AddForce(Vector3 force) { velocity += force / mass * Time.fixedDeltaTime; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}
}
