using System.Collections.Generic;

namespace Muneris
{
	/// <summary>
	/// Request header sent until the server hands back its own: who is asking, from which app and
	/// device.
	/// </summary>
	public static class JSONHeader
	{
		public static Dictionary<string, object> BuildHeader()
		{
			Dictionary<string, object> app = new Dictionary<string, object>();
			app["id"] = Manager.GetBundleId();
			app["ver"] = Manager.GetApplicationVersion();

			Dictionary<string, object> device = new Dictionary<string, object>();
			device["id"] = NativeInterface.GetDeviceID();
			device["lang"] = NativeInterface.GetDeviceLanguage();
			device["country"] = NativeInterface.GetDeviceCountry();

			Dictionary<string, object> header = new Dictionary<string, object>();
			header["sdk"] = Manager.GetVersion();
			header["app"] = app;
			header["dev"] = device;
			return header;
		}
	}
}
