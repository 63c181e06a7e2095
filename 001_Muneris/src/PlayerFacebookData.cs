/// <summary>
/// Holds a single isLoggined flag and has no behaviour.
/// </summary>
public class PlayerFacebookData
{
	public bool isLoggined;
}
