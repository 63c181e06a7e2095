using UnityEngine;

/// <summary>
/// A table (category "0") holding at most one served object on its attach point.
/// </summary>
public class Table : MonoBehaviour {
	
	public AttachPoint attachPoint;
	
	[HideInInspector]
	public TablePlaceable objectServed;
	
	public void init(){
		if(!attachPoint){
			attachPoint = GetComponentInChildren<AttachPoint>();
		}
	}
	
	/// <summary>
	/// Whatever was on the table is destroyed first.
	/// </summary>
	public void putObjectOnTable(TablePlaceable tp){
		removeObjectFromTable();
		init();
		objectServed = tp;
		Transform t = tp.getTransform();
		t.parent = attachPoint ? attachPoint.transform : transform;
		t.localPosition = Vector3.zero;
		t.localEulerAngles = Vector3.zero;
	}
	
	public void removeObjectFromTable(){
		if(objectServed != null){
			objectServed.destroy();
			objectServed = null;
		}
	}
}
