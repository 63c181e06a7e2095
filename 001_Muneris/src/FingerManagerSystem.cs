/// <summary>
/// Tells the touch users outside the FingerManagers (furnishing, camera pan) who holds the
/// fingers: Status is the systemStatus of the FingerManager that took the current touch, or None.
/// </summary>
public static class FingerManagerSystem
{
	public const int None = -1;

	public static int Status = None;

	/// <summary>
	/// Fails while the fingers are held by the manager whose status the caller names.
	/// </summary>
	public static bool CanPassTest(int failureStatus)
	{
		return Status != failureStatus;
	}
}
