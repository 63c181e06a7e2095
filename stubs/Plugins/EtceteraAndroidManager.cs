// Stand-in for prime31's EtceteraAndroidManager (Android alert answers): the host's `answer` command (or a test) presses an alert button with ClickButton.
using System;

public static class EtceteraAndroidManager
{
	public static event Action<string> alertButtonClickedEvent;

	public static void ClickButton( string button )
	{
		EtceteraAndroid.LastAlert = null;
		if( alertButtonClickedEvent != null )
			alertButtonClickedEvent( button );
	}
}
