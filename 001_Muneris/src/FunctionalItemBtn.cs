using UnityEngine;

/// <summary>
/// Sets a functional item of the store to work.
/// </summary>
public class FunctionalItemBtn : GUI3D {
	public FunctionalItemType functionalItemType;

	void FingerBegin(FingerTouch fingerTouch) {
		AudioController.PlayOneShot(AudioController.BUTTON_CLICKED);
		FunctionalItemManager.Use(functionalItemType);
	}
}
