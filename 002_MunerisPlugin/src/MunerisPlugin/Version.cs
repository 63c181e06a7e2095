/*
 * Version-check plugin: Initialize stores the configuration and sends a checkAppVersion request,
 * and the request callback either reports no update or shows an update alert. Title and message
 * come from the stored configuration, which has separate critical variants, and the alert's Update
 * Now button opens the store page on iPhone.
 */
using UnityEngine;

namespace MunerisPlugin{
	public class Version : Muneris.Plugin, Muneris.VersionPlugin
	{
		private class VersionRequestCallback : Muneris.RequestCallback {
			public VersionRequestCallback(Muneris.VersionDelegate del, Version owner) {
				this.owner = owner;
				this.cb = del;
			}

			public void RequestComplete(WWW req, LitJson.JsonData data, LitJson.JsonData header) {
				Muneris.Manager.Log ("Version check successful.");
				// A response without a "ver" key, or with no data at all, means no update.
				string ver = ((data != null && data.HasKey("ver")) ? ((string)data["ver"]) : null);
				if(ver == null) {
					Muneris.Manager.Log ("No update available.");
					if(this.cb != null) {
						cb.NoUpdateAvailable();
					}
				} else {
					Muneris.Manager.Log ("Update available, version: " + ver);
					string message = null;
					string title = null;
					bool isCritical = false;

					// Read from the owner when the reply arrives, so a Reconfigure made in the
					// meantime is used.
					Muneris.VariableProvider envars = owner.envars;
					// Only the key's presence marks an update as critical, whatever its value.
					isCritical = data.HasKey("critical");
					if (isCritical) {
						message = envars.Get("criticalMessage").ToString();
						title = envars.Get("criticalTitle").ToString();
					} else {
						message = envars.Get("message").ToString();
						title = envars.Get("title").ToString();
					}

					// The delegate hears CriticalUpdateAvailable only for a critical update; the alert is
					// shown for every available update, and only an ordinary one can be put off.
					if(this.cb != null && isCritical) {
						this.cb.CriticalUpdateAvailable(title, message);
					}
					Debug.Log("Showing update alert");
					Muneris.NativeInterface.DisplayAlert(title, message, isCritical ? new string[]{"Update Now"} : new string[]{"Update Now", "Later"}, new UpdateAlertDelegate(header));
				}
			}

			public void RequestError(WWW req) {
				// The same callback object is resent, so the counter carries across attempts:
				// starting at 5 and resending while it is at least 0 allows six resends, and the
				// error is logged on each failure.
				if(retries >= 0) {
					Muneris.Manager.Log ("Retrying version check...");
					Muneris.Manager.Request("checkAppVersion", this);
					retries--;
				}
				Muneris.Manager.LogError ("Unable to check application version");
			}

			private int retries = 5;
			private Version owner;
			private Muneris.VersionDelegate cb;
		}
		private class UpdateAlertDelegate : Muneris.AlertDelegate {
			public UpdateAlertDelegate(LitJson.JsonData header) {
				this.header = header;
			}
			public void AlertClosed(string result) {
				if(result == "Update Now" && Application.platform == RuntimePlatform.IPhonePlayer) {
							// The store id comes from the reply header's app.appleId entry.
							string iTunesId = header["app"]["appleId"].ToString();
							Muneris.NativeInterface.DisplayURL("itms-apps://ax.itunes.apple.com/WebObjects/MZStore.woa/wa/viewSoftware?id="+iTunesId);
						}
				}
			private LitJson.JsonData header;
		}

		public Version () {
		}

		public void Initialize (Muneris.VariableProvider data) {
			envars = data;

			// The startup check has no delegate, so only the alert reaches the user.
			CheckVersion (null);
		}

		public void Reconfigure (Muneris.VariableProvider config)
		{
			envars = config;
		}

		public void CheckVersion(Muneris.VersionDelegate callback) {
			Muneris.Manager.Request("checkAppVersion", new VersionRequestCallback(callback, this));
		}

		private Muneris.VariableProvider envars;
	}
}
