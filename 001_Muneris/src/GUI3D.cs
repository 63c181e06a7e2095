using UnityEngine;

/// <summary>
/// Base of the buttons and touch areas in the 3D scene. Its object needs a collider on a layer of
/// a FingerManager, which sends it FingerBegin, FingerMove, FingerStay and FingerEnd (each with a
/// FingerTouch) and FingerCancel; a subclass declares the messages it handles.
/// </summary>
public class GUI3D : MonoBehaviour
{
}
