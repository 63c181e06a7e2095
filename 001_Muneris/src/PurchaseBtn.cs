using UnityEngine;

/// <summary>
/// A button of the purchase dialog: buys its premium-coin pack or opens its offer wall.
/// </summary>
public class PurchaseBtn : GUI3D_Button {
	public PurchaseBtnType purchaseBtnType;

	// Called each time the purchase dialog opens; the button is ready again for a tap.
	public void init () {
		gameObject.active = true;
	}

	public override void TouchEndAction () {
		ConvertAndPurchaseController.PurchasePremiumCoins(purchaseBtnType);
	}
}
