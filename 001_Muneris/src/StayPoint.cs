/*
 * Marks a stay spot with a yellow gizmo and holds blocking flags hidden from the Inspector.
 */
using UnityEngine;

public class StayPoint : MonoBehaviour {
	[HideInInspector]
	public bool checkedBlocking;
	[HideInInspector]
	public bool isBlocked;
	
	void OnDrawGizmos(){
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere(transform.position, 0.32f);
	}

}
