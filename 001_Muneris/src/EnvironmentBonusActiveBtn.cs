/*
 * Touch button that forwards only the first touch to the bonus system; later touches are ignored.
 */
using UnityEngine;

public class EnvironmentBonusActiveBtn : GUI3D {
	public EnvironmentBonusSystem environmentBonusSystem;
	private bool _isClicked = false;

	private void FingerBegin(FingerTouch fingerTouch){
		ClickButton();
	}

	private void ClickButton(){
		if (!_isClicked) {
			environmentBonusSystem.clickedActive ();
			_isClicked = true;
		}
	}
}
