using System.Runtime.InteropServices;
using UnityEngine;
public class CheckAppInstallController : MonoBehaviour
	{
	[DllImport("__Internal")]
	private static extern bool checkAppInstalled(string id);

	[DllImport("__Internal")]
	private static extern bool openApp(string id);

	[DllImport("__Internal")]
	private static extern string getUDID();

	[DllImport("__Internal")]
	private static extern string getBundleID();

	[DllImport("__Internal")]
	private static extern string getVersion();
	
	// return true if the app is installed
	public static bool CheckAppInstalled(string bundleID)
		{
		// Off iPhone the native call is skipped and the app is reported as not installed.
		if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
			return checkAppInstalled(bundleID);
			}

		return false;
		}

	// First try to open an app with the bundle ID without checking if the app installed,
	// if it cannot be opened, open the appstore instead.
	public static bool OpenApp(string bundleID, string itunesID)
		{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
			// A failed open falls through to the store page, and false is returned even after the
			// store has been opened.
			if (openApp(bundleID))
				{
				return true;
				}
			else
				{
				Application.OpenURL("itms-apps://ax.itunes.apple.com/WebObjects/MZStore.woa/wa/viewSoftware?id=" + itunesID);
				return false;
				}
			}
		
		return false;
		}

	public static string GetUDID()
		{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
			return getUDID();
			}

		// Off iPhone these getters return fixed placeholder values instead of calling the native
		// side.
		return "0";
		}

	public static string GetBundleID()
		{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
			return getBundleID();
			}

		return "0";
		}

	public static string GetVersion()
		{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
			return getVersion();
			}

		return "1.0";
		}
	}
