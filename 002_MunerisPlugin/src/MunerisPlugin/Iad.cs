/*
 * Banner ad plugin that loads nothing: every LoadAds call immediately reports failure to its
 * delegate, and its other members do nothing.
 */
using UnityEngine;

using Muneris;

namespace MunerisPlugin{
	public class Iad : BannerAdsPlugin, SynchronizePlugin {

		public void Initialize (Muneris.VariableProvider data) {
		}

		public void Reconfigure (Muneris.VariableProvider data) {
		}

		public void LoadAds (BannerAdOptions options, BannerAdsDelegate del) {
			del.FailedAds ();
		}

		public void CloseAds () {
		}

		public void Synchronize (float delta) {}

		private static int STATUS_LOADING = 1;
		private static int STATUS_DONE = 2;
		private static int STATUS_ERROR = 3;

		private BannerAdsDelegate pending;
	}
}
