/*
 * Persistent bridge that starts the Muneris service, pumps it each frame on iPhone, and turns
 * credit callbacks into the OnCreditsReceived event.
 */
using UnityEngine;
using Muneris;

public class MunerisBridge : MonoBehaviour
	{
	public delegate void IntDelegate(int amount);
	public static event IntDelegate OnCreditsReceived;

	void Start()
		{
		DontDestroyOnLoad(gameObject);
		// Start initialises only on iPhone; the Android branch of Init runs only when something
		// calls Init directly.
		if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
			Init();
			}
		}

	void Update()
		{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
			Muneris.Manager.Synchronize();
			}
		}

	public static void Init()
		{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
			InitializeInfo initInfo = new InitializeInfo();
			initInfo.bundleId = CurrentPlatformSetting.bundleID;
			initInfo.appVersion = CurrentPlatformSetting.version;
			initInfo.appKey = CurrentPlatformSetting.munerisAppKey;
			initInfo.debug = false;

			Manager.Initialize(initInfo);
			}
		else if (Application.platform == RuntimePlatform.Android)
			{
			// Fetches the Java plugin's singleton and keeps it in _plugin for later calls such as
			// GetSupportURL.
			using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.dreamcortex.muneris.MunerisUnityPlugin"))
				{
				_plugin = pluginClass.CallStatic<AndroidJavaObject>("instance");
				_plugin.Call("init");
				}
			}
		}

	public static string GetSupportURL()
		{
		if (Application.platform == RuntimePlatform.Android)
			{
			// Relies on Init having set _plugin on Android; on other platforms the result is an
			// empty string.
			return _plugin.Call<string>("getSupportURL");
			}

		return string.Empty;
		}

	// Called by the platform
	public void onInitFailed()
		{
		Debug.Log("Init Muneris Failed");
		}

	public void onReceivedGeneralMsg(string msg)
		{
		Debug.Log(msg);
		}

	public void onCreditsReceived(string amountTxt)
		{
		Debug.Log("MunerisBridge::onCreditsReceived: " + amountTxt);
		try
			{
			// Example: "25" dispatches 25, while "abc" raises FormatException and nothing is
			// dispatched.
			int amount = int.Parse(amountTxt);
			DispatchCredits(amount);
			}
		catch (System.Exception e)
			{
			// Parse failures are reported as such; any other exception, e.g. from a credit
			// listener, is logged as an error.
			if (e is System.ArgumentException || e is System.FormatException || e is System.OverflowException)
				{
				Debug.Log("Error in converting credits");
				}
			else
				{
				Debug.LogError(e.ToString());
				}
			}
		}

	public static void DispatchCredits(int points)
		{
		// With no subscribers the amount is dropped, with no record beyond the earlier log line.
		if (OnCreditsReceived != null)
			{
			Debug.Log("DispatchCredits");
			OnCreditsReceived(points);
			}
		}

	private static AndroidJavaObject _plugin = null;
}
