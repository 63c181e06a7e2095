/// <summary>
/// Completion flag for one tutorial step, stored per step in GameData.
/// </summary>
public class TutorSaveData {
	public bool isFinished;
}
