/*
 * Sets the screen sleep timeout to zero except on debug Android builds, and each frame follows the
 * device between the two landscape orientations.
 */
using UnityEngine;

public class MobileSettings : MonoBehaviour {
	// Use this for initialization
	private void Awake () {
		if (CurrentPlatformSetting.currentPlatform != Platform.DebugOnAndroid)
			Screen.sleepTimeout = 0;
	}
	
	// Update is called once per frame
	private void Update () {
		// Any other device orientation, such as portrait or face up, leaves the screen orientation
		// unchanged.
		if (Input.deviceOrientation == DeviceOrientation.LandscapeRight) {
			Screen.orientation = ScreenOrientation.LandscapeRight;
		} else if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft) {
			Screen.orientation = ScreenOrientation.LandscapeLeft;
		}
	}
}
