/*
 * On touch-down, grants exactly the experience missing for the next level. For example, needing
 * 500 with 320 grants 180.
 */
using UnityEngine;

public class addExp : GUI3D {

	void FingerBegin(FingerTouch fingerTouch){
		ClickButton();
	}
	
	private void ClickButton() {
		GameController.GainExp(GameController.GetLevelRequiredExp(GameData.CurrentPlayerData.playerLevel+1)-GameData.CurrentPlayerData.playerExp);
	}

}
