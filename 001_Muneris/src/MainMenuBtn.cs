using UnityEngine;

/// <summary>
/// The main menu's options (or VIP gallery) button, or the options page's Facebook button: leaves
/// the menu or page for that page.
/// </summary>
public class MainMenuBtn : GUI3D
{
	public bool toVIPGallery;
	public bool toFacebookOptions;

	void FingerBegin(FingerTouch fingerTouch)
	{
		if (toFacebookOptions)
			MainMenuController.OpenFacebookOptions();
		else if (toVIPGallery)
			MainMenuController.OpenVIPGallery();
		else
			MainMenuController.OpenOptionsPage();
	}
}
