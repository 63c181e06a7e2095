// Stand-in for the Muneris Chartboost ad plug-in (an ad service): nothing to show, so every request fails at once.
using Muneris;

namespace MunerisPlugin
{
	/// <summary>
	/// Chartboost takeovers. No Chartboost SDK is linked into this build, so every takeover load fails at once
	/// and mediation moves on to the next plugin.
	/// </summary>
	public class Chartboost : TakeoverPlugin
	{
		public void Initialize(VariableProvider config) {}

		public void Reconfigure(VariableProvider config) {}

		public void LoadTakeover(string zone, TakeoverDelegate callback)
		{
			callback.TakeoverLoadFailed();
		}
	}
}
