/// <summary>
/// Dish stages; ProductLifeCycle voids only WaitCompleted and Prepared dishes.
/// </summary>
public enum ProductLifeCycleState{
	Waiting,
	InProgress,
	Prepared,
	WaitCompleted,
	Served,
	Voided,
}
