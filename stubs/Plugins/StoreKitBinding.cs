// Stand-in for prime31's StoreKitBinding (iOS App Store billing): no store here; purchases are answered by StoreKitManager.
public static class StoreKitBinding
{
	public static bool canMakePayments()
	{
		return true;
	}

	public static void purchaseProduct( string productIdentifier, int quantity )
	{
		StoreKitManager.Request( productIdentifier );
	}
}
