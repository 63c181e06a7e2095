/*
 * Forwards its QuestBtnType to the dialog controller. The open-dialog type fires on touch begin;
 * every other type fires on touch end.
 */
using UnityEngine;

public class QuestBtn : GUI3D_Button {
	public QuestBtnType questBtnType;
	public QuestDialogViewController questDialogViewController;
	
	public override void TouchEndAction()
	{
		if(questBtnType != QuestBtnType.OpenQuestDialog)
			questDialogViewController.clickedBtn(questBtnType);
	}
	
	public override void TouchBeginAction()
	{
		if(questBtnType == QuestBtnType.OpenQuestDialog)
			questDialogViewController.clickedBtn(questBtnType);
	}
		
}
