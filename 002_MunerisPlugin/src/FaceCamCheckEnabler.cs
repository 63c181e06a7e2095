/*
 * Shows a container and its associated objects when it faces the camera, and shows the opposite
 * objects instead when it faces away.
 */
using UnityEngine;

public class FaceCamCheckEnabler : MonoBehaviour {
	
	public bool isActive { get { return container.active; } }

	public Transform camera;
	public GameObject container;
	public GameObject[] associatedContainers;
	public GameObject[] oppositeContainers;
	bool _isInited = false;

	void Awake(){
		// Runs one check before _isInited is set, so the first pass applies a state; later passes
		// act only when the container's state must change.
		this.Update();
		_isInited = true;
		}

	// Update is called once per frame
	void Update () {

		// The dot product is positive when both forward axes point alike, e.g. (0,0,1)·(0,0,1) =
		// 1, meaning the container faces away; zero counts as facing.
		if(Vector3.Dot(container.transform.forward, camera.forward) > 0){
			if(container.active || !_isInited){
				container.SetActiveRecursively(false);
				foreach(GameObject x in associatedContainers){
					x.SetActiveRecursively(false);
					}
				foreach(GameObject x in oppositeContainers){
					x.SetActiveRecursively(true);
					}
				}
			}
		else{
			if(!container.active || !_isInited){
				container.SetActiveRecursively(true);
				foreach(GameObject x in associatedContainers){
					x.SetActiveRecursively(true);
					}
				foreach(GameObject x in oppositeContainers){
					x.SetActiveRecursively(false);
					}
				}
			}
		}
	}
