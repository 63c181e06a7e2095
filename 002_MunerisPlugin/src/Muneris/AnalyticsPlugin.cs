/*
 * Analytics plugins log single, start and end events by name, each with a dictionary of
 * parameters.
 */
using System.Collections.Generic;

namespace Muneris
{
	public interface AnalyticsPlugin : Plugin
	{
		void LogEvent( string name, Dictionary<string, object> parameters );
		void LogStartEvent( string name, Dictionary<string, object> parameters );
		void LogEndEvent( string name, Dictionary<string, object> parameters );
	}
}
