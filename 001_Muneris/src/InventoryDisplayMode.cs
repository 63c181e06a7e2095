/// <summary>
/// How the market book shows: only HalfDisplay draws it.
/// </summary>
public enum InventoryDisplayMode{
	NotDisplayed,
	HalfDisplay,
	Close,
}
