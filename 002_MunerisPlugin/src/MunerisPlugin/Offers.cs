/*
 * Shows an offer wall built from plugin config and hands the chosen offer zone to
 * Manager.LoadTakeover. ShowOfferWall reads offeringItems and messages from config, passes them to
 * a static Java class through JNI on Android and keeps the TakeoverDelegate. Synchronize then asks
 * the Java side for a zone each frame; once one comes back, it starts the takeover and drops the
 * delegate. GetOfferCount checks each offer's zone against the takeover counts in the mediation
 * plugin's config.
 */
using System;
using Muneris;
using LitJson;
using System.Text;

namespace MunerisPlugin
{
	public class Offers : OfferWallPlugin, Plugin, SynchronizePlugin
	{
		private static string OffersClassPath = "com/tordavex/muneris/unity/OffersInterface";

		private VariableProvider config;
		private TakeoverDelegate takeoverDelegate;

		/// <summary>
		/// Runs only on Android. The Java method takes four strings, so the offer list is packed
		/// into one string of title,zone,image triples joined by semicolons; for example, two
		/// offers give "A,z1,a.png;B,z2,". The three arrays must hold at least ncount items.
		/// </summary>
		private void ShowOfferWall(string title, string desc, string error, string[] titles, string[] zones, string[] images, int ncount) 
		{
			if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
			{
				IntPtr cls = UnityEngine.AndroidJNI.FindClass(OffersClassPath);
				IntPtr method = UnityEngine.AndroidJNI.GetStaticMethodID(cls, "showOfferWall", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V");
				StringBuilder offerItems = new StringBuilder();
				for (int i = 0; i < ncount; i++)
				{
					if (i != 0)
						offerItems.Append(";");
					offerItems.Append(titles[i]);
					offerItems.Append(",");
					offerItems.Append(zones[i]);
					offerItems.Append(",");
					offerItems.Append(images[i]);
				}
				UnityEngine.jvalue[] val = new UnityEngine.jvalue[4];
				val[0].l = new UnityEngine.AndroidJavaObject("java.lang.String", title).GetRawObject();
				val[1].l = new UnityEngine.AndroidJavaObject("java.lang.String", desc).GetRawObject();
				val[2].l = new UnityEngine.AndroidJavaObject("java.lang.String", error).GetRawObject();
				val[3].l = new UnityEngine.AndroidJavaObject("java.lang.String", offerItems.ToString()).GetRawObject();
				UnityEngine.AndroidJNI.CallStaticVoidMethod(cls, method, val);
			}
		}

		private void GetOfferTakeoverZone(StringBuilder output, int ncount)
		{
			// Off Android the builder stays empty, which Synchronize reads as no zone chosen yet.
			if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
			{
				IntPtr cls = UnityEngine.AndroidJNI.FindClass (OffersClassPath);
				IntPtr method = UnityEngine.AndroidJNI.GetStaticMethodID (cls, "getZone", "()Ljava/lang/String;");
				output.Append(UnityEngine.AndroidJNI.CallStaticStringMethod (cls, method, new UnityEngine.jvalue[] {}));
			}
		}
		
		public void Initialize(VariableProvider data)
		{
			config = data;
		}
		
		public void Reconfigure(VariableProvider data)
		{
			config = data;
		}

		public int GetOfferCount()
		{
			JsonData offerItems = (JsonData)config.Get("offeringItems");
			if (offerItems == null) {
				Manager.LogError("No OfferWall entries available.");
				return 0;
			}
			
			
			JsonData takeovers = (JsonData)Manager.GetPluginConfig("mediation").Get("takeovers");
			
			// check what offers are actually available
			// the counter increments by one if offer is available, i.e. GetOfferCount() will return a sum of available offers
			int counter = 0;
			// Each positive entry in an offer's zone list adds one, so a zone listing [2, 0, 1]
			// adds two. A zone the lookup cannot resolve throws inside the try and is logged, and
			// that offer adds nothing.
			for (int i = 0; i < offerItems.Count; i++)
			{   
				JsonData offer = offerItems[i];
				string zone = offer["zone"].ToString();
				try
				{
					JsonData zoneTakeovers = takeovers[zone];
					for (int j = 0; j < zoneTakeovers.Count; j++) 
					{
						JsonData ct = zoneTakeovers[j];
						if (ct.GetInt() > 0) 
						{
							counter++;
						}
					}
				}
				catch(Exception ex)
				{
					Manager.LogError(ex.ToString());
				}
			}
			
			Manager.Log("Total available offers: " + counter);
			return counter;
		}
		
		public void ShowOfferWall(TakeoverDelegate del)
		{
			JsonData offerItems = (JsonData)config.Get("offeringItems");
			if (offerItems == null) {
				Manager.LogError("No OfferWall entries to display.");
				return;
			}
			
			string[] titles = new string[offerItems.Count];
			string[] zones = new string[offerItems.Count];
			string[] images = new string[offerItems.Count];
			for (int i = 0; i < offerItems.Count; i++)
			{
				JsonData offer = offerItems[i];
				titles[i] = offer["title"].ToString();
				zones[i] = offer["zone"].ToString();
				// Offers without an image pass an empty string, so the three arrays stay aligned
				// by index.
				images[i] = offer.HasKey("image") ? offer["image"].ToString() : string.Empty;
			}
			
			JsonData messages = (JsonData)config.Get("messages");
			if (messages == null)
			{
				Manager.LogError("No messages defined for OfferWall");
				// Returning here skips showing the wall and leaves any earlier delegate in place.
				return;
			}
			
			string title = messages.HasKey("title") ? messages["title"].ToString() : string.Empty;
			string desc = messages.HasKey("description") ? messages["description"].ToString() : string.Empty;
			string error = messages.HasKey("error") ? messages["error"].ToString() : string.Empty;
			ShowOfferWall(title, desc, error, titles, zones, images, offerItems.Count);
			// The delegate is stored only after the wall is shown, and Synchronize polls for a
			// zone only while it is set.
			takeoverDelegate = del;
		}

		public void Synchronize(float delta)
		{
			if (takeoverDelegate != null)
			{
				StringBuilder stringOutput = new StringBuilder (128);
				GetOfferTakeoverZone (stringOutput, stringOutput.Capacity);
				string result = stringOutput.ToString ();
				// An empty result means no zone has been picked yet, so polling continues next
				// frame. The delegate is cleared after one LoadTakeover, so the takeover starts
				// only once.
				if (result != string.Empty)
				{
					Manager.LoadTakeover (result, takeoverDelegate, null);
					takeoverDelegate = null;
				}
			}
		}
	}
}
