using UnityEngine;

/// <summary>
/// The tappable object of a running interactive event.
/// </summary>
public class InteractiveEventItem : GUI3D {
	public InteractiveEventData data;

	void FingerBegin(FingerTouch fingerTouch) {
		InteractiveEventSystem.FinishEvent(this);
	}
}
