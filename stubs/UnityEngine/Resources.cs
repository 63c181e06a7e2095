// Engine stand-in: Resources.Load (files under Engine.ResourcesRoot, prefabs from the host) and the asset types.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> _prefabs = new Dictionary<string, Object>();
		static readonly Dictionary<string, Dictionary<string, string>> _files = new Dictionary<string, Dictionary<string, string>>();
		static readonly string[] TextExtensions = { ".txt", ".xml", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml" };

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		// A text file under ResourcesRoot comes back as a TextAsset; Material/Texture/AudioClip as blank placeholders.
		// Anything else is a prefab the host builds (Engine.PrefabBuilder): kept out of the scene, its clones come out active;
		// a Component type gives the prefab's component.
		public static Object Load(string path, Type type)
		{
			if (!_files.TryGetValue(Engine.ResourcesRoot, out var files))
				_files[Engine.ResourcesRoot] = files = !Directory.Exists(Engine.ResourcesRoot) ? new Dictionary<string, string>()
					: Directory.GetFiles(Engine.ResourcesRoot, "*", SearchOption.AllDirectories).Where(f => TextExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
						.GroupBy(f => Path.ChangeExtension(Path.GetRelativePath(Engine.ResourcesRoot, f), null).Replace('\\', '/'), StringComparer.OrdinalIgnoreCase)
						.ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase);
			string name = Path.GetFileName(path);
			// A Material, Texture or AudioClip load gives a new blank object for any path, even
			// one with no asset. Unity returns null for a missing asset.
			if (typeof(Material).IsAssignableFrom(type)) return new Material((Shader)null) { name = name };
			if (typeof(Texture).IsAssignableFrom(type)) return new Texture2D(4, 4) { name = name };
			if (typeof(AudioClip).IsAssignableFrom(type)) return new AudioClip { name = name };
			if (files.TryGetValue(path, out string file)) return new TextAsset(File.ReadAllBytes(file)) { name = name };
			if (!_prefabs.TryGetValue(path, out Object prefab) || !prefab)
				Engine.Build(() =>
				{
					prefab = Engine.PrefabBuilder == null ? null : Engine.PrefabBuilder(path);
					if (!(prefab is GameObject go)) return;
					go._isPrefab = true;
					foreach (Transform t in go.GetComponentsInChildren<Transform>(true)) Engine.Unlist(t.gameObject);
				});
			if (prefab == null) return Placeholder(path);
			_prefabs[path] = prefab;
			return typeof(Component).IsAssignableFrom(type) ? ((GameObject)prefab).GetComponent(type) : prefab;
		}

		// An untyped load of art the host does not build: a blank asset of the kind its folder names.
		static Object Placeholder(string path)
		{
			string p = path.ToLowerInvariant(), name = Path.GetFileName(path);
			if (p.Contains("material")) return new Material((Shader)null) { name = name };
			if (p.Contains("sound") || p.Contains("audio") || p.Contains("sfx") || p.Contains("music")) return new AudioClip { name = name };
			if (p.Contains("texture") || p.Contains("thumbnail") || p.Contains("icon") || p.Contains("pic") || p.Contains("image")) return new Texture2D(4, 4) { name = name };
			return null;
		}
		public static void UnloadUnusedAssets() { }
	}

	public class TextAsset : Object
	{
		readonly byte[] _bytes;
		public TextAsset(byte[] bytes) { _bytes = bytes; }
		public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text)) { }
		public byte[] bytes { get { return _bytes; } }
		public string text { get { return new UTF8Encoding(false).GetString(_bytes).TrimStart('\uFEFF'); } }
	}

	public class Shader : Object
	{
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
		/// <summary>
		/// EncodeToPNG gives an empty array, and ReadPixels and Apply do nothing. Unity reads the
		/// pixels and returns encoded PNG data.
		/// </summary>
		public byte[] EncodeToPNG() { return new byte[0]; }
	}
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public class AudioClip : Object
	{
		/// <summary>
		/// Every clip reports one second here, where Unity gives the clip's real duration.
		/// </summary>
		public float length { get { return 1f; } }
	}

	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		readonly Dictionary<string, object> _properties = new Dictionary<string, object>();
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; mainTextureOffset = source.mainTextureOffset; name = source.name; }
		public void SetTextureOffset(string property, Vector2 offset) { if (property == "_MainTex") mainTextureOffset = offset; else _properties[property + "Offset"] = offset; }
		public bool HasProperty(string property) { return property == "_Color" || property == "_MainTex" || _properties.ContainsKey(property); }
		public void SetColor(string property, Color c) { if (property == "_Color") color = c; else _properties[property] = c; }
	}
}
