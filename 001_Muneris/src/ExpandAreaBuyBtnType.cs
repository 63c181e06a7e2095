/// <summary>
/// Ways to pay for an area expansion: basic coins or premium coins.
/// </summary>
public enum ExpandAreaBuyBtnType{
	BuyByCoins=0,
	BuyByPremiumCoins
}
