using UnityEngine;

/// <summary>
/// A button of the Facebook options panel: signs in, signs out or closes the panel. While the panel
/// is shown, its state text tells whether the player is signed in, refreshed after each answer.
/// </summary>
public class FacebookOptionsBtn : GUI3D
{
	public FacebookOptionsBtnType facebookOptionsBtnType;
	public TextMesh tm_state;

	void OnEnable()
	{
		SocialNetworkingController.OnSuccessedLogin += showState;
		SocialNetworkingController.OnFailedLogin += showState;
		showState();
	}

	void OnDisable()
	{
		SocialNetworkingController.OnSuccessedLogin -= showState;
		SocialNetworkingController.OnFailedLogin -= showState;
	}

	void FingerBegin(FingerTouch fingerTouch)
	{
		AudioController.PlayOneShot(AudioController.BUTTON_CLICKED);
		switch (facebookOptionsBtnType)
		{
		case FacebookOptionsBtnType.Login:
			SocialNetworkingController.Login();
			break;
		case FacebookOptionsBtnType.Logout:
			SocialNetworkingController.Logout();
			showState();
			break;
		case FacebookOptionsBtnType.Close:
			GameController.CloseManagePanel(GameDialogPanelType.FacebookOptionsPanel);
			break;
		}
	}

	private void showState()
	{
		tm_state.text = SocialNetworkingController.IsLoggedIn() ? "Signed in to Facebook" : "Not signed in to Facebook";
	}
}
