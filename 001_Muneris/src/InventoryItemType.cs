/// <summary>
/// Kind of market item; Staff items never appear in the market book.
/// </summary>
public enum InventoryItemType{
	Furniture,
	Functional,
	Staff,
}
