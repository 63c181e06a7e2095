/*
 * Keeps one shared instance that loads a JSON config from Unity resources, overlays a copy saved
 * under the persistent data path, and builds a fixed set of plugin objects, dropping any that lack
 * config or throw while initializing. Public static calls either pass work to every plugin that
 * implements a given interface, or pick one plugin per zone by weighted random mediation for
 * banner and takeover ads. Server calls are POSTed as JSON through WWW and queued. Synchronize,
 * which must be called repeatedly, polls them at a throttled rate, keeps the reply header for
 * later requests, runs callbacks, and then lets plugins tick. Initialize must run before any other
 * static call, since they all read the singleton.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Security.Cryptography;
using UnityEngine;
using LitJson;
using System.IO;
using MunerisPlugin;

namespace Muneris
{
	/// <summary>
	/// Manages communication between user-code and the Muneris 2.0 SDK. All function
	/// calls into a singleton class that needs to be initialized using Initialize before
	/// any use of the SDK will succeed.
	/// </summary>
	/// <description>
	/// The Manager class will start with just loading the text file and environment
	/// data from the file, it will not try to perform any WWW requests until there
	/// is a request from the user code
	/// </description>
	public class Manager
	{
		/// <summary>
		/// Answers config lookups from a JSON object. Built with a subtree, it reads only that
		/// subtree. Built with no argument, it reads the manager's current envars on every call, so
		/// a replacement made through Update is seen at once.
		/// </summary>
		private class JsonProvider : VariableProvider
		{
			private JsonData data;

			public JsonProvider (JsonData data)
			{
				this.data = data;
			}

			public JsonProvider ()
			{
			}

			/// <summary>
			/// Replaces the manager's global envars and writes them to disk, whatever subtree this
			/// instance holds; an instance built with data keeps reading its own subtree
			/// afterwards.
			/// </summary>
			public void Update( JsonData data )
			{
				Manager.singleton.envars = data;
				Manager.SaveVariables();
			}

			/// <summary>
			/// Looks up one top-level key and returns null when it is absent.
			/// </summary>
			public object Get (string name)
			{
				JsonData target = data == null ? Manager.singleton.envars : data;
				if (target.HasKey(name))
				{
					return target[name];
				}
				return null;
			}
		}

		private string appVersion;
		private string appBundleId;
		/// <summary>
		/// Header object from the last successful server reply; once set, every Request sends it
		/// instead of building a fresh one.
		/// </summary>
		private JsonData storedHeader;
		private JsonProvider dataProvider;
		/// <summary>
		/// Sent as "api" in every request body.
		/// </summary>
		private string apiVersion = "2.0.0";
		/// <summary>
		/// Path segment between the base URL and /commands/; the constructor switches it when debug
		/// is set.
		/// </summary>
		private string commandNamespace = "pelmevel";
		private Thread queueThread;
		/// <summary>
		/// Plugins that survived initialization, in the order they were added; every broadcast and
		/// lookup walks this list, and reconfiguration can shrink it.
		/// </summary>
		private List<Plugin> plugins = new List<Plugin>();

		/// <summary>
		/// Whole config tree: replaced by the bundled resource, then by the saved copy, and later
		/// by JsonProvider.Update.
		/// </summary>
		private JsonData envars = new JsonData();

		/// <summary>
		/// Ties a WWW in flight to its method name, used for logging, and to the callback to run
		/// when it finishes.
		/// </summary>
		private class PendingWWWRequest
		{
			public WWW request;
			public RequestCallback cb;
			public string method;

			public PendingWWWRequest( string method, WWW r, RequestCallback c )
			{
				this.method = method;
				this.request = r;
				this.cb = c;
			}
		}

		/// <summary>
		/// Requests being polled. New ones wait in newWWWRequests and are moved over only at the
		/// start of each poll.
		/// </summary>
		private List<PendingWWWRequest> pendingWWWRequests = new List<PendingWWWRequest>();
		private List<PendingWWWRequest> newWWWRequests = new List<PendingWWWRequest>();

		/// <summary>
		/// Assigns the singleton before BeginInitialize, because config loading and plugin setup
		/// read it through static calls. The app key becomes the Basic-auth password and the bundle
		/// id names the config resource.
		/// </summary>
		public Manager( InitializeInfo data )
		{
			if( data.debug )
				commandNamespace = "test";
			singleton = this;
			authenticationPassword = data.appKey;
			appBundleId = data.bundleId;
			appVersion = data.appVersion;
			resourceFile = data.bundleId;

			BeginInitialize();
		}

		/// <summary>
		/// Set by the constructor; static calls made before Initialize dereference null and throw.
		/// </summary>
		private static Manager singleton = null;
		/// <summary>
		/// Resource name of the bundled config; the constructor replaces it with the bundle id.
		/// </summary>
		private static string resourceFile = "envars";
		private static string versionString = "2.0.0";
		private static string authenticationPassword = "hello";
		// The Muneris server; the host points it at its stand-in (default port 8766 on 127.0.0.1).
		public static string munerisURL = "http://127.0.0.1:8766/api/";
		/// <summary>
		/// File for the saved envars copy; read at startup and overwritten by each SaveVariables.
		/// </summary>
		private static string envarsPath = Application.persistentDataPath + "/envars.json";

		public static string GetApplicationVersion()
		{
			return singleton.appVersion;
		}

		public static string GetBundleId()
		{
			return singleton.appBundleId;
		}

		/// <summary>
		/// Generates the list of plugins to load defined within this init package,
		/// will ignore the reserved mediation entry.
		/// </summary>
		private string[] GetPluginList()
		{
			List<string> list = new List<string>();
			JsonData data = (JsonData)dataProvider.Get("muneris");
			if( data != null && data.HasKey("plugins") )
			{
				data = data["plugins"];
				foreach( DictionaryEntry entry in (IDictionary)data )
				{
					string pluginName = entry.Key.ToString();
					if( pluginName == "mediation" )
						continue;
					string postfix = entry.Key.ToString().Substring(1);
					string prefix = entry.Key.ToString().Remove(1).ToUpper();
					string className = prefix + postfix;
					string classSpace = "MunerisPlugin." + className;
					list.Add( classSpace );
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// Lowercases the name, then looks for settings first as a top-level key and then under
		/// muneris.plugins. E.g. type name "Version" tries envars["version"], then the "version"
		/// entry of that plugins map. Returns null if neither exists, which the init and
		/// reconfigure loops treat as grounds to drop the plugin.
		/// </summary>
		public static VariableProvider GetPluginConfig( string name )
		{
			name = name.ToLower();

			JsonData pluginData = (JsonData)singleton.dataProvider.Get(name);
			if( pluginData == null )
			{
				JsonData data = (JsonData)singleton.dataProvider.Get("muneris");
				if( data != null && data.HasKey("plugins") )
				{
					JsonData plugins = data["plugins"];
					if( plugins.HasKey(name) )
					{
						pluginData = plugins[name];
					}
				}	
			}
			if( pluginData == null )
			{
				return null;
			}
			return new JsonProvider( pluginData );
		}

		/// <summary>
		/// Begins the initialize process of the SDK, will attempt to load the config
		/// file. This can potentially be a blocking call.
		/// </summary>
		private void BeginInitialize ()
		{
			Log( "INITIALIZATION BEGIN" );
			Log("Performing native initialization");
			NativeInterface.Initialize ();
			Log("Loading config file resource: " + resourceFile);
			// If the bundled resource is missing, initialization stops here: no provider is
			// created and no plugins are added.
			TextAsset configData = (TextAsset)Resources.Load(resourceFile, typeof(TextAsset));
			if( configData == null )
			{
				LogError( "MUNERIS: Unable to load envars json config file: " + resourceFile );
				return;
			}
			envars = JsonMapper.ToObject( configData.text );
			UnityEngine.Debug.Log( JsonMapper.ToJson( envars ) );
			
			// A readable saved copy replaces the bundled values; if the file is absent or
			// unreadable, the bundled values stay.
			LoadVariables();
			// Must exist before the plugin loop, since GetPluginConfig reads it through the
			// singleton.
			dataProvider = new JsonProvider();
			plugins.Add( new MunerisPlugin.Admob() );
			plugins.Add( new MunerisPlugin.Analytics() );
			plugins.Add( new MunerisPlugin.Chartboost() );
			plugins.Add( new MunerisPlugin.Envars() );
			plugins.Add( new MunerisPlugin.Flurry() );
			plugins.Add( new MunerisPlugin.Iad() );
			plugins.Add( new MunerisPlugin.Inbox() );
			plugins.Add( new MunerisPlugin.Mopub() );
			plugins.Add( new MunerisPlugin.Moreapps() );
			plugins.Add( new MunerisPlugin.Offers() );
			plugins.Add( new MunerisPlugin.Tapjoy() );
			plugins.Add( new MunerisPlugin.W3i() );
			plugins.Add( new MunerisPlugin.Adcolony() );
			plugins.Add( new MunerisPlugin.Version() );
			// Failed plugins are collected and removed after the loop, because removing from
			// plugins while enumerating it would throw.
			List<Plugin> toRemove = new List<Plugin>();

			foreach( Plugin plugin in plugins )
			{
				string name = plugin.GetType().Name;
				Log( "Initializing plugin " + name );
				try
				{
					VariableProvider provider = GetPluginConfig( name );
					if( provider == null )
					{
						LogError( "No configuration present for plugin " + name + ", removing from plugin list." );
						toRemove.Add( plugin );
						continue;
					}
					plugin.Initialize( provider );
				}
				catch( Exception e )
				{
					LogError( e.ToString() );
					toRemove.Add( plugin );
				}
			}

			foreach( Plugin target in toRemove )
			{
				LogError( "Removing plugin " + target.GetType().Name + " because it errored during initialization...");
				plugins.Remove( target );
			}

			Log( "INITIALIZATION COMPLETE" );
		}

		/// <summary>
		/// Hands one shared request to every message plugin. Plugins that answer later mark
		/// themselves pending on it, and it calls the delegate when the last of them completes. If
		/// nothing is pending once the loop ends, the delegate is called here at once, possibly
		/// with an empty list.
		/// </summary>
		public static void GetMessages( MessageDelegate del, GetMessageOptions options )
		{
			MessageRequestImpl request = new MessageRequestImpl( del, options );
			foreach( Plugin p in singleton.plugins )
			{
				if( p is MessagePlugin )
				{
					MessagePlugin mp = (MessagePlugin)p;
					mp.RequestMessages( request );
				}
			}
			if( request.IsCompleted() )
			{
				request.CallDelegate();
			}
		}

		public static void GetMessages( MessageDelegate del )
		{
			GetMessageOptions options = new GetMessageOptions();
			GetMessages( del, options );
		}

		/// <summary>
		/// Gets the variable. The name is a full envar path name with / delimiters.
		/// </summary>
		/// <returns>
		/// The variable.
		/// </returns>
		/// <param name='key'>
		/// Name.
		/// </param>
		public static object GetVariable( string key )
		{
			
			// Reads the live envars through the provider built without data, so it reflects the
			// latest Update; a missing key gives null.
			return singleton.dataProvider.Get( key );
		}

		/// <summary>
		/// Gets the singleton.
		/// </summary>
		/// <returns>
		/// The singleton.
		/// </returns>
		public static Manager GetSingleton()
		{
			return singleton;
		}

		/// <summary>
		/// Logs to standard debug output
		/// </summary>
		/// <param name='data'>
		/// Data.
		/// </param>
		public static void Log( string data )
		{
			Debug.Log( "*** MUNERIS LOG: " + data );
		}

		public static void LogError( string data )
		{
			Debug.LogError( "*** MUNERIS ERROR: " + data );
		}

		/// <summary>
		/// The opening function that starts the SDK uses an InitializeInfo object
		/// that contains all necessary information to start up the back end.
		/// </summary>
		public static void Initialize( InitializeInfo data )
		{
			// A second call is ignored, so settings passed to it have no effect.
			if( singleton != null )
				return;
			new Manager( data );
		}

		/// <summary>
		/// Gets the version.
		/// </summary>
		/// <returns>
		/// The version.
		/// </returns>
		public static string GetVersion()
		{
			return versionString;
		}

		/// <summary>
		/// Builds a body of method, api, header and optional params, and starts a POST to the base
		/// URL plus namespace plus /commands/ with Basic auth of bundleId:appKey. E.g. bundle "b"
		/// and key "k" give "Basic Yjpr". The WWW starts at once, but its callback runs only from a
		/// later Synchronize.
		/// </summary>
		public static void Request( string method, Dictionary<string,object> parameters, RequestCallback cb )
		{
			Dictionary<string, object> jsonPostData = new Dictionary<string, object>();
			jsonPostData["method"] = method;
			jsonPostData["api"] = singleton.apiVersion;
			// Once a server reply has supplied a header, that header is sent back; until then a
			// fresh one is built.
			if( singleton.storedHeader != null )
				jsonPostData["header"] = singleton.storedHeader;
			else
				jsonPostData["header"] = JSONHeader.BuildHeader();
			// With null parameters the params key is left out entirely.
			if( parameters != null )
				jsonPostData["params"] = parameters;
			
			// Through a writer of its own, so the stored header (JsonData) is written as part of the object.
			JsonWriter writer = new JsonWriter();
			JsonMapper.ToJson(jsonPostData, writer);
			string json = writer.ToString();

			Log( "POST data is: " + json );
			byte[] data = System.Text.Encoding.ASCII.GetBytes(json);

			Hashtable headers = new Hashtable();
			headers["Authorization"] = "Basic " + Base64Encode(GetBundleId() + ":" + authenticationPassword);
			headers["Content-Type"] = "application/json";
			string url = munerisURL + singleton.commandNamespace + "/commands/";
			Log( "Making request to: " + url + ", method: " + method );
			WWW r = new WWW( url, data, headers );
			// Queued in newWWWRequests rather than the polled list, so calling Request from inside
			// a request callback does not change the list being enumerated.
			singleton.newWWWRequests.Add( new PendingWWWRequest( method, r, cb ) );
		}

		public static void Request( string method, RequestCallback cb )
		{
			Request( method, null, cb );
		}

		private static string Base64Encode( string input )
		{
			var inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
    		return System.Convert.ToBase64String(inputBytes);
		}

		private void ProcessPendingWWWRequests()
		{
			foreach( PendingWWWRequest request in newWWWRequests )
			{
				pendingWWWRequests.Add( request );
			}
			newWWWRequests.Clear();
			List<PendingWWWRequest> toRemove = new List<PendingWWWRequest>();
			foreach( PendingWWWRequest request in pendingWWWRequests )
			{
				if( request.request.isDone )
				{
					Log( "Request completed: " + request.request.url + ", method: " + request.method );
					Log( request.request.text );
					// A reply that fails to parse or has no "header" key throws; the exception is
					// caught and logged, and the callback hears RequestError.
					if( request.request.error == null && request.cb != null )
					{
						JsonData jsonData = null;
						try
						{
							jsonData = JsonMapper.ToObject(request.request.text.Trim());
							// Kept for all later requests, replacing the previous header.
							storedHeader = jsonData["header"];
							request.cb.RequestComplete( request.request, jsonData.HasKey("params") ? jsonData["params"] : null, storedHeader );
						}
						catch( Exception e )
						{
							LogError( e.ToString() );
							// A failure after the header was read, such as an exception thrown by
							// RequestComplete itself, is only logged, and RequestError is not
							// called.
							if( jsonData == null || !jsonData.HasKey("header") )
								request.cb.RequestError( request.request );
						}
					}
					else if( request.cb != null )
					{
						request.cb.RequestError( request.request );
					}
					toRemove.Add( request );
				}
			}
			foreach( PendingWWWRequest request in toRemove )
			{
				pendingWWWRequests.Remove( request );
			}
		}
		
		/// <summary>
		/// Performs a version check to see if the version is up to date.
		/// </summary>
		public static void CheckAppVersion( VersionDelegate callback )
		{
			foreach( Plugin p in singleton.plugins )
			{
				if( p is VersionPlugin )
				{
					VersionPlugin plugin = (VersionPlugin)p;
					plugin.CheckVersion( callback );
				}
			}
		}

		public static void LogEvent( string name )
		{
			LogEvent( name, new Dictionary<string, object>() );
		}

		/// <summary>
		/// Passes the event to every analytics plugin; the one-argument overloads pass an empty
		/// parameter map rather than null.
		/// </summary>
		public static void LogEvent( string name, Dictionary<string, object> parameters )
		{
			foreach( Plugin p in singleton.plugins )
			{
				if( p is AnalyticsPlugin )
				{
					AnalyticsPlugin plugin = (AnalyticsPlugin)p;
					plugin.LogEvent( name, parameters );
				}
			}
		}

		public static void LogStartEvent( string name )
		{
			LogStartEvent( name, new Dictionary<string,object>() );
		}

		public static void LogStartEvent( string name, Dictionary<string, object> parameters )
		{
			foreach( Plugin p in singleton.plugins )
			{
				if( p is AnalyticsPlugin )
				{
					AnalyticsPlugin plugin = (AnalyticsPlugin)p;
					plugin.LogStartEvent( name, parameters );
				}
			}
		}

		public static void LogEndEvent( string name )
		{
			LogEndEvent( name, new Dictionary<string,object>() );
		}

		public static void LogEndEvent( string name, Dictionary<string, object> parameters )
		{
			foreach( Plugin p in singleton.plugins )
			{
				if( p is AnalyticsPlugin )
				{
					AnalyticsPlugin plugin = (AnalyticsPlugin)p;
					plugin.LogEndEvent( name, parameters );
				}
			}
		}

		/// <summary>
		/// Maps a mediation key to a loaded plugin by upper-casing only its first letter and
		/// comparing with the exact type name. So "version" finds Version, but "VERSION" or
		/// "moreApps" match nothing and give null.
		/// </summary>
		private Plugin GetPlugin( string name )
		{
			string postfix = name.Substring(1);
			string prefix = name.Remove(1).ToUpper();
			string className = prefix + postfix;
			foreach( Plugin p in singleton.plugins )
			{
				if( p.GetType().Name == className )
				{
					return p;
				}
			}
			return null;
		}

		public static void GetEnvars()
		{
			foreach( Plugin p in singleton.plugins )
			{
				if( p is EnvarsPlugin )
				{
					EnvarsPlugin plugin = (EnvarsPlugin)p;
					plugin.GetEnvars();
				}
			}
		}

		public static void LoadTakeover( string zone )
		{
			LoadTakeover( zone, null, null );
		}

		public static void LoadTakeover( string zone, TakeoverDelegate callback )
		{
			LoadTakeover( zone, callback, null );
		}

		/// <summary>
		/// Loads a full screen banner ad and presents it to the user (only one can be loaded and displayed at a time).
		/// </summary>
		/// <remarks>
		/// Banner ads can appear inside of your application based on a number of different criteria, including
		/// user specific information as well as environment specific information.
		/// 
		/// You should always check to see if an ad is loaded first before calling Muneris' show ad method.
		/// </remarks>
		public static void LoadTakeover( string zone, TakeoverDelegate callback, List<string> mediationExclusions )
		{
			// A null mediation result, a key with no loaded plugin, and a plugin without the
			// takeover interface each throw to the caller.
			string plugin = PerformMediation( MediationType.MEDIATION_TAKEOVER,  zone, mediationExclusions );
			if( plugin == null )
			{
				throw new Exception( "Unable to perform Takeover mediation for zone: " + zone );
			}
			
			Log( "Loading Takeover from " + plugin );
			Plugin p = singleton.GetPlugin( plugin );
			if( p == null )
			{
				throw new Exception( "Unable to find Takeover plugin: " + plugin );
			}
			if( !( p is TakeoverPlugin ) )
			{
				throw new Exception( "Plugin does not implement Takeover interface: " + plugin );
			}
			TakeoverPlugin tp = (TakeoverPlugin)p;
			// The first call wraps the caller's callback together with the chosen plugin and the
			// zone.
			PendingTakeoverRequest ptr = callback as PendingTakeoverRequest;
			if( ptr == null )
			{
				callback = new PendingTakeoverRequest( tp, callback, zone );
			}
			else
			{	// if its not null it will have come from its own delegate callback chain
				//	reiterate it through
				ptr.NextAttempt( tp );
			}
			tp.LoadTakeover( zone, callback );
		}

		public static void LoadBannerAds( string zone, BannerAdOptions options, BannerAdsDelegate del )
		{
			LoadBannerAds( zone, options, del, null );
		}

		public static void LoadBannerAds( string zone, BannerAdOptions options )
		{
			LoadBannerAds( zone, options, null, null );
		}

		/// <summary>
		/// Chooses a banner plugin by weighted mediation for the zone, skipping excluded keys, and
		/// throws if none can be chosen or the key names no loaded banner plugin. On the first call
		/// the caller's delegate is wrapped in a PendingBannerAdRequest. A retry passes that
		/// wrapper back in as del, so it keeps its retry count and exclusions, and only its current
		/// plugin changes.
		/// </summary>
		public static void LoadBannerAds( string zone, BannerAdOptions options, BannerAdsDelegate del, List<string> mediationExclusions )
		{
			string plugin = PerformMediation( MediationType.MEDIATION_ADS, zone, mediationExclusions );
			if( plugin == null )
			{
				throw new Exception( "Unable to perform Ad mediation for zone: " + zone );
			}
			
			Log( "Loading Banner Ads from " + plugin );
			Plugin p = singleton.GetPlugin( plugin );
			if( p == null )
			{
				throw new Exception( "Unable to find BannerAd plugin: " + plugin );
			}
			if( !( p is BannerAdsPlugin ) )
			{
				throw new Exception( "Plugin does not implement BannerAds interface: " + plugin );
			}
			BannerAdsPlugin bap = (BannerAdsPlugin)p;
			PendingBannerAdRequest pbr = del as PendingBannerAdRequest;
			if( pbr == null )
			{
				del = new PendingBannerAdRequest( bap, options, del, zone );
			}
			else
			{
				pbr.NextAttempt( bap );
			}
			bap.LoadAds( options, del );
		}

		/// <summary>
		/// Closes currenlty displayed banner ads if there are any present. If there are not banners present nothing
		/// happens.
		/// 
		/// In bigger application, it is suggested that you perform this call during an app delegate that is used whenever your
		/// application exits or backgrounds itself.
		/// </summary>
		public static void CloseBannerAds()
		{
			foreach( Plugin p in singleton.plugins )
			{
				if( p is BannerAdsPlugin )
				{
					BannerAdsPlugin plugin = (BannerAdsPlugin)p;
					plugin.CloseAds();
				}
			}
		}

		/// <summary>
		/// Displays the offer wall.
		/// </summary>
		public static void ShowOfferWall( TakeoverDelegate del )
		{
			foreach( Plugin p in singleton.plugins )
			{
				if( p is OfferWallPlugin )
				{
					OfferWallPlugin plugin = (OfferWallPlugin)p;
					plugin.ShowOfferWall( del );
				}
			}
		}

		/// <summary>
		/// Gets the offer count.
		/// </summary>
		/// <returns>
		/// The offer count.
		/// </returns>
		public static int GetOfferCount()
		{
			int count = 0;
			foreach( Plugin p in singleton.plugins )
			{
				if( p is OfferWallPlugin )
				{
					OfferWallPlugin wall = (OfferWallPlugin)p;
					count += wall.GetOfferCount();
				}
			}
			return count;
		}

		/// <summary>
		/// Saves the variables to disk. This is automatically called when envars are updated in the
		/// system.
		/// </summary>
		/// <returns>
		/// True if the save succeeded.
		/// </returns>
		public static bool SaveVariables()
		{
			Log( "Saving envar copy to: " + envarsPath );
			string jsonData = JsonMapper.ToJson( singleton.envars );
			Log( "Built output string: " + jsonData );
			StreamWriter writer = new StreamWriter(envarsPath);
			writer.Write( jsonData );
			writer.Flush();
			writer.Close();
			return true;
		}

		/// <summary>
		/// Replaces envars key by key with the saved file's top-level entries. Returns false and
		/// leaves envars as they were when the file cannot be read or parsed, such as before any
		/// save.
		/// </summary>
		public static bool LoadVariables()
		{
			Log( "Loading envars copy from: " + envarsPath );
			try
			{
				StreamReader reader = new StreamReader(envarsPath);
				string data = reader.ReadToEnd();
				Debug.Log( "LOADING DATA: " + data );
				reader.Close();
				JsonData jsonData = JsonMapper.ToObject( data );
				singleton.envars.Clear();
				foreach( DictionaryEntry entry in (IDictionary)jsonData )
				{
					singleton.envars[ entry.Key.ToString() ] = (JsonData)entry.Value;
				}
			}
			catch( Exception e )
			{
				LogError( e.ToString() );
				return false;
			}
			return true;
		}

		private class MediationEntry
		{
			public string name;
			public float val;

			public MediationEntry( string n, float v )
			{
				name = n;
				val = v;
			}
		}

		/// <summary>
		/// Expects mediation, then takeovers or ads, then the zone, to hold an object mapping
		/// plugin key to integer weight. Returns null when any level is missing, or when the zone
		/// is not an object or is empty. Throws when exclusions or weights leave nothing to pick.
		/// </summary>
		public static string PerformMediation( MediationType type, string zone, List<string> exclusions )
		{
			VariableProvider mediationList = GetPluginConfig( "mediation" );
			if( mediationList == null )
			{
				LogError( "No mediation data available" );
				return null;
			}
			JsonData data = (JsonData)mediationList.Get( (type == MediationType.MEDIATION_TAKEOVER) ? "takeovers" : "ads" );
			if( data == null )
			{
				LogError( "No mediation type data available: " + type );
				return null;
			}
			JsonData currentZone = null;
			if( data.HasKey(zone) )
				currentZone = data[ zone ];
			else
			{
				LogError( "No mediation zone available: " + zone );
				return null;
			}
			if( !currentZone.IsObject )
			{
				LogError( "Mediation data is not a map" );
				return null;
			}
			if( currentZone.Count == 0 )
			{
				LogError( "No mediation entries available" );
				return null;
			}

			// Sum of the weights that are not excluded.
			float totalVals = 0;
			foreach( DictionaryEntry obj in (IDictionary)currentZone )
			{
				if( exclusions != null && exclusions.Contains( obj.Key.ToString() ) )
					continue;
				totalVals += (int)(JsonData)obj.Value;
			}

			// Each key is added once per unit of weight, and one slot is drawn uniformly. E.g.
			// {a:3, b:1}: the total is 4, a gets 0.75*4 = 3 slots and b gets 1, so Random.Range(0,
			// 4) picks a with probability 3/4.
			List<string> allEntries = new List<string>();

			foreach( DictionaryEntry obj in (IDictionary)currentZone )
			{
				if( exclusions != null && exclusions.Contains( obj.Key.ToString() ) )
					continue;
				float val = (int)(JsonData)obj.Value;
				float ratio = val / totalVals;
				int numOfPluginSpecificCount = (int)( ratio * totalVals );
				for( int i = 0; i < numOfPluginSpecificCount; i++ )
				{
					allEntries.Add( (string)obj.Key );
				}
			}

			if( allEntries.Count == 0 )
				throw new Exception("No services available to mediate from");

			int choosePluginToUse = UnityEngine.Random.Range (0, allEntries.Count);

			return allEntries[ choosePluginToUse ];
		}

		/// <summary>
		/// Time.fixedTime of the last processed tick; 0 means no tick yet.
		/// </summary>
		private static float lastSync = 0;
		/// <summary>
		/// Minimum seconds between ticks; changed by SetSynchronizationRate.
		/// </summary>
		private static float syncRate = 0.25f;

		public static void SetSynchronizationRate( float rate )
		{
			syncRate = rate;
		}

		/// <summary>
		/// Re-reads each plugin's config and drops plugins whose config is gone or whose
		/// Reconfigure throws; later calls do not bring dropped plugins back.
		/// </summary>
		public static void ReconfigurePlugins()
		{
			List<Plugin> toRemove = new List<Plugin>();
			foreach( Plugin plugin in singleton.plugins )
			{
				string name = plugin.GetType().Name;
				Log( "Reconfiguring plugin " + name );
				try
				{
					VariableProvider provider = GetPluginConfig( name );
					if( provider == null )
					{
						LogError( "No configuration present for plugin " + name + ", removing from plugin list." );
						toRemove.Add( plugin );
						continue;
					}
					plugin.Reconfigure( provider );
				}
				catch( Exception e )
				{
					toRemove.Add( plugin );
					LogError( e.ToString() );
				}
			}

			foreach( Plugin target in toRemove )
			{
				LogError( "Removing plugin " + target.GetType().Name + " because it errored during reconfiguration...");
				singleton.plugins.Remove( target );
			}
		}

		/// <summary>
		/// Native sync and the alert poll run on every call, while requests and plugin ticks run
		/// only once at least syncRate seconds of Time.fixedTime have passed. Request callbacks and
		/// alert answers therefore arrive only through calls to this method.
		/// </summary>
		public static void Synchronize()
		{
			NativeInterface.Synchronize();
			NativeInterface.CheckAlert();
			// The first call only records the time, so its delta is 0 and, with a positive rate,
			// it returns below.
			if( lastSync == 0 )
			{
				lastSync = Time.fixedTime;
			}
			// E.g. rate 0.25 with the last tick at 10.0: a call at 10.1 returns, while one at 10.3
			// processes requests and passes 0.3 to each synchronizing plugin.
			float delta = Time.fixedTime - lastSync;
			if( delta < syncRate )
				return;
			lastSync = Time.fixedTime;
			singleton.ProcessPendingWWWRequests();
			foreach( Plugin plugin in singleton.plugins )
			{
				if( plugin is SynchronizePlugin )
				{
					SynchronizePlugin syncPlugin = (SynchronizePlugin)plugin;
					syncPlugin.Synchronize( delta );
				}
			}
		}

	}

	/// <summary>
	/// Sits between a banner plugin and the caller's delegate. Success is passed straight through;
	/// failure re-runs mediation without the failed plugin, up to three times, before the caller
	/// gets FailedAds.
	/// </summary>
	public class PendingBannerAdRequest : BannerAdsDelegate
	{
		private BannerAdsDelegate userDelegate;
		private BannerAdsPlugin currentPlugin;
		private BannerAdOptions options;
		private string zone;
		/// <summary>
		/// Lowercased type names of plugins that already failed, given to mediation so they are
		/// skipped.
		/// </summary>
		private List<string> exclusions = new List<string>();
		private int retries = 3;

		public PendingBannerAdRequest( BannerAdsPlugin plugin, BannerAdOptions options, BannerAdsDelegate del, string zone )
		{
			this.options = options;
			this.currentPlugin = plugin;
			this.userDelegate = del;
			this.zone = zone;
		}

		public void NextAttempt( BannerAdsPlugin plugin )
		{
			currentPlugin = plugin;
		}

		/// <summary>
		/// Exceptions from the caller's delegate are logged here instead of reaching the plugin
		/// that reported.
		/// </summary>
		public void ReceivedAds()
		{
			try
			{
				if( userDelegate != null )
					userDelegate.ReceivedAds();
			}
			catch( Exception e )
			{
				Manager.LogError( e.ToString() );
			}
		}

		public void FailedAds()
		{
			if( retries > 0 )
			{
				Manager.LogError( "Loading of Banner Ads from plugin " + currentPlugin.GetType().Name + " failed. Retrying mediation..." );
				retries--;
				// Lowercased so it matches mediation keys, e.g. type Version excludes key
				// "version".
				exclusions.Add( currentPlugin.GetType().Name.ToLower() );
				try
				{
					// Passes this wrapper as the delegate, so LoadBannerAds only updates its
					// plugin instead of wrapping again. If the retry throws, for example because
					// exclusions left no candidate, the caller gets FailedAds at once.
					Manager.LoadBannerAds( zone, options, this, exclusions );
				}
				catch( Exception e )
				{
					Manager.LogError( e.ToString() );
					try
					{
						if( userDelegate != null )
							userDelegate.FailedAds();
					}
					catch( Exception e2 )
					{
						Manager.LogError( e2.ToString() );
					}
				}
			}
			else
			{
				try
				{
					if( userDelegate != null )
						userDelegate.FailedAds();
				}
				catch( Exception e )
				{
					Manager.LogError( e.ToString() );
				}
			}
		}
	}

}
