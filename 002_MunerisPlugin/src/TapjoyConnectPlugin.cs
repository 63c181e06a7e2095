/*
 * Static bindings to native functions linked into the iOS player, imported with
 * DllImport("__Internal"). Most public wrappers call their extern only when Application.platform
 * is IPhonePlayer and do nothing otherwise. The guarded ones that return a value give a fixed
 * default on other platforms, so callers can invoke them on any platform without checking first.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class TapjoyConnectPlugin 
{
	private static string TapjoyClassPath = "com/tordavex/muneris/unity/TapjoyInterface";

	/// <summary>
	/// "__Internal" binds to symbols in the player's own binary rather than a separate library,
	/// which is how statically linked iOS plugins are reached.
	/// </summary>
	[DllImport("__Internal")]
	private static extern void _RequestTapjoyConnect(string appID, string secretKey);

	public static void RequestTapjoyConnect(string appID, string secretKey) 
	{
	}

	[DllImport("__Internal")]
	private static extern void _ActionComplete(string actionID);

	public static void ActionComplete(string actionID) 
	{
		// The platform check keeps the extern from being called where its symbol is not linked in.
		if (Application.platform == RuntimePlatform.IPhonePlayer) 
		{
			_ActionComplete (actionID);
		}
	}

	[DllImport("__Internal")]
	private static extern void _SetUserID(string userID);

	public static void SetUserID(string userID)
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer) 
		{
			// User ids reach the native side only on iPhone; elsewhere the call is ignored.
			_SetUserID(userID);
		}
	}

	public static void ShowOffers()
	{
	}
	
	[DllImport("__Internal")]
	private static extern void _ShowOffers();

	public static void GetFeaturedApp() 
	{
	}
	
	[DllImport("__Internal")]
	private static extern void _GetFeaturedApp();

	[DllImport("__Internal")]
	private static extern void _SetFeaturedAppDisplayCount(int displayCount);
	
	public static void SetFeaturedAppDisplayCount(int displayCount)
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer) 
		{
			// The count is forwarded only on iPhone; other platforms ignore it.
			_SetFeaturedAppDisplayCount(displayCount);
		}
	}

	[DllImport("__Internal")]
	private static extern int _ShowFeaturedAppFullScreenAd();
	
	public static int ShowFeaturedAppFullScreenAd()
	{
		return 0;
	}

	[DllImport("__Internal")]
	private static extern int _GetFeaturedAppStatus();
	
	public static int GetFeaturedAppStatus()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			return _GetFeaturedAppStatus();
		} else {
			// Off iPhone this reports status 0.
			return 0;
		}
	}

	[DllImport("__Internal")]
	private static extern int _GetEarnedCurrencyStatus();
	
	[DllImport("__Internal")]
	private static extern void _ShowDefaultEarnedCurrencyAlert();
	
	public static void ShowDefaultEarnedCurrencyAlert()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			_ShowDefaultEarnedCurrencyAlert();
		}
	}
	
	[DllImport("__Internal")]
	private static extern void _GetTapPoints();

	public static void GetTapPoints()
	{
	}
	
	public static void SpendTapPoints(int points)
	{
	}

	[DllImport("__Internal")]
	private static extern void _SpendTapPoints(int points);

	[DllImport("__Internal")]
	private static extern void _AwardTapPoints(int points);

	public static void AwardTapPoints(int points)
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer) 
		{
			// Points pass straight through to the native award call with no range check here.
			_AwardTapPoints(points);
		}
	}

	[DllImport("__Internal")]
	private static extern int _GetTapPointsStatus();

	public static int GetTapPointsStatus() 
	{
		return 0;
	}

	[DllImport("__Internal")]
	private static extern int _QueryTapPoints();

	public static int GetAdStatus()
	{
		return 0;
	}
	
	public static int QueryTapPoints() 
	{
		return 0;
	}

	[DllImport("__Internal")]
	private static extern int _IsVideoAdClosed();

	public static int IsVideoAdClosed()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			return _IsVideoAdClosed();
		} else {
			// Off iPhone the video ad is reported as closed (1), unlike the status getters, which
			// report 0.
			return 1;
		}		
	}
	
	public static int GetEarnedCurrencyStatus()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			return _GetEarnedCurrencyStatus();
		} else {
			// Returns 0 off iPhone, the same default that GetFeaturedAppStatus uses.
			return 0;
		}
	}
	
	[DllImport("__Internal")]
	private static extern void _GetDisplayAd(int alignment);

	public static void GetDisplayAd(int orientation)
	{

	}
	
	[DllImport("__Internal")]
	private static extern void _RefreshDisplayAd();

	public static void RefreshDisplayAd()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer) 
		{
			// Refresh and MoveDisplayAd follow the same guard, so other platforms see no effect.
			_RefreshDisplayAd();
		}
	}

	[DllImport("__Internal")]
	private static extern void _MoveDisplayAd(int x, int y);
	
	public static void MoveDisplayAd(int x, int y)
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer) 
		{
			_MoveDisplayAd(x, y);
		}
	}

	[DllImport("__Internal")]
	private static extern void _CloseAds();

	public static void CloseAds()
	{

	}

	[DllImport("__Internal")]
	private static extern void _SetUserDefinedColorWithIntValue(int color);

	public static void SetUserDefinedColorWithIntValue(int color)
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			_SetUserDefinedColorWithIntValue (color);
		}
	}

	[DllImport("__Internal")]
	private static extern void _SetTransitionEffect(int transition);
	
	public static void SetTransitionEffect(int transition)
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer) 
		{
			_SetTransitionEffect(transition);
		}
	}

	[DllImport("__Internal")]
	private static extern void _InitVideoAd();
	
	public static void InitVideoAd() 
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer) 
		{
			_InitVideoAd();
		}
	}

	[DllImport("__Internal")]
	private static extern void _CloseTapjoyTakeover();
	
	public static void CloseTakeover() 
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer) 
		{
			_CloseTapjoyTakeover();
		}
	}

	[DllImport("__Internal")]
	private static extern int _GetBannerAdStatus();
}
