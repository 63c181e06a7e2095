/*
 * Bit flags for message kinds; GetMessageOptions combines them into one mask.
 */
namespace Muneris
{
	public static class MessageTypes
	{
		public const int MUNERIS_MESSAGE_CREDIT = 1;
		public const int MUNERIS_MESSAGE_TEXT = 2;
	}
}
