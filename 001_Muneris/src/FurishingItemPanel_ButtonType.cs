/// <summary>
/// Furnishing item panel actions: rotate, store, sell, buy and place, numbered from zero.
/// </summary>
public enum FurishingItemPanel_ButtonType{
	Rotate=0,
	Store,
	Sell,
	Buy,
	Place
}
