/// <summary>
/// What a gift pays out: coins, premium coins or experience.
/// </summary>
public enum GiftType{
	Coins,
	PremiumCoins,
	Exp,
}
