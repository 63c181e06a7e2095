using System;

/// <summary>
/// Wall-clock times for timers that run while the game is closed.
/// </summary>
public static class TimeManager {
	// The clock at start-up plus the engine's running time (the same as the wall clock when frames run in real time).
	private static readonly DateTime _Start = DateTime.Now - TimeSpan.FromSeconds(UnityEngine.Time.realtimeSinceStartup);

	public static DateTime GetCurrentDateTime(){
		return _Start.AddSeconds(UnityEngine.Time.realtimeSinceStartup);
	}

	/// <summary>
	/// Seconds until target; negative once it has passed.
	/// </summary>
	public static float GetRemainingTime(DateTime target){
		return (float)(target - GetCurrentDateTime()).TotalSeconds;
	}

	public static DateTime GetTargetDateTime(int seconds){
		return GetCurrentDateTime().AddSeconds(seconds);
	}
}
