// Stand-in for the Tapjoy plug-in's TapjoyAndroid (Tapjoy offer wall on Android): nothing to show; the point balance holds only what a test gave with GivePoints, reported through TapjoyAndroidManager.
using UnityEngine;

public static class TapjoyAndroid
{
	private static int _points;

	public static void init( string appId, string secretKey, bool debug )
	{
	}

	/// <summary>
	/// For tests: a completed offer earns this many points, reported at the next balance check.
	/// </summary>
	public static void GivePoints( int amount )
	{
		_points += amount;
	}

	public static void getTapPoints()
	{
		TapjoyAndroidManager.UpdatePoints( _points );
	}

	public static void spendTapPoints( int amount )
	{
		_points -= amount;
	}

	public static void showOffers()
	{
		Debug.Log( "Tapjoy: no offer wall to show" );
	}

	public static void showFeaturedApp()
	{
		Debug.Log( "Tapjoy: no featured app to show" );
	}

	public static void getDisplayAd()
	{
	}

	public static void actionComplete( string actionID )
	{
	}
}
