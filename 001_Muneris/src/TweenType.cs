/// <summary>
/// TweenController knows four movements; the other names are the same movements as their callers name them.
/// </summary>
public enum TweenType{
	ActiveDisplay = 0,
	DeactiveDisplay = 1,
	ScaleDisplay = 2,
	ScaleHide = 3,
	MoveDisplay = ActiveDisplay,
	Show = ActiveDisplay,
	OpenUp_Tween = ActiveDisplay,
	FadeIn = ActiveDisplay,
	MoveHide = DeactiveDisplay,
	Hide = DeactiveDisplay,
	CloseUp_Tween = DeactiveDisplay,
	FadeOut = DeactiveDisplay,
	PopupOut = ScaleDisplay,
	PopupIn = ScaleHide
}
