/// <summary>
/// A book type plus its category keys, of which the controller uses four at most.
/// </summary>
public class ProductBookData  {
	public string productBookType;
	public string[] productAvailableCategory;
}
