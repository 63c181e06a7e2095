/// <summary>
/// Stats for one staff level, plus the currency and price of upgrading from it.
/// </summary>
public class StaffLvData  { 
	public int speed;
	public int bonusTips;
	public int bonusHappiness; 
	public int health;
    public CurrencyType currencyType;
    public int upgradePrice;
}
