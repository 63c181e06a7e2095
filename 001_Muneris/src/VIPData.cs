/// <summary>
/// A VIP guest; assetPath (under prefabs/) is its key. The multipliers apply to the store while it visits.
/// </summary>
public class VIPData {
	public string assetPath;
	public string thumbnailPath;
	public string vipName;
	public string description;
	public int unlockedLevel;
	public int productBuyTips;
	public int expReward;
	public float customerGenerationFreqMultiplier = 1f;
	public float customerUseProductTimeMutliplier = 1f;
	public float productPoolQuantityMultiplier = 1f;
}
