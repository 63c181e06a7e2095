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
}
