namespace Muneris
{
	/// <summary>
	/// Config lookup by key; null when the key is missing.
	/// </summary>
	public interface VariableProvider
	{
		object Get( string name );
	}
}
