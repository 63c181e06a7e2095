/// <summary>
/// Counts the background blockers shown by TweenController; while one is up, FingerManagers marked
/// blockable take no new touch.
/// </summary>
public static class BlockerCounter
{
	private static int _Count;

	public static bool IsBlocking
	{
		get { return _Count > 0; }
	}

	public static void IncreaseCountBlocker()
	{
		_Count++;
	}

	/// <summary>
	/// TweenController hides without a matching show, so the count stops at zero.
	/// </summary>
	public static void DecreaseCountBlocker()
	{
		if (_Count > 0)
			_Count--;
	}
}
