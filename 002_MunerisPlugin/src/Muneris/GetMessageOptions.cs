namespace Muneris
{
	public class GetMessageOptions
	{
		/// <summary>
		/// Bit mask of MessageTypes; all types unless narrowed.
		/// </summary>
		public int types = MessageTypes.MUNERIS_MESSAGE_CREDIT | MessageTypes.MUNERIS_MESSAGE_TEXT;
	}
}
