using UnityEngine;

/// <summary>
/// A buy button of the expand area dialog: pay with coins or with premium coins.
/// </summary>
public class ExpandAreaBuyBtn : GUI3D {
	public ExpandAreaBuyBtnType expandAreaBuyBtnType;
	public ExpandAreaDialogController dialogController;

	void FingerBegin(FingerTouch fingerTouch) {
		dialogController.clickedExpandAreaBuyBtn(expandAreaBuyBtnType);
	}
}
