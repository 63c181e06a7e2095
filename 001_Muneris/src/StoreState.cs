/// <summary>
/// Names the store's phases, from start-up path checks to running and closed.
/// </summary>
public enum StoreState{
	Init,
	InitialFacilityPathCheck,
	InitialStaffPathCheck,
	PrepareStaffs,
	Running,
	Closed,
}
