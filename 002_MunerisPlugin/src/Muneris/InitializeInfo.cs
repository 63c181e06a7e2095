/*
 * The app's bundle id, version, key and a debug flag, for initialization.
 */
namespace Muneris
{
	public class InitializeInfo
	{
		public string bundleId;
		public string appVersion;
		public string appKey;
		public bool debug;
	}
}
