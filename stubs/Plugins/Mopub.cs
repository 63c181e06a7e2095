// Stand-in for the Muneris Mopub ad plug-in (an ad service): nothing to show, so every request fails at once.
using Muneris;

namespace MunerisPlugin
{
	/// <summary>
	/// MoPub banner ads. No MoPub SDK is linked into this build, so every banner request fails at once
	/// and mediation moves on to the next plugin.
	/// </summary>
	public class Mopub : BannerAdsPlugin
	{
		public void Initialize(VariableProvider config) {}

		public void Reconfigure(VariableProvider config) {}

		public void LoadAds(BannerAdOptions options, BannerAdsDelegate del)
		{
			del.FailedAds();
		}

		public void CloseAds() {}
	}
}
