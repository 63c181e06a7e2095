/*
 * When a touch ends, deactivates the target object tree, then runs closeAction, an empty hook for
 * subclasses.
 */
using UnityEngine;

public class GeneralCloseBtn : GUI3D_Button {
	public GameObject toBeClosed;
	
	void FingerEnd(){
		toBeClosed.SetActiveRecursively(false);
		closeAction();
	}

	protected virtual void closeAction(){

	}
}
