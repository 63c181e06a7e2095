/*
 * Drives a Java-side interface through JNI for banner ads, full-screen takeovers and point
 * balances. Each start call (LoadAds, LoadTakeover, RequestMessages) fires a static Java method
 * and stores a delegate or request. Synchronize is called every frame; it polls the matching
 * status for each stored one and clears it when the status reports a final result. Status 1 means
 * success and 2 means failure, and takeovers also report 3 when finished. Initialize and
 * Reconfigure read the app id and secret from config and call Connect.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Muneris;
using LitJson;
using System.Collections.ObjectModel;

namespace MunerisPlugin
{
	public class Tapjoy : MessagePlugin, Plugin, SynchronizePlugin, TakeoverPlugin, BannerAdsPlugin
	{
		private static string TapjoyClassPath = "com/tordavex/muneris/unity/TapjoyInterface";
		private string secret;
		private string appID;
		private string transitionEnum;

		/// <summary>
		/// True from a takeover request until its success status is handled, so LoadApp reports a
		/// load only once.
		/// </summary>
		private bool loadingApp = false;
		/// <summary>
		/// Numbers the point messages per instance: the first gets TAPJOY_POINTS_0, the next
		/// TAPJOY_POINTS_1.
		/// </summary>
		private int messageIdCount = 0;
		private float loadTimeout = 10.0f;
		private float pointLoadTimer = 0.0f;
		private float appLoadTimer = 0.0f;
		private MessageRequest pointsRequest;
		private TakeoverDelegate takeoverDelegate;
		private BannerAdsDelegate adsDelegate;
		private VariableProvider config;

		public void Initialize(VariableProvider data)
		{
			config = data;
			// The result of Get is converted with ToString, so a null from Get makes this line
			// throw before Connect runs.
			secret = data.Get("appSecret").ToString();
			appID = data.Get("appId").ToString();
			Connect();
		}

		public void Connect() 
		{
			IntPtr cls = UnityEngine.AndroidJNI.FindClass(TapjoyClassPath);
			IntPtr method = UnityEngine.AndroidJNI.GetStaticMethodID(cls, "initialize", "(Ljava/lang/String;Ljava/lang/String;)V");
			UnityEngine.AndroidJavaObject id = new UnityEngine.AndroidJavaObject("java.lang.String", appID);
			UnityEngine.AndroidJavaObject key = new UnityEngine.AndroidJavaObject("java.lang.String", secret);
			UnityEngine.jvalue[] val = new UnityEngine.jvalue[2];
			val[0].l = id.GetRawObject();
			val[1].l = key.GetRawObject();
			UnityEngine.AndroidJNI.CallStaticVoidMethod(cls, method, val);
		}

		public void Reconfigure(VariableProvider config)
		{
			this.config = config;
			secret = config.Get("appSecret").ToString();
			appID = config.Get("appId").ToString();
			Connect();
		}

		public void LoadAds(BannerAdOptions options, BannerAdsDelegate del)
		{
			Manager.Log("Displaying TapJoy banner ads.");
			IntPtr cls = UnityEngine.AndroidJNI.FindClass(TapjoyClassPath);
			IntPtr method = UnityEngine.AndroidJNI.GetStaticMethodID (cls, "loadAds", "(I)V");
			UnityEngine.jvalue[] val = new UnityEngine.jvalue[1];
			// The orientation enum is passed as its integer value to the Java loadAds(int).
			val[0].i = (int)options.orientation;
			UnityEngine.AndroidJNI.CallStaticVoidMethod(cls, method, val);
			this.adsDelegate = del;
		}

		public void LoadAds(float delta)
		{
			IntPtr cls = UnityEngine.AndroidJNI.FindClass (TapjoyClassPath);
			IntPtr method = UnityEngine.AndroidJNI.GetStaticMethodID (cls, "getAdStatus", "()I");
			int status = UnityEngine.AndroidJNI.CallStaticIntMethod (cls, method, new UnityEngine.jvalue[] {});
			// Any status other than 1 or 2 leaves the delegate set, so Synchronize keeps polling.
			if (status == 2) // failure
			{
				this.adsDelegate.FailedAds();
				this.adsDelegate = null;
			}
			else if (status == 1) // success
			{
				this.adsDelegate.ReceivedAds();
				this.adsDelegate = null;
			}
		}

		public void CloseAds()
		{
			IntPtr cls = UnityEngine.AndroidJNI.FindClass (TapjoyClassPath);
			IntPtr method = UnityEngine.AndroidJNI.GetStaticMethodID (cls, "closeAds", "()V");
			UnityEngine.AndroidJNI.CallStaticVoidMethod (cls, method, new UnityEngine.jvalue[] {});
			// Clearing the delegate stops Synchronize from polling ad status after the ads are
			// closed.
			this.adsDelegate = null;
		}

		public void LoadTakeover(string zone, TakeoverDelegate callback)
		{
			takeoverDelegate = callback;
			string zoneName = zone;

			// If config maps the zone under takeovers.zones, the mapped name is sent to Java;
			// otherwise the caller's zone is sent unchanged. For example, zone "menu" mapped to
			// "xyz" sends "xyz".
			JsonData takeovers = (JsonData)config.Get("takeovers");
			if (takeovers != null) {
				JsonData zones = takeovers["zones"];
				if (zones != null && zones.HasKey(zone)) {
					zoneName = zones[zone].ToString();
				}
			}

			IntPtr cls = UnityEngine.AndroidJNI.FindClass (TapjoyClassPath);
			IntPtr method = UnityEngine.AndroidJNI.GetStaticMethodID (cls, "loadTakeover", "(Ljava/lang/String;)V");
			UnityEngine.AndroidJavaObject id = new UnityEngine.AndroidJavaObject("java.lang.String", zoneName);
			UnityEngine.jvalue[] val = new UnityEngine.jvalue[2];
			val[0].l = id.GetRawObject();
			UnityEngine.AndroidJNI.CallStaticVoidMethod(cls, method, val);
			loadingApp = true;
		}

		public void MarkUnread(ReadOnlyCollection<Message> messages) {

		}

		public void RequestMessages(MessageRequest request)
		{
			IntPtr cls = UnityEngine.AndroidJNI.FindClass (TapjoyClassPath);
			IntPtr method = UnityEngine.AndroidJNI.GetStaticMethodID (cls, "getPoints", "()V");
			UnityEngine.AndroidJNI.CallStaticVoidMethod(cls, method, new UnityEngine.jvalue[] {});
			// The pending request is kept until LoadPoints sees a final status; the JNI call only
			// starts the fetch.
			pointsRequest = request;
			pointLoadTimer = 0;
			request.Pending(this);
		}

		private void ShowOfferWall()
		{
			if (takeoverDelegate != null)
			{
				Manager.Log("Showing TapJoy offer wall");
				Dictionary<string, object> takeoverResult = new Dictionary<string, object>();
				takeoverResult["TapJoy"] = this;
				// The delegate decides whether the wall is shown, and it is dropped either way.
				if (takeoverDelegate.TakeoverLoadCompleted(takeoverResult))
				{
					TapjoyConnectPlugin.ShowOffers();
				}
				takeoverDelegate = null;
			}
			else
			{
				TapjoyConnectPlugin.ShowOffers();
			}
		}

		private void LoadFeaturedApp()
		{
			// Ignores a second request while one is still loading.
			if (loadingApp)
				return;
			Manager.Log("Requesting TapJoy featured app ad");
			TapjoyConnectPlugin.GetFeaturedApp();
			appLoadTimer = 0;
			loadingApp = true;
		}

		private void LoadPoints(float delta) 
		{
			int status = TapjoyConnectPlugin.GetTapPointsStatus();
			if (status == 1) // success
			{
				IntPtr cls = UnityEngine.AndroidJNI.FindClass (TapjoyClassPath);
				IntPtr method = UnityEngine.AndroidJNI.GetStaticMethodID (cls, "queryPoints", "()I");
				int points = UnityEngine.AndroidJNI.CallStaticIntMethod (cls, method, new UnityEngine.jvalue[] {});
				Manager.Log("TapJoy points request completed: " + points);
				// A zero balance completes the request with no messages. Otherwise one credit
				// message carries the whole balance as both its reward and its credits.
				if (points == 0) {
					pointsRequest.Completed(this);
				}
				else {
					JsonData data = new JsonData();
					data["reason"] = new JsonData("tapjoy point");
					data["credits"] = new JsonData(points);
					MunerisMessage msg = new MunerisMessage("TAPJOY_POINTS_" + (messageIdCount ++), MessageTypes.MUNERIS_MESSAGE_CREDIT, data, "tapjoy", points);
					pointsRequest.Append(msg);
					pointsRequest.Completed(this);
				}
				pointsRequest = null;
			} 
			else if (status == 2) // failure
			{
				Manager.LogError("Unable to receieve TapJoy points");
				pointsRequest.Completed(this);
				pointsRequest = null;
			}
		}

		private void ShowTakeover()
		{
			IntPtr cls = UnityEngine.AndroidJNI.FindClass (TapjoyClassPath);
			IntPtr method = UnityEngine.AndroidJNI.GetStaticMethodID (cls, "showTakeover", "()V");
			UnityEngine.AndroidJNI.CallStaticVoidMethod(cls, method, new UnityEngine.jvalue[] {});
		}
		
		private void LoadApp(float delta)
		{
			IntPtr cls = UnityEngine.AndroidJNI.FindClass(TapjoyClassPath);
			IntPtr method = UnityEngine.AndroidJNI.GetStaticMethodID(cls, "getTakeoverStatus", "()I");
			int status = UnityEngine.AndroidJNI.CallStaticIntMethod(cls, method, new UnityEngine.jvalue[] {});
			
			// Success is acted on only while loadingApp is set, so repeated status 1 polls after
			// the first do nothing.
			if (loadingApp && status == 1) { // success
				Manager.Log("TapJoy takeover completed loading");
				loadingApp = false;
				
				Dictionary<string, object> takeoverResult = new Dictionary<string, object>();
				takeoverResult["TapJoy"] = this;
				// If the delegate accepts, the takeover is shown and the delegate is kept so the
				// later status 3 can report TakeoverFinished. If it declines, the delegate is
				// dropped.
				if (takeoverDelegate.TakeoverLoadCompleted(takeoverResult))
				{
					ShowTakeover();
				}
				else
				{
					takeoverDelegate = null;
				}
			}
			else if (status == 2) { // failure
				takeoverDelegate.TakeoverLoadFailed();
				takeoverDelegate = null;
			}
			else if (status == 3) { // completed
				Dictionary<string, object> takeoverResult = new Dictionary<string, object>();
				takeoverResult["TapJoy"] = this;
				takeoverDelegate.TakeoverFinished(takeoverResult);
				takeoverDelegate = null;
			}
		}
		
		/// <summary>
		/// Each pending operation is polled only while its delegate or request is set, and each one
		/// is cleared by its own handler on a final status.
		/// </summary>
		public void Synchronize(float delta)
		{
			if (takeoverDelegate != null)
				LoadApp(delta);
			if (pointsRequest != null)
				LoadPoints(delta);
			if (adsDelegate != null)
				LoadAds(delta);
		}	
	}
}
