/*
 * Tests boot the game through TestGame from the initialization scene into the store scene and
 * check what it does with its saves and save server. Each test gets fresh options, so its own
 * saves folder and ports. Some tests stop the host from starting the save server to check what
 * happens when it is slow or absent. Statics a test sets by hand are put back in a finally block.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Issue: the start, from "initialization" into "store", with and without the save server.
	public class StartTests
	{
		[Fact]
		public void BootsIntoStoreAndReadsItsSavesBackOnTheNextRun ()
		{
			// Both boots share these options and so one saves folder; the second must read the 500
			// + 123 = 623 coins the first left.
			Host.Options options = TestGame.NewOptions();
			using (TestGame.Boot(options)) {
				Assert.True(File.Exists(Path.Combine(options.Saves, "playerData_versioned.xml")));
				Assert.Equal(500, GameData.CurrentPlayerData.basicCoins);
				GameController.AddCoins(CurrencyType.BasicCoin, 123);
			}
			using (TestGame.Boot(options)) {
				Assert.False(Initialization.IsFirstTimePlayer);
				Assert.Equal(623, GameData.CurrentPlayerData.basicCoins);
			}
		}

		[Fact]
		public void ASilentSaveServerTimesOutAfterFiveSecondsAndTheGameStartsOffline ()
		{
			// Port 0 lets the system pick a free port; nothing ever reads from the listener, so
			// the game's requests get no answer.
			TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
			silent.Start();
			try {
				Host.Options options = TestGame.NewOptions();
				options.StartSaveServer = false;
				options.SaveServerPort = ((IPEndPoint)silent.LocalEndpoint).Port;
				using (Host.Game game = TestGame.Start(options)) {
					// At 4.8 seconds the timeout has not yet passed, so the game must still be in
					// initialization; one more second must reach the store.
					Engine.Run(4.8f);
					Assert.Equal("initialization", Application.loadedLevelName);
					Assert.True(game.RunUntilScene("store", 1f));
					Assert.Empty(Engine.Errors);
				}
			} finally {
				silent.Stop();
			}
		}

		[Fact]
		public void TheNoInternetAlertClosesOnATapComesBackTenSecondsLaterAndTheSyncGoesOnOnceTheServerAnswers ()
		{
			Host.Options options = TestGame.NewOptions();
			options.Bundle = "Android";
			options.StartSaveServer = false;
			using (Host.Game game = TestGame.Start(options)) {
				// By 11 seconds the alert must be up; the tap command printing nothing means it
				// found the button.
				Engine.Run(11f);
				Assert.Equal("", TestGame.Play(game, "tap IntenetAlertCloseBtn"));
				// The alert stays closed for 9 seconds and is back by 10.
				Engine.Run(9f);
				Assert.Null(Host.Game.FindActive("IntenetAlertCloseBtn"));
				Engine.Run(1f);
				Assert.NotNull(Host.Game.FindActive("IntenetAlertCloseBtn"));
				// The server starts on the port the game has been trying all along, so the waiting
				// sync can go on.
				SaveServer.Start(options.SaveServerPort);
				Assert.True(game.RunUntilScene("store", 5f));
			}
		}

		[Fact]
		public void ACorruptedPickableSaveIsRecoveredAfterANeighbourVisit ()
		{
			Host.Options options = TestGame.NewOptions();
			File.WriteAllText(Path.Combine(options.Saves, "PickableDatas_versioned.xml"), "not a save");
			GenOfflineRewardSystem.DidGenNeighbourRewards = true;	// as a neighbour visit earlier in the run leaves it
			try {
				using (TestGame.Boot(options)) {
					Assert.NotNull(ServerSyncController.GetInstanceFromVersionedSave<PickableData>("PickableDatas_versioned.xml"));
				}
			} finally {
				// Put back so later tests start without a neighbour visit.
				GenOfflineRewardSystem.DidGenNeighbourRewards = false;
			}
		}

		[Fact]
		public void ACorruptedPlayerSaveIsRecoveredFromTheDefaults ()
		{
			Host.Options options = TestGame.NewOptions();
			File.WriteAllText(Path.Combine(options.Saves, "playerData_versioned.xml"), "not a save");
			using (TestGame.Boot(options)) {
				Assert.Equal(500, GameData.CurrentPlayerData.basicCoins);
				Assert.NotNull(ServerSyncController.GetInstanceFromVersionedSave<PlayerData>("playerData_versioned.xml"));
			}
		}
	}
}
