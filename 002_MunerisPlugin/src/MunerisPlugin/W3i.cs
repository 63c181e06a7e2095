/*
 * Connects an offer wall to the Muneris message and takeover interfaces. RequestMessages and
 * LoadTakeover each start one request and store its inbox or delegate, allowing one of each at a
 * time. Synchronize then polls status codes every tick, turning a finished points request into a
 * credit message and a finished takeover load into a display or a release of the delegate.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

using Muneris;

namespace MunerisPlugin{
    public class W3i : 
        Muneris.MessagePlugin, 
        Muneris.TakeoverPlugin, 
		Muneris.SynchronizePlugin {
	
	    /// <summary>
	    /// Status codes returned by the status methods below; any code Synchronize does not handle,
	    /// such as loading, leaves the request pending.
	    /// </summary>
	    private static int STATUS_LOADING = 1;
	    private static int STATUS_DONE = 2;
	    private static int STATUS_ERROR = 3;
	    private static int STATUS_CLOSED = 4;
	
		private int QueryW3iPoints() {
			return 0;
		}
		
		private int GetW3iPointStatus() {
			return STATUS_ERROR;
		}
		
		private void RequestW3iPoints() {
		}
		
		private void InitializeW3i(string name, string advertiser, string appId) {
		}

		private void LoadW3iOffers() {
		}

		private void LoadW3iFeaturedApp() {
		}

		private int GetW3iTakeoverStatus() {
			return STATUS_ERROR;
		}
		
		private void DisplayW3i() {
		}

        public void Initialize (Muneris.VariableProvider data) {
            // Only the offerwall name has a default, "Offers"; advertiserId and appId are read
            // without one.
            offerwallName = (data.Get("offerwallName") == null) ? "Offers" : data.Get("offerwallName").ToString();
            advertiserId = data.Get("advertiserId").ToString();
            appId = data.Get("appId").ToString();

            InitializeW3i(offerwallName, advertiserId, appId);
        }

        public void Reconfigure (Muneris.VariableProvider data)
		{
            Initialize(data);
        }
        
		public void MarkUnread (ReadOnlyCollection<Muneris.Message> messages)
		{
		}

		public void RequestMessages (Muneris.MessageRequest inbox)
		{
			if (pendingPoints != null) {
				// We are already posting points
				return;
			}

            Muneris.Manager.Log("Requesting points from W3i");
            RequestW3iPoints();
			inbox.Pending(this);
            // Pending is reported to the inbox before the inbox is stored, and the stored inbox
            // blocks further requests until Synchronize completes it.
            pendingPoints = inbox;
        }

		public void LoadTakeover (String zone, Muneris.TakeoverDelegate callback)
		{
			if (takeoverDelegate != null) {
				// Already have a pending takeover load
				callback.TakeoverLoadFailed();
				return;
			}

			if (zone == "featuredApp") {
				LoadW3iFeaturedApp();
			} else {
				LoadW3iOffers();
			}
			// Stored only after the load starts; a second call in the meantime fails at once
			// through its own callback.
			takeoverDelegate = callback;
		}

		public void Synchronize (float delta) {
			if (pendingPoints != null) {
				// Check pending points request
				int status = GetW3iPointStatus();
				if (status == STATUS_DONE) {
					int points = QueryW3iPoints();

                    if(points != 0)
					{
						LitJson.JsonData messageBody = new LitJson.JsonData();
						messageBody["reason"] = "W3i point";
						messageBody["credits"] = points;

						// Add a credit received message to inbox
						MunerisMessage message = new MunerisMessage("W3I_POINTS_" + (messageIdCount++), Muneris.MessageTypes.MUNERIS_MESSAGE_CREDIT, messageBody, "W3i", points);
						// Message ids count up per message, e.g. W3I_POINTS_0 then W3I_POINTS_1,
						// and the credit amount is also placed in the JSON body.
						pendingPoints.Append(message);

						pendingPoints.Completed(this);
						pendingPoints = null;
					}
					else
					{
						pendingPoints.Completed(this);
						pendingPoints = null;
						// This return also skips the takeover poll for this tick.
						return;
					}
				} else if (status == STATUS_ERROR) {
					// Points request failed
					pendingPoints.Completed(this);
					pendingPoints = null;
				}
			}
			if (takeoverDelegate != null) {
				// Poll loading status for takeover ads
				int status = GetW3iTakeoverStatus();
				if (status == STATUS_CLOSED) {
					// Takeover closed
					Dictionary<String, object> parameters = new Dictionary<String, object>();
					parameters["plugin"] = this;
					takeoverDelegate.TakeoverFinished(parameters);
					takeoverDelegate = null;
				} else if (status == STATUS_ERROR) {
					// Failed to load takeover
					takeoverDelegate.TakeoverLoadFailed();
					takeoverDelegate = null;
				} else if (status == STATUS_DONE) {
					// Loaded takeover
					Dictionary<String, object> parameters = new Dictionary<String, object>();
					parameters["plugin"] = this;
					// When display is confirmed the delegate is kept, so polling continues until
					// the takeover reports closed or an error.
					if (takeoverDelegate.TakeoverLoadCompleted(parameters)) {
						// Confirmed to display takeover
						DisplayW3i();
					} else {
						// Failed to load takeover
						takeoverDelegate = null;
					}
				}
			}
		}

        /* Variables */
        private MessageRequest pendingPoints;
		private TakeoverDelegate takeoverDelegate;
        private string offerwallName;
        private string advertiserId;
        private string appId;
        private int messageIdCount;
		
    }
}
