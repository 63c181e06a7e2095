/*
 * A conversion pack button: touching it passes its pack type to ConvertAndPurchaseController,
 * while a custom pack first disables its owning panel and also passes buyAmount as the number of
 * smallest packs to convert.
 */
using UnityEngine;

public class ConvertGameCoinsBtn : GUI3D_Button {
	public GameDialogPanel belongedPanel;
	public ConvertGameCoinsBtnType convertGameCoinsBtnType;
	public bool isConvertToPP;
	public int buyAmount;

	void FingerBegin(FingerTouch fingerTouch) {
		ClickButton();
	}


	private void ClickButton ()
	{
		if(convertGameCoinsBtnType != ConvertGameCoinsBtnType.CustomPack)
		{
			ConvertAndPurchaseController.ConvertPCoinsToCoins(convertGameCoinsBtnType,isConvertToPP);
		}
		else
		{
			//custom
			belongedPanel.enable(false);
			ConvertAndPurchaseController.ConvertPCoinsToCoins(convertGameCoinsBtnType, buyAmount, isConvertToPP);
		}
	}

}
