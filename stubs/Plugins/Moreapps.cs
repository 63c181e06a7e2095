// Stand-in for the Muneris Moreapps ad plug-in (an ad service): nothing to show, so every request fails at once.
using Muneris;

namespace MunerisPlugin
{
	/// <summary>
	/// More-apps takeovers. No More-apps SDK is linked into this build, so every takeover load fails at once
	/// and mediation moves on to the next plugin.
	/// </summary>
	public class Moreapps : TakeoverPlugin
	{
		public void Initialize(VariableProvider config) {}

		public void Reconfigure(VariableProvider config) {}

		public void LoadTakeover(string zone, TakeoverDelegate callback)
		{
			callback.TakeoverLoadFailed();
		}
	}
}
