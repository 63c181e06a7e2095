using UnityEngine;

/// <summary>
/// Orbits the camera around target (moved by cameraPanAgent): x is the turn around the vertical
/// axis, y the tilt, distance the orbit radius, which also sets an orthographic camera's size.
/// While camera interaction is enabled, two fingers pinch to zoom and slide sideways to turn, and
/// cameraPanAgent pans with one finger.
/// </summary>
public class TouchOrbit : MonoBehaviour
{
#region Member
	public static float NavigationSpeedScaler = 1f;	// scales the touch speeds (slowed for the VIP close-up)

	public Transform			target;
	public TouchLocalMovement	cameraPanAgent;

	public float x;
	public float y = 45f;
	public float distance = 5f;
	public float minDistance = 2f;
	public float maxDistance = 10f;
	public float rotateSpeed = 0.2f;
	public float zoomSpeed = 0.01f;
	public float orthoSizePerDistance = 0.5f;

	private bool	_canRotate = true;
	private float	_startX;
	private float	_startY;
	private float	_startDistance;
#endregion

	void Awake()
	{
		_startX = x;
		_startY = y;
		_startDistance = distance;
	}

	void Start()
	{
		cameraPanAgent.setEnabled(_canRotate);
	}

	public void enableCamRotate()
	{
		_canRotate = true;
		cameraPanAgent.setEnabled(true);
	}

	public void disableCamRotate()
	{
		_canRotate = false;
		cameraPanAgent.setEnabled(false);
	}

	public void reset()
	{
		x = _startX;
		y = _startY;
		distance = _startDistance;
	}

	public void setDistance(float d)
	{
		distance = Mathf.Clamp(d, minDistance, maxDistance);
	}

	void LateUpdate()
	{
		if (_canRotate && Input.touchCount == 2)
		{
			Touch a = Input.GetTouch(0);
			Touch b = Input.GetTouch(1);
			float gap = (a.position - b.position).magnitude;
			float previousGap = ((a.position - a.deltaPosition) - (b.position - b.deltaPosition)).magnitude;
			setDistance(distance - (gap - previousGap) * zoomSpeed * NavigationSpeedScaler);
			x += (a.deltaPosition.x + b.deltaPosition.x) * 0.5f * rotateSpeed * NavigationSpeedScaler;
		}

		Quaternion rotation = Quaternion.Euler(y, x, 0f);
		transform.rotation = rotation;
		transform.position = target.position + rotation * new Vector3(0f, 0f, -distance);
		Camera cam = GetComponent<Camera>();
		if (cam && cam.orthographic)
			cam.orthographicSize = distance * orthoSizePerDistance;
	}
}
