/// <summary>
/// Running and Normal are the in-progress state as the store and VIP code name it.
/// </summary>
public enum GameState{
	InProgress,
	InInventory,
	Running = InProgress,
	Normal = InProgress
}
