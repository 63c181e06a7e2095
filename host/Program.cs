/*
 * Runs the game from a console. It parses the options, starts a Game, gives it up to 30 seconds of
 * game time to reach the store scene, prints the command list and passes each typed line to
 * Game.Command until that returns false for quit or input ends. The game is quit inside the using
 * block, so Dispose stops both local servers afterwards.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Host
{
	// The start: does what Unity would (load "initialization", build each scene the code loads, run frames)
	// and turns typed lines into touches, so a person can play. The game's own classes do the work.
	public static class Program
	{
		public static int Main (string[] args)
		{
			Options options = Options.Parse(args);
			if (options == null) {
				Console.WriteLine(Options.Usage);
				return 2;
			}
			using (Game game = Game.Start(options)) {
				game.RunUntilScene("store", 30f);
				Console.WriteLine("ready: tap NAME | drag NAME X Z | hold NAME SECONDS | wait SECONDS | show [NAME] | pause | resume | back | answer BUTTON | quit");
				string line;
				while ((line = Console.ReadLine()) != null) {
					if (!game.Command(line, Console.Out)) {
						break;
					}
				}
				game.Quit();
			}
			return 0;
		}
	}

	public class Options
	{
		public const string Usage = "usage: host [--bundle ID] [--platform RuntimePlatform] [--saves DIR] "
			+ "[--device ID] "
			+ "[--save-server PORT|none] [--muneris-server PORT|none]";

		public string Bundle = Scenes.DefaultBundle;
		public RuntimePlatform Platform = RuntimePlatform.WindowsEditor;
		public string Saves = Path.Combine(Directory.GetCurrentDirectory(), "saves");
		public int SaveServerPort = 8765;
		public bool StartSaveServer = true;
		public int MunerisServerPort = 8766;
		public bool StartMunerisServer = true;
		public string Device = SystemInfo.deviceUniqueIdentifier;

		public static Options Parse (string[] args)
		{
			Options o = new Options();
			// Arguments come in flag/value pairs. An unknown flag returns null at once, and an odd
			// count, which leaves a flag without a value, fails the check below, so Main prints
			// Usage and exits with 2.
			for (int i = 0; i + 1 < args.Length; i += 2) {
				string v = args[i + 1];
				switch (args[i]) {
					case "--bundle": o.Bundle = v; break;
					case "--platform": o.Platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), v, true); break;
					case "--saves": o.Saves = Path.GetFullPath(v); break;
					case "--device": o.Device = v; break;
					// The word none switches a server off and keeps its default port; for example,
					// "--save-server none" gives StartSaveServer false and port 8765.
					case "--save-server": o.StartSaveServer = v != "none"; o.SaveServerPort = v == "none" ? o.SaveServerPort : int.Parse(v, CultureInfo.InvariantCulture); break;
					case "--muneris-server": o.StartMunerisServer = v != "none"; o.MunerisServerPort = v == "none" ? o.MunerisServerPort : int.Parse(v, CultureInfo.InvariantCulture); break;
					default: return null;
				}
			}
			return args.Length % 2 == 0 ? o : null;
		}
	}
}
