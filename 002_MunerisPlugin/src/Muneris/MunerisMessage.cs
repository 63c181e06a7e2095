/*
 * Holds one message's id, type number, subject, reward points and JSON payload, read back through
 * the Message interface; the four-argument constructor sets points to 0.
 */
using LitJson;

namespace Muneris
{
	public class MunerisMessage : Message
	{
		private string subject;
		private string id;
		private int messageType;
		private JsonData data;
		private int points;

		public MunerisMessage (string id, int type, JsonData data, string subject, int points)
		{
			messageType = type;
			this.id = id;
			this.subject = subject;
			this.data = data;
			this.points = points;
		}

		public MunerisMessage (string id, int type, JsonData data, string subject )
		{
			messageType = type;
			this.id = id;
			this.subject = subject;
			this.data = data;
			points = 0;
		}

		public int GetPoints()
		{
			return points;
		}

		public string GetID()
		{
			return id;
		}

		public string GetSubject()
		{
			return subject;
		}

		public object GetValue( string name )
		{
			return data[name];
		}

		/// <summary>
		/// Shares its name with object.GetType. On a variable of this class's type it returns the
		/// message type number, while through an object reference the runtime Type is returned.
		/// </summary>
		public int GetType()
		{
			return messageType;
		}
	}
}
