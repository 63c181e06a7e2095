using UnityEngine;

/// <summary>
/// The main menu's options (or VIP gallery) button: leaves the menu for that page.
/// </summary>
public class MainMenuBtn : GUI3D
{
	public bool toVIPGallery;

	void FingerBegin(FingerTouch fingerTouch)
	{
		if (toVIPGallery)
			MainMenuController.OpenVIPGallery();
		else
			MainMenuController.OpenOptionsPage();
	}
}
