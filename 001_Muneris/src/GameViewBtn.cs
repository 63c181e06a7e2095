/*
 * Forwards the first touch on this 3D button to the assigned GameView, together with its button
 * type.
 */
using UnityEngine;

public class GameViewBtn : GUI3D {

	public GameView gameView;

	public GameViewBtnType gameViewBtnType;

	void FingerBegin (FingerTouch fingerTouch){
		gameView.onGameViewBtnClicked(gameViewBtnType);
	}
}
