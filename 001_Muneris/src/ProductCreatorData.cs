/*
 * Links a creator's category and item index to its product book type.
 */
using UnityEngine;

public class ProductCreatorData  {
	
	public string categoryIndex;
	public string itemIndex;
	
	public string productBookType;
	

}
