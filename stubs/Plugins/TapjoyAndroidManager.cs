// Stand-in for prime31's TapjoyAndroidManager (Tapjoy point events), raised by the TapjoyAndroid stand-in.
using System;

public static class TapjoyAndroidManager
{
	public static event Action<int> getUpdatePointsEvent;
	public static event Action<string> getUpdatePointsFailedEvent;

	public static void UpdatePoints( int points )
	{
		if( getUpdatePointsEvent != null )
			getUpdatePointsEvent( points );
	}
}
