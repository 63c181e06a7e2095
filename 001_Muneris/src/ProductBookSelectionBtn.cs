/*
 * Press feedback and selection for one product slot. Touch-down tweens the slot to ScaleRatio of
 * the scale captured in Start over duringTime. Release stops those tweens, scales back, and then
 * asks the controller to select the slot's product. The slot's indexes are the ones written into
 * productBookSelectionInfo by updateProduckBookPage.
 */
using UnityEngine;

public class ProductBookSelectionBtn : GUI3D {

	public ProductBookSelectionInfo productBookSelectionInfo;
	public ProductBookController productBookController;

	public float ScaleRatio = 0.85f;
	public float duringTime = 0.5f;
	private Vector3 _orgScale;

	//seclect distance
	private float scrollStartPoint;
	private float scrollingPoint;
	private float scrollLenght;
	
	void Start(){
		_orgScale = gameObject.transform.localScale;
	}
	
	void FingerBegin(FingerTouch fingerTouch){
		ClickButton(fingerTouch);
	}
	
	private void ClickButton(FingerTouch fingerTouch){
		pressed();
	}
	
	void FingerEnd(FingerTouch fingerTouch){
		touchEndAction();
	}
	
	private void touchEndAction(){
		handsUp();
		productBookController.selectedProduct(productBookSelectionInfo.categoryIndex, productBookSelectionInfo.itemIndex);
	}
	
	private void pressed(){
		iTween.ScaleTo(gameObject, iTween.Hash("x",_orgScale.x*ScaleRatio,"y",_orgScale.y*ScaleRatio,"z",_orgScale.z*ScaleRatio,"time", duringTime));
	}
	
	private void handsUp(){
		iTween.Stop(gameObject);
		iTween.ScaleTo(gameObject, iTween.Hash("x",_orgScale.x,"y",_orgScale.y,"z",_orgScale.z,"time", duringTime));
	}
}
