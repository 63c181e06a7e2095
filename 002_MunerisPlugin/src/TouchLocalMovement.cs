/*
 * Moves a target by dragging: finger-move deltas shift a clamped target point, or a reference
 * transform supplies that point, and LateUpdate eases the target toward it each frame. Dragging
 * needs setEnabled(true) and exactly numTouchesToMove touches.
 */
using UnityEngine;

public class TouchLocalMovement : MonoBehaviour
	{
	public int numTouchesToMove = 1;
	public bool isDependentOnFingerManagerSys = false;
	public int failureFingerManagerSysStatus = 0;
	public bool mirrorMovement = false;

	public Transform target;

	public float moveSensitivity = .1f;
	public float minSqrMagToPan = .01f;

	public bool canPassFingerManagerSystemTest()
	{
		return (!isDependentOnFingerManagerSys) || (FingerManagerSystem.CanPassTest(failureFingerManagerSysStatus));
	}

	public Transform referenceDestinationPt;

	/// <summary>
	/// Infinite extents make every clamp a no-op until setBounds is called.
	/// </summary>
	public Bounds bounds = new Bounds(Vector3.zero, new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity));
	public void setBounds(Bounds b)
		{
		bounds=b;
		}
	public void setEnabled(bool b)
		{
		_isEnabled = b;
		}

	bool _isEnabled = false;

	void Start ()
		{
		// target must be assigned before Start, which reads its position.
		_currentPos = _targetPos = target.position;
		}

	void LateUpdate ()
		{
		if (canPassFingerManagerSystemTest())
			{
			if (target)
				{
				// A reference point bypasses the bounds clamp, which only setTargetPosition
				// applies.
				if (referenceDestinationPt)
					{ _targetPos = referenceDestinationPt.position; }

				// Covers moveSensitivity of the remaining gap each frame: with 0.1, moving from 0
				// toward 10 gives 1, then 1.9.
				_currentPos = Vector3.Lerp(_currentPos, _targetPos, moveSensitivity);
				target.position = _currentPos;
				}
			}
		}

	void FingerBegin (FingerTouch fingerTouch)
		{
		_previousHitPos = fingerTouch.hitPt;
		_startPos = _previousHitPos;
		}

	void FingerStay (FingerTouch fingerTouch)
		{
		_previousHitPos = fingerTouch.hitPt;
		}

	void FingerEnd (FingerTouch fingerEnd)
		{
		_isMoving = false;
		}

	void FingerMove (FingerTouch fingerTouch)
		{
		if (Input.touchCount == numTouchesToMove && _isEnabled)
			{
			// Movement starts only once the squared distance from the touch start passes
			// minSqrMagToPan (0.01, i.e. 0.1 units); after that every delta counts until
			// FingerEnd.
			if (_isMoving || (fingerTouch.hitPt - _startPos).sqrMagnitude > minSqrMagToPan)
				{
				addTargetPositionBy(fingerTouch.hitPt - _previousHitPos);
				_isMoving = true;
				}
			}
		// Updated even when movement is refused, so the next accepted move uses a one-frame delta
		// instead of jumping.
		_previousHitPos = fingerTouch.hitPt;
		}

	public void addTargetPositionBy (Vector3 amount)
		{
		if (mirrorMovement)
			{
			// Mirroring moves the opposite way at twice the finger's distance.
			_targetPos -= amount * 2;
			}
		else
			{
			_targetPos += amount;
			}
		setTargetPosition(_targetPos);
		}

	public void setTargetPosition (Vector3 pos)
		{
		var x = Mathf.Clamp(pos.x, bounds.center.x - bounds.extents.x, bounds.center.x + bounds.extents.x);
		var y = Mathf.Clamp(pos.y, bounds.center.y - bounds.extents.y, bounds.center.y + bounds.extents.y);
		var z = Mathf.Clamp(pos.z, bounds.center.z - bounds.extents.z, bounds.center.z + bounds.extents.z);
		_targetPos = new Vector3(x, y, z);
		}

	public void setReferenceDestination (Transform t)
		{
		referenceDestinationPt = t;
		}

	Vector3 _targetPos;
	Vector3 _currentPos;

	Vector3 _previousHitPos;

	Vector3 _startPos;
	bool _isMoving = false;
	}
