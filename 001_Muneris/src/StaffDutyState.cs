/// <summary>
/// Duty states that StaffManager's timers move each hired staff through.
/// </summary>
public enum StaffDutyState{
	Working,
	FullPowerAndOffDuty,
	ResttingAndRecoverPower,
	WaitWakeUp,
	Sleeping,
}
