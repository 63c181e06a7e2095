/// <summary>
/// Kinds of button on the game view, one value per action.
/// </summary>
public enum GameViewBtnType{
	DesignMenu,
	MainMenu,
	StaffMenu,
	VIP_OK,
	ToTakePhotoMode,
	News,
	VisitNeighbour,
	BackHome,
	ToggleFunctionalItemPanel,
	Quest,
}
