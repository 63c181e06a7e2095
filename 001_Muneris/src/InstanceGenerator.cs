using UnityEngine;
using System.Collections;

/// <summary>
/// Spawns instances (customers) at random intervals around an average rate per minute, each one
/// only if the check set by setCheckToGenerateDelate allows it.
/// </summary>
public class InstanceGenerator : MonoBehaviour {
	
	public delegate void InstanceDelegate(GameObject go);
	public delegate bool CheckDelegate();
	
	public event InstanceDelegate onInstanceGenerated;
	
	public GameObject[] p_instances;
	public float averageNumInstancesPerMin;
	
	private CheckDelegate _checkToGenerate;
	private GameObject _nextDestinatedPrefab;
	private bool _isLocked;
	private int _routineRun;
	
	public void setCheckToGenerateDelate(CheckDelegate check){
		_checkToGenerate = check;
	}
	
	/// <summary>
	/// Changes the rate only; a running routine uses it from its next wait.
	/// </summary>
	public void reset(int averageNumInstancesPerMin){
		this.averageNumInstancesPerMin = averageNumInstancesPerMin;
	}
	
	/// <summary>
	/// While locked nothing is generated and the routine does not start.
	/// </summary>
	public void setLockState(bool b){
		_isLocked = b;
	}
	
	public void startGenerateRoutine(){
		if(_isLocked){
			return;
		}
		_routineRun++;
		StartCoroutine(generateRoutine(_routineRun));
	}
	
	public void stopGenerateRoutine(){
		_routineRun++;
	}
	
	/// <summary>
	/// The prefab used for the next instance only (e.g. a VIP), instead of a random one.
	/// </summary>
	public void setNextDestinatedPrefabToGen(GameObject prefab){
		_nextDestinatedPrefab = prefab;
	}
	
	/// <summary>
	/// The check runs first because it may pick the next prefab.
	/// </summary>
	public void generateOnce(){
		if(_isLocked || (_checkToGenerate != null && !_checkToGenerate())){
			return;
		}
		
		GameObject prefab = _nextDestinatedPrefab ? _nextDestinatedPrefab : p_instances[Random.Range(0, p_instances.Length)];
		_nextDestinatedPrefab = null;
		
		GameObject go = Instantiate(prefab) as GameObject;
		go.transform.parent = transform;
		
		if(onInstanceGenerated != null){
			onInstanceGenerated(go);
		}
	}
	
	/// <summary>
	/// Waits between a half and one and a half average intervals, e.g. 15 to 45 s at 2 per minute.
	/// </summary>
	private IEnumerator generateRoutine(int run){
		while(run == _routineRun){
			if(averageNumInstancesPerMin > 0){
				yield return new WaitForSeconds(Random.Range(0.5f, 1.5f) * 60f / averageNumInstancesPerMin);
				if(run == _routineRun){
					generateOnce();
				}
			}else{
				yield return new WaitForSeconds(1f);
			}
		}
	}
}
