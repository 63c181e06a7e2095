/*
 * Told by a version check that no update exists or that a critical one does.
 */
namespace Muneris
{
	public interface VersionDelegate
	{
		void NoUpdateAvailable();
		void CriticalUpdateAvailable( string title, string message );
	}
}
