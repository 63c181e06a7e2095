/*
 * Boots an iPhone App Store build against a local Muneris server and checks what the manager asks
 * and does: version checks and their alerts, credit messages paid as premium coins, replies
 * without headers, failed inbox fetches, uploading the event spool, and the envars and Flurry
 * plug-ins. BootIPhone is shared with the ad tests. It seeds the server after the game starts but
 * before it waits for the store scene, so the seeded answers are in place when the game first
 * asks. Private SDK state (alertOptions, lastSync, a nested callback type) is reached through
 * reflection. Heard keeps only the last callback it received.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Issue 11: Muneris.Manager started by the game on an iPhone build, against the Muneris server stand-in.
	public class MunerisTests
	{
		/// <summary>
		/// This is a private static field, so it is read with a null target; null means no alert is
		/// open.
		/// </summary>
		private static readonly FieldInfo _alertOptions = typeof(Muneris.NativeInterface).GetField("alertOptions", BindingFlags.NonPublic | BindingFlags.Static);

		/// <summary>Starts an iPhone build of the App Store bundle, the server stand-in seeded before the game asks it.</summary>
		public static Host.Game BootIPhone (string seed = null)
		{
			Host.Options o = TestGame.NewOptions();
			o.Bundle = "AppleAppStore";
			o.Platform = RuntimePlatform.IPhonePlayer;
			Host.Game game = TestGame.Start(o);
			if (seed != null) {
				MunerisServer.Seed(seed);
			}
			// RunUntilScene returns false if the store scene has not loaded within 30 seconds,
			// which fails the boot itself.
			Assert.True(game.RunUntilScene("store", 30f));
			return game;
		}

		[Fact]
		public void TheManagerStartsFromItsConfigAndAsksTheServerForVersionAndMessages ()
		{
			using (BootIPhone()) {
				// Four seconds of frames give the startup requests time to reach the server.
				Engine.Run(4f);
				Assert.Contains("checkAppVersion", MunerisServer.Methods);
				Assert.Contains("readMessages", MunerisServer.Methods);
				Assert.Null(_alertOptions.GetValue(null));
				Assert.Empty(Engine.Errors);
			}
		}

		[Fact]
		public void ACreditMessageComesBackAsPremiumCoinsWithTheBonusNotice ()
		{
			// The seeded inbox holds one credit message worth 10, so premium coins must rise by
			// exactly 10 and the bonus notice must name the same amount.
			using (Host.Game game = BootIPhone("{\"messages\":[{\"ty\":\"c\",\"subj\":\"Gift\",\"body\":{\"credits\":10}}]}")) {
				int before = GameData.CurrentPlayerData.premiumCoins;
				Engine.Run(4f);
				Assert.Equal(before + 10, GameData.CurrentPlayerData.premiumCoins);
				Assert.Contains("You have been rewarded 10 Pet Points!", TestGame.Play(game, "show BonusNotice"));
				Assert.Empty(Engine.Errors);
			}
		}

		[Fact]
		public void ACriticalVersionAnswerShowsItsAlert ()
		{
			using (BootIPhone("{\"version\":{\"ver\":\"2.0\",\"critical\":true}}")) {
				// A critical answer leaves one option, where an ordinary answer (tested below)
				// leaves two.
				Engine.Run(1f);
				// Off Android the SDK shows no native alert; it keeps the alert open with its one option.
				Assert.Equal(new[] { "Update Now" }, (string[])_alertOptions.GetValue(null));
			}
		}

		/// <summary>Records what a version check, a request or a message fetch told its caller.</summary>
		class Heard : Muneris.VersionDelegate, Muneris.RequestCallback, Muneris.MessageDelegate
		{
			/// <summary>
			/// Each callback overwrites this, so after several calls only the last one shows.
			/// </summary>
			public string heard;
			public void NoUpdateAvailable () { heard = "no update"; }
			public void CriticalUpdateAvailable (string title, string message) { heard = "critical"; }
			public void RequestComplete (WWW req, LitJson.JsonData data, LitJson.JsonData header) { heard = "complete"; }
			public void RequestError (WWW req) { heard = "error"; }
			public void ReceivedMessages (System.Collections.ObjectModel.ReadOnlyCollection<Muneris.Message> messages) { heard = "messages " + messages.Count; }
		}

		[Fact]
		public void AnOrdinaryVersionAnswerIsNotCriticalAndItsAlertCanBePutOff ()
		{
			using (BootIPhone("{\"version\":{\"ver\":\"2.0\"}}")) {
				Heard heard = new Heard();
				Muneris.Manager.CheckAppVersion(heard);
				Engine.Run(1f);
				// An ordinary newer version calls neither of the version delegate's methods within
				// a second, but it opens an alert that can be put off.
				Assert.Null(heard.heard);
				Assert.Equal(new[] { "Update Now", "Later" }, (string[])_alertOptions.GetValue(null));
			}
		}

		[Fact]
		public void AVersionAnswerWithoutAVersionIsNoUpdate ()
		{
			Heard heard = new Heard();
			// The nested non-public callback type is built with the delegate and a null second
			// argument, then fed an empty JSON object, which must end in NoUpdateAvailable.
			Type callback = typeof(MunerisPlugin.Version).GetNestedType("VersionRequestCallback", BindingFlags.NonPublic);
			((Muneris.RequestCallback)Activator.CreateInstance(callback, heard, null)).RequestComplete(null, LitJson.JsonMapper.ToObject("{}"), null);
			Assert.Equal("no update", heard.heard);
		}

		[Fact]
		public void AReplyWithoutAHeaderEndsItsRequestInError ()
		{
			using (BootIPhone()) {
				// The stand-in's events list answers a JSON array, which has no header.
				Muneris.Manager.munerisURL = Muneris.Manager.munerisURL.Replace("/api/", "/events?");
				Heard heard = new Heard();
				Muneris.Manager.Request("checkAppVersion", heard);
				Engine.Run(1f);
				Assert.Equal("error", heard.heard);
			}
		}

		[Fact]
		public void AnInboxFetchThatFailsEveryRetryStillCompletes ()
		{
			using (BootIPhone()) {
				Engine.Run(4f);
				// The inbox is pointed at a port from FreePort on which no server is started here,
				// so every attempt fails.
				Muneris.Manager.munerisURL = "http://127.0.0.1:" + TestGame.FreePort() + "/api/";
				Heard heard = new Heard();
				Muneris.Manager.GetMessages(heard);
				// Five seconds allow the retries to run out; the delegate must still be called,
				// with an empty collection.
				Engine.Run(5f);
				Assert.Equal("messages 0", heard.heard);
			}
		}

		[Fact]
		public void OnAndroidTheAppInstalledCheckSkipsTheIPhoneOnlyNativeCall ()
		{
			RuntimePlatform platform = Engine.Platform;
			// The platform is static engine state, so it is restored in the finally block even
			// when the assert fails.
			Engine.Platform = RuntimePlatform.Android;
			try {
				Assert.False(CheckAppInstallController.CheckAppInstalled("com.example.app"));
			} finally {
				Engine.Platform = platform;
			}
		}

		[Fact]
		public void AButtonSoundPlaysAtTheSoundVolume ()
		{
			using (Host.Game game = TestGame.Boot()) {
				// The volume set here must be the one passed to the one-shot play of the button
				// sound.
				AudioController.SetSoundVolume(0.5f);
				TestGame.Play(game, "tap MainMenu");
				Assert.Equal(0.5f, AudioController.GetSFXAudioSource().LastOneShotVolume);
			}
		}

		[Fact]
		public void AnalyticsEventsAreSpooledAndUploadedToTheServer ()
		{
			using (BootIPhone()) {
				// Seventy events are queued before any upload is due.
				for (int i = 0; i < 70; i++) {
					Muneris.Manager.LogEvent("served", new System.Collections.Generic.Dictionary<string, object> { { "n", i } });
				}
				// A minute since the last sync, as the upload interval wants, without running a minute of frames.
				typeof(Muneris.Manager).GetField("lastSync", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Time.fixedTime - 60f);
				// Setting lastSync sixty seconds back makes the upload interval look elapsed on
				// the next frames.
				Engine.Run(1f);
				Assert.Contains(MunerisServer.Events, e => e.ToJsonString().Contains("served"));
			}
		}

		[Fact]
		public void TheEnvarsAndFlurryPluginsRunFromTheirConfig ()
		{
			// The seeded envars include Flurry and a version block whose title is "New".
			using (BootIPhone("{\"envars\":{\"envars\":{},\"flurry\":{},\"version\":{\"title\":\"New\"}}}")) {
				Engine.Run(1f);
				// The server's envars replace the bundled ones and are kept on disk.
				Assert.Equal("New", ((LitJson.JsonData)Muneris.Manager.GetVariable("version"))["title"].ToString());
				Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "envars.json")));
				StringWriter log = new StringWriter();
				TextWriter console = Console.Out;
				// Only the single LogEvent call is captured, so the Flurry line must come from
				// this event and not from the boot.
				Console.SetOut(log);
				try {
					Muneris.Manager.LogEvent("served", new Dictionary<string, object> { { "n", 1 } });
				} finally {
					Console.SetOut(console);
				}
				Assert.Contains("Flurry: served {n: 1}", log.ToString());
			}
		}
	}
}
