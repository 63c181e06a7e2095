// Stand-in for prime31's IABAndroidManager (Google Play billing events): nobody pays, so each purchase is cancelled on the next frame; a test may call Pay.
using System;
using UnityEngine;

public class IABAndroidManager : MonoBehaviour
{
	public static event Action<bool> billingSupportedEvent;
	public static event Action<string> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<string> purchaseCancelledEvent;

	public static string pendingProduct;
	private static IABAndroidManager _instance;

	public static void BillingSupported( bool supported )
	{
		if( billingSupportedEvent != null )
			billingSupportedEvent( supported );
	}

	public static void Request( string productId )
	{
		pendingProduct = productId;
		if( _instance == null )
			_instance = new GameObject( "IABAndroidManager" ).AddComponent<IABAndroidManager>();
	}

	/// <summary>
	/// For tests: Google Play reports the product as bought.
	/// </summary>
	public static void Pay( string productId )
	{
		if( pendingProduct == productId )
			pendingProduct = null;
		if( purchaseSucceededEvent != null )
			purchaseSucceededEvent( productId );
	}

	/// <summary>
	/// For tests: Google Play reports the purchase as failed.
	/// </summary>
	public static void Fail( string error )
	{
		pendingProduct = null;
		if( purchaseFailedEvent != null )
			purchaseFailedEvent( error );
	}

	void Awake()
	{
		DontDestroyOnLoad( gameObject );
	}

	void Update()
	{
		if( pendingProduct == null )
			return;
		string productId = pendingProduct;
		pendingProduct = null;
		if( purchaseCancelledEvent != null )
			purchaseCancelledEvent( productId );
	}
}
