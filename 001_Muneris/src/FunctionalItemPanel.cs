using UnityEngine;

/// <summary>
/// The HUD panel with a button for each functional item; a robot's button shows only once the
/// robot stands in the store.
/// </summary>
public class FunctionalItemPanel : MonoBehaviour {
	public GameObject panel;
	public FunctionalItemBtn[] btns;

	private bool _isOn;

	void Awake() {
		FunctionalItemManager.Register(this);
		panel.SetActiveRecursively(false);
	}

	public void togglePanel() {
		enable(!_isOn);
	}

	public void enable(bool b) {
		_isOn = b;
		panel.SetActiveRecursively(b);
		if (b) {
			foreach (FunctionalItemBtn btn in btns) {
				btn.gameObject.SetActiveRecursively(FunctionalItemManager.HaveItem(btn.functionalItemType));
			}
		}
	}
}
