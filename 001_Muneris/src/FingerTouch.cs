using UnityEngine;

/// <summary>
/// One finger as FingerManager follows it, handed with every Finger* message to the object the
/// finger began on.
/// </summary>
public class FingerTouch
{
	public int fingerId;
	public Vector2 position;		// screen position this frame
	public Vector3 hitPt;			// world point the finger's ray last hit
	public GameObject target;		// object the finger began on
}
