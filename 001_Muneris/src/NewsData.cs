/// <summary>
/// One news page entry, deserialized from XML, with its target and picture.
/// </summary>
public class NewsData
{	
	public NewsType newsType;
	public string wordingOfNewsBtn;
	public string categoryIndex;
	public string itemIndex;	
	public string url;
	public string staffID;
	
	public string newsPic;
}
