/*
 * Button that forwards a touch to TutorSystem with its configured button type.
 */
using UnityEngine;

public class TutorBtn : GUI3D {
	public TutorBtnType tutorBtnType;
	
	public TutorSystem tutorSystem;
		
	void FingerBegin(FingerTouch fingerTouch){
		ClickButton();
	}
	
	void ClickButton(){
		tutorSystem.clicked(tutorBtnType);		
	}
}
