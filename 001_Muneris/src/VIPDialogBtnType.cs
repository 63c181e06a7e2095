/// <summary>
/// What a VIP dialog button does: turn the page, or close the info or selection page.
/// </summary>
public enum VIPDialogBtnType{
	PreviousPage,
	NextPage,
	InfoPageClose,
	SelectionPageClose,
}
