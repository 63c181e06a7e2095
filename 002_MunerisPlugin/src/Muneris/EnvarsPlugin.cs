/*
 * A plugin with one call, GetEnvars; Envars answers it with a server request.
 */
namespace Muneris
{
	public interface EnvarsPlugin : Plugin
	{
		void GetEnvars();
	}
}
