/*
 * Turns premium coins into basic coins and routes purchase and offer-wall buttons. A pack button's
 * index picks an amount from ConvertPack, and the player's premium balance in GameData is checked
 * against it. CurrencyController then performs the exchange using its rate table keyed by that
 * amount, and the game view is refreshed; a short balance opens a dialog instead. Purchase buttons
 * play a click, then either hand a product index to PurchaseManager or choose an offer wall by
 * platform, and they always end with a view refresh.
 */
using UnityEngine;

public class ConvertAndPurchaseController : MonoBehaviour {

    /// <summary>
    /// Premium-coin cost of Pack0 to Pack5, by index; each value, as a string, must be a key in
    /// CurrencyController.CurrencyRatioOfPremium or the conversion throws.
    /// </summary>
    public static int[] ConvertPack = new int[] { 50, 100, 200, 500, 1000, 5000 };
	
	public static int[] ConvertPackKindle = new int[] { 5000, 10000, 22000, 60000, 130000, 700000 };

    #region Convert Methods

    /// <summary>
    /// Overload for the fixed packs; it passes an amount of 0, which only CustomPack reads.
    /// </summary>
    public static void ConvertPCoinsToCoins(ConvertGameCoinsBtnType cgcbt, bool isConvertToPP)
    {
        ConvertPCoinsToCoins(cgcbt, 0, isConvertToPP);
    }

    public static void ConvertPCoinsToCoins(ConvertGameCoinsBtnType cgcbt,int amount,  bool isConvertToPP)
    {
        switch (cgcbt)
        {
            case ConvertGameCoinsBtnType.Pack0:
                ConvertPPToCoins(0);
                break;
            case ConvertGameCoinsBtnType.Pack1:
                ConvertPPToCoins(1);
                break;
            case ConvertGameCoinsBtnType.Pack2:
                ConvertPPToCoins(2);
                break;
            case ConvertGameCoinsBtnType.Pack3:
                ConvertPPToCoins(3);
                break;
            case ConvertGameCoinsBtnType.Pack4:
                ConvertPPToCoins(4);
                break;
            case ConvertGameCoinsBtnType.Pack5:
                ConvertPPToCoins(5);
                break;

            // A custom pack is amount multiples of the first pack: with amount 3 it needs 150
            // premium coins, spends 150 and grants three times the coins listed for key "50".
            case ConvertGameCoinsBtnType.CustomPack:
                if (GameData.CurrentPlayerData.premiumCoins >= amount * ConvertPack[0])
                {
                    FlurryController.LogEvent("Convert Coins", "All", "Custom Pack");
                    CurrencyController.CustomConvertCoins(ConvertPack[0] * amount, amount, ConvertPack[0].ToString());
                    GameController.UpdateGameView();
                }
                else
                {
                    GameController.ShowManagePanel(GameDialogPanelType.NotEnoughPremiumCoinsDialog);
                }
                break;
          
        }
    }

    public static void ConvertPPToCoins(int pack)
    {
        // The balance is read from GameData, while the spend updates CurrencyController's own
        // dictionary; a pack index outside 0 to 5 throws.
        if (GameData.CurrentPlayerData.premiumCoins < ConvertPack[pack])
        {
            // Kindle shows a plain message, while other platforms send the player to the purchase
            // dialog to buy more.
            if (CurrentPlatformSetting.currentPlatform == Platform.Kindle)
            {
                GameController.ShowManagePanel(GameDialogPanelType.MsgDialog2, "You don't have enough coins!");
            }
            else
            {
                GameController.ShowManagePanel(GameDialogPanelType.PurchaseDialog);
            }
        }
        else
        {

            // For pack 2 this spends 200 premium coins and adds the basic coins of the "200" rate
            // entry; the dialog text reads the same entry, so it shows the amount just added.
            CurrencyController.ConvertCoins(ConvertPack[pack]);
            FlurryController.LogEvent("Convert Coins", "All", ConvertPack[pack].ToString());
            ShowRecieveBox("You've received " + CurrencyController.CurrencyRatioOfPremium[ConvertPack[pack].ToString()].basicCoinsConvertedTo + " coins!");

            GameController.UpdateGameView();

        }
    }

    public static void ConvertCoinsToPP(int pack)
    {
    }
    #endregion

    #region Purchase System Method

   
    /// <summary>
    /// Dispatches a purchase-screen button; Product0 to Product5 buy the in-app product with the
    /// same index.
    /// </summary>
    public static void PurchasePremiumCoins(PurchaseBtnType pbt) 
    {
        OptimizationUtils.UnloadResourceAssets(260f);
        switch (pbt)
        {

            case PurchaseBtnType.Product0:
                AudioController.PlayOneShot(AudioController.BUTTON_CLICKED);  
                PurchaseManager.PurchaseInAppProduct(0);
                break;
            case PurchaseBtnType.Product1:
                AudioController.PlayOneShot(AudioController.BUTTON_CLICKED);  
                PurchaseManager.PurchaseInAppProduct(1);
                break;
            case PurchaseBtnType.Product2:
                AudioController.PlayOneShot(AudioController.BUTTON_CLICKED);  
                PurchaseManager.PurchaseInAppProduct(2);
                break;
            case PurchaseBtnType.Product3:
                AudioController.PlayOneShot(AudioController.BUTTON_CLICKED);  
                PurchaseManager.PurchaseInAppProduct(3);
                break;
            case PurchaseBtnType.Product4:
                AudioController.PlayOneShot(AudioController.BUTTON_CLICKED);  
                PurchaseManager.PurchaseInAppProduct(4);
                break;
            case PurchaseBtnType.Product5:
                AudioController.PlayOneShot(AudioController.BUTTON_CLICKED);  
                PurchaseManager.PurchaseInAppProduct(5);
                break;

            case PurchaseBtnType.Tapjoy:
                AudioController.PlayOneShot(AudioController.BUTTON_CLICKED);

                // Tapjoy offers open directly on Kindle, other Android builds show the offer-wall
                // panel, and any other runtime opens the Muneris offer wall with
                // TestTakeoverDelegate, whose callbacks only log and agree to show once loaded.
                if (Application.platform == RuntimePlatform.Android)
                {
                    if (CurrentPlatformSetting.currentPlatform == Platform.Kindle)
                    {
                        PurchaseManager.DisplayTapjoyOffers();
                    }
                    else
                    {
                        GameController.ShowManagePanel(GameDialogPanelType.AndroidOfferWall);
                    }
                }
                else
                {
                    Muneris.Manager.ShowOfferWall(new TestTakeoverDelegate());
                }


                break;
            // Offer1 and Offer2 do nothing off Android and, unlike the other buttons, play no
            // click sound.
            case PurchaseBtnType.Offer1:
                
                if (Application.platform == RuntimePlatform.Android)
                {

                    PurchaseManager.DisplayTapjoyOffers();
                }
                break;
            case PurchaseBtnType.Offer2:
                
                if (Application.platform == RuntimePlatform.Android)
                {
                    PurchaseManager.DisplayW3iOffers();
                }
                break;
        }
        // Runs after every case, including those that did nothing.
        GameController.UpdateGameView();
    }

    public static void ToPurchasePage()
    {
        GameController.ShowManagePanel(GameDialogPanelType.PurchaseDialog);
    }

    public static void ToConvertPage()
    {
        GameController.ShowManagePanel(GameDialogPanelType.ConventCoinsDialog);
    }
    /// <summary>
    /// ConvertPPToCoins uses this to report the coins received.
    /// </summary>
    public static void ShowRecieveBox(string msg)
    {
        GameController.ShowManagePanel(GameDialogPanelType.MsgDialog, msg);
    }
    #endregion
}
