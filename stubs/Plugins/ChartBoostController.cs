// Stand-in for the Chartboost plug-in's ChartBoostController (interstitial ads): nothing to show.
using UnityEngine;

public static class ChartBoostController
{
	public static void init( string appId, string appSignature )
	{
	}

	public static void showInterstitial( string location )
	{
		Debug.Log( "Chartboost: no interstitial to show" );
	}
}
