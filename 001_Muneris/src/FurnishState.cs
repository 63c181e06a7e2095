/// <summary>
/// Furnishing mode steps: idle, object selected, being dragged, then released.
/// </summary>
public enum FurnishState{
	Idle,
	SelectedObject,
	DraggingObject,
	ReleasedObject
}
