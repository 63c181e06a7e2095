// Stand-in for the Kindle Java activity com.dratero.PetCafeActivity behind AmazonSDKBridge (Amazon in-app purchases): nobody pays, so each purchase fails on the next frame; a test may call Pay.
using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine;

public static class AmazonStoreActivity
{
	const string ClassName = "com.dratero.PetCafeActivity";
	static readonly AndroidJavaObject _instance = new AndroidJavaObject( ClassName );

	[ModuleInitializer]
	internal static void Register()
	{
		AndroidJavaObject.JavaClasses[ClassName] = Call;
	}

	/// <summary>For tests: Amazon reports the product as bought.</summary>
	public static void Pay( string productSKU )
	{
		AmazonSDKBridge bridge = (AmazonSDKBridge)Object.FindObjectOfType( typeof( AmazonSDKBridge ) );
		if( bridge != null )
			bridge.SendMessage( "onPurchaseResponse_successful", productSKU );
	}

	static IEnumerator Unpaid( AmazonSDKBridge bridge, string productSKU )
	{
		yield return null;
		bridge.SendMessage( "onPurchaseResponse_failed", "purchase of " + productSKU + " not completed" );
	}

	static object Call( AndroidJavaObject self, string method, object[] args )
	{
		if( method == "instance" )
			return _instance;
		if( method == "initiatePurchaseRequest" )
		{
			AmazonSDKBridge bridge = (AmazonSDKBridge)Object.FindObjectOfType( typeof( AmazonSDKBridge ) );
			if( bridge != null )
				bridge.StartCoroutine( Unpaid( bridge, args[0] as string ) );
		}
		return null;
	}
}
