/*
 * Forwards a finger touch on this 3D GUI element to the linked coin pickup.
 */
using UnityEngine;

public class CoinsRewardDetector : GUI3D
{
	public CoinsReward coinsReward;
	
	private void FingerBegin (FingerTouch fingerTouch)
	{
		coinsReward.applyReward();
	}

}
