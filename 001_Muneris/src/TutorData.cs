/// <summary>
/// One tutorial step definition: its index, name and message text.
/// </summary>
public class TutorData {
	public int tutorStep;
	public string tutorName;
	public string tutorMsg;	
}
