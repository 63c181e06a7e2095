/// <summary>
/// One furniture category: which grid system it sits on (empty for none), whether it blocks grid
/// cells and whether it can be turned.
/// </summary>
public class CategoryData {
	public string categoryIndex;
	public string name;
	public string gridSystemID = string.Empty;
	public bool occupyGrid;
	public bool isRotatable;
}
