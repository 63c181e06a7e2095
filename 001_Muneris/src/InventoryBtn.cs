using UnityEngine;

/// <summary>
/// A button of the market book: an item slot, a page or category turn, the market/storage tabs,
/// hiding the book, or closing it to leave design mode.
/// </summary>
public class InventoryBtn : GUI3D {
	public enum BtnType {
		Slot,
		NextPage,
		PrevPage,
		NextCategory,
		PrevCategory,
		MarketTab,
		StorageTab,
		ToggleBook,
		Close,
	}

	public BtnType btnType;
	public int slotIndex;
	public TextMesh label;

	// The selection happens when the finger lifts, so the next touch drags the new item.
	void FingerEnd(FingerTouch fingerTouch) {
		AudioController.PlayOneShot(AudioController.BUTTON_CLICKED);
		InventorySystem.ClickedBtn(this);
	}
}
