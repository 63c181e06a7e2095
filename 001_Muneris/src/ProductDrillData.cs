/*
 * Plain record pairing a category and item index with an experience amount.
 */
using UnityEngine;

public class ProductDrillData  {
	
	public string categoryIndex;
	public string itemIndex;
	
	public int exp;
}
