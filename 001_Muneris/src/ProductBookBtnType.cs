/// <summary>
/// Product book buttons: closing, paging and adding coins or points.
/// </summary>
public enum ProductBookBtnType{
	Close,
	Back,
	PreviousPage,
	NextPage,
	AddCoins,
	AddPoints,
}
