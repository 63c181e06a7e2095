using UnityEngine;

/// <summary>
/// The dishes standing on a counter: how many are left, the Product handed out for each, and the
/// life-cycle item they were cooked from.
/// </summary>
public class ProductPool : MonoBehaviour {
	
	public int quantity;
	public Product product;
	
	[HideInInspector]
	public string lifeCycleCategoryIndex;
	[HideInInspector]
	public string lifeCycleItemIndex;
	
	void Awake(){
		if(product == null)
			product = GetComponentInChildren<Product>();
	}
	
	/// <summary>
	/// A pool restored from the saves gets its indices set directly; its product learns them here.
	/// </summary>
	void Start(){
		product.init(lifeCycleCategoryIndex, lifeCycleItemIndex);
	}
	
	public void init(string categoryIndex, string itemIndex){
		lifeCycleCategoryIndex = categoryIndex;
		lifeCycleItemIndex = itemIndex;
		product.init(categoryIndex, itemIndex);
	}
}
