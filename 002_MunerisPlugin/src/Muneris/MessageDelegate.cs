/*
 * Receives the messages a request collected, as a read-only list.
 */
using System.Collections.ObjectModel;

namespace Muneris
{
	public interface MessageDelegate
	{
		void ReceivedMessages( ReadOnlyCollection<Message> messages );
	}
}
