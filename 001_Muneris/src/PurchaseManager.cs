/*
 * Runs in-app purchases and offer-wall point collection as a scene-persistent singleton and
 * reports the results through static events. init subscribes once to every platform bridge's store
 * callbacks and, on Android, starts the offer-wall services. purchaseProduct remembers the chosen
 * index and starts the store request. The success, failure and cancel callbacks that follow are
 * mapped back to a product index, retried or reported, and each step is logged to analytics.
 * Offer-wall balances are polled, scaled by pointToCoinsRatio and reported through
 * OnOfferWallSuccessGetPoint.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plain pairing of a product name with a premium coin count.
/// </summary>
public class PriceData
{
	public string productName;
	public int numOfPremiumCoins;
}

public class PurchaseManager : MonoBehaviour
{
	/// <summary>
	/// Loading fires when a request starts and finish on cancel. Fail fires once retries run out,
	/// or when payments are refused on Android. Success carries the product index and offer-wall
	/// credit carries the coin amount.
	/// </summary>
	public static event Action OnPurchaseLoading;
	public static event Action OnPurchaseFinish;
    public static event Action OnPurchaseFail;
    public static event Action<int> OnPurchaseSuccessProduct;
    public static event Action<int> OnOfferWallSuccessGetPoint;

	private static PurchaseManager _Instance;
    /// <summary>
    /// Retries allowed after a failure: this count for the Apple store and the Mac editor,
    /// androidRetryConncetTimes for Google Android, and one on other platforms.
    /// </summary>
    private int iOSRetryConnectTimes = 3;
    private int androidRetryConncetTimes = 0;
    public int pointToCoinsRatio = 1; 

    /// <summary>
    /// Failed attempts retried so far, compared against the platform limit in purchaseFailed.
    /// </summary>
    private int _retryInAppCount;
    /// <summary>
    /// Index of the most recently requested product; failure retries and log messages use it.
    /// </summary>
    private int _currentProductIndex=0;
	private bool _isInit=false;
	
	
	/// <summary>
	/// Null until an instance's Awake has run; the static helpers below dereference it.
	/// </summary>
	public static PurchaseManager GetInstance()
	{
		return _Instance;
	}
	
	void Awake()
	{
		// The count includes this object, so more than one means an instance already exists and
		// this one is destroyed.
		if(FindObjectsOfType(typeof(PurchaseManager)).Length > 1){
			Debug.LogWarning("More than 1 PurchaseManager Manager");
			DestroyImmediate(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);			
		_Instance = this;
	}
	
	public void init()
	{
		// Guards against subscribing the store callbacks twice.
		if(!_isInit)
		{
			_isInit = true;
			initStoreKit();
			if(Application.platform == RuntimePlatform.Android)
			{
				InitTapJoy();
				//If current platform is Amazon Store, skip W3i init, because there is no w3i plugin for amazon...
				if(CurrentPlatformSetting.currentPlatform != Platform.AmazonAndroid)
				{
					//if current network reachability is clear, go to offer wall initialization.
					if(Application.internetReachability != NetworkReachability.NotReachable)
					{
						InitW3i();
					}
				}
			}
			
		}
	}
	
	void initStoreKit()
	{
		// Every bridge is subscribed whatever the platform; the Android and Amazon bridges pass
		// only a product id or message and go through the adapters below.
		StoreKitManager.purchaseSuccessful += purchaseSuccessful;
		StoreKitManager.purchaseFailed += purchaseFailed;
		StoreKitManager.purchaseCancelled += purchaseCancelled;
		
		IABAndroidManager.purchaseSucceededEvent += purchaseSuccessful_android;
		IABAndroidManager.purchaseFailedEvent += purchaseFailed_android;
		IABAndroidManager.purchaseCancelledEvent += purchaseCancelled_android;

		AmazonSDKBridge.OnPurchaseSucceeded += purchaseSuccessful_android;
		AmazonSDKBridge.OnPurchaseFailed += purchaseFailed_android;
	}
	
	/// <summary>
	/// Mirror of initStoreKit, unsubscribing the same handlers.
	/// </summary>
	void removeStoreKitListener()
	{
		StoreKitManager.purchaseSuccessful -= purchaseSuccessful;
		StoreKitManager.purchaseFailed -= purchaseFailed;
		StoreKitManager.purchaseCancelled -= purchaseCancelled;
		
		IABAndroidManager.purchaseSucceededEvent -= purchaseSuccessful_android;
		IABAndroidManager.purchaseFailedEvent -= purchaseFailed_android;
		IABAndroidManager.purchaseCancelledEvent -= purchaseCancelled_android;

		AmazonSDKBridge.OnPurchaseSucceeded -= purchaseSuccessful_android;
		AmazonSDKBridge.OnPurchaseFailed -= purchaseFailed_android;
	}

	#region Android Callback
    /// <summary>
    /// Wraps the bare product id in a transaction with quantity 1 so all platforms share
    /// purchaseSuccessful.
    /// </summary>
    void purchaseSuccessful_android(string productIdentifier)
    {
		StoreKitTransaction transaction = new StoreKitTransaction();
		transaction.productIdentifier = productIdentifier;
		transaction.quantity = 1;
		purchaseSuccessful(transaction);
    }

    void purchaseFailed_android(string msg)
    {
		purchaseFailed(msg);
    }

    void purchaseCancelled_android(string productID)
    {
        purchaseCancelled(string.Empty);
    }
	#endregion

	#region In App Purchase Callbacks
    void purchaseSuccessful(StoreKitTransaction skt)
    {
        int index = -1;
        
        // Maps the store's product identifier to its index in CurrentPlatformSetting.productIds;
        // an unknown id is logged and raises no event.
        for (int i=0 ; i<CurrentPlatformSetting.productIds.Length ; ++i)
        {
            if (CurrentPlatformSetting.productIds[i] == skt.productIdentifier)
            {
                Debug.Log(CurrentPlatformSetting.productIds[i]);
                index = i;
                break;
            }
        }

        if (index == -1)
        {
            Debug.Log("Wrong product ID recieved: " + skt.productIdentifier);
            return;
        }

        if (OnPurchaseSuccessProduct != null)
            OnPurchaseSuccessProduct(index);

        FlurryController.LogEvent("In App Purchase", "Buy product", index.ToString());
        FlurryController.LogEvent("In App Purchase", "Step", "Buy product");
        FlurryController.LogEvent(getPurchaseFlurryEventSuffix() + CurrentPlatformSetting.productIds[_currentProductIndex] + "\" purchased");
    }

    void purchaseFailed(string error)
    {
        // Example: on the Apple store with a limit of 3, the first three failures each reissue the
        // request and the fourth raises OnPurchaseFail; on Google Android the limit of 0 fails at
        // once.
        int retryTimes = 1;
        if (CurrentPlatformSetting.getCurrentPlatform() == Platform.AppleAppStore
            || CurrentPlatformSetting.getCurrentPlatform() == Platform.MacUnityEditor)
        {
			retryTimes = iOSRetryConnectTimes;
		} 
        else if (CurrentPlatformSetting.getCurrentPlatform() == Platform.GoogleAndroid)
        {
			retryTimes = androidRetryConncetTimes;
		}
			
        if (_retryInAppCount < retryTimes)
        {
            _retryInAppCount++;
            // The retry goes back through purchaseProduct, so it runs the payment check and raises
            // OnPurchaseLoading again.
            purchaseProduct(_currentProductIndex);
        }
        else
        {
            if (OnPurchaseFail != null)
                OnPurchaseFail();


            FlurryController.LogEvent("In App Purchase", "Step", "Fail in App Purchase");
            FlurryController.LogEvent("In App Purchase", "Fail Purchase Reason ", error);
            FlurryController.LogEvent(getPurchaseFlurryEventSuffix() + CurrentPlatformSetting.productIds[_currentProductIndex] + "\" failed");
        }

    }

    void purchaseCancelled(string error)
    {
        if (OnPurchaseFinish != null)
            OnPurchaseFinish();

        FlurryController.LogEvent("In App Purchase", "Step", "Exit in App Purchase");
        FlurryController.LogEvent(getPurchaseFlurryEventSuffix() + CurrentPlatformSetting.productIds[_currentProductIndex] + "\" dismissed");
        
    }
	#endregion 
	
	

    public bool canMakePayments()
    {
        // Refreshes the store's payment flags before they are read.
        StoreKitController.canMakePayments();

		if(Application.platform == RuntimePlatform.Android)
		{
			// On Android a refusal is reported to OnPurchaseFail here; other platforms just return
			// false.
			if(!StoreKitController.AndroidCanMakePayments && OnPurchaseFail != null)
				OnPurchaseFail();
			return StoreKitController.AndroidCanMakePayments;
		}
		else
		{
			return StoreKitController.CanMakePayments;
		}
        
    }
	
    #region Custom Methods
    public void purchaseProduct(int index)
    {
        // When payments are unavailable nothing is requested, and on non-Android platforms no
        // event is raised.
        if (canMakePayments())
        {
            _currentProductIndex = index;
            StoreKitController.purchaseProduct(CurrentPlatformSetting.productIds[index], 1);

            if (OnPurchaseLoading != null)
                OnPurchaseLoading();

            FlurryController.LogEvent("In App Purchase", "Step", "Enter in App Purchase");
            FlurryController.LogEvent(getPurchaseFlurryEventSuffix() + CurrentPlatformSetting.productIds[index] + "\" selected");
        }
        else
        {
			
        }
    }

    /// <summary>
    /// Static shortcut that needs the singleton to have woken.
    /// </summary>
    public static void PurchaseInAppProduct(int index)
    {
		_Instance.purchaseProduct(index); 
    }

    /// <summary>
    /// Returns a log prefix ending in an open quote that callers close; e.g. on Google Android a
    /// purchase of product p logs googleiap: package "p" purchased.
    /// </summary>
    string getPurchaseFlurryEventSuffix()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (CurrentPlatformSetting.currentPlatform == Platform.AmazonAndroid)
            {
                return "amazoniap: package \"";
            }
            else
            {
                return "googleiap: package \"";
            }
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return "itunesiap: package \"";
        }
        else if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
        {
            return "editoriap: package \"";
        }
        else
            return "iap: package \"";
    }
    #endregion

	#region w3i
	
	/// <summary>
	/// Subscribes the redeem callbacks, initializes the offer wall with the platform settings and
	/// requests a redemption five seconds later.
	/// </summary>
	public static void InitW3i()
	{
		_Instance.addW3iListeners();
		W3iController.init(CurrentPlatformSetting.w3iAppID, CurrentPlatformSetting.w3iPublisherID, "Pet Cafe", CurrentPlatformSetting.bundleID, true);
		_Instance.Invoke("CheckW3iPoint",5.0f);
	}

	public static void DisplayW3iOffers()
	{
        _Instance.showOfferWall();
	}

	public static void CheckW3iPoint()
	{
		W3iController.redeemCurrency();
	}
	

	void addW3iListeners()
	{
		W3iAndroidManager.onRedeemEvent += onW3iRedeemed_android;
		W3iAndroidManager.userPerformedActionEvent += userPerformedActionEvent_android;
	}

	void removeW3iListeners()
	{
		W3iAndroidManager.onRedeemEvent -= onW3iRedeemed_android;
		W3iAndroidManager.userPerformedActionEvent -= userPerformedActionEvent_android;

	}
	
	void showOfferWall()
	{
		W3iController.showOfferWall();
		FlurryController.LogEvent("w3i", "Step", "Enter w3i Downlaod Page");
	}
	
	void showFeaturedApp()
	{
		W3iController.showFeaturedApp();
		FlurryController.LogEvent("w3i", "Step", "Show w3i Featured App");
	}
	
	void onW3iRedeemed(List<W3iBalance> balances)
	{
        Debug.Log("onW3iRedeemed: " + balances.Count);
		// An empty redemption credits nothing.
		if(balances.Count >0)
		{
			resovleW3i(balances);
			FlurryController.LogEvent("W3i", "Action", "W3i Offer Completed");
		}
	}
	
	void onW3iRedeemed_android(List<W3iBalance> balances)
	{
		onW3iRedeemed(balances);
	}

	void userPerformedActionEvent_android(bool performed)
	{
	}

	/// <summary>
	/// Sums the balance amounts and scales the total; e.g. amounts 5 and 3 with a ratio of 2 credit
	/// 16. Each amount must parse as an integer or Int32.Parse throws.
	/// </summary>
	void resovleW3i(List<W3iBalance> balances)
	{
		int totalSum = 0;
		foreach (W3iBalance b in balances)
		{
			Debug.Log("w3i balance: " +  Int32.Parse(b.amount));
			totalSum += Int32.Parse(b.amount);
		}
		addW3iPoints(totalSum * pointToCoinsRatio);
	}
	
	void addW3iPoints(int amount)
	{
        if (OnOfferWallSuccessGetPoint != null)
            OnOfferWallSuccessGetPoint(amount);

		FlurryController.LogEvent("w3i", "Step", "Success w3i Downlaod");
	}
	#endregion

	#region Tapjoy
	
	/// <summary>
	/// Initializes with the platform keys and, except on the Amazon platform, polls the point
	/// balance five seconds after start and every ten seconds after that.
	/// </summary>
	public static void InitTapJoy()
	{
		TapjoyController.init(CurrentPlatformSetting.tapjoyID, CurrentPlatformSetting.tapjoySKey);
		_Instance.addTapjoyListeners();
		if(CurrentPlatformSetting.currentPlatform != Platform.AmazonAndroid)
		{
			_Instance.InvokeRepeating("checkTapjoyPoint", 5.0f, 10.0f);
		}
		
	}

	public static void DisplayTapjoyOffers()
	{
		_Instance.showTapjoyOffers();
	}
	
	public static void CompleteTapjoyAction(string actionID)
	{
		TapjoyController.actionComplete(actionID);
	}
	
	void addTapjoyListeners()
	{
		TapjoyAndroidManager.getUpdatePointsEvent += OnTapPointsReceived_android;
		TapjoyAndroidManager.getUpdatePointsFailedEvent += OnReceiveTapPointsFailed_android;
	}
	
	void removeTapjoyListeners()
	{
		TapjoyAndroidManager.getUpdatePointsEvent -= OnTapPointsReceived_android;
		TapjoyAndroidManager.getUpdatePointsFailedEvent -= OnReceiveTapPointsFailed_android;
	}
	
	void showTapjoyOffers()
	{
		TapjoyController.showOffers();
		FlurryController.LogEvent("TapJoy", "Step", "Enter TapJoy Downlaod Page");
		
	}

	void checkTapjoyPoint()
	{
		TapjoyController.getTapPoints();
	}
	
	/// <summary>
	/// Zero points are ignored.
	/// </summary>
	void OnTapPointsReceived(int count)
	{
		if(count>0)
		{
			resovleTapjoy(count);
		}
	}
	
	/// <summary>
	/// Failed point fetches are ignored.
	/// </summary>
	void OnReceiveTapPointsFailed()
	{
	}
	
	void OnTapPointsReceived_android(int count)
	{
		OnTapPointsReceived(count); 
	}
	
	void OnReceiveTapPointsFailed_android(string error)
	{
		OnReceiveTapPointsFailed(); 
	}
	
	/// <summary>
	/// Credits the points, then spends the same number with the service so the next poll does not
	/// count them again.
	/// </summary>
	void resovleTapjoy(int tapjoyPoint)
	{		
		addTapjoyPoints(tapjoyPoint * pointToCoinsRatio); 
		TapjoyController.spendTapPoints(tapjoyPoint);
	}
	
	void addTapjoyPoints(int amount)
	{
        if (OnOfferWallSuccessGetPoint != null)
            OnOfferWallSuccessGetPoint(amount);

		FlurryController.LogEvent("TapJoy", "Step", "Success TapJoy Downlaod");
	}
	#endregion
	
}
