// Stand-in for prime31's EtceteraAndroid (Android toasts and alerts): records what was shown; the host's `answer` command (or a test) answers an alert with EtceteraAndroidManager.ClickButton.
using System.Collections.Generic;
using UnityEngine;

public static class EtceteraAndroid
{
	public static List<string> Toasts = new List<string>();
	public static string[] LastAlert;

	public static void showToast( string text, bool useShortDuration )
	{
		Toasts.Add( text );
		Debug.Log( "Toast: " + text );
	}

	public static void showAlert( string title, string message, string positiveButton, string negativeButton )
	{
		LastAlert = new string[] { title, message, positiveButton, negativeButton };
		Debug.Log( "Alert: " + title + ": " + message + " [" + positiveButton + "/" + negativeButton + "]" );
	}
}
