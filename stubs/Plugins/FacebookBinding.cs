// Stand-in for prime31's FacebookBinding (Facebook sign-in on iOS): never signed in; logins are refused.
using UnityEngine;

public static class FacebookBinding
{
	public static void init( string appId )
	{
	}

	public static bool isLoggedIn()
	{
		// Always false in this stub, whereas the real binding reports the device's actual Facebook
		// session.
		return false;
	}

	public static void login()
	{
		SocialNetworkingManager manager = (SocialNetworkingManager)Object.FindObjectOfType( typeof( SocialNetworkingManager ) );
		if( manager != null )
			manager.SendMessage( "facebookDidNotLogin", "Facebook is not available" );
	}

	public static void loginWithRequestedPermissions( string[] permissions )
	{
		login();
	}

	public static void logout()
	{
	}

	public static void postImage( string pathToImage, string caption )
	{
		Debug.Log( "Facebook: not logged in, image not posted" );
	}
}
