/*
 * Animates UI panels shown or hidden by moving or scaling them, with an optional background
 * blocker that fades and catches input. Each TweenMovement call spawns a throwaway helper
 * GameObject that receives iTween's completion callback. The callback disables the panel after a
 * hide and always destroys the helper. NoTweenMovementDispaly does the same show or hide
 * instantly, and it also maintains BlockerCounter.
 */
using UnityEngine;
using System.Collections;

public class TweenController : MonoBehaviour {
	public GameObject mainObject;
	/// <summary>
	/// Creates a fresh, unnamed GameObject per tween. It lives until its completion callback runs
	/// or a newer tween on the same panel replaces it.
	/// </summary>
	public static TweenController CreateInstance()
	{
		GameObject go = new GameObject();
		TweenController tweenController = go.AddComponent<TweenController>();
		return tweenController;
	}
	
	/// <summary>
	/// ActiveDisplay enables the panel, then sizes the blocker's collider to catch taps and sets
	/// its alpha to 0.65 at once. DeactiveDisplay shrinks the collider to zero and decrements the
	/// counter before disabling the panel. Any other type does nothing.
	/// </summary>
	public static void NoTweenMovementDispaly(TweenElement te, TweenType tt){
		if(tt == TweenType.ActiveDisplay){
			float fromAlpha = 0;
			te.mainObject.SetActiveRecursively(true);
			fromAlpha = 0.65f;
			
	       if(te.backgroundBlocker != null){
				BoxCollider boxCollider =  te.backgroundBlocker.GetComponent<BoxCollider>();
				boxCollider.size = new Vector3(1,1,1);
				// Every show with a blocker increments the count and every hide with one decrements
				// it, so the two calls must be paired.
				BlockerCounter.IncreaseCountBlocker();
				iTween.ColorTo(te.backgroundBlocker, iTween.Hash("a", fromAlpha, "time", 0));	
			}	
		}else if(tt == TweenType.DeactiveDisplay){
			
			if(te.backgroundBlocker != null){
				BoxCollider boxCollider =  te.backgroundBlocker.GetComponent<BoxCollider>();
				boxCollider.size = Vector3.zero;			
				BlockerCounter.DecreaseCountBlocker();
			}	
				
			te.mainObject.SetActiveRecursively(false);
		}
	
	}
	
	public static void TweenMovement (TweenElement te){
		TweenMovement (te, te.tweenType);
	}
	
	/// <summary>
	/// Move types tween local x and y to displayPosition or hidePosition with easeOutExpo. Scale
	/// types tween the local scale between scaleMinSize and scaleOrgSize. The blocker fades to 0.65
	/// on show and to 0 on hide over transitionTime.
	/// </summary>
	public static void TweenMovement (TweenElement te, TweenType tt){
		TweenController tweenController = CreateInstance();
		tweenController.mainObject = te.mainObject;
		GameObject goTw = tweenController.gameObject;
		Vector3 toDisplayPosition = Vector3.zero;		
		float toAlpha = 0;
		Vector3 toScaleSize = Vector3.zero;
		Hashtable finalScaleTable = new Hashtable();
		Hashtable finalMoveTable = new Hashtable();
		iTween.EaseType easeType = iTween.EaseType.linear;
		if(tt == TweenType.ActiveDisplay){			
			if(te.backgroundBlocker != null){
				BoxCollider boxCollider =  te.backgroundBlocker.GetComponent<BoxCollider>();
				boxCollider.size = new Vector3(1,1,1);
				// The blocker is reset to transparent before fading in, so every show starts from
				// alpha 0.
				iTween.ColorTo(te.backgroundBlocker, iTween.Hash("a", 0, "time", 0));	
			}
			toAlpha = 0.65f;
			toDisplayPosition = te.displayPosition;
			
			easeType = iTween.EaseType.easeOutExpo;
		}else if(tt == TweenType.MoveHide){
			toAlpha = 0;
			toDisplayPosition = te.hidePosition;
			
			if(te.backgroundBlocker != null){
				BoxCollider boxCollider =  te.backgroundBlocker.GetComponent<BoxCollider>();
				// Shrinking the collider at the start of a move hide lets taps pass through while
				// the panel slides away.
				boxCollider.size = Vector3.zero;				
			}
			easeType = iTween.EaseType.easeOutExpo;
		}else if(tt == TweenType.ScaleDisplay){
			if(te.backgroundBlocker != null){				
				iTween.ColorTo(te.backgroundBlocker, iTween.Hash("a", 0, "time", 0));	
			}
			easeType = iTween.EaseType.easeOutBack;
			toAlpha = 0.65f;
			
			// Shrinks panels on screens narrower than 3:2, capped at 1. Example: 1024x768 gives
			// 1.333/1.5 ≈ 0.889, while 1920x1080 gives 1.185, clamped to 1. z is not scaled.
			float standardRatio = ((float)Screen.width/(float)Screen.height)/1.5f;
			if(standardRatio > 1) standardRatio = 1;
			// The scale-in starts from the minimum size on every show.
			te.mainObject.transform.localScale = new Vector3(te.scaleMinSize.x, te.scaleMinSize.y, te.scaleMinSize.z);
			toScaleSize = new Vector3(te.scaleOrgSize.x*standardRatio, te.scaleOrgSize.y*standardRatio, te.scaleOrgSize.z);
			
		}else if(tt == TweenType.ScaleHide){
			toAlpha = 0;
			toScaleSize = te.scaleMinSize;
			easeType = iTween.EaseType.easeInCubic;
		}
		
		if((tt == TweenType.ActiveDisplay && !te.mainObject.active) || 
			(tt == TweenType.ScaleDisplay && !te.mainObject.active)){
			// The panel is activated before tweening, because iTween does not run on inactive
			// objects.
			te.mainObject.SetActiveRecursively(true);	
		}
		
		if(tt == TweenType.MoveHide || tt == TweenType.ActiveDisplay){
			finalMoveTable = 
			iTween.Hash("x", toDisplayPosition.x, 
						"y", toDisplayPosition.y,
						"islocal", true, 
						"time", te.transitionTime, 
						"easetype", easeType);
			// Callbacks go to the helper object rather than the panel, so the helper can destroy
			// itself.
			finalMoveTable["oncompletetarget"] = goTw;
			if(tt == TweenType.MoveHide){
				finalMoveTable["oncomplete"] = "onTweenControllerMoveComplete_hide";				
				finalMoveTable["oncompleteparams"] = te.mainObject;
			}else{
				finalMoveTable["oncomplete"] = "onTweenControllerMoveComplete";			
				finalMoveTable["oncompleteparams"] = te.mainObject;
			}
			
		}else if(tt == TweenType.ScaleHide || tt == TweenType.ScaleDisplay){
						
			finalScaleTable = 
			iTween.Hash("x", toScaleSize.x, 
						"y", toScaleSize.y,
						"z", toScaleSize.z,
						"islocal", true, 
						"time", te.transitionTime, 
						"easetype", easeType);
			finalScaleTable["oncompletetarget"] = goTw;
			if(tt == TweenType.ScaleHide){				
				finalScaleTable["oncomplete"] = "onTweenControllerScaleComplete_hide";				
				finalScaleTable["oncompleteparams"] = te.mainObject;
			}else{
				// Scale display reuses the move callback, which only destroys the helper and
				// leaves the panel active.
				finalScaleTable["oncomplete"] = "onTweenControllerMoveComplete";			
				finalScaleTable["oncompleteparams"] = te.mainObject;
			}
			
		}	
		// Stops any running tween on the panel so a quick show after hide does not fight the
		// earlier animation; its helper never gets the completion, so it is destroyed here.
		iTween.Stop(te.mainObject);
		foreach(TweenController tc in FindObjectsOfType(typeof(TweenController)))
			if(tc != tweenController && tc.mainObject == te.mainObject) Destroy(tc.gameObject);
		if(tt == TweenType.ActiveDisplay || tt == TweenType.MoveHide){
		iTween.MoveTo(te.mainObject, finalMoveTable);
		
		}else if(tt == TweenType.ScaleHide || tt == TweenType.ScaleDisplay){
		iTween.ScaleTo(te.mainObject, finalScaleTable);
		}
		if(te.backgroundBlocker != null){//fade blocker		
			// Stops any running blocker fade so the new target alpha wins.
			iTween.Stop(te.backgroundBlocker);
			iTween.ColorTo(te.backgroundBlocker, iTween.Hash("a", toAlpha, "time", te.transitionTime, "easetype", iTween.EaseType.linear));				
		}	
		
		
			
	
	}
	
	public void onTweenControllerMoveComplete(GameObject go){
		// Guards against the helper already being destroyed by a newer tween on the same panel.
		if(gameObject){
		Destroy(gameObject);
		}
	}
	
	/// <summary>
	/// The hide variants disable the panel after it finishes moving or scaling out, then remove the
	/// helper.
	/// </summary>
	public void onTweenControllerMoveComplete_hide(GameObject go){
		if(gameObject){
		go.SetActiveRecursively(false);
		Destroy(gameObject);
		}
	}
	
	public void onTweenControllerScaleComplete_hide(GameObject go){
		if(gameObject){
		go.SetActiveRecursively(false);
		Destroy(gameObject);
		}
	}
}

/// <summary>
/// Serializable so each panel's positions, sizes, blocker, tween type and duration can be set in
/// the inspector.
/// </summary>
[System.Serializable]
public class TweenElement{
	public Vector3 displayPosition;
	public Vector3 hidePosition;
	public Vector3 scaleOrgSize;
	public Vector3 scaleMinSize;
	public GameObject mainObject;
	public GameObject backgroundBlocker;
	public TweenType tweenType;
	public float transitionTime;
}
