using System;
using UnityEngine;

/// <summary>
/// The options page: sound effects, music and high resolution. The saved choices are announced at
/// Start; a click flips one, saves the options and announces it. GameController applies them.
/// </summary>
public class OptionsController : MonoBehaviour
{
	public static event Action<OptionsBtnType, bool> OnChangeOptionsState;

	public TextMesh[] tm_states;		// "ON"/"OFF", indexed by OptionsBtnType

	void Start()
	{
		foreach (OptionsBtnType obt in Enum.GetValues(typeof(OptionsBtnType)))
			changeState(obt, IsOn(obt));
	}

	public void clickedBtn(OptionsBtnType obt)
	{
		AudioController.PlayOneShot(AudioController.BUTTON_CLICKED);
		bool isOn = !IsOn(obt);
		switch (obt)
		{
		case OptionsBtnType.SFX:
			GameData.OptionsDatas.canSFX = isOn;
			break;
		case OptionsBtnType.BGM:
			GameData.OptionsDatas.canBGM = isOn;
			break;
		case OptionsBtnType.HighResolution:
			GameData.OptionsDatas.isHighRes = isOn;
			break;
		}
		GameData.SaveOptionsData();
		changeState(obt, isOn);
	}

	public static bool IsOn(OptionsBtnType obt)
	{
		switch (obt)
		{
		case OptionsBtnType.SFX:
			return GameData.OptionsDatas.canSFX;
		case OptionsBtnType.BGM:
			return GameData.OptionsDatas.canBGM;
		default:
			return GameData.OptionsDatas.isHighRes;
		}
	}

	private void changeState(OptionsBtnType obt, bool isOn)
	{
		tm_states[(int)obt].text = isOn ? "ON" : "OFF";
		if (OnChangeOptionsState != null)
			OnChangeOptionsState(obt, isOn);
	}
}
