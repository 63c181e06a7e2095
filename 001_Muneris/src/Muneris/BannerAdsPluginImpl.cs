/*
 * Handles Muneris banner-ad callbacks: a received ad is only logged, while a failed ad closes the
 * banner through Manager.CloseBannerAds and logs that.
 */
namespace Muneris
{
    using UnityEngine;

    public class BannerAdsPluginImpl : BannerAdsDelegate
    {
        #region BannerAdsDelegate Members

        /// <summary>
        /// Raises the received ads event.
        /// </summary>
        public void ReceivedAds()
        {
            Debug.Log("****************  Recieved ADS");
        }
        #endregion
        public void FailedAds()
        {
            Manager.CloseBannerAds();
            Debug.Log("****************  CLOSING ADS");
        }
    }
}
