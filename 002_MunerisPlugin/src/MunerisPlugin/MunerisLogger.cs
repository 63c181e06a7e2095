/*
 * Holds analytics events in memory as dictionaries tagged with a per-instance session id and a
 * Unix timestamp. When asked, it writes the whole list as one JSON array to a .muneris-events file
 * under the persistent data path. ShouldSpool tells the caller when the list has reached
 * maxEntries.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Muneris;
using LitJson;

namespace MunerisPlugin
{
	public class MunerisLogger 
	{
		bool uploading = false;

		int maxEntries;
		Guid sessionId;
		List<Dictionary<string, object>> entries = new List<Dictionary<string, object>>();

		public MunerisLogger(int maxEntries)
		{
			sessionId = Guid.NewGuid();
			this.maxEntries = maxEntries;
		}

		public void LogEvent(string eventName, Dictionary<string, object> parameters)
		{
			Manager.Log("Logging event: " + eventName);
			Dictionary<string, object> entry =  new Dictionary<string, object>();
			if (parameters != null)
				entry["params"] = parameters;
			if (eventName != null)
				entry["ev"] = eventName;

			entry["sid"] = sessionId.ToString();
			entry["ts"] = GetTimeSince1970();
			entries.Add (entry);
		}

		private int GetTimeSince1970() 
		{
			// Whole seconds since the Unix epoch, truncated to int.
			return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
		}

		public void SpoolToDisk()
		{
			if (entries.Count == 0)
				return;

			// The leading slash is needed because the name is appended directly to
			// Application.persistentDataPath.
			string filename = "/log_" + GetTimeSince1970() + "_.muneris-events";
			Manager.Log("Spooling " + entries.Count + " event log entries to file " + filename);

			try
			{	
				string json = JsonMapper.ToJson(entries);
				StreamWriter file = new StreamWriter(Application.persistentDataPath + filename);
				file.Write(json);
				file.Flush();
				file.Close ();
			}
			catch(Exception ex)
			{
				Manager.LogError(ex.ToString());
			}
			Manager.Log("Spooling event log completed");
			// The list is cleared even when the write threw, since the catch only logs.
			entries.Clear();
		}

		public void SetMaxEntries(int entries)
		{
			maxEntries = entries;
		}

		public bool ShouldSpool()
		{
			// A maxEntries of 0 turns off spooling by count.
			if (maxEntries == 0)
				return false;
			return entries.Count >= maxEntries;
		}


	}
}
