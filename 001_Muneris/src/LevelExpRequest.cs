/*
 * Pairs a level with the experience it needs and a gift.
 */
using UnityEngine;

public class LevelExpRequest{
	public int level;
	public int expNeed;
	public GiftInfo giftInfo;
}
