/*
 * Touch button for one VIP slot; the dialog controller fills its name, icon and lock, and a touch
 * opens that VIP's info.
 */
using UnityEngine;

public class VIPDialogSelectionBtn : GUI3D_Button {
	public VIPDialogController vipDialogController;
	public string vipName;

	public Renderer btnIcon;
	public GameObject lockIcon;

	private void FingerBegin(FingerTouch fingerTouch){
		ClickButton();
	}

	private void ClickButton(){
		vipDialogController.clickedSelectionBtn(vipName);
	}
}
