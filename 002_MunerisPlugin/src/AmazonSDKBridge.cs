using UnityEngine;
using System;

/// <summary>
/// Bridges to an Android activity on Kindle builds. Init keeps one plugin handle and one init flag
/// per process.
/// </summary>
public class AmazonSDKBridge : MonoBehaviour {

    static bool _IsInited = false;
    static AndroidJavaObject _plugin = null;

    void Start()
    {
        // Keeps this object across scene loads.
        MonoBehaviour.DontDestroyOnLoad(this.gameObject); 
        AmazonSDKBridge.Init();
    }

	public static void Init ()
    {
        // The flag is set only on Kindle, so calls elsewhere do nothing and can repeat.
        if (Application.platform == RuntimePlatform.Android && CurrentPlatformSetting.currentPlatform == Platform.Kindle && !_IsInited)
        {
            using (var pluginClass = new AndroidJavaClass("com.dratero.PetCafeActivity"))
            {
                 _plugin = pluginClass.CallStatic<AndroidJavaObject>("instance");
                 
                _plugin.Call("init");
            }
            _IsInited = true;
        }
	}

    #region SKU INFO REQUEST
    /*
     * Asks Amazon for the SKU's item data for the given SKUs collection.
     *
     * @param productSKUs an array containing a collection of SKUs to retrieve the item data for.
     */
    public static void initiateItemDataRequest( string[] productSKUs )
    {
        if (Application.platform == RuntimePlatform.Android)
            _plugin.Call ("initiatePurchaseRequest", productSKUs);
    }

    void onItemDataResponse()
    {
    }
    #endregion  // SKU INFO REQUEST

    #region PURCHASE
    /**
     * Initiates a Purchase Request to Amazon.
     * 
     * @param productSKU the SKU of the product that is being purchased.
     */
    public static void InitiatePurchaseRequest( string productSKU )
    {
        // Expects Init to have set _plugin; this guard checks only for Android.
        if (Application.platform == RuntimePlatform.Android)
            _plugin.Call ("initiatePurchaseRequest", productSKU );
    }
    
    public static event Action<string> OnPurchaseSucceeded;
    public static event Action<string> OnPurchaseFailed;

    void onPurchaseResponse_successful( string productSKU )
    {
        // With no subscribers the response is dropped.
        if (OnPurchaseSucceeded != null)
            OnPurchaseSucceeded (productSKU);
    }

    void onPurchaseResponse_failed( string msg )
    {
        if (OnPurchaseFailed != null)
            OnPurchaseFailed (msg);
    }
    #endregion  // PURCHASE
}
