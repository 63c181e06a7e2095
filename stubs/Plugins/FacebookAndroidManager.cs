// Stand-in for prime31's FacebookAndroidManager (Facebook events on Android), raised by the FacebookAndroid stand-in.
using System;
using System.Collections;

public static class FacebookAndroidManager
{
	public static event Action authDidSucceedEvent;
	public static event Action<string> authDidFailEvent;
	public static event Action<Hashtable> imageUploadDidSucceedEvent;
	public static event Action<string> imageUploadDidFailEvent;

	public static void AuthFailed( string error )
	{
		if( authDidFailEvent != null )
			authDidFailEvent( error );
	}

	public static void ImageUploadFailed( string error )
	{
		if( imageUploadDidFailEvent != null )
			imageUploadDidFailEvent( error );
	}
}
