/*
 * Marks an entrance with a green gizmo and holds blocking flags hidden from the Inspector.
 */
using UnityEngine;

public class EntrancePoint : MonoBehaviour {

	[HideInInspector]
	public bool checkedBlocking;
	[HideInInspector]
	public bool isBlocked;

	void OnDrawGizmos(){
		Gizmos.color = Color.green;
		Gizmos.DrawWireSphere(transform.position, 0.2f);
	}

}
