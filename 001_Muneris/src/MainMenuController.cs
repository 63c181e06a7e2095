using UnityEngine;

/// <summary>
/// The main menu page, opened from the HUD's main menu button and on the way back from the VIP
/// gallery.
/// </summary>
public class MainMenuController : MonoBehaviour
{
	public static void InitMainMenuPage()
	{
		GameController.ShowManagePanel(GameDialogPanelType.MainMenuDialog, TweeningType.Scale);
	}

	public static void OpenVIPGallery()
	{
		GameController.CloseManagePanel(GameDialogPanelType.MainMenuDialog);
		VIPDialogController.InitVipDialog();
	}

	public static void OpenOptionsPage()
	{
		AudioController.PlayOneShot(AudioController.BUTTON_CLICKED);
		GameController.CloseManagePanel(GameDialogPanelType.MainMenuDialog);
		GameController.ShowManagePanel(GameDialogPanelType.OptionsDialog, TweeningType.Scale);
	}

	public static void OpenFacebookOptions()
	{
		AudioController.PlayOneShot(AudioController.BUTTON_CLICKED);
		GameController.CloseManagePanel(GameDialogPanelType.OptionsDialog);
		GameController.ShowManagePanel(GameDialogPanelType.FacebookOptionsPanel, TweeningType.Scale);
	}
}
