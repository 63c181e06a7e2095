using UnityEngine;
using LitJson;

namespace Muneris
{
	/// <summary>
	/// Outcome of a Manager.Request: the reply's params and header, or the failed request.
	/// </summary>
	public interface RequestCallback
	{
		void RequestComplete( WWW request, JsonData parameters, JsonData header );
		void RequestError( WWW request );
	}
}
