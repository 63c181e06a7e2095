namespace Muneris
{
	/// <summary>
	/// One GetMessages call: each message plugin marks itself Pending, Appends what it found and
	/// reports Completed.
	/// </summary>
	public interface MessageRequest
	{
		void Append( Message message );
		void Pending( MessagePlugin plugin );
		void Completed( MessagePlugin plugin );
		GetMessageOptions GetOptions();
	}
}
