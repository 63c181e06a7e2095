/*
 * Highlights one tutorial step's icon while that step is unfinished. It pulses the icon's scale
 * and fills an optional text box with the word-wrapped step message. While the step stays
 * unfinished it polls once a second. When the step finishes it re-runs the same check, which hides
 * the icon, the text box and the blocking background.
 */
using UnityEngine;

public class TutorIcon : MonoBehaviour {
	public int step;
	public TextMesh tutorText;
	public GameObject tutorTextBox;
	public GameObject blockBg;
	public int wordWrapLeght;
	
	private Vector3 _OrgScale;
	private float scaleRatio = 1.2f;
	private float scaleTime = 0.5f;
	private iTween.LoopType loopType = iTween.LoopType.pingPong;
	private iTween.EaseType easeType = iTween.EaseType.linear;
	

	// Use this for initialization
	void Start () {
		_OrgScale = gameObject.transform.localScale;
		activeTutorMsg();
	}
	
	public void activeTutorMsg(){
		// Non-host players always count as finished, so the icon stays hidden for them.
		if(!TutorSystem.CheckTutorFinish(step)){
			gameObject.SetActiveRecursively(true);
			scaleIcon();
				
			if(tutorText != null && tutorTextBox != null){
				tutorTextBox.SetActiveRecursively(true);
				tutorText.text = TextUtils.WordWrap(TutorSystem.GetTutorSentencese(step), wordWrapLeght);
			}
			
			// Polls rather than listening for an event. The poll stops itself once the step is
			// finished.
			InvokeRepeating("checkingTutorAcitve", 1f, 1f);
			
		}else{
			gameObject.SetActiveRecursively(false);
			
			if(tutorTextBox != null){
				tutorTextBox.SetActiveRecursively(false);			
			}
			if(blockBg != null){
				blockBg.SetActiveRecursively(false);
			}	
		}
	}
	
	private void checkingTutorAcitve()	{		
		if(TutorSystem.CheckTutorFinish(step)){
			CancelInvoke("checkingTutorAcitve");
			activeTutorMsg();
		}
	}

	/// <summary>
	/// Ping-pongs linearly between the original scale and 1.2 times it, taking 0.5 seconds each
	/// way, until the object is disabled or destroyed.
	/// </summary>
	public void scaleIcon(){
		iTween.ScaleTo(gameObject, iTween.Hash("x",_OrgScale.x*scaleRatio, 
												"y",_OrgScale.y*scaleRatio,
												"time",scaleTime, 
												"looptype", loopType,
												"easetype", easeType));
	}
}
