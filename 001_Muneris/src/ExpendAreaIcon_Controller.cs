/*
 * Keeps one instance in the scene and two static arrays of button objects, one for column edges
 * and one for row edges, each NumberIconsPerEdge long. Start stores the instance and allocates
 * both arrays, and deleteBtn destroys whatever entries hold an object.
 */
using UnityEngine;

public class ExpendAreaIcon_Controller : MonoBehaviour {
	public static ExpendAreaIcon_Controller _Instance;

	////Expanding area btn
	private static int NumberIconsPerEdge=3;
	public GameObject expendAreaBtn;
	private static GameObject[] colsBtn;
	private static GameObject[] rowsBtn;
	private static int cols;
	private static int rows;

	// Use this for initialization
	public void Start () {
		// The count includes this object, so a second copy removes its whole GameObject and
		// returns before it can overwrite _Instance or reallocate the shared arrays.
		if (FindObjectsOfType(typeof(ExpendAreaIcon_Controller)).Length > 1) {
			Debug.LogWarning ("More than 1 ExpendAreaIcon_Controller");
			DestroyImmediate (this.gameObject);
			return;
		}
		_Instance = this;
		colsBtn = new GameObject[NumberIconsPerEdge];
		rowsBtn = new GameObject[NumberIconsPerEdge];
	} 

	public static void createBtn(){

	}
	
	public static void deleteBtn(){
		for(int i=0;i<NumberIconsPerEdge;i++){

			// Empty slots are skipped, so arrays that are only partly filled are handled.
			if(colsBtn[i]!=null){
				Destroy(colsBtn[i]);
			}
			
		}
		
		for(int i=0;i<NumberIconsPerEdge;i++){
			
			if(rowsBtn[i]!=null){
				Destroy(rowsBtn[i]);
			}
			
		}
	}
}
