/*
 * Forwards a finger touch-down, not a release, to the controller as this button's type.
 */
using UnityEngine;

public class LevelUpDialogBtn : MonoBehaviour {
	
	public LevelUpDialogBtnType levelUpDialogBtnType;
	public LevelUpDialogController levelUpDialogController;
	
	void FingerBegin(FingerTouch fingerTouch){
		ClickButton();
	}
	
	private void ClickButton(){
		levelUpDialogController.clickedOptionsBtn(levelUpDialogBtnType);
	}
	
}
