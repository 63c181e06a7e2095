/// <summary>
/// A tap event in the store and its gifts; premium gifts pay only when the chance roll wins.
/// </summary>
public class InteractiveEventData {
	public string ID;
	public float chanceToGetPremiumCoins;
	public GiftInfo[] interactiveEventGift;
}
