using UnityEngine;

/// <summary>
/// The free rotation button: a tap opens or closes free-cam mode, which shows the free-cam buttons.
/// Leaving the mode stores the camera angles in the options, unless SaveAfterEdit is off (as during
/// the VIP close-up).
/// </summary>
public class FreeCamController : GUI3D
{
	public static bool SaveAfterEdit = true;

	private static bool _IsFreeCamMode;

	void FingerBegin(FingerTouch fingerTouch)
	{
		AudioController.PlayOneShot(AudioController.BUTTON_CLICKED);
		EnableFreeCamMode(!_IsFreeCamMode);
	}

	public static void EnableFreeCamMode(bool b)
	{
		if (_IsFreeCamMode && !b && SaveAfterEdit)
		{
			TouchOrbit touchOrbit = GameController.GetInstance().touchOrbit;
			GameData.OptionsDatas.camAngleX = touchOrbit.x;
			GameData.OptionsDatas.camAngleY = touchOrbit.y;
			GameData.SaveOptionsData();
		}
		_IsFreeCamMode = b;
		NavigationPanelController.ShowFreeCamBtnsGroup(b);
	}
}
