/*
 * Shows or hides one dialog and registers itself on Awake with GameController under its panelType.
 * Each real show or hide runs the chosen tween on the dialog's contents, then adds this object to
 * GameController's open-dialog tracking or removes it from there.
 */
using UnityEngine;

public class GameDialogPanel : MonoBehaviour
{

    public GameDialogPanelType panelType;
    public GameObject contentContainer;				// Parent GameObject that contains the dialog
    public TweenElement tweenElement;				// Information on how the dialog should be animated.

    public DialogInfo dialogInfo;					// Callbacks for the dialog
    GameState _previousGameState;
    public Renderer dialogBg;
    private void Awake()
    {
        GameController.RegisterManagePanel(panelType, this);
    }

    public void enable(bool b)
    {
        // With no tweening type given, the dialog appears or disappears at once, without
        // animation.
        enable(b, TweeningType.Hide);
    }

    public void enable(bool b, TweeningType tt)
    {
        enable(b, tt, true);
    }

    /* b - true to show dialog
     * b - false to hide dialog
     * tt - type of tweening
     */
    public void enable(bool b, TweeningType tt, bool isReturnGameState)
    {
        // Returning when the state already matches keeps every AddDialog paired with one
        // DeductDialog.
        if (b == contentContainer.active)
        {
            return;
        }

        if (tt == TweeningType.Alpha)
        {
            TweenController.TweenMovement(tweenElement, b ? TweenType.FadeIn : TweenType.FadeOut);
        }
        else if (tt == TweeningType.Scale)
        {
            TweenController.TweenMovement(tweenElement, b ? TweenType.PopupOut : TweenType.PopupIn);
        }
        else if (tt == TweeningType.Hide)
        {
            TweenController.NoTweenMovementDispaly(tweenElement, b ? TweenType.Show : TweenType.Hide);
        }

        if (b)
        {
            GameController.AddDialog(gameObject);
        }
        else
        {
            GameController.DeductDialog(gameObject);
            if (dialogBg != null)
            {
                // Hiding clears the background renderer's material.
                dialogBg.material = null;
            }

        }
    }

    /// <summary>
    /// Button handlers copy the callback before calling this, so the callback still runs after the
    /// fields are cleared.
    /// </summary>
    public void removeListener()
    {
        dialogInfo.yesAction = null;
        dialogInfo.noAction = null;
    }
}
