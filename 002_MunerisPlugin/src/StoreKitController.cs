/*
 * Routes in-app purchase calls by platform: on Android, Kindle builds go to AmazonSDKBridge and
 * others to IABAndroid, while every other platform uses StoreKitBinding. The choice reads
 * CurrentPlatformSetting.currentPlatform, so that component's Awake must run before any of these
 * static methods. On non-Kindle Android, billing availability arrives later through
 * billingSupportedEvent, which an instance subscribes to in Awake and which sets both static
 * flags.
 */
using UnityEngine;

/// <summary>
/// In-App Purchases (IAP)
/// </summary>

public class StoreKitController : MonoBehaviour
{
	// Statics
	public static bool CanMakePayments = false;
    public static bool AndroidCanMakePayments = false;
	
	void Awake()
	{
		IABAndroidManager.billingSupportedEvent += OnCheckedBillingSupported;
	}

    public void OnCheckedBillingSupported(bool isBillingSupported)
    {
        StoreKitController.CanMakePayments = isBillingSupported;
        StoreKitController.AndroidCanMakePayments = isBillingSupported;
    }
   
	/// <summary>
	/// Initialize Android StreKit / In-App-Purchase Billing
	/// </summary>
	public static void init()
	{
		if (Application.platform == RuntimePlatform.Android)
        {
            if (CurrentPlatformSetting.currentPlatform == Platform.Kindle)
            {
                AmazonSDKBridge.Init();
            }
            else
            {
                // productKey comes from the selected SwitchPlatform entry; the availability check
                // answers asynchronously through OnCheckedBillingSupported.
                IABAndroid.init(CurrentPlatformSetting.productKey);
                IABAndroid.startCheckBillingAvailableRequest();
            }
        }
        else
        {
        }
	}

	public static void stopBillingService(){
		if (Application.platform == RuntimePlatform.Android)
        {
            if (CurrentPlatformSetting.currentPlatform == Platform.Kindle)
            {
            }
            else
            {
                IABAndroid.stopBillingService();
            }
        }
        else
        {
        }
	}

	/// <summary>
	/// Queries the store to see if purchases are disabled and sets the canMakePayments bool
	/// Call this as early as possible, definitely before you want to use it!!
	/// </summary>
	public static void canMakePayments()
	{
		if (Application.platform == RuntimePlatform.Android)
        {
            if (CurrentPlatformSetting.currentPlatform == Platform.Kindle)
            {
               // Kindle is treated as able to pay without querying the store.
               StoreKitController.CanMakePayments = true;
                StoreKitController.AndroidCanMakePayments = true;
            }
            else
            {
                  IABAndroid.startCheckBillingAvailableRequest();
            }
        }
        else
        {
            // Only CanMakePayments is set here; AndroidCanMakePayments keeps its previous value
            // off Android.
            CanMakePayments = StoreKitBinding.canMakePayments();
        }
	}
	
	public static void purchaseProduct( string productIdentifier, int quantity)
	{
		if (Application.platform == RuntimePlatform.Android)
        { 
            if (CurrentPlatformSetting.currentPlatform == Platform.Kindle)
            {

                // quantity is passed on only to StoreKitBinding; both Android paths buy a single
                // product identifier.
                AmazonSDKBridge.InitiatePurchaseRequest (productIdentifier);
 
            }
            else
            {
                IABAndroid.purchaseProduct(productIdentifier);
            }
        }
        else
        {
           StoreKitBinding.purchaseProduct( productIdentifier, quantity );
        }
	}
}
