using System.Collections.Generic;
using Muneris;

namespace MunerisPlugin
{
	/// <summary>
	/// Sends Muneris analytics events on to Flurry, one Flurry event per parameter (Flurry's
	/// wrapper takes a single key/value pair).
	/// </summary>
	public class Flurry : AnalyticsPlugin
	{
		public void Initialize(VariableProvider config) {}

		public void Reconfigure(VariableProvider config) {}

		public void LogEvent(string name, Dictionary<string, object> parameters)
		{
			if (parameters == null || parameters.Count == 0)
			{
				FlurryController.LogEvent(name);
				return;
			}
			foreach (KeyValuePair<string, object> p in parameters)
				FlurryController.LogEvent(name, p.Key, p.Value == null ? string.Empty : p.Value.ToString());
		}

		public void LogStartEvent(string name, Dictionary<string, object> parameters)
		{
			LogEvent(name + ".start", parameters);
		}

		public void LogEndEvent(string name, Dictionary<string, object> parameters)
		{
			LogEvent(name + ".end", parameters);
		}
	}
}
