using UnityEngine;

/// <summary>
/// Page and close buttons of the staff book: pageStep -1 or 1 turns the page, 0 closes the book.
/// </summary>
public class StaffBookBtn : GUI3D {

	public int pageStep;

	void FingerBegin(FingerTouch fingerTouch){
		AudioController.PlayOneShot(AudioController.BUTTON_CLICKED);
		if(pageStep == 0){
			StaffBookController.CloseStaffBook();
		}else{
			StaffBookController.ChangePage(pageStep);
		}
	}
}
