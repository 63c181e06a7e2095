// Stand-in for the local-notification plug-in's NotificationController: records what was scheduled and cancelled.
using System.Collections.Generic;

public static class NotificationController
{
	public class Notification
	{
		public int seconds;
		public string title;
		public string body;
		public string action;
		public string type;
	}

	public static List<Notification> Scheduled = new List<Notification>();
	public static int CancelCount;

	/// <summary>
	/// This stub only records the request, and no device notification is ever shown, unlike a
	/// local-notification plug-in.
	/// </summary>
	public static void ScheduleLocalNotification( int seconds, string title, string body, string action, string type )
	{
		Notification n = new Notification();
		n.seconds = seconds;
		n.title = title;
		n.body = body;
		n.action = action;
		n.type = type;
		Scheduled.Add( n );
	}

	public static void CancelAllLocalNotifications()
	{
		Scheduled.Clear();
		CancelCount++;
	}
}
