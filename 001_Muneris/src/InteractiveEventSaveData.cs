using System;

/// <summary>
/// When the next interactive event may start.
/// </summary>
public class InteractiveEventSaveData {
	public DateTime nextInteractiveEventDateTime;
}
