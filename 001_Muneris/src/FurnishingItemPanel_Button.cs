/*
 * On a finger-down touch, plays the click sound and raises the static OnButtonClicked event with
 * this button's configured type. Listeners on the class hear clicks from every instance.
 */
using UnityEngine;
using System;

public class FurnishingItemPanel_Button : GUI3D_Button
{
    public FurishingItemPanel_ButtonType furishingItemPanel_BtnType;

    public static event Action<FurishingItemPanel_ButtonType> OnButtonClicked;

    private void FingerBegin(FingerTouch fingerTouch)
    {
        ClickButton();
    }

    private void ClickButton()
    {
        AudioController.PlayOneShot(AudioController.BUTTON_CLICKED);
        // Guards against invoking the event when no listener has subscribed.
        if (OnButtonClicked != null)
        {
            OnButtonClicked(furishingItemPanel_BtnType);
        }
    }
};
