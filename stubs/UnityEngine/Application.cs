// Engine stand-in: Application, PlayerPrefs, Debug, Screen, SystemInfo, QualitySettings and device stand-ins.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
	public enum SystemLanguage { Chinese = 6, English = 10, French = 14, German = 15, Japanese = 22, Korean = 23, Spanish = 34, Unknown = 40 }
	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }
	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
	public enum iPhoneGeneration { Unknown, iPhone, iPhone3G, iPhone3GS, iPodTouch1Gen, iPodTouch2Gen, iPodTouch3Gen, iPad1Gen, iPhone4, iPodTouch4Gen, iPad2Gen, iPhone4S, iPad3Gen, iPhone5, iPodTouch5Gen, iPadMini1Gen, iPad4Gen, iPhoneUnknown, iPadUnknown, iPodTouchUnknown, iPodTouch = iPodTouch1Gen }

	public static class Application
	{
		public static RuntimePlatform platform { get { return Engine.Platform; } }
		public static string persistentDataPath { get { return Path.GetFullPath(Engine.DataFolder); } }
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static bool isEditor { get { return platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor; } }
		/// <summary>
		/// Always true here; in Unity this is false in the editor outside play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string loadedLevelName { get; internal set; } = "";
		public static string[] levels = { "initialization", "store", "syncWithServerSaving" };
		public static int loadedLevel { get { return Array.IndexOf(levels, loadedLevelName); } }
		public static readonly List<string> OpenedURLs = new List<string>();

		public static void LoadLevel(string name) { Engine.LoadLevel(name); }
		public static void LoadLevel(int index) { Engine.LoadLevel(levels[index]); }
		public static void Quit() { Engine.Quit(); }
		/// <summary>
		/// Only records and logs the URL; Unity hands it to the system browser or app.
		/// </summary>
		public static void OpenURL(string url) { OpenedURLs.Add(url); Debug.Log("OpenURL " + url); }
	}

	public static class PlayerPrefs
	{
		internal static Dictionary<string, JsonElement> _values;
		static string FilePath { get { return Path.Combine(Engine.DataFolder, "playerprefs.json"); } }
		static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (_values == null)
					_values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) : new Dictionary<string, JsonElement>();
				return _values;
			}
		}
		/// <summary>
		/// Every Set, DeleteKey and DeleteAll writes the whole file at once, while Unity keeps
		/// changes in memory until Save or quit.
		/// </summary>
		static void Set(string key, object value) { Values[key] = JsonSerializer.SerializeToElement(value); Save(); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
		public static void Save()
		{
			if (_values == null) return;
			Directory.CreateDirectory(Engine.DataFolder);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(_values));
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		/// <summary>
		/// The context object is ignored; Unity uses it to highlight that object in the editor.
		/// </summary>
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		/// <summary>
		/// Draws nothing; Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f) { }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed values that nothing here updates; Unity reports the real screen size.
		/// </summary>
		public static int width = 960, height = 640;
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
		public static int sleepTimeout = -2;
	}

	public static class SystemInfo
	{
		/// <summary>
		/// A fixed identifier shared by every run, where Unity reports one per device.
		/// </summary>
		public static string deviceUniqueIdentifier = "0123456789abcdef0123456789abcdef01234567";
		public static string deviceModel = "PC";
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
	}

	public static class QualitySettings
	{
		public static string[] names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		static int _level = 3;
		public static int GetQualityLevel() { return _level; }
		public static void SetQualityLevel(int index) { _level = Mathf.Clamp(index, 0, names.Length - 1); }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { SetQualityLevel(index); }
	}

	public static class iPhoneSettings
	{
		public static iPhoneGeneration generation = iPhoneGeneration.iPhone4;
		public static string model { get { return "iPhone"; } }
		public static string systemName { get { return "iPhone OS"; } }
		public static string uniqueIdentifier { get { return SystemInfo.deviceUniqueIdentifier; } }
	}

	// Device stand-ins: there is no Java VM here. A Java class with a stand-in in JavaClasses (keyed by its dotted
	// name) answers the calls made on it, through AndroidJavaClass/Object or JNI; other calls do nothing and answer empty.
	public class AndroidJavaObject : IDisposable
	{
		public static readonly Dictionary<string, Func<AndroidJavaObject, string, object[], object>> JavaClasses = new Dictionary<string, Func<AndroidJavaObject, string, object[], object>>();
		internal static readonly List<object> _handles = new List<object> { null };
		public readonly string className;
		public readonly object[] args;
		public AndroidJavaObject(string className, params object[] args) { this.className = className.Replace('/', '.'); this.args = args; }
		internal static object Send(string className, AndroidJavaObject self, string method, object[] args)
		{
			return className != null && JavaClasses.TryGetValue(className.Replace('/', '.'), out var f) ? f(self, method, args) : null;
		}
		static T As<T>(object o) { return o is T t ? t : default(T); }
		public void Call(string method, params object[] args) { Send(className, this, method, args); }
		public T Call<T>(string method, params object[] args) { return As<T>(Send(className, this, method, args)); }
		public void CallStatic(string method, params object[] args) { Send(className, null, method, args); }
		public T CallStatic<T>(string method, params object[] args) { return As<T>(Send(className, null, method, args)); }
		public T Get<T>(string field) { return As<T>(Send(className, this, field, null)); }
		public T GetStatic<T>(string field) { return As<T>(Send(className, null, field, null)); }
		// A java.lang.String object stands for its text when handed on through JNI.
		public IntPtr GetRawObject() { _handles.Add(className == "java.lang.String" && args.Length > 0 ? args[0] : this); return (IntPtr)(_handles.Count - 1); }
		/// <summary>
		/// Releases nothing; Unity's Dispose frees the Java reference.
		/// </summary>
		public void Dispose() { }
	}
	public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) { } }

#pragma warning disable CS8981
	public struct jvalue { public IntPtr l; public int i; public bool z; public float f; public long j; }

	public static class AndroidJNI
	{
		// Class and method ids are handles to their names; object arguments (jvalue.l) are handed on as what they stand for.
		static readonly Dictionary<string, IntPtr> _ids = new Dictionary<string, IntPtr>();
		static IntPtr Handle(string name)
		{
			if (!_ids.TryGetValue(name, out IntPtr id)) { AndroidJavaObject._handles.Add(name); _ids[name] = id = (IntPtr)(AndroidJavaObject._handles.Count - 1); }
			return id;
		}
		static object Send(IntPtr clazz, IntPtr methodID, jvalue[] args)
		{
			List<object> h = AndroidJavaObject._handles;
			object[] a = (args ?? new jvalue[0]).Select(v => v.l != IntPtr.Zero ? h[(int)v.l] : (object)v).ToArray();
			return AndroidJavaObject.Send(h[(int)clazz] as string, null, h[(int)methodID] as string, a);
		}
		public static IntPtr FindClass(string name) { return Handle(name); }
		/// <summary>
		/// The signature is ignored, so overloads with one name share an id; JNI resolves a method
		/// by name and signature.
		/// </summary>
		public static IntPtr GetStaticMethodID(IntPtr clazz, string name, string sig) { return Handle(name); }
		public static void CallStaticVoidMethod(IntPtr clazz, IntPtr methodID, jvalue[] args) { Send(clazz, methodID, args); }
		public static int CallStaticIntMethod(IntPtr clazz, IntPtr methodID, jvalue[] args) { return Send(clazz, methodID, args) is int i ? i : 0; }
		public static string CallStaticStringMethod(IntPtr clazz, IntPtr methodID, jvalue[] args) { return Send(clazz, methodID, args) as string; }
	}
}
