/*
 * Drives a loading screen. Based on static flags set before the scene opens, it either fetches a
 * neighbour's saves by UDID or checks the player's own online saves. When the matching
 * ServerSyncController event fires, it initialises GameData and loads the Store scene, while a
 * squashing car slides toward local x 0 as progress grows.
 */
using UnityEngine;

public class SyncWithServerAndLoadStore : MonoBehaviour{
	
	public static bool LoadNeighbourSaves	= false;
	public static string NeighbourUDID		= string.Empty;
	
	public TextMesh						tm_loadingText;
	public Transform					car;
	
	private Vector3						_initialCarLocalPos;
	
    void Start () {
		
		_initialCarLocalPos					= car.transform.localPosition;
		
		iTween.ScaleTo( car.gameObject, iTween.Hash( "x", car.localScale.x - 0.02f, "y", car.localScale.y + 0.03f, "time", 0.5, "easetype", iTween.EaseType.easeInSine, "looptype", iTween.LoopType.pingPong ) );
			
		if( LoadNeighbourSaves ) {
		
			tm_loadingText.text					= "Visiting your neighbour cafe, please stay\nconnected to the internet.";
			
			ServerSyncController.OnNeigbourSavesFetchCompleted		+= loadNeighbourStore;
			ServerSyncController.CheckToLoadNeighbour( NeighbourUDID );
			
		} else {
		
			tm_loadingText.text						= "Preparing your cafe, please stay connected\nto the internet.";
			
			ServerSyncController.OnOnlineSavesCheckCompleted		+= loadStore;
			ServerSyncController.CheckToStartSync();
		}
		
		
		
    }
	
	void Update () {
		
		// The car eases 5% per frame toward its initial x scaled by (1 - progress): starting from
		// x = -4, progress 0.5 targets x = -2 and progress 1 targets 0.
		car.transform.localPosition		= Vector3.Lerp( car.transform.localPosition, new Vector3( _initialCarLocalPos.x * ( 1 - ServerSyncController.TotalNeighbourProgress ), _initialCarLocalPos.y, _initialCarLocalPos.z ), 0.05f );
		
	}
	
	private void loadNeighbourStore ( bool success ) {
		
		// Unsubscribing from the static event keeps a later fire from calling this handler again.
		ServerSyncController.OnNeigbourSavesFetchCompleted			-= loadNeighbourStore;
		
		GameData.Init(false);
		LoadScene.LoadLevel ("Store");
		
	}
	
	private void loadStore () {
		
		ServerSyncController.OnOnlineSavesCheckCompleted			-= loadStore;
		
		GameData.Init(true);
		LoadScene.LoadLevel ("Store");
		
	}
}
