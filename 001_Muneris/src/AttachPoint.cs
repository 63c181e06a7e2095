/*
 * Marks an attach position in the editor with a red wire sphere of radius 0.2.
 */
using UnityEngine;

public class AttachPoint : MonoBehaviour {

	void OnDrawGizmos(){
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(transform.position, 0.2f);
	}

}
