/*
 * TimeUtils turns second counts into short display strings. ToastController queues messages and
 * shows them one at a time as a scaled prefab under a fixed anchor. Callers use the static
 * ShowToast, which goes to the native Android toast on that platform and to the queue elsewhere.
 * Update starts a toast whenever the queue is non-empty and none is showing. A coroutine removes
 * the toast and the front message after displayTime. DisplayToastMsg can hide toasts without
 * clearing the queue, and toasts created while hidden start hidden. The static methods rely on
 * _Instance, which Awake sets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public static class TimeUtils
{
	public static int daySeconds = 86400;
	public static int hourSeconds = 60*60;
	public static int minSeconds = 60;	
	
	/// <summary>
	/// Hours are not wrapped at a day, and zero leading units are dropped. Example: 3725 gives h=1,
	/// m=2, s=5, so "1h 2m 5s". 65 gives "1m 5s" and 7 gives "7s".
	/// </summary>
	public static string ConvertTimeToString (float seconds)
	{
		
		int h;
		int m;
		int s = 0;
		string currStayTime = string.Empty;
		string str_hours = "h ";
		string str_mins = "m ";
		string str_seconds = "s";
		h = (int)Mathf.Floor(seconds/hourSeconds); 
		m = (int)Mathf.Floor(seconds%hourSeconds/minSeconds);
		s = (int)Mathf.Floor(seconds%daySeconds%hourSeconds%minSeconds);
		if(h == 0) {
			if(m == 0) {
				currStayTime = s + str_seconds;
			}
			else {
				currStayTime = m + str_mins + s + str_seconds;
			}				
		}
		else {
			currStayTime = h + str_hours + m + str_mins + s + str_seconds;
		}
		return currStayTime;
	}
	
	/// <summary>
	/// Returns stacked lines. Minutes are always shown, even when zero, but hours are shown only
	/// when non-zero. Example: 3725 gives "1H\n2M\n5S".
	/// </summary>
	public static string GetHoursMinsString (float seconds)
	{		
		int h;
		int m;
		int s = 0;
		string currStayTime = string.Empty;
		string str_hours = "H";
		string str_mins = "M";
		string str_seconds = "S";
		h = (int)Mathf.Floor(seconds/hourSeconds); 
		m = (int)Mathf.Floor(seconds%hourSeconds/minSeconds);
		s = (int)Mathf.Floor(seconds%daySeconds%hourSeconds%minSeconds);
		if(h == 0) {
			currStayTime = m + str_mins + "\n" + s + str_seconds;							
		}
		else {
			currStayTime = h + str_hours + "\n" + m + str_mins + "\n" + s + str_seconds;
		}
		return currStayTime;
	}
	
	/// <summary>
	/// Uses only the largest whole unit reached, with a singular or plural label. Example: 7200
	/// gives "2\nHours", 90 gives "1\nMin", and 1 gives "1\nSecond".
	/// </summary>
	public static  string GetTimeString(int seconds){		
		int k;
		string strUnit = string.Empty;
		string ss = string.Empty;
		if(seconds >= hourSeconds){
			k = (int)Mathf.Ceil(seconds / (hourSeconds));
			if(k > 1){
				strUnit = "Hours";
			}else{
				strUnit = "Hour";
			}			
		}else if (seconds >= minSeconds){			
			k = seconds / (minSeconds);
			if(k > 1){
				strUnit = "Mins";
			}else{
				strUnit = "Min";
			}						
		}else{			
			k = seconds;
			if(k > 1){
				strUnit = "Seconds";
			}else{
				strUnit = "Second";
			}				
				
		}
	
		ss =  k.ToString() + "\n" + strUnit;
		return ss;
	}	
}

public class ToastController : MonoBehaviour {
	public GameObject toastObject;
	public GameObject toastObjSlot;
	public GameObject toastTextSlot;
	public List<string> displayWords;
	public string currentDisplayWords;
	public float displayTime = 5f;
	public float wordWidth = 0.21f;
	public Transform displayToastTran;
	private bool _isDisplaying = false;
	
	/// <summary>
	/// Set only in Awake; every static method here dereferences it.
	/// </summary>
	public static ToastController _Instance;

	private bool _canDisplay = true;
	public void Awake () {
		// A second controller, for example after a scene reload, destroys itself so the surviving
		// instance keeps its queue across scenes.
		if (FindObjectsOfType(typeof(ToastController)).Length > 1) {
			Debug.LogWarning("More than 1 Toast Controller");
			DestroyImmediate(gameObject);
			return;
		} else {
			DontDestroyOnLoad(gameObject);
			_Instance = this;			
			displayWords = new List<string>();
		}
		
	}
	// Use this for initialization
	public void Start () {
		// Clears any hidden state so a newly started controller shows toasts.
		DisplayToastMsg (true);
	}
	public static void ShowToast (string msg){
		// for android native plugin
		if( Application.platform == RuntimePlatform.Android)
			EtceteraAndroid.showToast(msg, false);
		else
		_Instance.showToast(msg);
	
	}
	
	/// <summary>
	/// Duplicates are checked only against messages still queued, and that includes the one on
	/// screen at index 0.
	/// </summary>
	public void showToast (string msg){
		// no duplicate words
		for(int i=0; i<displayWords.Count; i++){
			if(msg == displayWords[i]){				
				return;
			}			
		}		
		displayWords.Add(msg);
	}
	
	public void createToast(){
		toastObjSlot = (GameObject) Instantiate(toastObject);
		toastObjSlot.transform.position = displayToastTran.position;
		TextMesh text = toastObjSlot.GetComponentInChildren<TextMesh>();
		toastTextSlot = text.gameObject;
		toastObjSlot.transform.parent = displayToastTran;
		text.gameObject.transform.parent = displayToastTran;
		if(text != null){
			text.text = displayWords[0];	
		}	
		// Width grows with character count. For example, a 10-character message at 0.21 per
		// character gets an x scale of 2.1.
		toastObjSlot.transform.localScale = new Vector3(wordWidth * displayWords[0].Length, 
														toastObjSlot.transform.localScale.y,
														toastObjSlot.transform.localScale.z);
		_isDisplaying = true;
		// Keeps a toast created while toasts are hidden hidden as well.
		if(!_canDisplay)
			DisplayToastMsg(false);
		StartCoroutine("destoryToast", displayTime);		
	}
	public IEnumerator destoryToast(float displayTime){
		yield return new WaitForSeconds(displayTime);
		if(toastObjSlot != null){
			DestroyImmediate(toastObjSlot);
		}
		if(toastTextSlot != null){
			DestroyImmediate(toastTextSlot);
		}
		// The front message is removed only here, after the display time, so Update cannot start
		// the next toast before this one is gone.
		displayWords.RemoveAt(0);		
		_isDisplaying = false;
	}
	
	public void Update(){
		if(displayWords.Count > 0 && !_isDisplaying){
			createToast();			
		}			
	}
	
	/// <summary>
	/// Stores the flag for future toasts and also toggles the toast currently on screen, if any.
	/// </summary>
	public static void DisplayToastMsg(bool isDisplay){
		
		_Instance._canDisplay = isDisplay;
		if(_Instance.toastObjSlot != null){
			_Instance.toastObjSlot.SetActiveRecursively(isDisplay);
		}
		
		if(_Instance.toastTextSlot != null)
			_Instance.toastTextSlot.SetActiveRecursively(isDisplay);
	}
	
	
}
