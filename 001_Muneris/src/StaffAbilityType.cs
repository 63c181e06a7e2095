/// <summary>
/// Ability types that StaffManager's limit table is keyed by.
/// </summary>
public enum StaffAbilityType{
	Speed,
	TipsChance,
	TipsQuantityRatio,
}
