using UnityEngine;

/// <summary>
/// A switch of the options page: a touch flips its option through the OptionsController.
/// </summary>
public class OptionsBtn : GUI3D
{
	public OptionsBtnType optionsBtnType;
	public OptionsController optionsController;

	void FingerBegin(FingerTouch fingerTouch)
	{
		optionsController.clickedBtn(optionsBtnType);
	}
}
