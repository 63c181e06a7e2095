/*
 * Plain data record of an item's indices, display text and asset paths, which ItemData copies.
 */
using UnityEngine;

public class ItemGenericData {
	public string categoryIndex;
	public string itemIndex;
	public string name;
	public string description;
	public string assetPath;
	public string thumbnailPath;
}
