/// <summary>
/// How many product creator slots a player level unlocks.
/// </summary>
public class UnlockSlotReqData {
	public int level;
	public int UnlockProductCreator;
}
