/// <summary>
/// Limits for one ability type: minimum and maximum value and a maximum level.
/// </summary>
public class StaffAbilityLimitData { 
	public StaffAbilityType abilityType;
	public float minAbility;
	public float maxAbility; 
	public int maxLv;
}
