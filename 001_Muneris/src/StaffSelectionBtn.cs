/*
 * On a finger-down touch, passes this button's configured type to the linked StaffSelection's
 * clickedSelectionBtn.
 */
using UnityEngine;

public class StaffSelectionBtn : GUI3D {

    public StaffSelection staffSelection;

    public StaffSelectionBtnType staffSelectionBtnType;

    private void FingerBegin(FingerTouch fingerTouch){
        ClickButton();
    }

    private void ClickButton(){
        staffSelection.clickedSelectionBtn(staffSelectionBtnType);
    }
}
