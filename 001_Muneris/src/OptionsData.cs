/// <summary>
/// Holds player settings: sound toggles, resolution, notifications and camera angles.
/// </summary>
public class OptionsData
{
	public bool canSFX;
	public bool canBGM;
	public bool isHighRes;
	public bool foodNotification;
	public bool staffNotification;
	public float camAngleX;
	public float camAngleY;
}
