/// <summary>
/// Names five staff actions: hiring, training, duty, recovery, waking.
/// </summary>
public enum StaffSelectionBtnType{
	Hire,
	Train,
	Duty,
	Recover,
	WakeUp,
}
