/*
 * Exercises the Muneris ad paths (takeovers, the offer wall, banners and mediation), partly inside
 * a booted iPhone game and partly by calling plug-in classes directly while Java calls are
 * answered by lambdas. Logged captures the console so that the SDK's log lines can be asserted.
 * PluginField uses reflection to read private fields of the plug-ins the manager holds. WithJava
 * swaps one Java class handler and the engine platform for the length of an action and then
 * restores both, so later tests see the earlier setup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Muneris;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Issue 11: takeovers, the offer wall and banner ads through Muneris.Manager on an iPhone build. The ad plug-ins
	// behind it have nothing to show, so the SDK's own paths end in the delegates' failure callbacks.
	public class MunerisAdsTests
	{
		/// <summary>What the game wrote to the log while running the action.</summary>
		static string Logged (Action action)
		{
			// The old writer is put back in the finally block, so a failing action cannot leave
			// later output going into this StringWriter.
			TextWriter console = Console.Out;
			StringWriter log = new StringWriter();
			Console.SetOut(log);
			try {
				action();
			} finally {
				Console.SetOut(console);
			}
			return log.ToString();
		}

		static object PluginField (string plugin, string field)
		{
			// Reads the private instance list "plugins" from the manager singleton, then the named
			// private field from the plug-in whose type name matches.
			var plugins = (List<Plugin>)typeof(Manager).GetField("plugins", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Manager.GetSingleton());
			Plugin p = plugins.Find(x => x.GetType().Name == plugin);
			return p.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(p);
		}

		[Fact]
		public void TheFeaturedTakeoverIsLoadedAtStartAndItsDelegateHearsItFailed ()
		{
			string log = Logged(() => {
				using (MunerisTests.BootIPhone()) {
					Engine.Run(1f);
					// After the failed load is reported, the takeover plug-in no longer holds a
					// delegate.
					Assert.Null(PluginField("W3i", "takeoverDelegate"));
					Assert.Empty(Engine.Errors);
				}
			});
			// These log lines are checked after Logged returns, because the boot itself is what
			// writes them.
			Assert.Contains("Loading Takeover from w3i", log);
			Assert.Contains("+++++ TakeoverLoadFailed", log);
		}

		[Fact]
		public void TheOfferWallOpensFromThePurchaseDialogAndCountsItsOffers ()
		{
			using (Host.Game game = MunerisTests.BootIPhone()) {
				TestGame.Play(game, "tap creator_stove", "tap creator_stove", "wait 2", "tap ProductBook/AddPoints", "tap PurchaseDialog/Tapjoy", "wait 1");
				// Off Android no native wall opens and no zone is picked: the wall keeps waiting with the game's delegate.
				Assert.Equal("TestTakeoverDelegate", PluginField("Offers", "takeoverDelegate").GetType().Name);
				// The offer count is read through the public manager call once the wall has been
				// asked for.
				Assert.Equal(1, Manager.GetOfferCount());
				Assert.Empty(Engine.Errors);
			}
		}

		/// <summary>A plug-in's config from JSON text.</summary>
		class Config : VariableProvider
		{
			readonly LitJson.JsonData data;
			public Config (string json) { data = LitJson.JsonMapper.ToObject(json); }
			/// <summary>
			/// A missing key gives null instead of an exception, which is what the plug-ins read as
			/// an unset setting.
			/// </summary>
			public object Get (string name) { return data.HasKey(name) ? data[name] : null; }
		}

		/// <summary>
		/// Records whether a completed load reached it; the other callbacks do nothing.
		/// </summary>
		class Takeover : TakeoverDelegate
		{
			public bool loaded;
			public bool TakeoverLoadCompleted (Dictionary<string, object> parameters) { loaded = true; return true; }
			public void TakeoverFinished (Dictionary<string, object> parameters) { }
			public void TakeoverLoadFailed () { }
		}

		/// <summary>Runs the action with that Java class answered by the given stand-in, on an Android device.</summary>
		static void WithJava (string javaClass, Func<AndroidJavaObject, string, object[], object> standIn, Action action)
		{
			// TryGetValue leaves before null when no handler existed, and the finally block then
			// removes the entry instead of storing null.
			AndroidJavaObject.JavaClasses.TryGetValue(javaClass, out var before);
			RuntimePlatform platform = Engine.Platform;
			AndroidJavaObject.JavaClasses[javaClass] = standIn;
			// The platform is switched to Android so that the plug-ins take their Java call paths.
			Engine.Platform = RuntimePlatform.Android;
			try {
				action();
			} finally {
				Engine.Platform = platform;
				if (before != null) AndroidJavaObject.JavaClasses[javaClass] = before; else AndroidJavaObject.JavaClasses.Remove(javaClass);
			}
		}

		[Fact]
		public void ATapjoyTakeoverThatLoadsIsHandedToItsDelegate ()
		{
			Takeover takeover = new Takeover();
			// Every Java call gets null except getTakeoverStatus, which gets 1; the test expects
			// Synchronize to treat that status as loaded and call the delegate.
			WithJava("com.tordavex.muneris.unity.TapjoyInterface", (self, method, args) => method == "getTakeoverStatus" ? (object)1 : null, () => {
				MunerisPlugin.Tapjoy tapjoy = new MunerisPlugin.Tapjoy();
				tapjoy.Initialize(new Config("{\"appId\":\"1\",\"appSecret\":\"2\"}"));
				tapjoy.LoadTakeover("featuredApp", takeover);
				tapjoy.Synchronize(0.25f);
			});
			Assert.True(takeover.loaded);
		}

		[Fact]
		public void TheOfferWallShowsItsConfiguredDescriptionAndError ()
		{
			object[] shown = null;
			// The lambda keeps the arguments of the showOfferWall call; every other call returns
			// the earlier value unchanged.
			WithJava("com.tordavex.muneris.unity.OffersInterface", (self, method, args) => shown = method == "showOfferWall" ? args : shown, () => {
				MunerisPlugin.Offers offers = new MunerisPlugin.Offers();
				offers.Initialize(new Config("{\"offeringItems\":[{\"title\":\"A\",\"zone\":\"z\"}],\"messages\":{\"title\":\"T\",\"description\":\"D\",\"error\":\"E\"}}"));
				offers.ShowOfferWall(null);
			});
			// The expected arguments are the title, description and error from "messages",
			// followed by the items as title and zone, each followed by a comma; one item gives
			// "A,z,".
			Assert.Equal(new object[] { "T", "D", "E", "A,z," }, shown);
		}

		[Fact]
		public void ABannerThatFailsToLoadIsClosed ()
		{
			using (MunerisTests.BootIPhone()) {
				// Only the banner load runs inside Logged, so log lines from the boot cannot
				// satisfy these checks.
				string log = Logged(() => Manager.LoadBannerAds("banner", new BannerAdOptions(), new BannerAdsPluginImpl()));
				Assert.Contains("Loading Banner Ads from iad", log);
				Assert.Contains("CLOSING ADS", log);
			}
		}

		[Fact]
		public void MediationPicksOnlyConfiguredUnexcludedServices ()
		{
			using (MunerisTests.BootIPhone()) {
				// Each answer must come from a service configured for that mediation type and
				// placement; an ads request for the takeover placement finds none and gives null.
				Assert.Equal("w3i", Manager.PerformMediation(MediationType.MEDIATION_TAKEOVER, "featuredApp", null));
				Assert.Equal("iad", Manager.PerformMediation(MediationType.MEDIATION_ADS, "banner", null));
				Assert.Null(Manager.PerformMediation(MediationType.MEDIATION_ADS, "featuredApp", null));
				// Excluding the only takeover service for "offers", or asking for a placement that
				// is not configured, throws instead of returning null.
				Assert.Throws<Exception>(() => Manager.PerformMediation(MediationType.MEDIATION_TAKEOVER, "offers", new List<string> { "w3i" }));
				Assert.Throws<Exception>(() => Manager.LoadTakeover("nowhere"));
			}
		}
	}
}
