/// <summary>
/// Catalogue row of a product: its cost, earnings per dish, plates per preparation, exp, preparation
/// seconds, the seconds a cooked dish keeps before it is voided, and the player level that unlocks it.
/// </summary>
public class ProductGenericData {
	public string categoryIndex;
	public string itemIndex;
	public int productionFee;
	public int coinsEarnedPerDish;
	public int numPlatesPerPreparation;
	public int expGained;
	public int preparationTime;
	public int voidTime;
	public int unlockedLevel;
}
