// Stand-in for the Android Java class com.unity3d.player.UnityPlayer: hands out the current activity.
using System.Runtime.CompilerServices;
using UnityEngine;

public static class AndroidUnityPlayer
{
	static readonly AndroidJavaObject _activity = new AndroidJavaObject( "android.app.Activity" );

	[ModuleInitializer]
	internal static void Register()
	{
		AndroidJavaObject.JavaClasses["com.unity3d.player.UnityPlayer"] = ( self, member, args ) => member == "currentActivity" ? _activity : null;
	}
}
