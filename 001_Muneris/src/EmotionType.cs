/// <summary>
/// Emotion a character can show: none, happy, angry or waiting.
/// </summary>
public enum EmotionType{
	None,
	Happy,
	Angry,
	Wait
}
