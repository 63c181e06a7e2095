/*
 * Touch-begin button that reports its remind icon type to RemindSystem.
 */
using UnityEngine;

public class RemindBtn : GUI3D 
{
	public RemindIconType remindIconType;
	
	private void FingerBegin(FingerTouch fingerTouch)
	{
		ClickButton();
	}
	
	void ClickButton()
	{
		RemindSystem.ClickedBtn(remindIconType);
	}

}
