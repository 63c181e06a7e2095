// Stand-in for the Muneris Admob ad plug-in (an ad service): nothing to show, so every request fails at once.
using Muneris;

namespace MunerisPlugin
{
	/// <summary>
	/// AdMob banner ads. No AdMob SDK is linked into this build, so every banner request fails at once
	/// and mediation moves on to the next plugin.
	/// </summary>
	public class Admob : BannerAdsPlugin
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
