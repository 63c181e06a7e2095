// Stand-in for prime31's IABAndroid (Google Play billing): billing is reported available; purchases are answered by IABAndroidManager.
public static class IABAndroid
{
	public static void init( string publicKey )
	{
	}

	public static void startCheckBillingAvailableRequest()
	{
		IABAndroidManager.BillingSupported( true );
	}

	public static void purchaseProduct( string productId )
	{
		IABAndroidManager.Request( productId );
	}

	public static void stopBillingService()
	{
	}
}
