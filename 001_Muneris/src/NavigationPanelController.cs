using UnityEngine;

/// <summary>
/// The camera navigation buttons: the navigation group, the free rotation button and the free-cam
/// button group. Shown at once, or slid in and out with their TweenElements.
/// </summary>
public class NavigationPanelController : MonoBehaviour
{
	public TweenElement te_navigationBtns;
	public TweenElement te_freeRotationBtn;
	public GameObject freeCamBtnsGroup;

	private static NavigationPanelController _Instance;

	void Awake()
	{
		_Instance = this;
	}

	public static void ShowNavigationBtns(bool isOn, bool isImmediately)
	{
		show(_Instance.te_navigationBtns, isOn, isImmediately);
	}

	public static void ShowFreeRotationBtn(bool isOn, bool isImmediately)
	{
		show(_Instance.te_freeRotationBtn, isOn, isImmediately);
	}

	public static void ShowFreeCamBtnsGroup(bool isOn)
	{
		_Instance.freeCamBtnsGroup.SetActiveRecursively(isOn);
	}

	private static void show(TweenElement te, bool isOn, bool isImmediately)
	{
		if (isImmediately)
			te.mainObject.SetActiveRecursively(isOn);
		else
			TweenController.TweenMovement(te, isOn ? TweenType.MoveDisplay : TweenType.MoveHide);
	}
}
