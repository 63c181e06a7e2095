/*
 * On finger release, ClearCounter empties the currently selected product counter's pool; every
 * button type then closes the panel it belongs to.
 */
using UnityEngine;

public class ProductCounterManagePanel_Button : MonoBehaviour {

	public enum ManageType{
		Quit,
		ClearCounter,
	}
	
	public ProductCounterManagePanel belongedPanel;
	public ManageType manageType;
	
	
	void FingerEnd(){
		
		switch(manageType){
		case ManageType.ClearCounter:
			ProductSystem.CurrentSelectedProductCounter.clearProductPool();
			break;
		case ManageType.Quit:
			belongedPanel.enable(false);
			return;
		}
		
		belongedPanel.enable(false);
	}
	
}
