/// <summary>
/// What a tutorial button does: go to its target or close the dialog.
/// </summary>
public enum TutorBtnType{
	ToTarget,
	CloseDialog,
}
