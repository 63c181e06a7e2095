/*
 * Reports a new installation once when the component starts. It gathers the device language, OS
 * and identifiers and builds nested Hashtables for device, app and user. These are encoded as JSON
 * and posted as UTF-8 bytes to a fixed endpoint. Android-only fields are added only when the
 * reported system name is "Android OS".
 */
using UnityEngine;
using System.Collections;

public class CallHome : MonoBehaviour {

	public string Bundle_ID;

	private string _callHomeURL = "https://installs.vendor.example/api/studio/newInstallations/";
	/// <summary>
	/// Unity runs an IEnumerator Start as a coroutine, so the final yield waits for the upload
	/// without blocking the frame.
	/// </summary>
	IEnumerator Start(){

		//1.Gather data
		string language = Application.systemLanguage.ToString ();
		string os = SystemInfo.operatingSystem;

		string system = iPhoneSettings.systemName;
		string uniqueID = iPhoneSettings.uniqueIdentifier;
		string device_model = iPhoneSettings.model;
		//2.Construct HTTP POST call.
		var json = new Hashtable();
		var device_param = new Hashtable ();
		device_param.Add("lang", language);
		device_param.Add("osVer", os);
		device_param.Add ("osName", system);

		if (system == "Android OS") {

			device_param.Add ("model", device_model);
		} 

		json.Add("device", device_param);

		if (system == "Android OS") {
			json.Add("appId", "and:packageName:" + Bundle_ID);
		}
			
		// This is added to the payload even when empty, so other systems send an empty user
		// object.
		var user_param = new Hashtable ();		
	
		if(system == "Android OS"){
			
			string androidId = string.Empty;
			string phoneId = string.Empty;

			// The JNI lookups run only in an actual Android player; elsewhere both IDs stay empty
			// strings.
			if (Application.platform == RuntimePlatform.Android) {
				System.IntPtr clsPtr = AndroidJNI.FindClass ("com/muneris/NativeMethods");
				System.IntPtr methodPtr = AndroidJNI.GetStaticMethodID (clsPtr, "GetNativeDeviceID", "()Ljava/lang/String;");
				androidId = AndroidJNI.CallStaticStringMethod (clsPtr, methodPtr, new jvalue[0]);
			}

			if (Application.platform == RuntimePlatform.Android) {
				System.IntPtr clsPtr = AndroidJNI.FindClass ("com/muneris/NativeMethods");
				System.IntPtr methodPtr = AndroidJNI.GetStaticMethodID (clsPtr, "GetNativePhoneID", "()Ljava/lang/String;");
				phoneId = AndroidJNI.CallStaticStringMethod (clsPtr, methodPtr, new jvalue[0]);
			}
			user_param.Add ("and:deviceId", uniqueID);
			user_param.Add ("and:androidId", androidId);
			user_param.Add ("and:phoneId", phoneId);
		}
		json.Add("user", user_param);

		string encodedJSON = MiniJSON.JsonEncode(json);
		
		var utf8 = new System.Text.UTF8Encoding();
		byte[] encodedBytes = utf8.GetBytes(encodedJSON);

		var postHeader = new Hashtable();
		postHeader.Add("Content-Type", "application/json");
		
		// Passing a body makes WWW send a POST.
		WWW upload = new WWW(_callHomeURL, encodedBytes, postHeader);
		yield return upload;
	}
}
