/// <summary>
/// Currency kinds; Length sits last, so its value equals the number of currencies before it.
/// </summary>
public enum CurrencyType{
	BasicCoin=0,
	PremiumCoin,
	Length
}
