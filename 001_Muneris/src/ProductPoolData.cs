/// <summary>
/// Dishes left on the counter at col,row, with the pool item and the product they came from.
/// </summary>
public class ProductPoolData {
	public string poolCategoryIndex;
	public string poolItemIndex;
	public string lifeCycleCategoryIndex;
	public string lifeCycleItemIndex;
	public int quantity;
	public int col;
	public int row;
}
