// Stand-in for prime31's TapjoyAndroidManager (Tapjoy point events): no offers are done here, so no points arrive unless a test calls GivePoints.
using System;

public static class TapjoyAndroidManager
{
	public static event Action<int> getUpdatePointsEvent;
	public static event Action<string> getUpdatePointsFailedEvent;

	/// <summary>
	/// For tests: Tapjoy reports the player's point balance.
	/// </summary>
	public static void GivePoints( int points )
	{
		if( getUpdatePointsEvent != null )
			getUpdatePointsEvent( points );
	}
}
