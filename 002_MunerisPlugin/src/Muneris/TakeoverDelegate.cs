using System.Collections.Generic;

namespace Muneris
{
	public interface TakeoverDelegate
	{
		/// <summary>
		/// Returns true to show the loaded takeover now.
		/// </summary>
		bool TakeoverLoadCompleted( Dictionary<string, object> parameters );
		void TakeoverFinished( Dictionary<string, object> parameters );
		void TakeoverLoadFailed();
	}
}
