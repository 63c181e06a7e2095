// Stand-in for the Flurry plug-in's FlurryController (analytics): events go to Debug.Log.
using UnityEngine;

public static class FlurryController
{
	public static void onStartSession()
	{
		Debug.Log( "Flurry: session start" );
	}

	public static void onEndSession()
	{
		Debug.Log( "Flurry: session end" );
	}

	public static void setContinueSessionMillis( long milliseconds )
	{
	}

	/// <summary>
	/// Events here only go to the Unity log, while the Flurry plug-in sends them to Flurry's
	/// analytics service.
	/// </summary>
	public static void LogEvent( string eventName )
	{
		Debug.Log( "Flurry: " + eventName );
	}

	public static void LogEvent( string eventName, string key, string value )
	{
		Debug.Log( "Flurry: " + eventName + " {" + key + ": " + value + "}" );
	}
}
