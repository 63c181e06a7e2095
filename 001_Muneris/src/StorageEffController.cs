/*
 * Spawns the storage effect prefab at v, pushes it upward with a force of YPower, and calls
 * StorageEffInfo.init to start its fade and removal. The prefab needs StorageEffInfo and a
 * Rigidbody.
 */
using UnityEngine;

public class StorageEffController : MonoBehaviour {

	public static string StorageDisplayPath = "prefabs/visual/StoreEff";
	
	public static int YPower = 25;

	public static void CreateStoreEff(Vector3 v){
		
		GameObject eff = Instantiate(Resources.Load(StorageDisplayPath)) as GameObject;
		eff.transform.position = v;
		StorageEffInfo effInfo = eff.GetComponent<StorageEffInfo>();
		
		
		Vector3 UpForce = new Vector3(0,YPower,0);
		eff.rigidbody.AddForce(UpForce);
		
		
		effInfo.init();
	}
	
}
