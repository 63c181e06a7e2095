using UnityEngine;
using System;

/// <summary>
/// Receives the iOS Facebook plug-in's messages (sent by method name to this object) and raises
/// them as events.
/// </summary>
public class SocialNetworkingManager : MonoBehaviour {
	public static event Action facebookLogin;
	public static event Action<string> facebookLoginFailed;
	public static event Action facebookDidLogoutEvent;

	void Awake() {
		gameObject.name = GetType().ToString();
		DontDestroyOnLoad(this);
	}

	public void facebookDidLogin(string empty) {
		if (facebookLogin != null)
			facebookLogin();
	}

	public void facebookDidNotLogin(string error) {
		if (facebookLoginFailed != null)
			facebookLoginFailed(error);
	}

	public void facebookDidLogout(string empty) {
		if (facebookDidLogoutEvent != null)
			facebookDidLogoutEvent();
	}
}
