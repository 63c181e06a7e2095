/*
 * Data record for one market entry: ids, coin, premium and sell prices, experience, info, unlock
 * level and type.
 */
using UnityEngine;

public class MarketItemData {
	
	public string categoryIndex;
	public string itemIndex;
	public float buyPrice;
	public float buyPremiumPrice;
	public float sellPrice;
	public int itemExp;
	public string info;
	public int lvUnlock;
	public InventoryItemType inventoryItemType;
}
