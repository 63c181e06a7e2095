using UnityEngine;

/// <summary>
/// Content of the product level-up dialog: the product's name and its new level.
/// </summary>
public class ProductLevelUpDialog : MonoBehaviour {
	
	public TextMesh productName;
	public TextMesh productLevel;
	
	public void initProductLevel(string categoryIndex, string itemIndex){
		float expPercentage;
		int ratingNum;
		ProductSystem.checkProductCurrentExpPercentage(ProductSystem.GetProductGenericData(categoryIndex, itemIndex), out expPercentage, out ratingNum);
		
		productName.text = GameData.GetItemGenericData(categoryIndex, itemIndex).name;
		productLevel.text = "Lv " + (ratingNum + 1);
	}
}
