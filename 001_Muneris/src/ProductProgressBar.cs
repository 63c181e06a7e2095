/*
 * Grows the mid bar linearly from zero to finalXScale over scaleTime seconds, then calls back its
 * ProductCreator and hides itself. enable is ignored while a fill is running, so repeated taps
 * don't restart it. Each LateUpdate scales the bar by the main camera's orthographic size over
 * 2.5; for example, a size of 5 doubles it, which keeps its on-screen size steady.
 */
using UnityEngine;
using System.Collections;

public class ProductProgressBar : MonoBehaviour {
	
	public float scaleTime = 1.5f;
	
	public Transform midBar;
	public float finalXScale;
	
	ProductCreator _productCreator;
	
	System.Collections.Hashtable _scaleHash;
	
	bool _isTweening;
	
	Vector3 _originalScale;
	static float _OriginalOrthoSize = 2.5f;
	
	void Awake(){
		_scaleHash = iTween.Hash("x",finalXScale
																,"easetype",iTween.EaseType.linear
																,"time",scaleTime
																,"oncomplete","onScaleComplete"
																,"oncompletetarget",gameObject);
		
		_originalScale = transform.localScale;
		
	}
	
	void LateUpdate(){
		transform.localScale = _originalScale * (Camera.main.orthographicSize / _OriginalOrthoSize);
	}
	
	
	
	public void init(ProductCreator pc){
		_productCreator = pc;
	}
	
	public void enable(){
		if(!_isTweening){
			gameObject.SetActiveRecursively(true);
			_isTweening = true;
			
			midBar.localScale = new Vector3(0, midBar.localScale.y, midBar.localScale.z);
			

			iTween.ScaleTo(midBar.gameObject, _scaleHash);
			
		}
	}
	
	void onScaleComplete(){
		_isTweening = false;
		
		_productCreator.progressBarFilledCompleted();
		
		gameObject.SetActiveRecursively(false);
	}
}
