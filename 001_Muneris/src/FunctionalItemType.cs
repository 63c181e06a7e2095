/// <summary>
/// One-shot helper items: clean up garbage or collect every coin.
/// </summary>
public enum FunctionalItemType{
	CleanGarbage,
	PickAllCoins
}
