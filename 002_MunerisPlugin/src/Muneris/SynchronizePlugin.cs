/*
 * A plugin driven by Synchronize calls, each given an elapsed time delta.
 */
namespace Muneris
{
	public interface SynchronizePlugin : Plugin
	{
		void Synchronize( float delta );
	}
}
