/*
 * A plugin that loads a takeover for a named zone and reports to a delegate.
 */
namespace Muneris
{
	public interface TakeoverPlugin : Plugin
	{
		void LoadTakeover( string zone, TakeoverDelegate callback );
	}
}
