/*
 * After each frame's updates, copies the main camera's rotation onto this object.
 */
using UnityEngine;

public class AlignWithMainCam : MonoBehaviour
	{
	void LateUpdate()
		{
		if (Camera.main)
		{
			transform.eulerAngles = Camera.main.transform.eulerAngles;
		}
		}
	}
