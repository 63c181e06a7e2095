/*
 * Boots several games against shared local save and Muneris servers to check saves going up and
 * coming down, recovery of a corrupted save, visiting a neighbour and coming home, playing without
 * the save server, refused Facebook sign-in, pause and resume, quitting, and the hidden support
 * code. First builds options that start both servers. Device builds further options that reuse
 * those ports without starting servers, and can share a saves folder so that a boot acts as the
 * same phone starting again. OnServer reads the save server's getvalue API directly, Coins
 * decrypts a versioned save to get the basic coins, and Disk snapshots the saves folder, so tests
 * can compare disk, server and game.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Issue 12: own saves on the save server, a neighbour's visit and the way home, Facebook refused, pause and quit.
	public class OnlineTests
	{
		/// <summary>Another device (or a new process) using the first game's servers; its own saves folder unless given.</summary>
		private static Host.Options Device (Host.Options servers, string device, string saves = null)
		{
			// Passing null for saves gives this device a folder of its own; passing another
			// device's folder makes the two share files.
			Host.Options o = TestGame.NewOptions(saves);
			o.Device = device;
			o.SaveServerPort = servers.SaveServerPort;
			o.MunerisServerPort = servers.MunerisServerPort;
			o.StartSaveServer = o.StartMunerisServer = false;
			return o;
		}

		private static Host.Options First (string device)
		{
			// The server ports come from fresh options, and the flags are turned back on so that
			// this boot starts the servers the other devices use.
			Host.Options o = Device(TestGame.NewOptions(), device);
			o.StartSaveServer = o.StartMunerisServer = true;
			return o;
		}

		/// <summary>What the save server holds for the device's save (getvalue, as the game asks).</summary>
		private static string OnServer (Host.Options o, string file)
		{
			// The key is the save file name; appid and ver are sent as fixed "0" values.
			string data = "{\"udid\":\"" + o.Device + "\",\"appid\":\"0\",\"ver\":\"0\",\"key\":\"" + file + "\"}";
			using HttpClient http = new HttpClient();
			string answer = http.PostAsync("http://127.0.0.1:" + o.SaveServerPort + "/api.php", new FormUrlEncodedContent(new Dictionary<string, string> {
				{ "method", "getvalue" }, { "data", data } })).Result.Content.ReadAsStringAsync().Result;
			// GetValueOrDefault gives null when the answer has no "data" entry.
			return JsonSerializer.ToDictionary(answer).GetValueOrDefault("data");
		}

		/// <summary>
		/// A versioned save wraps its PlayerData as encrypted text in "data", so it is unwrapped,
		/// decrypted and then deserialized to get the coins.
		/// </summary>
		private static int Coins (string versionedSave) =>
			GameSerializer.DeserializeObject2<PlayerData>(SecurityUtils.Decrypt(GameSerializer.DeserializeObject2<VersionedSave>(versionedSave).data)).basicCoins;

		/// <summary>
		/// Files are keyed by file name alone, so snapshots taken from different folders compare by
		/// name.
		/// </summary>
		private static Dictionary<string, string> Disk (Host.Options o) =>
			Directory.GetFiles(o.Saves, "*_versioned.xml").ToDictionary(Path.GetFileName, File.ReadAllText);

		[Fact]
		public void TheSavesGoUpAsOnDiskAndANewerServerSaveComesDownOnTheNextStart ()
		{
			Host.Options phone = First("devA");
			using (Host.Game game = TestGame.Boot(phone)) {
				GameController.AddCoins(CurrencyType.BasicCoin, 123);
				Engine.Run(1f);
				string[] synced = UnityEngine.Object.FindObjectOfType<ServerSyncController>().syncDatas;
				Dictionary<string, string> disk = Disk(phone);
				// At least nine of the files on disk must be among the synced ones, and each of
				// those must be on the server with exactly the same text.
				Assert.True(disk.Keys.Count(synced.Contains) >= 9);
				foreach (string file in disk.Keys.Where(synced.Contains)) {
					Assert.Equal(disk[file], OnServer(phone, file));
				}

				// A new phone: its saves come down from the server, a coin is added there.
				TestGame.Boot(Device(phone, "devA"));
				Assert.Equal(623, GameData.CurrentPlayerData.basicCoins);
				GameController.AddCoins(CurrencyType.BasicCoin, 1);
				Engine.Run(1f);

				// The old phone's save is older than the server's: the server's comes down.
				TestGame.Boot(Device(phone, "devA", phone.Saves));
				Assert.Equal(624, GameData.CurrentPlayerData.basicCoins);
				Assert.Equal(OnServer(phone, "playerData_versioned.xml"), File.ReadAllText(Path.Combine(phone.Saves, "playerData_versioned.xml")).Trim());
			}
		}

		[Fact]
		public void ACorruptedPlayerSaveIsMarkedDirtyAndFetchedAgainFromTheServer ()
		{
			Host.Options phone = First("devA");
			using (Host.Game game = TestGame.Boot(phone)) {
				GameController.AddCoins(CurrencyType.BasicCoin, 123);
				Engine.Run(1f);
				// Overwriting the player save with text that is not a save makes the next load of
				// it fail.
				File.WriteAllText(Path.Combine(phone.Saves, "playerData_versioned.xml"), "not a save");
				int checks = 0;
				Action onChecked = () => checks++;
				// The handler is removed in the finally block so that it cannot keep counting
				// checks in later tests.
				ServerSyncController.OnOnlineSavesCheckCompleted += onChecked;
				try {
					TestGame.Boot(Device(phone, "devA", phone.Saves));
					Engine.Run(3f);
				} finally {
					ServerSyncController.OnOnlineSavesCheckCompleted -= onChecked;
				}
				// The restart must finish two online save checks and end in the store scene with
				// 623 coins both in memory and on disk again.
				Assert.Equal(2, checks);
				Assert.Equal("store", Application.loadedLevelName, ignoreCase: true);
				Assert.False(GameData.IsCriticalDataCorrupted);
				Assert.Equal(623, GameData.CurrentPlayerData.basicCoins);
				Assert.Equal(623, ServerSyncController.GetInstanceFromVersionedSave<PlayerData>("playerData_versioned.xml").basicCoins);
				Assert.Empty(Engine.Errors);
			}
		}

		[Fact]
		public void AVisitShowsTheNeighboursCafeAndItsCoinsPickedUpArePaidBackHome ()
		{
			Host.Options neighbour = First("devB");
			using (Host.Game first = TestGame.Boot(neighbour)) {
				// The neighbour device saves 577 coins (500 plus 77) to the server before the
				// player's own device starts.
				GameController.AddCoins(CurrencyType.BasicCoin, 77);
				Engine.Run(1f);
				Host.Options own = Device(neighbour, "devA");
				Host.Game game = TestGame.BootPastTutorial(own);
				// The last neighbour visit is moved an hour into the past before the player taps
				// to visit.
				GameData.PickableDatas.lastTimeVisitNeighbour = DateTime.Now.AddHours(-1);
				int picked = 0;
				Action<RewardType, bool, CurrencyType, int> onPicked = (r, s, c, n) => picked += n;
				CoinsReward.OnCollectCoins += onPicked;
				try {
					TestGame.Play(game, "tap VisitNeighbour", "wait 3");
					Assert.False(GameData.IsHostPlayer);
					// During the visit the HUD shows the neighbour's 577, while the player's own
					// save on disk still holds 500.
					Assert.Contains("tm_basicCoins: 577", TestGame.Play(game, "show"));
					Dictionary<string, string> saves = Disk(own);
					Assert.Equal(500, Coins(saves["playerData_versioned.xml"]));
					TestGame.Play(game, "tap garbages_b", "tap garbages_c");
					Assert.True(picked > 0);
					// Picking up the neighbour's coins must not change any save file on the
					// player's disk while the visit lasts.
					Assert.Equal(saves, Disk(own));
				} finally {
					CoinsReward.OnCollectCoins -= onPicked;
				}
				// Back home, the coins picked up are added to the player's 500, and the
				// neighbour's save on the server stays at 577.
				Assert.Contains("tm_basicCoins: " + (500 + picked), TestGame.Play(game, "tap BackHome", "wait 2", "show GameView"));
				Assert.True(GameData.IsHostPlayer);
				Assert.Equal(577, Coins(OnServer(neighbour, "playerData_versioned.xml")));
				Assert.Empty(Engine.Errors);
			}
		}

		[Fact]
		public void WithoutTheSaveServerNoNeighbourIsLoadedAndThePlayerStaysHome ()
		{
			Host.Options offline = TestGame.NewOptions();
			// With the save server off, the visit must fail with a toast and leave the player at
			// home in the store scene.
			offline.StartSaveServer = false;
			using (Host.Game game = TestGame.BootPastTutorial(offline)) {
				TestGame.Play(game, "tap MsgDialog/Close", "tap VisitNeighbour", "wait 1");
				Assert.Contains("Cannot load the neighbour cafe, please try again later.", ToastController._Instance.displayWords);
				Assert.True(GameData.IsHostPlayer);
				Assert.Equal("store", Application.loadedLevelName, ignoreCase: true);
			}
		}

		[Fact]
		public void OnAndroidFacebookRefusesTheSignInAndThePhotoIsNotShared ()
		{
			Host.Options options = TestGame.NewOptions();
			options.Platform = RuntimePlatform.Android;
			// The toast list is static, so it is cleared to keep toasts from earlier tests out of
			// this assertion.
			EtceteraAndroid.Toasts.Clear();
			using (Host.Game game = TestGame.BootPastTutorial(options)) {
				Assert.False(SocialNetworkingController.IsLoggedIn());
				TestGame.Play(game, "tap MsgDialog/Close", "tap ToTakePhotoMode", "tap Photo/TakePhoto", "wait 1", "tap Photo/Upload", "tap Photo/Close");
				Assert.Contains("Cannot connect to Facebook, please try again later.", EtceteraAndroid.Toasts);
				Assert.False(GameController.IsInPhotoMode);
			}
		}

		[Fact]
		public void APauseSavesAndSchedulesTheNotificationsAndTheResumeCancelsThemAndPaysOfflineEarnings ()
		{
			Host.Options options = TestGame.NewOptions();
			using (Host.Game first = TestGame.BootPastTutorial(options)) {
				TestGame.Play(first, "tap MsgDialog/Close");
				GameObject counter = Store.CurrentStore.GetComponentsInChildren<ProductCounter>()[0].gameObject;
				GridObject grid = counter.GetComponent<GridObject>();
				// A product pool with 30 items is placed on the first counter's first grid cell,
				// and the store save is written directly so that the next boot with the same
				// options loads it.
				Store.CurrentStore.storeData.productPoolDatas.Add(new ProductPoolData { poolCategoryIndex = "9", poolItemIndex = "0",
					lifeCycleCategoryIndex = "8", lifeCycleItemIndex = "0", quantity = 30, col = grid.occupyingGrids[0].col, row = grid.occupyingGrids[0].row });
				GameSerializer.SerializeObject<StoreData>(Store.CurrentStore.storeData, CrossPlatformManager.DocumentRoot() + "storeData_versioned.xml", true);
			}
			using (Host.Game game = TestGame.Boot(options)) {
				TestGame.Play(game, "pause");
				// Pausing must save and schedule at least one notification with this body.
				Assert.Contains(NotificationController.Scheduled, n => n.body == "Molly fell asleep!");
				PlayerData saved = ServerSyncController.GetInstanceFromVersionedSave<PlayerData>("playerData_versioned.xml");
				Assert.Equal(GameData.CurrentPlayerData.lastLogoutTime, saved.lastLogoutTime);
				// The saved remaining work time of waiter0 must be above zero and equal to the
				// value held in memory, so the pause saved the staff state.
				int workLeft = ServerSyncController.GetInstanceFromVersionedSave<List<StaffSaveData>>(StaffManager.SaveFileName).Single(s => s.staffID == "waiter0").workRemainingTime;
				Assert.True(workLeft > 0 && workLeft == StaffManager.StaffSaveDatas["waiter0"].workRemainingTime);

				// The logout time is moved an hour back so that the resume has an hour of offline
				// time to pay for.
				GameData.CurrentPlayerData.lastLogoutTime = GameData.CurrentPlayerData.lastLogoutTime.AddHours(-1);
				int coins = GameData.CurrentPlayerData.basicCoins;
				string shown = TestGame.Play(game, "resume", "show OfflineEarning", "tap OfflineEarning/Close");
				Assert.Empty(NotificationController.Scheduled);
				Assert.True(GameData.CurrentPlayerData.basicCoins > coins);
				// The offline earnings dialog must show exactly the number of coins the resume
				// added.
				Assert.Contains("description1: " + (GameData.CurrentPlayerData.basicCoins - coins), shown);
			}
		}

		[Fact]
		public void TheBackKeyAsksToQuitAndQuittingSaves ()
		{
			using (Host.Game game = TestGame.BootPastTutorial()) {
				TestGame.Play(game, "tap MsgDialog/Close", "back");
				// The alert's element at index 1 is left out; the others must be the title and the
				// Quit and Cancel buttons.
				Assert.Equal(new[] { "Quit", "Quit", "Cancel" }, EtceteraAndroid.LastAlert.Where((t, i) => i != 1));
				TestGame.Play(game, "answer Cancel", "wait 1");
				Assert.Null(EtceteraAndroid.LastAlert);
				Assert.Equal("store", Application.loadedLevelName, ignoreCase: true);

				// Quitting must save a logout time matching the one in memory and less than a
				// second old.
				game.Quit();
				Assert.Equal(GameData.CurrentPlayerData.lastLogoutTime, ServerSyncController.GetInstanceFromVersionedSave<PlayerData>("playerData_versioned.xml").lastLogoutTime);
				Assert.True(GameData.CurrentPlayerData.lastLogoutTime > TimeManager.GetCurrentDateTime().AddSeconds(-1));
			}
		}

		[Fact]
		public void FacebookOptionsShowNotSignedInAndARefusedLoginStaysSo ()
		{
			using (Host.Game game = TestGame.Boot()) {
				string opened = TestGame.Play(game, "tap MainMenu", "tap MainMenuDialog/Options", "tap OptionsDialog/Facebook", "show FacebookOptionsPanel");
				Assert.Contains("State: Not signed in to Facebook", opened);
				string refused = TestGame.Play(game, "tap FacebookOptionsPanel/Login", "show FacebookOptionsPanel", "show ToastController");
				Assert.Contains("State: Not signed in to Facebook", refused);
				Assert.Contains("Cannot connect to Facebook", refused);
				TestGame.Play(game, "tap FacebookOptionsPanel/Close");
				// GameObject.Find returns only active objects, so null means the panel's close
				// button is no longer active.
				Assert.Null(GameObject.Find("FacebookOptionsPanel/Close"));
			}
		}

		[Fact]
		public void HoldingTheVersionThreeSecondsTogglesTheSupportCodeAndAShortHoldDoesNot ()
		{
			Host.Options options = TestGame.NewOptions();
			options.Bundle = "GooglePlayAndroid";
			options.Platform = RuntimePlatform.Android;
			using (Host.Game game = TestGame.Boot(options)) {
				TestGame.Play(game, "tap MainMenu", "tap MainMenuDialog/Options");
				// A 3.2-second hold switches the label to the encrypted device id, and the
				// 1-second hold after it must not switch it back.
				string code = TestGame.Play(game, "hold OptionsDialog/Version 3.2", "hold OptionsDialog/Version 1", "show OptionsDialog/Version");
				Assert.Contains("Version: " + SecurityUtils.Encrypt(SystemInfo.deviceUniqueIdentifier), code);
				Assert.Contains("Version: v1.0", TestGame.Play(game, "hold OptionsDialog/Version 3.2", "show OptionsDialog/Version"));
			}
		}

		[Fact]
		public void ASaveWithQuotesInItsTextGoesUpAsOnDisk ()
		{
			Host.Options phone = First("devA");
			using (Host.Game game = TestGame.Boot(phone)) {
				string file = Path.Combine(phone.Saves, "playerData_versioned.xml");
				// An XML declaration is put in front, so the file now contains double quotes that
				// must survive the upload unchanged.
				File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + File.ReadAllText(file));
				// The upload is started directly instead of waiting for the sync controller to
				// upload it on its own.
				ServerSyncController.UploadSaveData("playerData_versioned.xml", true);
				Engine.Run(1f);
				Assert.Equal(File.ReadAllText(file), OnServer(phone, "playerData_versioned.xml"));
			}
		}
	}
}
