/*
 * Told whether a banner ad request received ads or failed.
 */
namespace Muneris
{
	public interface BannerAdsDelegate
	{
		void ReceivedAds();
		void FailedAds();
	}
}
