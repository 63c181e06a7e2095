/*
 * Spins the object by rotateVelocity each frame while enable(true) is in effect.
 */
using UnityEngine;
using System.Collections;

public class RotateAuto : MonoBehaviour {

	public Vector3 rotateVelocity;
	
	IEnumerator rotate(){
		while(true){
			transform.localEulerAngles +=rotateVelocity;
			yield return null;
		}
	}
	public void enable(bool b){
		gameObject.SetActiveRecursively(b);
		// Stopping first means repeated enable(true) calls never run two spins at once.
		StopCoroutine("rotate");
		if(b)StartCoroutine("rotate");
		
	}
}
