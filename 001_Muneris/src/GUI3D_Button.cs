using UnityEngine;

/// <summary>
/// A GUI3D button that turns the touch into TouchBeginAction when the finger goes down and
/// TouchEndAction when it lifts. A subclass that declares its own FingerBegin or FingerEnd
/// handles that message itself instead.
/// </summary>
public class GUI3D_Button : GUI3D
{
	void FingerBegin(FingerTouch fingerTouch)
	{
		TouchBeginAction();
	}

	void FingerEnd(FingerTouch fingerTouch)
	{
		TouchEndAction();
	}

	public virtual void TouchBeginAction()
	{
	}

	public virtual void TouchEndAction()
	{
	}
}
