/*
 * A received message: its id and the points it carries.
 */
namespace Muneris
{
	public interface Message
	{
		string GetID();
		int GetPoints();
	}
}
