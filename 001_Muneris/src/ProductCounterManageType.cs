/// <summary>
/// Counter management actions; product pool management is the only value.
/// </summary>
public enum ProductCounterManageType{
	ProductPoolManagement,
}
