/*
 * Fills the level-up dialog's reward lines and handles its buttons. A zero amount hides that
 * reward's icon, while a nonzero amount shows the icon and number. Close plays the click and close
 * sounds, then disables the owning panel. Other button types do nothing.
 */
using UnityEngine;

public class LevelUpDialogController : MonoBehaviour {
	
	public TextMesh coinsText;
	public TextMesh pCoinsText;
	
	public GameObject coinsIcon;
	public GameObject pCoinsIcon;
	
	public GameDialogPanel belongedPanel;
	
	
	public void initLevelUpDialog(int upToLv, int coins, int pCoins){
		if(coins!=0){
			coinsIcon.SetActiveRecursively(true);
			coinsText.text = coins+"";
		}else{
			coinsIcon.SetActiveRecursively(false);
		}
		
		if(pCoins!=0){
			pCoinsIcon.SetActiveRecursively(true);
			pCoinsText.text = pCoins+"";
		}else{
			pCoinsIcon.SetActiveRecursively(false);
		}
	}
	
	public void clickedOptionsBtn(LevelUpDialogBtnType ludbt){
		
		switch(ludbt){
			
		case LevelUpDialogBtnType.Close:
			AudioController.PlayOneShot(AudioController.BUTTON_CLICKED);
			AudioController.PlayOneShot(AudioController.BUTTON_CLOSE);
			belongedPanel.enable(false);
			break;
		}
	}
	
	
}
