/*
 * A plugin that checks the app version and reports to a version delegate.
 */
namespace Muneris
{
	public interface VersionPlugin : Plugin
	{
		void CheckVersion( VersionDelegate callback );
	}
}
