/*
 * Downloads inbox messages from the server for a MessageRequest. RequestMessages turns the
 * requested type bits into type codes, sends a readMessages request and marks the request pending.
 * MessageRequestComplete then appends each returned message and calls Completed, or re-sends the
 * same request on error until its retries run out.
 */
using System.Collections.Generic;
using Muneris;
using LitJson;
using UnityEngine;
using System.Collections.ObjectModel;

namespace MunerisPlugin
{
	class MessageRequestComplete : RequestCallback
	{
		private Inbox plugin;
		private MessageRequest request;
		private Dictionary<string, object> data;
		/// <summary>
		/// Shared by all resends because the same callback object is passed back to
		/// Manager.Request, so one request gets at most four attempts: the first plus three
		/// retries.
		/// </summary>
		private int retries = 3;

		public MessageRequestComplete(Inbox plugin, Dictionary<string, object> data, MessageRequest req)
		{
			this.plugin = plugin;
			this.request = req;
			this.data = data;
		}

		public void RequestComplete(WWW req, JsonData data, JsonData header)
		{
			JsonData messages = data["messages"];
			for (int i = 0; i < messages.Count; i++)
			{
				JsonData jd = messages[i];
				// Only ty "c" makes a credit message, whose reward is body.credits; every other
				// type code becomes a text message with reward 0.
				int type = (jd["ty"].ToString() == "c" ? MessageTypes.MUNERIS_MESSAGE_CREDIT : MessageTypes.MUNERIS_MESSAGE_TEXT);
				int reward = (type == MessageTypes.MUNERIS_MESSAGE_CREDIT ?  jd["body"]["credits"].GetInt() : 0);
				request.Append(new MunerisMessage(jd["id"].ToString(), type, jd["body"], jd["subj"].ToString(), reward));
			}

			Debug.Log("Muneris inbox download request completed successfully");
			// Completed is called here on success, and in RequestError once all retries have failed.
			request.Completed(plugin);
		}

		public void RequestError(WWW req)
		{
			Manager.Log("Error downloading muneris inbox: " + req.error);
			if (retries > 0) {
				Manager.Request("readMessages", data, this);
				retries --;
			}
			else {
				request.Completed(plugin);
			}
		}
	}

	public class Inbox : MessagePlugin, Plugin
	{
		VariableProvider config;

		public void Initialize(VariableProvider data) 
		{
			config = data;
		}

		public void Reconfigure(VariableProvider config)
		{
			Initialize(config);
		}

		public void MarkUnread(ReadOnlyCollection<Message> messages) {}

		public void RequestMessages(MessageRequest request)
		{
			List<string> types = new List<string>();

			int messageTypes = request.GetOptions().types;
			// Each set flag adds its code, so asking for both kinds sends ["c", "t"]; with neither
			// flag set, the list is sent empty.
			if ((messageTypes & MessageTypes.MUNERIS_MESSAGE_CREDIT) != 0)
				types.Add("c");
			if ((messageTypes & MessageTypes.MUNERIS_MESSAGE_TEXT) != 0)
				types.Add("t");

			Dictionary<string, object> data = new Dictionary<string, object>();
			data["types"] = types;
			Manager.Request("readMessages", data, new MessageRequestComplete(this, data, request));
			request.Pending(this);
		}
	}
}
