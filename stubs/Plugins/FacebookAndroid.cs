// Stand-in for prime31's FacebookAndroid (Facebook sign-in on Android): never signed in; logins and posts fail.
public static class FacebookAndroid
{
	public static void init( string appId )
	{
	}

	public static bool isSessionValid()
	{
		return false;
	}

	public static void showLoginDialog()
	{
		FacebookAndroidManager.AuthFailed( "Facebook is not available" );
	}

	public static void showLoginDialog( string[] permissions )
	{
		showLoginDialog();
	}

	public static void logout()
	{
	}

	public static void postImage( byte[] image, string caption )
	{
		FacebookAndroidManager.ImageUploadFailed( "not logged in" );
	}
}
