/// <summary>
/// One sales tutorial entry loaded from XML: texts, optional inventory category/item target, and
/// icon resource path.
/// </summary>
public class SalesTutorData
{
	public string tutorID;
	public string tutorTitle;
	public string tutorDesc;
	public string buttonDesc;	
	public string categoryIndex;
	public string itemIndex;
	public string displayIconPath;	
}
