// Stand-in for the W3i plug-in's W3iAndroidManager (W3i redeem events), raised by the W3iController stand-in.
using System;
using System.Collections.Generic;

public static class W3iAndroidManager
{
	public static event Action<List<W3iBalance>> onRedeemEvent;
	public static event Action<bool> userPerformedActionEvent;

	public static void Redeemed( List<W3iBalance> balances )
	{
		if( onRedeemEvent != null )
			onRedeemEvent( balances );
	}
}
