using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Queue of service jobs that customers raise (waiting at the reception to be hosted, waiting at
/// their table for a dish); each frame StaffManager hands the oldest jobs to the nearest idle
/// on-duty staff. A job whose customer has gone or stopped waiting is dropped.
/// </summary>
public static class StaffServiceManager
{
	public enum TaskType { Host, Serve }

	public class ServiceTask
	{
		public TaskType type;
		public Customer customer;
		public Staff staff;

		public bool isStillWanted()
		{
			return customer && customer.state == (type == TaskType.Host ? CustomerState.WaitAtReception : CustomerState.WaitToUseProduct);
		}
	}

	public static bool IsEnabled = true;

	private static List<ServiceTask> _PendingTasks = new List<ServiceTask>();
	private static List<ServiceTask> _AssignedTasks = new List<ServiceTask>();

	#region requests from customers
	public static void AddListeners()
	{
		Customer.OnCustomerWaitForHost += onCustomerWaitForHost;
		Customer.OnCustomerWaitForProduct += onCustomerWaitForProduct;
	}

	public static void RemoveListeners()
	{
		Customer.OnCustomerWaitForHost -= onCustomerWaitForHost;
		Customer.OnCustomerWaitForProduct -= onCustomerWaitForProduct;
	}

	private static void onCustomerWaitForHost(Customer c)
	{
		addTask(TaskType.Host, c);
	}

	private static void onCustomerWaitForProduct(Customer c)
	{
		addTask(TaskType.Serve, c);
	}

	private static void addTask(TaskType type, Customer c)
	{
		ServiceTask t = new ServiceTask();
		t.type = type;
		t.customer = c;
		_PendingTasks.Add(t);
	}
	#endregion

	#region dispatching
	public static void AssignPendingTasks()
	{
		if(!IsEnabled || _PendingTasks.Count == 0 || !Store.CurrentStore)
		{
			return;
		}

		_PendingTasks.RemoveAll(t => !t.isStillWanted());
		foreach(ServiceTask t in _PendingTasks.ToArray())
		{
			if(t.type == TaskType.Serve && Store.CurrentStore.nonEmptyProductCounters.Count == 0)
			{
				continue;
			}

			Staff staff = getNearestIdleStaff(t.customer.transform.position);
			if(staff == null)
			{
				return;
			}

			_PendingTasks.Remove(t);
			_AssignedTasks.Add(t);
			t.staff = staff;
			staff.assignTask(t);
		}
	}

	private static Staff getNearestIdleStaff(Vector3 pos)
	{
		Staff nearest = null;
		float shortest = Mathf.Infinity;
		foreach(Staff s in StaffManager.OnDutyActiveStaffs)
		{
			if(s && s.isIdle())
			{
				float d = Vector3.SqrMagnitude(s.transform.position - pos);
				if(d < shortest)
				{
					shortest = d;
					nearest = s;
				}
			}
		}
		return nearest;
	}

	/// <summary>
	/// Called by the staff when the job is done or dropped; a dropped job whose customer still waits
	/// goes back to the front of the queue.
	/// </summary>
	public static void OnTaskEnded(ServiceTask t, bool requeue)
	{
		_AssignedTasks.Remove(t);
		t.staff = null;
		if(requeue && t.isStillWanted())
		{
			_PendingTasks.Insert(0, t);
		}
	}
	#endregion

	public static void RemoveTasksAssignedFromAllStaffs()
	{
		foreach(ServiceTask t in _AssignedTasks.ToArray())
		{
			if(t.staff)
			{
				t.staff.cancelTask();
			}
		}
		_AssignedTasks.Clear();
	}

	public static void RemoveAllPendingTasks()
	{
		_PendingTasks.Clear();
	}

	public static void Reset()
	{
		IsEnabled = true;
		_PendingTasks = new List<ServiceTask>();
		_AssignedTasks = new List<ServiceTask>();
	}
}
