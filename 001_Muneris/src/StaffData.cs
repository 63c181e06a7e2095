/// <summary>
/// Catalogue row of a staff member; staffLvData holds one entry per level.
/// </summary>
public class StaffData {
	public string staffID;
	public string staffName;
	public string normalThumbnailPath;
	public string sleepThumbnailPath;
	public CurrencyType currencyType;
	public int hirePrice;
	public CurrencyType recoverCurrenyType;
	public int recoverPrice;
	public int recoverNeedSec;
	public int workSecPerHealth;
	public StaffLvData[] staffLvData;
}
