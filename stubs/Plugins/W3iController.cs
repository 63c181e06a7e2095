// Stand-in for the W3i plug-in's W3iController (W3i offer wall): nothing to show; redeeming hands over only balances a test gave with GivePoints.
using System.Collections.Generic;
using UnityEngine;

public static class W3iController
{
	private static List<W3iBalance> _unredeemed = new List<W3iBalance>();

	public static void init( int appId, string publisherId, string appName, string packageName, bool debug )
	{
	}

	/// <summary>
	/// For tests: a completed offer earns this many points, handed over at the next redeem.
	/// </summary>
	public static void GivePoints( int amount )
	{
		W3iBalance balance = new W3iBalance();
		balance.amount = amount.ToString();
		_unredeemed.Add( balance );
	}

	public static void redeemCurrency()
	{
		List<W3iBalance> balances = _unredeemed;
		_unredeemed = new List<W3iBalance>();
		W3iAndroidManager.Redeemed( balances );
	}

	public static void showOfferWall()
	{
		Debug.Log( "W3i: no offer wall to show" );
	}

	public static void showFeaturedApp()
	{
		Debug.Log( "W3i: no featured app to show" );
	}
}
