/*
 * Plain data pair holding a gift's type and its value.
 */
using UnityEngine;

public class GiftInfo {
	public GiftType giftType;
	public int valueOfGift;
}
