/*
 * Marks a path position in the editor with a white wire sphere of radius 0.4.
 */
using UnityEngine;

public class PathPoint : MonoBehaviour {

	void OnDrawGizmos(){
		Gizmos.color = Color.white;
		Gizmos.DrawWireSphere(transform.position, 0.4f);
	}

}
