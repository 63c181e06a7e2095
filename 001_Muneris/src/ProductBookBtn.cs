/*
 * Sends a finger touch-down to the product book controller as this button's type.
 */
using UnityEngine;

public class ProductBookBtn : GUI3D {
	
	public ProductBookBtnType productBookBtnType;
	public ProductBookController productBookController;
	
	void FingerBegin(FingerTouch fingerTouch){
		ClickButton();
	}

	private void ClickButton(){
		productBookController.clickedProductBook(productBookBtnType);
	}
	
}
