using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The store's entrance in the wall at the store's default door grid. Customers appear at and leave
/// through enterPoint; the door checks which entrance points can be walked to from there.
/// </summary>
public class Door : MonoBehaviour {
	
	public Transform enterPoint;
	public Transform doorLeaf;
	public float openAngle = 90f;
	
	[HideInInspector]
	public bool isOpen;
	
	private int _checkRun;
	
	public void open(){
		CancelInvoke("close");
		setOpen(true);
	}
	
	public void closeAfter(float sec){
		CancelInvoke("close");
		if(sec <= 0){
			close();
		}else{
			Invoke("close", sec);
		}
	}
	
	private void close(){
		setOpen(false);
	}
	
	private void setOpen(bool b){
		isOpen = b;
		if(doorLeaf){
			doorLeaf.localEulerAngles = new Vector3(0, b ? openAngle : 0, 0);
		}
	}
	
	/// <summary>
	/// The grid inside the door must be free of furniture (Store.availableGrids holds [row, col]
	/// pairs of free grids).
	/// </summary>
	public bool checkEnterable(){
		Store store = Store.CurrentStore;
		foreach(int[] g in store.availableGrids){
			if(g[0] == store.defaultDoorRow && g[1] == store.defaultDoorCol){
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Plans a path from enterPoint to every entrance point with the store's facility-check path
	/// manager and marks each one blocked or not; when all are planned (a frame later at the
	/// earliest) the store gets initialFacilityPathCheckCompleted, with true if there was any point
	/// to check. A new check supersedes one still running.
	/// </summary>
	public void checkIsPathClearTo(List<Enterable> reachables){
		_checkRun++;
		StartCoroutine(checkPaths(reachables, _checkRun));
	}
	
	private IEnumerator checkPaths(List<Enterable> reachables, int run){
		PathManagerComponent pm = Store.CurrentStore.pathManager_facilityCheck;
		int pending = 0;
		bool anyPathIsChecked = false;
		foreach(Enterable e in reachables){
			foreach(EntrancePoint ep in e.getEntrancePoints()){
				EntrancePoint point = ep;
				pending++;
				anyPathIsChecked = true;
				pm.RequestPathPlan(enterPoint.position, point.transform.position, pr => {
					point.checkedBlocking = true;
					point.isBlocked = !pr.hasSucceeded;
					pending--;
				});
			}
		}
		
		do{
			yield return null;
			if(run != _checkRun){
				yield break;
			}
		}while(pending > 0);
		
		Store.CurrentStore.initialFacilityPathCheckCompleted(anyPathIsChecked);
	}
}
