/*
 * Moves a person or a car along an ordered array of waypoint objects, one segment at a time.
 * initEnvMovingObj must be called first: it places the object on waypoint 0, starts car audio if a
 * clip is set, and targets waypoint 1. For each segment, the object turns toward its target with
 * an iTween LookTo. It also takes a speed from the component that matches its type and sets a time
 * budget of distance divided by speed. Update then steps toward the target until that budget runs
 * out. After that, the next frame moves on to the next waypoint, or after the last one reports
 * finishMotion and destroys the object.
 */
using UnityEngine;
using System.Collections;

public class EnviromentMovingObjController : MonoBehaviour {
	public MovingPath movingPath;
	
	private EnvMovingObjType envMovingObjType;
	private bool _isActive = false;
	private int currentPath;
	private Hashtable _rotateHash;
	/// <summary>
	/// Seconds left on the current segment; when this reaches zero the segment ends whether or not
	/// the waypoint has been reached exactly.
	/// </summary>
	private float _movingTime;
	
	private Vector3 _targetPosDistance;
	
	private float _speed;
	
	public void initEnvMovingObj (EnvMovingObjType emot, MovingPath mp) {
		envMovingObjType = emot;
		movingPath = mp;
		
		// Reused for every turn; lookAt only swaps the target, so each turn takes 0.5 seconds.
		_rotateHash = iTween.Hash ("time",0.5);
		
		currentPath = 0;
		this.gameObject.transform.position = movingPath.movingPath[currentPath].transform.position;
		if (emot == EnvMovingObjType.Car) {
			EnviromentCarInfo carInfo = this.gameObject.GetComponent<EnviromentCarInfo>();
			if (carInfo.carAudioClip !=null) {
				AudioController.PlayMusic (carInfo.carAudioSource, carInfo.carAudioClip);	
			}
		}
		// Leaves currentPath at 1 so activePath heads for the second waypoint and walkTo can read
		// the segment start at currentPath - 1; the path needs at least two waypoints.
		currentPath++;

		activePath ();
	}
	
	public void activePath () {
		Transform target = movingPath.movingPath [currentPath].transform;
		
		lookAt (target);
		
		walkTo (target, target);
		_isActive = true;
	}
	
	private void onITweenMoveComplete () {
		if (currentPath < movingPath.movingPath.Length-1) {
			currentPath++;
			activePath ();
		} else {
			EnviromentMovingObjSystem.finishMotion (envMovingObjType);
			Destroy (this.gameObject);
		}
	}
	
	private void lookAt (Transform t) {
		_rotateHash ["looktarget"] = t;
		iTween.LookTo (this.gameObject, _rotateHash);
	}
	
	private void walkTo (Transform t, Transform lookAt) {
		if (envMovingObjType == EnvMovingObjType.People) {
			_speed = this.gameObject.GetComponent<SimpleWalkAgentComponent>().m_maxSpeed;
		} else if (envMovingObjType == EnvMovingObjType.Car) {
			_speed = this.gameObject.GetComponent<EnviromentCarInfo>().maxSpeed;
		}
		
		// Example: waypoints 10 units apart at speed 2 give a 5-second budget. The speed keeps its
		// previous value if the type is neither People nor Car.
		_movingTime = Mathf.Sqrt ((movingPath.movingPath[currentPath - 1].transform.position-movingPath.movingPath[currentPath].transform.position).sqrMagnitude)/_speed;
	}
	
	private void Update () {
		if (_isActive) {
			// Each axis is clamped separately toward the target, moving at most deltaTime * speed
			// per frame, so no axis overshoots.
			this.gameObject.transform.position = new Vector3 (
				Mathf.MoveTowards (this.gameObject.transform.position.x, movingPath.movingPath [currentPath].transform.position.x, Time.deltaTime * _speed),
				Mathf.MoveTowards (this.gameObject.transform.position.y, movingPath.movingPath [currentPath].transform.position.y, Time.deltaTime * _speed),
				Mathf.MoveTowards (this.gameObject.transform.position.z, movingPath.movingPath [currentPath].transform.position.z, Time.deltaTime * _speed));

			_movingTime -= Time.deltaTime;
			if (_movingTime <= 0) {
				_isActive = false;
			}
		}else{
			// Runs in the first frame after the budget expires and advances to the next segment or
			// finishes.
			onITweenMoveComplete();
		}
	}
}

[System.Serializable]
public class MovingPath {
	public GameObject[] movingPath;
	public int unlockLv;
}
