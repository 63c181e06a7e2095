/// <summary>
/// Reminder kinds that RemindSystem keys its icons by; Quests only.
/// </summary>
public enum RemindIconType{
	Quests,
}
