using UnityEngine;

/// Example on how to manage a dialog button.
/// When clicked it will call the ClickAction of the GameDialogPanel.
public class GameDialogPanel_Button : MonoBehaviour
{
    public GameDialogPanel belongedPanel;						// Which GameDialogPanel handle the event?
    public ManageType manageType;								// is this a button  "Yes", or "No"? Do we Want to Hide the dialog?
    /// <summary>
    /// For Yes and No, the panel is hidden and the callbacks are cleared before the callback runs,
    /// so a callback that opens the same panel again with new actions keeps them.
    /// </summary>
    private void FingerEnd()
    {
        switch (manageType)
        {
            case ManageType.BuyPremiumCoins:
                AudioController.PlayOneShot(AudioController.BUTTON_CLICKED);
                belongedPanel.enable(false);
                // Hides this dialog before opening the purchase page.
                ConvertAndPurchaseController.ToPurchasePage();
                break;
            case ManageType.Quit:
                AudioController.PlayOneShot(AudioController.BUTTON_CLOSE);
                belongedPanel.enable(false);
                break;
                      
            case ManageType.ScaleQuit:
                AudioController.PlayOneShot(AudioController.BUTTON_CLOSE);
                belongedPanel.enable(false, TweeningType.Scale);
                break;
            case ManageType.Yes:
                AudioController.PlayOneShot(AudioController.BUTTON_CLOSE);
                belongedPanel.enable(false);
                DialogInfo.EmptyDelegate yesAction = belongedPanel.dialogInfo.yesAction;
                belongedPanel.removeListener();
                if (yesAction != null)
                {
                    yesAction();
                }
                break;

            case ManageType.No:
                AudioController.PlayOneShot(AudioController.BUTTON_CLOSE);
                belongedPanel.enable(false);
                DialogInfo.EmptyDelegate noAction = belongedPanel.dialogInfo.noAction;
                belongedPanel.removeListener();
                if (noAction != null)
                {
                    noAction();
                }
                break;
        }                
    }

    // button hide the dialogpanel if clicked
    public enum ManageType
    {
        Quit,           // determines if a button hides the dialog when clicked
        BuyPremiumCoins,
        ScaleQuit,
        Yes,            // determines if a Yes button hides the dialog and perform "Yes" callback when clicked
        No              // determines if a No button hides the dialog and perform "No" callback when clicked
    }
}
