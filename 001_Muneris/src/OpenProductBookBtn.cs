/*
 * Touching this 3D button opens the product book named by productBookType.
 */
using UnityEngine;

public class OpenProductBookBtn : GUI3D {
	public string productBookType;
	
	void FingerBegin(FingerTouch fingerTouch){
		ClickButton();
	}
	
	void ClickButton(){
		ProductSystem.InitProductBook(productBookType);
	}
}
