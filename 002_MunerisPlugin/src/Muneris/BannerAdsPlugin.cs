/*
 * A plugin that loads banner ads, given options and a delegate, and closes them.
 */
namespace Muneris
{
	public interface BannerAdsPlugin : Plugin
	{
		void LoadAds( BannerAdOptions options, BannerAdsDelegate del );
		void CloseAds();
	}
}
