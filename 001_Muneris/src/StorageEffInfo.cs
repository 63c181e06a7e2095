using UnityEngine;
using System.Collections;

/// <summary>
/// Storage effect that fades over its second half second and is destroyed after one second.
/// </summary>
public class StorageEffInfo : MonoBehaviour {

	private float waitTime = 1.0f;
	
	private Vector3 _originalScale = new Vector3(0.65f, 0.65f, 0.35f);
	
	private static float _OriginalOrthoSize = 2.5f;
	
	public void init(){
		StartCoroutine(destoryIcon());
		StartCoroutine(tweeningEff());
	}
	
	public IEnumerator destoryIcon() {
		
		yield return new WaitForSeconds(waitTime);
		DestroyImmediate (this.gameObject);
	}
	
	public IEnumerator tweeningEff(){
		yield return new WaitForSeconds(waitTime/2);
		iTween.ColorTo(gameObject, iTween.Hash("a", 0, "easetype", iTween.EaseType.linear,"time", waitTime/2.0f));
	}
	
	void LateUpdate(){
		// Shrinks only when the camera is zoomed in below size 2.5; it never grows past the
		// original scale, and gets it back when zoomed out again.
		float zoomRatio = Camera.main.orthographicSize/_OriginalOrthoSize;
		if(zoomRatio<1.0f){
			transform.localScale = _originalScale*zoomRatio;
		}else{
			transform.localScale = _originalScale;
		}
	}
}
