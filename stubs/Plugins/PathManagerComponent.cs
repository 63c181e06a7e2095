// Stands in for SimplePath's PathManagerComponent: queues path requests and plans a few of them each frame.
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Requests are planned in Update, so results arrive on a later frame and only while the component is enabled.
/// </summary>
public class PathManagerComponent : MonoBehaviour
{
	public PathTerrainComponent m_pathTerrainComponent;
	public int m_maxNumberOfPlanningsPerFrame = 16;

	private List<PathRequest> _requests = new List<PathRequest>();

	/// <summary>
	/// Public (the stock one is private) because the store restarts the manager after swapping its terrain;
	/// the terrain is read per request, so queued requests are kept.
	/// </summary>
	public void Start()
	{
	}

	public PathRequest RequestPathPlan(Vector3 start, Vector3 goal, System.Action<PathRequest> onCompleted)
	{
		PathRequest pr = new PathRequest();
		pr.start = start;
		pr.goal = goal;
		pr.onCompleted = onCompleted;
		_requests.Add(pr);
		return pr;
	}

	/// <summary>
	/// Drops every queued request; their callbacks are never called.
	/// </summary>
	public void RemoveAllRequest()
	{
		foreach(PathRequest pr in _requests)
		{
			pr.isCancelled = true;
		}
		_requests.Clear();
	}

	void Update()
	{
		for(int i = 0; i < m_maxNumberOfPlanningsPerFrame && _requests.Count > 0; i++)
		{
			PathRequest pr = _requests[0];
			_requests.RemoveAt(0);
			if(pr.isCancelled)
			{
				i--;
				continue;
			}
			pr.path = m_pathTerrainComponent.findPath(pr.start, pr.goal);
			pr.isDone = true;
			if(pr.onCompleted != null)
			{
				pr.onCompleted(pr);
			}
		}
	}
}
