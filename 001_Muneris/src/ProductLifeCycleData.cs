using System;

/// <summary>
/// A product being prepared on the creator at col,row: its stage and times.
/// </summary>
public class ProductLifeCycleData {
	public string categoryIndex;
	public string itemIndex;
	public int cycleIndex;
	public DateTime completePreparationDateTime;
	public DateTime voidDateTime;
	public int col;
	public int row;
}
