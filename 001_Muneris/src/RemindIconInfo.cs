/*
 * Pulses the quest reminder icon in a loop; other icon types stay still.
 */
using UnityEngine;

public class RemindIconInfo : MonoBehaviour 
{
	public RemindIconType remindIconType;


	Vector3 _OrgScale;

	float scaleRatio = 1.5f;
	float scaleTime = 0.5f;
	iTween.LoopType loopType = iTween.LoopType.pingPong;
	iTween.EaseType easeType = iTween.EaseType.linear;

	void Start () 
	{
		// The scale is captured before tweening, so the loop scales between the original and 1.5
		// times it, ping-ponging linearly over 0.5 s.
		_OrgScale = gameObject.transform.localScale;
		scaleIcon();
	}

	public void scaleIcon()
	{
		if(remindIconType == RemindIconType.Quests)
		{
			iTween.ScaleTo(this.gameObject, iTween.Hash("x", _OrgScale.x * scaleRatio, "y", _OrgScale.y * scaleRatio, "time", scaleTime, "looptype", loopType, "easetype", easeType));
		}
	}
}
