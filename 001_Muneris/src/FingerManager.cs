using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reads Input.touches every frame. A finger that begins over a collider in layerMask, as seen from
/// cam, belongs to that collider's object until it lifts: the object gets FingerBegin, then
/// FingerMove or FingerStay each frame, then FingerEnd (FingerCancel when the touch is cancelled or
/// this manager is disabled), each with the finger's FingerTouch. While it holds a finger,
/// FingerManagerSystem.Status is this manager's systemStatus.
/// </summary>
public class FingerManager : MonoBehaviour
{
#region Member
	public Camera		cam;						// Camera.main when not set
	public LayerMask	layerMask = -1;
	public int			systemStatus;
	public bool			isBlockable;				// takes no new finger while BlockerCounter shows a blocker

	private Dictionary<int, FingerTouch> _fingers = new Dictionary<int, FingerTouch>();
#endregion

	void Update()
	{
		// The status is released one frame after the last finger ends, so LateUpdate users of
		// FingerManagerSystem still see who held the ending touch.
		if (_fingers.Count == 0 && FingerManagerSystem.Status == systemStatus)
			FingerManagerSystem.Status = FingerManagerSystem.None;

		foreach (Touch touch in Input.touches)
		{
			FingerTouch ft;
			RaycastHit hit;
			bool isHit = Physics.Raycast((cam ? cam : Camera.main).ScreenPointToRay(touch.position), out hit, Mathf.Infinity, layerMask);

			if (touch.phase == TouchPhase.Began)
			{
				if (!isHit || (isBlockable && BlockerCounter.IsBlocking))
					continue;
				ft = new FingerTouch();
				ft.fingerId = touch.fingerId;
				ft.position = touch.position;
				ft.hitPt = hit.point;
				ft.target = hit.collider.gameObject;
				_fingers[touch.fingerId] = ft;
				FingerManagerSystem.Status = systemStatus;
				send(ft, "FingerBegin");
				continue;
			}

			if (!_fingers.TryGetValue(touch.fingerId, out ft))
				continue;
			ft.position = touch.position;
			if (isHit)
				ft.hitPt = hit.point;

			switch (touch.phase)
			{
			case TouchPhase.Moved:
				send(ft, "FingerMove");
				break;
			case TouchPhase.Stationary:
				send(ft, "FingerStay");
				break;
			case TouchPhase.Ended:
				_fingers.Remove(touch.fingerId);
				send(ft, "FingerEnd");
				break;
			case TouchPhase.Canceled:
				_fingers.Remove(touch.fingerId);
				send(ft, "FingerCancel");
				break;
			}
		}
	}

	void OnDisable()
	{
		foreach (FingerTouch ft in new List<FingerTouch>(_fingers.Values))
			send(ft, "FingerCancel");
		_fingers.Clear();
		if (FingerManagerSystem.Status == systemStatus)
			FingerManagerSystem.Status = FingerManagerSystem.None;
	}

	private void send(FingerTouch ft, string message)
	{
		// The touched object may have been destroyed by an earlier message.
		if (ft.target)
			ft.target.SendMessage(message, ft, SendMessageOptions.DontRequireReceiver);
	}
}
