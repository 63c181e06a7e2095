/*
 * Wraps Facebook login, logout and image posting behind one Unity component. The static methods
 * choose the Android plugin or the other binding by checking Application.platform. A single
 * instance subscribes to both plugins' callbacks and re-raises them as four parameterless static
 * events, dropping the error strings and response data. Awake keeps one instance alive across
 * scene loads and subscribes it, and OnDestroy unsubscribes it.
 */
using UnityEngine;
using System.Collections;

public class SocialNetworkingController : MonoBehaviour
{
	public delegate void EmptyDelegate();

	/// <summary>
	/// Set only by the instance that survives the duplicate check in Awake.
	/// </summary>
	public static SocialNetworkingController	_Instance;

	public static event	EmptyDelegate OnSuccessedLogin ;
	
	public static event	EmptyDelegate OnFailedLogin ;
	
	public static event	EmptyDelegate OnSuccessedPost ;

	public static event	EmptyDelegate OnFailedPost ;


		
	public void	Awake()
	{
		// The count includes this component, so more than one means another controller already
		// exists. The duplicate's whole GameObject is destroyed, and the early return skips both
		// the assignment to _Instance and the subscription, so each plugin callback is forwarded
		// once.
		if( FindObjectsOfType( typeof(SocialNetworkingController) ).Length > 1  )
		{
			Debug.LogWarning( "More than 1 SocialNetworkingController" ) ;
			DestroyImmediate( this.gameObject ) ;
			return ;
		}

		_Instance = this ;

		DontDestroyOnLoad( this ) ;

		addListener() ;
	}


	/// <summary>
	/// Adds seven handlers. Login results come from both platforms, but only the Android plugin's
	/// image-upload results are wired, so the post events fire only from the Android handlers.
	/// </summary>
	public void	addListener()
	{
		/* iOS */
		SocialNetworkingManager.facebookLogin += iosFacebookLogined;
		SocialNetworkingManager.facebookLoginFailed += iosFacebookLoginFailed;
		SocialNetworkingManager.facebookDidLogoutEvent  += iosFacebookLogouted ;

		/* Android */
		FacebookAndroidManager.authDidSucceedEvent += androidFacebookLogined;
		FacebookAndroidManager.authDidFailEvent += androidFacebookFailed;
		FacebookAndroidManager.imageUploadDidSucceedEvent += androidFacebookPosted;
		FacebookAndroidManager.imageUploadDidFailEvent += androidFacebookPostFailed;

	}


	/// <summary>
	/// Removes exactly the handlers added by addListener, so the static plugin events stop
	/// referring to this instance once it is destroyed.
	/// </summary>
	public void	removeListener()
	{
		/* iOS */
		SocialNetworkingManager.facebookLogin -= iosFacebookLogined;
		SocialNetworkingManager.facebookLoginFailed -= iosFacebookLoginFailed;
		SocialNetworkingManager.facebookDidLogoutEvent  -= iosFacebookLogouted ;

		
		/* Android */
		FacebookAndroidManager.authDidSucceedEvent -= androidFacebookLogined;
		FacebookAndroidManager.authDidFailEvent -= androidFacebookFailed;
		FacebookAndroidManager.imageUploadDidSucceedEvent -= androidFacebookPosted;
		FacebookAndroidManager.imageUploadDidFailEvent -= androidFacebookPostFailed;

	}


	void	OnDestroy()
	{
		removeListener() ;
	}

		
		
	public void	iosFacebookLogined()
	{
		if( OnSuccessedLogin != null )
			OnSuccessedLogin() ;
	}


	/// <summary>
	/// The error text is dropped; subscribers only learn that login failed.
	/// </summary>
	public void	iosFacebookLoginFailed( string error )
	{
		if( OnFailedLogin != null )
			OnFailedLogin() ;
	}


	/// <summary>
	/// Subscribed to the logout event, but it raises nothing, so no logout notification reaches
	/// subscribers.
	/// </summary>
	public void	iosFacebookLogouted()
	{
		
	}

		
	/*--------------------------------------------------------------------------
	androidFacebookLogined
	--------------------------------------------------------------------------*/

	public void	androidFacebookLogined()
	{
		if( OnSuccessedLogin != null )
			OnSuccessedLogin() ;
	}


	public void	androidFacebookFailed( string error )
	{
		if( OnFailedLogin != null )
			OnFailedLogin() ;
	}

		
	/*--------------------------------------------------------------------------
	androidFacebook
	--------------------------------------------------------------------------*/

	public void	androidFacebookPosted( Hashtable ht )
	{
		// The upload response Hashtable is ignored; subscribers get only the success signal.
		if( OnSuccessedPost != null )
			OnSuccessedPost() ;
	}
	
	public void	androidFacebookPostFailed( string error )
	{
		if( OnFailedPost != null )
			OnFailedPost() ;
	}


		
	/*--------------------------------------------------------------------------
	Init
	--------------------------------------------------------------------------*/
	public static void	Init( string facebookID )
	{
		// The else branch covers every platform that is not Android, including the editor.
		if( Application.platform == RuntimePlatform.Android )
		{
			FacebookAndroid.init( facebookID );
		}
		else
		{
			FacebookBinding.init( facebookID );
		}
	}
	
	/*--------------------------------------------------------------------------
	PostImage
	--------------------------------------------------------------------------*/
	public static void	PostImage( byte[] imageData, string caption )
	{
		// Only imageData reaches the Android branch, so this overload feeds the Android path.
		PostImage( caption, string.Empty, imageData );
	}
	
	
	public static void	PostImage( string pathToImage, string caption )
	{
		// Only pathToImage reaches the non-Android branch, so this overload feeds the binding
		// path.
		PostImage( caption, pathToImage, null );
	}
	
	
	public static void	PostImage( string caption,
	                              string pathToImage,
	                              byte[] imageData )
	{
		// Android posts the bytes and ignores the path; other platforms post the file path and
		// ignore the bytes.
		if( Application.platform == RuntimePlatform.Android )
		{
			FacebookAndroid.postImage( imageData, caption );
		}
		else
		{
			FacebookBinding.postImage( pathToImage, caption );
		}
	}
	
	/*--------------------------------------------------------------------------
	IsLoggedIn
	--------------------------------------------------------------------------*/
	public static bool	IsLoggedIn()
	{
		if( Application.platform == RuntimePlatform.Android )
		{
			// On Android, a valid session counts as logged in.
			return FacebookAndroid.isSessionValid();
		}

		return FacebookBinding.isLoggedIn();
	}

	/*--------------------------------------------------------------------------
	Login
	--------------------------------------------------------------------------*/
	public static void	Login()
	{
		if( Application.platform == RuntimePlatform.Android )
		{
			FacebookAndroid.showLoginDialog();
		}
		else
		{
			FacebookBinding.login();
		}
	}
	
	/*--------------------------------------------------------------------------
	LoginWithRequestedPermissions
	--------------------------------------------------------------------------*/
	public static void	LoginWithRequestedPermissions()
	{
		if( Application.platform == RuntimePlatform.Android )
		{
			// Both branches request the same two permissions.
			FacebookAndroid.showLoginDialog( new string[]{ "publish_stream", "offline_access" } );
		}
		else
		{
			FacebookBinding.loginWithRequestedPermissions( new string[]{ "publish_stream", "offline_access" } );
		}
	}

	/*--------------------------------------------------------------------------
	Logout
	--------------------------------------------------------------------------*/
	public static void	Logout()
	{
		if( Application.platform == RuntimePlatform.Android )
		{
			FacebookAndroid.logout();
		}
		else
		{
			FacebookBinding.logout();
		}
	}

}
