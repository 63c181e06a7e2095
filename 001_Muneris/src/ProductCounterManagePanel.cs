/*
 * Registers itself under panelType in ProductCounter's shared panel map at Awake, so counters can
 * open it; enable tweens it open or shut, adds or removes it as a dialog and swaps its background
 * material.
 */
using UnityEngine;

public class ProductCounterManagePanel : MonoBehaviour {
	
	public ProductCounterManageType panelType;
	public GameObject contentContainer;
	public TweenElement tweenElement;
	public Renderer bgDialog;
	
	
		
	string dialogPath = "UI/Materials/btn_generics_5";
	
	
	void Awake(){
		ProductCounter.SetManagePanel(panelType, this);
	}
	
	public void enable(bool b){
		TweenController.NoTweenMovementDispaly(tweenElement, b?TweenType.OpenUp_Tween:TweenType.CloseUp_Tween);
		if(b==true){
			GameController.AddDialog(gameObject);
			bgDialog.material = Resources.Load(dialogPath) as Material;			
		}else{
			GameController.DeductDialog(gameObject);
			bgDialog.material = null;
		}
	}
	
}
