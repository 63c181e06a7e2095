// Stands in for SimplePath's SimpleWalkAgentComponent: walks its GameObject along a planned path at m_maxSpeed.
using UnityEngine;
using System.Collections.Generic;

public class SimpleWalkAgentComponent : MonoBehaviour
{
	public float m_maxSpeed = 2f;
	public PathManagerComponent m_pathManager;

	private PathRequest _request;
	private List<Vector3> _path;
	private System.Action<bool> _onArrived;

	public bool isMoving
	{
		get { return _request != null || _path != null; }
	}

	/// <summary>
	/// Plans a path to goal with m_pathManager and walks it; onArrived gets true on arrival, false when no path exists.
	/// </summary>
	public void walkTo(Vector3 goal, System.Action<bool> onArrived)
	{
		stop();
		_onArrived = onArrived;
		_request = m_pathManager.RequestPathPlan(transform.position, goal, onPathPlanned);
	}

	public void stop()
	{
		if(_request != null)
		{
			_request.cancel();
		}
		_request = null;
		_path = null;
		_onArrived = null;
	}

	private void onPathPlanned(PathRequest pr)
	{
		_request = null;
		if(pr.hasSucceeded)
		{
			_path = pr.path;
		}
		else
		{
			finish(false);
		}
	}

	void Update()
	{
		if(_path == null)
		{
			return;
		}
		float step = m_maxSpeed * Time.deltaTime;
		while(step > 0 && _path.Count > 0)
		{
			Vector3 d = _path[0] - transform.position;
			d.y = 0;
			float dist = Mathf.Sqrt(d.sqrMagnitude);
			if(dist > 0.0001f)
			{
				transform.eulerAngles = new Vector3(0, (float)(System.Math.Atan2(d.x, d.z) * 180 / System.Math.PI), 0);
			}
			if(dist <= step)
			{
				transform.position = new Vector3(_path[0].x, transform.position.y, _path[0].z);
				_path.RemoveAt(0);
				step -= dist;
			}
			else
			{
				transform.position = transform.position + d * (step / dist);
				step = 0;
			}
		}
		if(_path.Count == 0)
		{
			finish(true);
		}
	}

	private void finish(bool arrived)
	{
		System.Action<bool> cb = _onArrived;
		_path = null;
		_onArrived = null;
		if(cb != null)
		{
			cb(arrived);
		}
	}
}
