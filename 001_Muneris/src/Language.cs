/// <summary>
/// Languages the game can use; English is the only value.
/// </summary>
public enum Language{
	English,
}
