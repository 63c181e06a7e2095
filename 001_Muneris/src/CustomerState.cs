/// <summary>
/// Customer visit stages in order, from entering through seating and product use to leaving, plus
/// None.
/// </summary>
public enum CustomerState{
	EnterShop,
	GoToReception,
	WaitAtReception,
	AskForChair,
	GoToChair,
	WaitToUseProduct,
	UseProduct,
	LeaveChair,
	LeaveShop,
	None
}
