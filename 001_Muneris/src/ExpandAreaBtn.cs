/*
 * A touch on this object forwards to MarketSystem.clickedExpandBtn.
 */
using UnityEngine;

public class ExpandAreaBtn : GUI3D {
    
    void FingerBegin(FingerTouch fingerTouch) {
		ClickButton ();
    }

	private void ClickButton ()
	{
		MarketSystem.clickedExpandBtn ();
	}
}
