/*
 * Passes its page number to clickedCategory as a category index, where 0 means ALL.
 */
using UnityEngine;

public class ProductBookPageBtn : GUI3D {
	
	public ProductBookController productBookController;
	public int page;
	
	void FingerBegin(FingerTouch fingerTouch){
		productBookController.clickedCategory(page);
	}
	
}
