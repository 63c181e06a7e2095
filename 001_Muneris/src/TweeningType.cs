/// <summary>
/// The three kinds of tweening: hiding, alpha and scale.
/// </summary>
public enum TweeningType{
	Hide,
	Alpha,
	Scale,
}
