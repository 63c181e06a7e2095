// Stand-in for prime31's StoreKitManager (App Store purchase events): nobody pays, so each purchase is cancelled on the next frame; a test may call Pay.
using System;
using UnityEngine;

public class StoreKitManager : MonoBehaviour
{
	public static event Action<StoreKitTransaction> purchaseSuccessful;
	public static event Action<string> purchaseFailed;
	public static event Action<string> purchaseCancelled;

	public static string pendingProduct;
	private static StoreKitManager _instance;

	public static void Request( string productIdentifier )
	{
		pendingProduct = productIdentifier;
		if( _instance == null )
			_instance = new GameObject( "StoreKitManager" ).AddComponent<StoreKitManager>();
	}

	/// <summary>
	/// For tests: the store reports the product as bought.
	/// </summary>
	public static void Pay( string productIdentifier )
	{
		if( pendingProduct == productIdentifier )
			pendingProduct = null;
		StoreKitTransaction transaction = new StoreKitTransaction();
		transaction.productIdentifier = productIdentifier;
		transaction.quantity = 1;
		if( purchaseSuccessful != null )
			purchaseSuccessful( transaction );
	}

	/// <summary>
	/// For tests: the store reports the purchase as failed.
	/// </summary>
	public static void Fail( string error )
	{
		pendingProduct = null;
		if( purchaseFailed != null )
			purchaseFailed( error );
	}

	void Awake()
	{
		DontDestroyOnLoad( gameObject );
	}

	void Update()
	{
		if( pendingProduct == null )
			return;
		pendingProduct = null;
		if( purchaseCancelled != null )
			purchaseCancelled( "cancelled" );
	}
}
