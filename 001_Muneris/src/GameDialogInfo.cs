using System;
using UnityEngine;

/// <summary>
/// Holds the two text meshes that show a dialog's messages.
/// </summary>
public class GameDialogInfo : MonoBehaviour
{
    public TextMesh description1;
    public TextMesh description2;
}

/// Parameters to the GameDialogPanel
[Serializable]
public class DialogInfo
{
    /// <summary>
    /// These two strings carry the dialog's text.
    /// </summary>
    public string descirption1;
    public string descirption2;
    public EmptyDelegate yesAction;			// Set to null to avoid calling yesAction
    public EmptyDelegate noAction;			// Set to null to avoid calling noAction

    public delegate void EmptyDelegate();
}
