/*
 * Component that stores an item's indices and copies its name, description and asset paths from
 * GameData's generic record.
 */
using UnityEngine;

public class ItemData : MonoBehaviour {
	public string categoryIndex;
	public string itemIndex;
	public string name;
	public string description;
	public string assetPath;
	public string thumbnailPath;
	
	public void init(string categoryIndex, string itemIndex){
		this.categoryIndex = categoryIndex;
		this.itemIndex = itemIndex;
		ItemGenericData tmpIGD = GameData.GetItemGenericData(categoryIndex, itemIndex);
		// When no record is found, the indices are still set and the other fields keep their
		// previous values.
		if (tmpIGD != null){
			name = tmpIGD.name;
			description = tmpIGD.description;
			assetPath = tmpIGD.assetPath;
			thumbnailPath = tmpIGD.thumbnailPath;
		}
	}
}
