/*
 * Buffers analytics events in a MunerisLogger, spools them to files on disk and uploads those
 * files on a timer. Synchronize is fed each frame's elapsed time; it spools the buffer once it is
 * full and calls Upload every 60 accumulated seconds. Upload sends each saved file through
 * Manager.Request with a LogUploadCallback, which deletes the file on success or leaves it for the
 * next round on error. uploadingFiles is shared by Upload and the callbacks, and it keeps a file
 * from being sent again while its request is in flight.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Muneris;
using UnityEngine;
using LitJson;

namespace MunerisPlugin
{
	public class Analytics : AnalyticsPlugin, Plugin, SynchronizePlugin
	{
		MunerisLogger logger = null;

		float uploadTimer;
		List<string> uploadingFiles = new List<string>();
		float uploadFrequency = 60.0f;

		public void Initialize(VariableProvider config)
		{
			// Default batch size when config has no maxEntries; a value that is not an integer
			// makes int.Parse throw.
			int entries = 64;
			string maxEntriesString = (string)config.Get("maxEntries");
			if (maxEntriesString != null) {
				entries = int.Parse(maxEntriesString); 
			}

			// The logger is created once, so Reconfigure only changes the batch size and keeps the
			// queued entries and the session id.
			if (logger == null)
				logger = new MunerisLogger(entries);
			logger.SetMaxEntries(entries);
		}

		public void Reconfigure(VariableProvider config)
		{
			Initialize(config);
		}

		public void LogEvent(string name, Dictionary<string, object> parameters)
		{
			logger.LogEvent(name, parameters);
		}

		public void LogStartEvent(string name, Dictionary<string, object> parameters)
		{
			logger.LogEvent(name + ".start", parameters);
		}

		public void LogEndEvent(string name, Dictionary<string, object> parameters)
		{
			logger.LogEvent(name + ".end", parameters);
		}

		public void Synchronize(float delta)
		{
			if (logger.ShouldSpool())
				logger.SpoolToDisk();

			uploadTimer += delta;
			// With 60 seconds per upload and frames of 0.016 s, Upload runs about once every 3750
			// frames; the timer resets to zero, dropping any overshoot past 60.
			if (uploadTimer > uploadFrequency) {
				uploadTimer = 0.0f;
				Upload();
			}
		}

		public void Upload()
		{
			// get a list of event files we need to upload
			string[] filenames = Directory.GetFiles(Application.persistentDataPath, "*.muneris-events");
			foreach (string file in filenames)
			{
				if (uploadingFiles.Contains(file))
				{
					continue;
				}
				try
				{
					Manager.Log("Uploading data event log file: " + file);
					StreamReader sr = new StreamReader(file);
					string jsonLogs = sr.ReadToEnd();
					// The reader is closed before parsing; on a parse error the exception path logs
					// and moves on, and the file stays on disk to be tried again next interval.
					sr.Close();
					JsonData eventData = JsonMapper.ToObject(jsonLogs);

					Dictionary<string, object> param = new Dictionary<string, object>();
					param["events"] = eventData;
					Manager.Request("logEvents", param, new LogUploadCallback(this, file));
					uploadingFiles.Add(file);
				}
				catch(Exception ex)
				{
					Manager.LogError(ex.ToString());
				}
			}
		}

		private class LogUploadCallback : RequestCallback
		{
			private Analytics owner;
			private string file;

			public LogUploadCallback(Analytics owner, string file)
			{
				this.owner = owner;
				this.file = file;
			}

			public void RequestComplete(WWW req, JsonData data, JsonData header)
			{
				Debug.Log("Finished uploading log file " + file);
				owner.uploadingFiles.Remove(file);
				File.Delete(file);
			}

			public void RequestError(WWW req)
			{
				Debug.Log("Error uploading log file " + file + ", will try again later.");
				owner.uploadingFiles.Remove(file);
			}
			
		}
	}
}
