/*
 * Touch button that passes its configured button type to the VIP dialog controller when touched.
 */
using UnityEngine;

public class VIPDIalogBtn : GUI3D {
	public VIPDialogController vipDialogController;
    public VIPDialogBtnType vipDialogBtn;

	private void FingerBegin(FingerTouch fingerTouch){
		ClickButton();
	}

	private void ClickButton(){
		vipDialogController.clickedBtn(vipDialogBtn);
	}

}
