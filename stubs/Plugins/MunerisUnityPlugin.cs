// Stand-in for the Muneris Android Java plug-in com.dreamcortex.muneris.MunerisUnityPlugin behind MunerisBridge: starts, has no support URL, and sends credits only when a test calls GiveCredits.
using System.Runtime.CompilerServices;
using UnityEngine;

public static class MunerisUnityPlugin
{
	const string ClassName = "com.dreamcortex.muneris.MunerisUnityPlugin";
	static readonly AndroidJavaObject _instance = new AndroidJavaObject( ClassName );

	[ModuleInitializer]
	internal static void Register()
	{
		AndroidJavaObject.JavaClasses[ClassName] = Call;
	}

	/// <summary>For tests: the Muneris server grants credits, delivered to MunerisBridge as the native side would.</summary>
	public static void GiveCredits( int amount )
	{
		MunerisBridge bridge = (MunerisBridge)Object.FindObjectOfType( typeof( MunerisBridge ) );
		if( bridge != null )
			bridge.SendMessage( "onCreditsReceived", amount.ToString() );
	}

	static object Call( AndroidJavaObject self, string method, object[] args )
	{
		switch( method )
		{
			case "instance": return _instance;
			case "getSupportURL": return string.Empty;
		}
		return null;
	}
}
