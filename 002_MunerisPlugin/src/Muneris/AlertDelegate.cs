/*
 * Callback that is told which option an alert was closed with.
 */
namespace Muneris
{
	public interface AlertDelegate
	{
		void AlertClosed( string option );
	}
}
