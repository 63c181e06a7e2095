/*
 * Registers itself in ProductCreator's shared panel map under managedProductLifeCycleState at
 * Awake, so creators in that state open it. enable tweens it open or shut, adds or removes it as a
 * dialog and swaps its background material. Opening shows the tutor object only while tutor step 4
 * is needed, and closing hides it.
 */
using UnityEngine;

public class ProductCreatorManagePanel : MonoBehaviour {
	
	public ProductLifeCycleState managedProductLifeCycleState;
	public GameObject contentContainer;
	public GameObject tutor;
	public TweenElement tweenElement;
	public Renderer bgDialog;
	
	
		
	static string dialogPath = "UI/Materials/btn_generics_5";
	
	void Awake(){
		ProductCreator.SetManagePanel(managedProductLifeCycleState, this);
	}
	
	public void enable(bool b){
		TweenController.NoTweenMovementDispaly(tweenElement, b?TweenType.OpenUp_Tween:TweenType.CloseUp_Tween);
		
		if(b==true){
			GameController.AddDialog(gameObject);
			bgDialog.material = Resources.Load(dialogPath) as Material;
			
			
			if(TutorSystem.checkNeedTutor(4)&&tutor!=null){
				tutor.SetActiveRecursively(true);
			}else if(tutor!=null){
				tutor.SetActiveRecursively(false);
			}
			
		}else{
			if(tutor && tutor.active){
				tutor.SetActiveRecursively(false);
			}
			
			GameController.DeductDialog(gameObject);
			bgDialog.material = null;
		}
	}
}
