using UnityEngine;

/// <summary>
/// Holds the scene's cameras, one per CameraType, so static callers can switch them on and off.
/// </summary>
public class CameraManager : MonoBehaviour
{
	public Camera[] cameras;		// indexed by CameraType

	private static CameraManager _Instance;

	void Awake()
	{
		_Instance = this;
	}

	public static void EnableCam(CameraType ct, bool b)
	{
		_Instance.cameras[(int)ct].enabled = b;
	}
}
