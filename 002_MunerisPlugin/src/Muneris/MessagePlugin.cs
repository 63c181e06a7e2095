/*
 * A message plugin answers message requests and can mark messages unread.
 */
using System.Collections.ObjectModel;

namespace Muneris
{
	public interface MessagePlugin : Plugin
	{
		void RequestMessages( MessageRequest request );
		void MarkUnread( ReadOnlyCollection<Message> messages );
	}
}
