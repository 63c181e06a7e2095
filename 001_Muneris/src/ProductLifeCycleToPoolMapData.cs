/// <summary>
/// Which pool item a finished life-cycle item becomes on a counter.
/// </summary>
public class ProductLifeCycleToPoolMapData {
	public string categoryIndex;
	public string itemIndex;
	public string poolCategoryIndex;
	public string poolItemIndex;
}
