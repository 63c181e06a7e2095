using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
	/// <summary>One run of the game: the engine's settings, the stand-in servers, the scenes, the touches.</summary>
	public sealed class Game : IDisposable
	{
		public readonly Options Options;

		private Game (Options options) { Options = options; }

		public static Game Start (Options options)
		{
			Engine.Reset();
			Directory.CreateDirectory(options.Saves);
			Engine.DataFolder = options.Saves;
			Engine.Platform = options.Platform;
			SystemInfo.deviceUniqueIdentifier = options.Device;
			if (options.StartSaveServer) {
				try {
					SaveServer.Start(options.SaveServerPort);
				} catch (System.Net.HttpListenerException) {
					// Another player's game or the server's own program holds the port: the saves go there.
					Console.WriteLine("using the save server already on 127.0.0.1:" + options.SaveServerPort);
				}
			}
			Muneris.Manager.munerisURL = "http://127.0.0.1:" + options.MunerisServerPort + "/api/";
			if (options.StartMunerisServer) {
				MunerisServer.Start(options.MunerisServerPort);
			}
			Game game = new Game(options);
			Scenes.Options = options;
			Application.levels = Scenes.BuildOrder;
			Engine.SceneBuilder = Scenes.Build;
			Engine.PrefabBuilder = Prefabs.Build;
			Application.LoadLevel("initialization");
			return game;
		}

		/// <summary>Runs frames until the named scene is loaded, at most for the given game time.</summary>
		public bool RunUntilScene (string scene, float seconds)
		{
			float end = Time.time + seconds;
			while (!string.Equals(Application.loadedLevelName, scene, StringComparison.OrdinalIgnoreCase) && Time.time < end) {
				Engine.Frame();
			}
			Engine.Run(1f);
			return string.Equals(Application.loadedLevelName, scene, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>Carries out one typed line; false for quit.</summary>
		public bool Command (string line, TextWriter output)
		{
			string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0) {
				return true;
			}
			switch (w[0]) {
				case "quit":
					return false;
				case "wait":
					Engine.Run(float.Parse(w[1], CultureInfo.InvariantCulture));
					break;
				case "tap":
				case "drag":
				case "hold":
					GameObject go = FindActive(w[1]);
					if (go == null) {
						output.WriteLine("no object named " + w[1]);
						break;
					}
					if (w[0] == "tap") {
						Tap(go);
					} else if (w[0] == "hold") {
						Hold(go, float.Parse(w[2], CultureInfo.InvariantCulture));
					} else {
						Drag(go, new Vector3(float.Parse(w[2], CultureInfo.InvariantCulture), 0f, float.Parse(w[3], CultureInfo.InvariantCulture)));
					}
					break;
				case "show":
					Show(w.Length > 1 ? w[1] : null, output);
					break;
				case "pause":
				case "resume":
					Engine.Pause(w[0] == "pause");
					Engine.Run(0.5f);
					break;
				case "back":
					Engine.KeyUp = KeyCode.Escape;
					Engine.Frame();
					Engine.KeyUp = KeyCode.None;
					Engine.Run(0.5f);
					break;
				case "answer":
					// The device's alert (the EtceteraAndroid stand-in's) answered with one of its buttons.
					if (EtceteraAndroid.LastAlert == null) {
						output.WriteLine("no alert to answer");
						break;
					}
					EtceteraAndroidManager.ClickButton(w[1]);
					Engine.Run(0.5f);
					break;
				default:
					output.WriteLine("unknown command: " + w[0]);
					break;
			}
			return true;
		}

		public void Tap (GameObject go)
		{
			Engine.PointAt(go, go.transform.position);
			Touch(TouchPhase.Began);
			Touch(TouchPhase.Ended);
			Release();
		}

		/// <summary>Puts a finger on go and keeps it there that much game time before lifting it.</summary>
		public void Hold (GameObject go, float seconds)
		{
			Engine.PointAt(go, go.transform.position);
			Touch(TouchPhase.Began);
			for (float end = Time.time + seconds; Time.time < end; ) {
				Touch(TouchPhase.Stationary);
			}
			Touch(TouchPhase.Ended);
			Release();
		}

		public void Drag (GameObject go, Vector3 to)
		{
			Vector3 from = go.transform.position;
			Engine.PointAt(go, from);
			Touch(TouchPhase.Began);
			// The finger slides on the screen too (4 pixels a frame), as the game tells a drag from a tap by it.
			for (int i = 1; i <= 10; i++) {
				Engine.PointAt(go, Vector3.Lerp(from, to, i / 10f));
				Touch(TouchPhase.Moved, i * 4f);
			}
			Touch(TouchPhase.Ended, 40f);
			Release();
		}

		private static void Touch (TouchPhase phase, float dx = 0f)
		{
			Engine.Touches = new[] { new Touch { fingerId = 0, phase = phase, position = new Vector2(Screen.width / 2f + dx, Screen.height / 2f) } };
			Engine.Frame();
		}

		private static void Release ()
		{
			Engine.Touches = new Touch[0];
			Engine.PointAt(null, Vector3.zero);
			Engine.Run(0.5f);
		}

		/// <summary>
		/// The active object of that name (the first found); a copy the game made of a prefab answers to the prefab's
		/// name ("creator_stove" for "creator_stove(Clone)"), the Nth such copy to "NAME:N" (from 0).
		/// </summary>
		public static GameObject FindActive (string name)
		{
			GameObject[] active = Object.FindObjectsOfType(typeof(GameObject)).Cast<GameObject>().ToArray();
			GameObject exact = active.FirstOrDefault(g => g.name == name);
			if (exact != null) {
				return exact;
			}
			int colon = name.LastIndexOf(':');
			int index = colon > 0 && int.TryParse(name.Substring(colon + 1), out int n) ? n : 0;
			string prefab = (colon > 0 ? name.Substring(0, colon) : name) + "(Clone)";
			return active.Where(g => g.name == prefab).ElementAtOrDefault(index);
		}

		/// <summary>What the screen would say: the texts of the active TextMeshes under name (or all).</summary>
		public void Show (string name, TextWriter output)
		{
			foreach (TextMesh tm in Object.FindObjectsOfType(typeof(TextMesh)).Cast<TextMesh>()) {
				if (!tm.gameObject.active || string.IsNullOrEmpty(tm.text)) {
					continue;
				}
				if (name == null || Under(tm.transform, name)) {
					output.WriteLine(tm.gameObject.name + ": " + tm.text.Replace("\n", " "));
				}
			}
		}

		private static bool Under (Transform t, string name)
		{
			for (; t != null; t = t.parent) {
				if (t.name == name) {
					return true;
				}
			}
			return false;
		}

		public void Quit ()
		{
			Application.Quit();
		}

		public void Dispose ()
		{
			SaveServer.Stop();
			MunerisServer.Stop();
		}
	}
}
