/// <summary>
/// Plain data record: category and item indices, row and column counts, and an order value.
/// </summary>
public class ExpansionBluePrint 
{
	public string categoryIndex;

	public string itemIndex;

	public int rows;

	public int cols;

	public int order;
}
