/*
 * Maps each AlertIconType to its texture at Awake and applies the type chosen in the inspector;
 * setAlertIcon swaps the icon renderer's texture and records the type. A duplicate type in
 * alertIcons makes Awake throw, and an unlisted type makes setAlertIcon throw.
 */
using UnityEngine;
using System.Collections.Generic;
public class ProductCreatorAlertIcon : MonoBehaviour {
	
	#region Alert Icon =================================================================================
	
	public enum AlertIconType{
		None,
		ProductBook,
		ProductVoided
	}
	
	[System.Serializable]
	public class AlertIcon{
		public AlertIconType alertType;
		public Texture2D t2d_icon;
	}
	#endregion

	public AlertIcon[] alertIcons;
	public Renderer r_icon;
	
	public ProductCreatorAlertIcon.AlertIconType currentAlertIconType;
	
	Dictionary<AlertIconType, AlertIcon> _alertIconMap = new Dictionary<AlertIconType, AlertIcon>();
	
	
	void Awake(){
		foreach(AlertIcon ai in alertIcons){
			_alertIconMap.Add(ai.alertType, ai);
		}
		
		setAlertIcon(currentAlertIconType);
	}
	
	public void setAlertIcon(AlertIconType et){
		r_icon.material.mainTexture = _alertIconMap[et].t2d_icon;
		
		currentAlertIconType = et;
	}
	

}
