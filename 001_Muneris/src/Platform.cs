/// <summary>
/// Platform and store build variants, listed as named values.
/// </summary>
public enum Platform{
	AppleAppStore,
	IPad_1_Sandbox,
	IPad_2_Production_PawsParlour,
	MacUnityEditor,
	Android,
	GoogleAndroid,
	GooglePlayAndroid,
	AmazonAndroid,
	UnknownAndroid,
	DebugOnAndroid,
	Kindle,
	w3i,
}
