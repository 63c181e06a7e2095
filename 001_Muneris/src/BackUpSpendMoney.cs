/// <summary>
/// Coins and premium coins spent, kept as a backup save.
/// </summary>
public class BackUpSpendMoney {
	public int coins;
	public int pcoins;
}
