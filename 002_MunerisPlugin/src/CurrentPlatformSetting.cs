/*
 * Selects one platform's settings from an inspector-filled array of SwitchPlatform entries and
 * copies them into static fields that the rest of the game reads, such as StoreKitController
 * checking currentPlatform and productKey. Awake indexes the entries by bundle ID, picks the one
 * matching currentBundleID, sets currentPlatform, then calls populatePlatformData to copy the
 * remaining values. Until Awake has run on an instance in the scene, every static holds its
 * default value.
 */
using UnityEngine;
using System.Collections.Generic;

public class CurrentPlatformSetting : MonoBehaviour {
	
	public string currentBundleID;
	public SwitchPlatform[] switchPlatform;
	
	public Dictionary<string,SwitchPlatform> platformSetting = new Dictionary<string,SwitchPlatform>();
	
	public static Language currentLanguage;
	public static AppPricing currentAppPricing;

	
	public static string bundleID;
	public static string munerisAppKey;
	public static string version;
	public static string ituneID;
	public static string[] productIds;
	public static string admobID;
	public static string tapjoyID;
	public static string tapjoySKey;
	public static string tapjoyActionID;
	public static string flurryID;
	
	public static string w3iPublisherID;
	public static int w3iAppID;
	
	public static string chartboostID;
	public static string chartboostSig;
	public static string productKey;
    public static string facebookID;
	public static ScreenOrientation screenOrientation;
	public static string[] tapjoyPlayPerActionIDs;

    public static Texture2D loadingScreenTexture;
	
	public static Platform currentPlatform;
	
	public void Awake(){
		DontDestroyOnLoad(this);
		//put all the different platforms setting in the dictionary
		for(int i=0,max = switchPlatform.Length; i<max; i++){
			// Add throws if two entries share a bundleID, and the lookup below throws if
			// currentBundleID matches none, so in either case Awake stops before any static is
			// filled.
			platformSetting.Add(switchPlatform[i].bundleID,switchPlatform[i]);
		}
		//assign current platform
		currentPlatform = platformSetting[currentBundleID].platform;
		populatePlatformData();
	}
	
	
	/// <summary>
	/// Can be called again after changing currentBundleID to reload the statics from another entry,
	/// though currentPlatform is set only in Awake and is not updated here.
	/// </summary>
	public void populatePlatformData(){
		
		currentLanguage = platformSetting[currentBundleID].language;
		currentAppPricing = platformSetting[currentBundleID].appPricing;
		admobID = platformSetting[currentBundleID].admobID;
		tapjoyID = platformSetting[currentBundleID].tapjoyID;
		tapjoySKey = platformSetting[currentBundleID].tapjoySKey;
		tapjoyActionID = platformSetting[currentBundleID].tapjoyActionID;
		flurryID = platformSetting[currentBundleID].flurryID;
		bundleID = platformSetting[currentBundleID].bundleID;	
		munerisAppKey = platformSetting[currentBundleID].munerisAppKey;	
		version = platformSetting[currentBundleID].version;
		ituneID = platformSetting[currentBundleID].itunesID;
		productKey = platformSetting[currentBundleID].productKey;
		
		w3iPublisherID = platformSetting[currentBundleID].w3iPublisherID;
		w3iAppID = platformSetting[currentBundleID].w3iAppID;
		
		chartboostID = platformSetting[currentBundleID].chartboostID;
		chartboostSig = platformSetting[currentBundleID].chartboostSig;
        facebookID = platformSetting[currentBundleID].facebookID;
		screenOrientation = platformSetting[currentBundleID].screenOrientation;
		 
		loadingScreenTexture = platformSetting[currentBundleID].loadingScreenTexture;
		
		// Both string arrays are copied into newly allocated arrays, so changing elements of the
		// statics does not alter the serialized entry; a null array on the entry would throw here.
		int productCount = platformSetting[currentBundleID].productsIds.Length;
		productIds = new string[productCount];
		for(int i = 0; i < productCount; i++){
			productIds[i] = platformSetting[currentBundleID].productsIds[i];
		}	
		
		int playPerActionCount = platformSetting[currentBundleID].tapjoyPlayPerAction.Length;
		tapjoyPlayPerActionIDs = new string[playPerActionCount];
		for(int i =0; i < playPerActionCount; i++){
			tapjoyPlayPerActionIDs[i] = platformSetting[currentBundleID].tapjoyPlayPerAction[i];
		}	
	}

	/// <summary>
	/// Returns the value last copied by populatePlatformData, or null before it has run.
	/// </summary>
	public static string getCurrentAdmobId()
	{
		return admobID;
	}

	public static Platform getCurrentPlatform(){
		return currentPlatform;
	}
}
