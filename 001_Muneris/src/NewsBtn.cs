/*
 * Passes a touch on this 3D button, with its button type, to NewsSystem.
 */
using UnityEngine;

public class NewsBtn : GUI3D
{
	public NewsBtnType newsBtnType;
	public NewsSystem newsSystem;
	
	private void FingerBegin (FingerTouch fingerTouch)
	{
		ClickButton();
	}
	
	private void ClickButton()
	{
		newsSystem.clickedBtn(newsBtnType);
	}

}
