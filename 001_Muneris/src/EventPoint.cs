/*
 * Marks an event position in the editor with a red wire sphere of radius 0.6.
 */
using UnityEngine;

public class EventPoint : MonoBehaviour {
	
	void OnDrawGizmos(){
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(transform.position, 0.6f);
	}
	
}
