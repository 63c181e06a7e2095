/*
 * Spawns offline reward coins on the store floor at start and on each resume from pause. The time
 * since a saved stamp (last generation for the host, last neighbour visit otherwise) is split into
 * whole units of perOfflinePicableItemGenTime seconds, capped at offlinePickableItemGenLimit. One
 * coin is made per unit, one frame apart. The stamp is then reset to now and saved, and
 * OnOfflineRewardsCreated reports the count. A single instance is kept, and _isGening stops
 * overlapping runs.
 */
using UnityEngine;
using System.Collections;
using System;

public class GenOfflineRewardSystem : MonoBehaviour {

	public int offlinePickableItemGenLimit = 20;
	public int perOfflinePicableItemGenTime = 90;

	public static event Action<int>  OnOfflineRewardsCreated;
	
	public static DateTime GenNeighbourRewardsTime;
	
	public static bool DidGenNeighbourRewards =false;
	
	private static GenOfflineRewardSystem _Instance;
	
	// Set while a generation runs, so a resume during it does not count the same time again.
	private bool _isGening;
	
	
	/// <summary>
	/// Sets the static flag and time, stamps the saved neighbour-visit time with now, and persists
	/// it.
	/// </summary>
	public static void UpdateVisitNeigbourTime(){
		DidGenNeighbourRewards = true;
		
		GenNeighbourRewardsTime = System.DateTime.Now;
		GameData.PickableDatas.lastTimeVisitNeighbour = System.DateTime.Now;
		GameData.SavePickableData();
	}
	
	void Awake(){
		
		
		// An instance that finds another already present destroys its own game object before it
		// can register as _Instance.
		if(FindObjectsOfType(typeof(GenOfflineRewardSystem)).Length>1){
			
			Debug.Log("More than one GenOfflineRewardSystem, destroy extras");
			DestroyImmediate(this.gameObject);
			return;
		}
		
		_Instance = this;
	}
	
	
	
	
	public static GenOfflineRewardSystem GetInstance(){
		
		// Before any Awake has registered an instance, this logs a warning and returns null.
		if(_Instance==null){
			
			Debug.LogWarning("Incorrect workflow");
			return null;
		}
		
		return _Instance;
	}

	void Start () {
	
		
		checkGening();
	}
	
	
	/// <summary>
	/// A false argument means the app is resuming, so any time spent away is counted.
	/// </summary>
	void OnApplicationPause(bool b){
		if(!b){
			checkGening();
		}
	}
	
	
	void checkGening(){
		if(!_isGening){
			StartCoroutine(genOfflinePickableItem());
		}
	}
	
	IEnumerator genOfflinePickableItem (){
		
		// This exits before _isGening is set, so a later resume tries again.
		if(Store.CurrentStore==null||Store.CurrentStore.storeData==null){
			
			Debug.Log("Store data is not inited, do not generate pickable items");
			yield break;
			
		}
		
		_isGening = true;
		
		if(GameData.IsHostPlayer) {
			// For example, 400 seconds gives 400/90 = 4 coins by integer division, and 2000
			// seconds gives 22, which is capped to 20. Leftover seconds are lost because the stamp
			// becomes now.
			int offlineTotalTime =(int)(DateTime.Now-GameData.PickableDatas.lastTimeGenPickableItem).TotalSeconds;
			if(offlineTotalTime >= perOfflinePicableItemGenTime){
				
				int numOfGenItem = (int)Mathf.Floor(offlineTotalTime/perOfflinePicableItemGenTime);
				
				if(numOfGenItem>offlinePickableItemGenLimit){
					numOfGenItem = offlinePickableItemGenLimit;
				}
				
				for(int i=0;i<numOfGenItem;i++){
					
					// The int overload of Random.Range excludes its maximum, so x falls in
					// 1..numCols-1 and z in 1..numRow-1.
					int randomX = UnityEngine.Random.Range(1, Store.CurrentStore.storeData.numCols);
					int randomZ = UnityEngine.Random.Range(1, Store.CurrentStore.storeData.numRow);
					Vector3 genPlace = new Vector3(randomX, 0, randomZ);
					
					CoinsRewardCreator.CreateRewardCoin(genPlace, RewardType.Offline, transform);
					
					// Yields once per coin, so creation is spread over frames.
					yield return null;
					
					FlurryController.LogEvent("Bonus Coins Data", "Gen From", "Offline Gen");
				}
				
				GameData.PickableDatas.lastTimeGenPickableItem = System.DateTime.Now;
				GameData.SavePickableData();
				
				if(OnOfflineRewardsCreated!=null){
					OnOfflineRewardsCreated(numOfGenItem);
				}
			}
		} else {
			int offlineTotalTime =(int)(DateTime.Now-GameData.PickableDatas.lastTimeVisitNeighbour).TotalSeconds;
			if(offlineTotalTime >= perOfflinePicableItemGenTime){
				int numOfGenItem = (int)Mathf.Floor(offlineTotalTime/perOfflinePicableItemGenTime);
				
				if(numOfGenItem>offlinePickableItemGenLimit){
					numOfGenItem = offlinePickableItemGenLimit;
				}
				
				for(int i=0;i<numOfGenItem;i++){
					
					int randomX = UnityEngine.Random.Range(1, Store.CurrentStore.storeData.numCols);
					int randomZ = UnityEngine.Random.Range(1, Store.CurrentStore.storeData.numRow);
					Vector3 genPlace = new Vector3(randomX, 0, randomZ);
					
					CoinsRewardCreator.CreateRewardCoin(genPlace, RewardType.Offline, transform);
					
					yield return null;
					
					FlurryController.LogEvent("Bonus Coins Data", "Visit Neighbour", "Gen Coins");
				}
				
				// The neighbour path stamps and saves through UpdateVisitNeigbourTime, which also
				// sets DidGenNeighbourRewards.
				UpdateVisitNeigbourTime();
				
				if(OnOfflineRewardsCreated!=null){
					OnOfflineRewardsCreated(numOfGenItem);
				}
			}
		}
		
		_isGening = false;
	}
	
}
