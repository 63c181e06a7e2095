// Stand-in for the Muneris Android Java class com.tordavex.muneris.unity.OffersInterface (native offer-wall list): records the wall shown; nothing is picked unless a test calls PickZone.
using System.Runtime.CompilerServices;
using UnityEngine;

public static class MunerisOffersInterface
{
	/// <summary>Title and packed "title,zone,image;..." items of the last wall shown, or null.</summary>
	public static string[] Wall;
	static string _zone = string.Empty;

	[ModuleInitializer]
	internal static void Register()
	{
		AndroidJavaObject.JavaClasses["com.tordavex.muneris.unity.OffersInterface"] = Call;
	}

	/// <summary>For tests: the player picks the offer of this takeover zone.</summary>
	public static void PickZone( string zone )
	{
		_zone = zone;
	}

	static object Call( AndroidJavaObject self, string method, object[] args )
	{
		if( method == "showOfferWall" )
		{
			Wall = new string[] { (string)args[0], (string)args[3] };
			_zone = string.Empty;
		}
		else if( method == "getZone" )
		{
			string zone = _zone;
			_zone = string.Empty;
			return zone;
		}
		return null;
	}
}
