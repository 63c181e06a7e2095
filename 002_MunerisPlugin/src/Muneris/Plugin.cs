/*
 * Base of every plugin: set up with a config lookup and later reconfigured with one.
 */
namespace Muneris
{
	public interface Plugin
	{
		void Initialize( VariableProvider config );
		void Reconfigure( VariableProvider config );
	}
}
