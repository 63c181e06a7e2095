// Stand-in for the Muneris Android Java class com.tordavex.muneris.NativeInterface behind Muneris.NativeInterface: device id, language, country, MAC, and native alerts (records the alert; a test answers it with AnswerAlert).
using System.Runtime.CompilerServices;
using UnityEngine;

public static class MunerisNativeInterface
{
	/// <summary>Title, message and ';'-joined options of the alert on screen, or null.</summary>
	public static string[] Alert;
	static int _answer = -1;

	[ModuleInitializer]
	internal static void Register()
	{
		AndroidJavaObject.JavaClasses["com.tordavex.muneris.NativeInterface"] = Call;
	}

	/// <summary>For tests: the player presses the alert's option at this index.</summary>
	public static void AnswerAlert( int index )
	{
		_answer = index;
	}

	static object Call( AndroidJavaObject self, string method, object[] args )
	{
		switch( method )
		{
			case "getNativeDeviceLanguage": return "en";
			case "getNativeDeviceCountry": return "US";
			case "getNativeDeviceID": return SystemInfo.deviceUniqueIdentifier;
			case "getNativeMACAddress": return "02:00:00:00:00:00";
			case "displayNativeMessage":
				Alert = new string[] { (string)args[1], (string)args[2], (string)args[3] };
				_answer = -1;
				return null;
			case "getAlertIndex":
				int answer = _answer;
				if( answer != -1 )
				{
					Alert = null;
					_answer = -1;
				}
				return answer;
		}
		return null;
	}
}
