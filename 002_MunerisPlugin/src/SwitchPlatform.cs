/*
 * Describes one build target's identifiers and store, ad and analytics keys; being serializable
 * lets Unity edit an array of them on CurrentPlatformSetting, which keys them by bundleID and
 * copies the chosen entry's fields into its statics.
 */
using UnityEngine;

[System.Serializable]
public class SwitchPlatform {
	public string bundleID;
	public string munerisAppKey;
	public string version;
	public string itunesID;
	public Platform platform;
	public AppPricing appPricing;
	public Language language;
	public string productKey;
	public string[] productsIds;
	public string tapjoyID;
	public string tapjoySKey;
	public string tapjoyActionID;
	public string[] tapjoyPlayPerAction;
	public string flurryID;
	public string admobID;
	public int w3iAppID;
	public string w3iPublisherID;
	public string chartboostID;
	public string chartboostSig;
    public string facebookID;
	public ScreenOrientation screenOrientation;

	
    public Texture2D loadingScreenTexture;

}
