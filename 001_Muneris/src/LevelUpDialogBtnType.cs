/// <summary>
/// Buttons of the level-up dialog; Close is the only one.
/// </summary>
public enum LevelUpDialogBtnType{
	Close,
}
