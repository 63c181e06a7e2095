using UnityEngine;

public class TapjoyController : MonoBehaviour {
	
	public static void actionComplete ( string actionID ) { 
#if UNITY_ANDROID
		if ( Application.platform == RuntimePlatform.Android )
			TapjoyAndroid.actionComplete( actionID );
#endif
	}
	
	public static void destroyBanner () { 
#if UNITY_ANDROID
		if ( Application.platform == RuntimePlatform.Android ) {
		}
#endif
	}
	
	public static void createBanner ( float xPos, float yPos ) { 
#if UNITY_ANDROID
		if ( Application.platform == RuntimePlatform.Android )
			TapjoyAndroid.getDisplayAd();
#endif
	}
	
	public static void init ( string tapjoyID, string secretKey ) { 
#if UNITY_ANDROID
		if ( Application.platform == RuntimePlatform.Android )
			TapjoyAndroid.init( tapjoyID, secretKey, false );
#endif
	}
	
	public static void rotateToOrientation ( DeviceOrientation o ) { 
#if UNITY_ANDROID
		if ( Application.platform == RuntimePlatform.Android ) {
			Debug.LogWarning( "Andriod version doesnt implement rotateToOrientation" );
		}
#endif
	}
	
	public static void getTapPoints () { 
#if UNITY_ANDROID
		if ( Application.platform == RuntimePlatform.Android )
			TapjoyAndroid.getTapPoints();
#endif
	}
	
	public static void spendTapPoints ( int amount ) { 
#if UNITY_ANDROID
		if ( Application.platform == RuntimePlatform.Android )
			TapjoyAndroid.spendTapPoints( amount );
#endif
	}

	public static void showOffers () { 
#if UNITY_ANDROID
		if ( Application.platform == RuntimePlatform.Android )
			TapjoyAndroid.showOffers();
#endif
	}
	
	public static bool isFeaturedAppReady () { 
#if UNITY_ANDROID
		if ( Application.platform == RuntimePlatform.Android ) {
			Debug.LogWarning( "Andriod version doesnt implement isFeaturedAppReady" );
			return true;
		}
#endif
		
		return true;
	}
	
	public static void showFeaturedApp () {
#if UNITY_ANDROID
		if ( Application.platform == RuntimePlatform.Android )
			TapjoyAndroid.showFeaturedApp();
#endif
	}

}
