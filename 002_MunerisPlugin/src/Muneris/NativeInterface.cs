/*
 * Bridges to a Java helper class through JNI on Android and falls back to Unity values elsewhere.
 * Each device query looks up a static Java method by name and signature and calls it on the spot.
 * Alerts are shown one at a time: DisplayAlert opens one or queues it. CheckAlert, run from
 * Manager.Synchronize, polls the Java side for the chosen index, gives the chosen label to the
 * delegate, and then opens the next queued alert.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

namespace Muneris
{
	public static class NativeInterface
	{
		/// <summary>
		/// JNI class path in slash form, used by every FindClass call below.
		/// </summary>
		public static string MunerisClassPath = "com/tordavex/muneris/NativeInterface";

		public static string GetDeviceLanguage()
		{
			if( Application.platform == RuntimePlatform.Android )
			{
				IntPtr clazz = AndroidJNI.FindClass( MunerisClassPath );
				IntPtr methodID = AndroidJNI.GetStaticMethodID( clazz, "getNativeDeviceLanguage", "()Ljava/lang/String;" );
				return AndroidJNI.CallStaticStringMethod( clazz, methodID, new jvalue[0] );
			}
			return Application.systemLanguage.ToString();
		}

		public static string GetDeviceID()
		{
			if( Application.platform == RuntimePlatform.Android )
			{
				AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				// The current activity is passed as the Context argument that the Java method's
				// signature requires.
				AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
				IntPtr clazz = AndroidJNI.FindClass( MunerisClassPath );
				IntPtr methodID = AndroidJNI.GetStaticMethodID( clazz, "getNativeDeviceID", "(Landroid/content/Context;)Ljava/lang/String;" );
				jvalue[] args = new jvalue[1];
				args[ 0 ] = new jvalue();
				args[ 0 ].l = jo.GetRawObject();
				return AndroidJNI.CallStaticStringMethod( clazz, methodID, args );
			}
			return SystemInfo.deviceUniqueIdentifier;
		}

		public static string GetDeviceMACAddress()
		{
			if( Application.platform == RuntimePlatform.Android )
			{
				AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
				IntPtr clazz = AndroidJNI.FindClass( MunerisClassPath );
				IntPtr methodID = AndroidJNI.GetStaticMethodID( clazz, "getNativeMACAddress", "(Landroid/content/Context;)Ljava/lang/String;" );
				jvalue[] args = new jvalue[1];
				args[ 0 ] = new jvalue();
				args[ 0 ].l = jo.GetRawObject();
				return AndroidJNI.CallStaticStringMethod( clazz, methodID, args );
			}
			// Outside Android this returns the same value as GetDeviceID.
			return SystemInfo.deviceUniqueIdentifier;
		}

		public static string GetDeviceCountry()
		{
			if( Application.platform == RuntimePlatform.Android )
			{
				IntPtr clazz = AndroidJNI.FindClass( MunerisClassPath );
				IntPtr methodID = AndroidJNI.GetStaticMethodID( clazz, "getNativeDeviceCountry", "()Ljava/lang/String;" );
				return AndroidJNI.CallStaticStringMethod( clazz, methodID, new jvalue[0] );
			}
			// Outside Android the country is the literal "Unknown".
			return "Unknown";
		}

		private class AlertData
		{
			public string title;
			public string message;
			public string[] options;
			public AlertDelegate del;

			public AlertData( string title, string message, string[] options, AlertDelegate del )
			{
				this.title = title;
				this.message = message;
				this.options = options;
				this.del = del;
			}
		}

		/// <summary>
		/// State of the open alert. A non-null alertOptions marks one as open, which makes
		/// DisplayAlert queue and CheckAlert poll.
		/// </summary>
		private static AlertDelegate currentAlertDelegate;
		private static string[] alertOptions;

		/// <summary>
		/// Alerts waiting behind the open one, shown first in, first out.
		/// </summary>
		private static List<AlertData> pendingAlerts = new List<AlertData>();

		private static void DisplayNativeAlert( string title, string message, string[] options, AlertDelegate del )
		{
			// Records the alert as open before the platform check, so on other platforms it counts
			// as open even though nothing is shown.
			currentAlertDelegate = del;
			alertOptions = options;
			if( Application.platform == RuntimePlatform.Android )
			{
				AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
				IntPtr clazz = AndroidJNI.FindClass( MunerisClassPath );
				IntPtr methodID = AndroidJNI.GetStaticMethodID( clazz, "displayNativeMessage", "(Landroid/app/Activity;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V" );
				// Options are joined with ';' into one string, e.g. {"OK", "Cancel"} becomes
				// "OK;Cancel"; an empty array gives an empty string.
				StringBuilder optionString = new StringBuilder();
				for( int i = 0; i < options.Length; i++ )
				{
					optionString.Append( options[i] );
					if( i != options.Length - 1 )
						optionString.Append( ";" );
				}
				jvalue[] args = new jvalue[4];
				args[ 0 ] = new jvalue();
				args[ 1 ] = new jvalue();
				args[ 2 ] = new jvalue();
				args[ 3 ] = new jvalue();
				args[ 0 ].l = jo.GetRawObject();
				args[ 1 ].l = new AndroidJavaObject( "java.lang.String", title ).GetRawObject();
				args[ 2 ].l = new AndroidJavaObject( "java.lang.String", message ).GetRawObject();
				args[ 3 ].l = new AndroidJavaObject( "java.lang.String", optionString.ToString() ).GetRawObject();
				AndroidJNI.CallStaticVoidMethod( clazz, methodID, args );
			}
		}

		public static void DisplayAlert( string title, string message, string[] options, AlertDelegate del )
		{
			// Null options throw, while an empty array is accepted.
			if( options == null )
				throw new Exception( "No options provided for alert message" );
			if( alertOptions != null )
			{
				pendingAlerts.Add( new AlertData( title, message, options, del ) );
				return;
			}
			DisplayNativeAlert( title, message, options, del );
		}

		public static void CheckAlert()
		{
			if( alertOptions == null )
				return;
			// -1 means no answer yet. It stays -1 outside Android, so there the open alert is
			// never closed and later alerts remain queued.
			int answer = -1;
			if( Application.platform == RuntimePlatform.Android )
			{
				IntPtr clazz = AndroidJNI.FindClass( MunerisClassPath );
				IntPtr methodID = AndroidJNI.GetStaticMethodID( clazz, "getAlertIndex", "()I" );
				answer = AndroidJNI.CallStaticIntMethod( clazz, methodID, new jvalue[0] );
			}
			if( answer != -1 )
			{
				if( currentAlertDelegate != null )
				{
					try
					{
						// The answer is an index into this alert's options, and the delegate
						// receives the label, e.g. index 1 of {"OK", "Cancel"} gives "Cancel".
						Manager.Log( "Alert closed: " + alertOptions[ answer ] );
						currentAlertDelegate.AlertClosed( alertOptions[ answer ] );
					}
					catch( Exception e )
					{
						Manager.LogError( e.ToString() );
					}
				}
				// Cleared even when the delegate threw or was null, so the next queued alert can
				// open.
				currentAlertDelegate = null;
				alertOptions = null;
				if( pendingAlerts.Count > 0 )
				{
					Manager.Log( "Displaying pending alert message" );
					AlertData data = pendingAlerts[ 0 ];
					pendingAlerts.RemoveAt( 0 );
					DisplayNativeAlert( data.title, data.message, data.options, data.del );
				}
			}
		}

		public static void Initialize()
		{
		}

		public static void Synchronize()
		{
		}

		/// <summary>
		/// Opens the URL only in the macOS editor and on Android; on other platforms the call does
		/// nothing.
		/// </summary>
		public static void DisplayURL( string url )
		{
			if( Application.platform == RuntimePlatform.OSXEditor )
			{
				Application.OpenURL( url );
				return;
			}
			if( Application.platform == RuntimePlatform.Android )
			{
				Application.OpenURL( url );
			}
		}
	}
}
