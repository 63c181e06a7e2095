/*
 * A placed product. init records its lifecycle category and item indexes. getTransform and destroy
 * implement TablePlaceable so table code can position and remove it, and Destroy removes the
 * object at frame end.
 */
using UnityEngine;

public class Product : MonoBehaviour, TablePlaceable {
	
	public ProductData productData;

	
	//internal 
	[HideInInspector]
	public string productLifeCycleCategoryIndex;
	[HideInInspector]
	public string productLifeCycleItemIndex;
	
	public void init(string lifeCycleCategoryIndex, string lifeCycleItemIndex){
		productLifeCycleCategoryIndex = lifeCycleCategoryIndex;
		productLifeCycleItemIndex = lifeCycleItemIndex;
	}

	
	//TablePlace Inteface////////////////////////////////
	public Transform getTransform(){
		return transform;
	}

	public void destroy(){
		Destroy(gameObject);
	}
	/////////////////////////////////////////////////////
	
}
