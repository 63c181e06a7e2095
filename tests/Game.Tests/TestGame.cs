using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Host;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>Starts the game as the host does, in a fresh saves folder, with the stand-in servers on free ports.</summary>
	public static class TestGame
	{
		public static int FreePort ()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		public static Options NewOptions (string saves = null)
		{
			return new Options {
				Saves = saves ?? Directory.CreateTempSubdirectory("cafe").FullName,
				SaveServerPort = FreePort(),
				MunerisServerPort = FreePort(),
			};
		}

		/// <summary>Boots into the store scene; the errors the game threw on the way fail the test.</summary>
		public static Host.Game Boot (Options options = null)
		{
			Host.Game game = Start(options ?? NewOptions());
			Assert.True(game.RunUntilScene("store", 30f), "the store scene was not reached");
			Assert.Empty(Engine.Errors);
			return game;
		}

		/// <summary>Starts the game as the host does.</summary>
		public static Host.Game Start (Options options)
		{
			// A second game in one process: the last store's controller still listens to the static events and the
			// systems keep their statics, so it leaves the store as the game does before it loads another one.
			// Design mode is left first as the player would, or the furnishing keeps its listeners to the static events.
			if (Object.FindObjectOfType<GameController>() != null) {
				if (GameController.State == GameState.InInventory) {
					InventorySystem.CloseInventory();
				}
				typeof(GameController).GetMethod("ResetGameData", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
			}
			// The purchase manager lives on across scenes, so only a new process drops its billing and offer-wall listeners.
			PurchaseManager purchases = Object.FindObjectOfType<PurchaseManager>();
			foreach (string remove in purchases != null ? new[] { "removeStoreKitListener", "removeW3iListeners", "removeTapjoyListeners" } : new string[0]) {
				typeof(PurchaseManager).GetMethod(remove, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(purchases, null);
			}
			// A new player's timed rewards start as the static list the game keeps, which a fresh process has empty.
			GameData.TimedRewardDatas.Clear();
			// A fresh process also starts without the last one's sync caches and registration, and without the
			// Muneris manager's singleton, last sync and open alert (nothing in the game resets these).
			ServerSyncController.LocalSaves.Clear();
			ServerSyncController.OnlineSaves.Clear();
			ServerSyncController.FilesSavedOnline.Clear();
			ServerSyncController.IsUDIDRegistratedToServer = false;
			typeof(Muneris.Manager).GetField("singleton", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			typeof(Muneris.Manager).GetField("lastSync", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0f);
			typeof(Muneris.NativeInterface).GetField("alertOptions", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			Host.Game game = Host.Game.Start(options);
			// The Muneris saved envars sit in this game's data folder, as a fresh process reads it.
			typeof(Muneris.Manager).GetField("envarsPath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Application.persistentDataPath + "/envars.json");
			return game;
		}

		/// <summary>Boots and finishes the tutorial as a player who has played it would have.</summary>
		public static Host.Game BootPastTutorial (Options options = null)
		{
			Host.Game game = Boot(options);
			for (int step = 0; step < GameData.TutorDatas.Count; step++) {
				TutorSystem.CheckTutorFinish(step);
				TutorSystem.FinishedTutorStep(step);
			}
			GameController.FinishTutorSetting();
			Engine.Run(1f);
			return game;
		}

		/// <summary>Whether the dialog of that type is showing.</summary>
		public static bool Shown (GameDialogPanelType type)
		{
			return GameController.ManagePanelMaps[type].contentContainer.active;
		}

		/// <summary>Carries out typed host commands, as a person would type them; returns what they printed.</summary>
		public static string Play (Host.Game game, params string[] lines)
		{
			StringWriter output = new StringWriter();
			foreach (string line in lines) {
				game.Command(line, output);
			}
			return output.ToString();
		}
	}
}
