/*
 * Plain record of the experience to the next level and that level-up's gifts.
 */
using UnityEngine;

public class ProductLevelUpInfo {
	public int ToNextLvExp;
	public GiftInfo[] productLevelUpGift;
}
