// Stands in for SimplePath's path request (PathRequest/IPathRequestQuery): one planning job of a PathManagerComponent.
using UnityEngine;
using System.Collections.Generic;

public class PathRequest
{
	public Vector3 start;
	public Vector3 goal;
	/// <summary>
	/// Waypoints up to goal; null until done, and null when no path was found.
	/// </summary>
	public List<Vector3> path;
	public bool isDone;
	public bool isCancelled;
	public System.Action<PathRequest> onCompleted;

	public bool hasSucceeded
	{
		get { return isDone && path != null; }
	}

	public void cancel()
	{
		isCancelled = true;
	}
}
