/*
 * Runs the boot sequence before the store scene. A player counts as new when no local save file
 * exists. The code checks the online save API and then calls enterGame, which initialises game
 * data and services and loads the store scene. Start runs initialCheck alongside a five-second
 * timeout that enters the game if the check has not reached its end. First-time Android players
 * skip the timeout and wait for the server sync event. After ten seconds a looping alert appears,
 * and IntenetAlertCloseBtn can push it back.
 */
using UnityEngine;
using System.IO;
using System.Collections;

public class Initialization : MonoBehaviour {
	public PathManagerComponent pathManager;
	public PathManagerComponent pathManager_facilityCheck;
	
	public ServerSyncController gameSerializer;

	public GameObject internetConnectionAlert;

	public static bool IsFirstTimePlayer = false;

	public TextMesh tm_version;

	private bool _isInitialCheckDone = false;

	private float _showInternetAlertTime = 0f;

	private float _initialCheckTime = 5f;

	private void Awake () {
		// A missing save file in the document root marks a first-time player.
		IsFirstTimePlayer = !File.Exists(CrossPlatformManager.DocumentRoot() + "RDataOP.xml");

		tm_version.text = "v" + CurrentPlatformSetting.version;
	}
	
	// Use this for initialization
	private IEnumerator  Start () {
		// Returning IEnumerator makes Unity run Start as a coroutine, so it can wait while
		// initialCheck runs.
		StartCoroutine("initialCheck");

		if (CurrentPlatformSetting.currentPlatform == Platform.Android) {
			if (IsFirstTimePlayer) {
				// Android 2nd way:: Check if first-time player
				StartCoroutine("checkToShowInternetConnectionAlert");
				// There is no timeout on this path: the game waits for the sync completion event
				// while the alert loop runs.
				yield break;
			} else {
				// Android 2nd way:: Check after 5 seconds
				yield return new WaitForSeconds(_initialCheckTime);
			}
		} else {
			yield return new WaitForSeconds(_initialCheckTime);
		}

		// The flag is set only after initialCheck's last step, not when a server sync finishes.
		if (!_isInitialCheckDone) {
			Debug.Log("Initial check timeout");
			StopCoroutine("initialCheck");
			ServerSyncController.CheckToStartSync();	
			enterGame();
		}
	}
	
	private IEnumerator initialCheck () {
		Debug.Log("Start Initial Checking");

		if (IsFirstTimePlayer && CurrentPlatformSetting.currentPlatform == Platform.Android) {
			Debug.Log("-- First-time player, force sync with server --");

			ServerSyncController.OnOnlineSavesCheckCompleted += enterGame;
			ServerSyncController.CheckToStartSync();	
		} else {
			if (IsFirstTimePlayer) {
				Debug.Log("-- First-time player, bypass force sync with server --");
			} else {
				Debug.Log("-- Registered Player --");
			}
			
			// A request to the save API tests the connection. Any error skips the version
			// comparison and enters the game directly.
			WWW www = new WWW(gameSerializer.serverAPI);
			yield return www;
			if (www.error == null) {
				Debug.Log("Have connection to online saving API, sync data.");
				
				ServerSyncController.OnOnlineSavesCheckCompleted += enterGame;
				ServerSyncController.CompareVersionWithServer();	
			} else {
				Debug.Log("Do not have connection to online saving API, enter game.");
				
				ServerSyncController.CheckToStartSync();	
				enterGame();			
			}
		}

		_isInitialCheckDone = true;
	}

	private void enterGame () {
		// Unsubscribing keeps a later completion event from loading the scene again.
		ServerSyncController.OnOnlineSavesCheckCompleted -= enterGame;

		disableInternetAlert();

		GameData.Init(true);
		GameController.PathManager = pathManager;
		GameController.PathManager_Facility = pathManager_facilityCheck;
		// The path managers survive the scene load because GameController keeps references to
		// them.
		DontDestroyOnLoad(pathManager.gameObject);
		DontDestroyOnLoad(pathManager_facilityCheck.gameObject);

		if (Application.platform == RuntimePlatform.Android) {
			// Init Flurry
			initFlurry();
		}
		NotificationController.CancelAllLocalNotifications();
		StoreKitController.init();
		SocialNetworkingController.Init(CurrentPlatformSetting.facebookID);
		
		// Chartboost is set up only on platforms other than Android and its debug variant.
		if (CurrentPlatformSetting.currentPlatform != Platform.Android && CurrentPlatformSetting.currentPlatform != Platform.DebugOnAndroid) {
			ChartBoostController.init(CurrentPlatformSetting.chartboostID, CurrentPlatformSetting.chartboostSig);
		}
		PurchaseManager.GetInstance().init();
		
		LoadScene.LoadLevel("store");
	}
	
	private void initFlurry () {
		FlurryController.onStartSession();
		FlurryController.setContinueSessionMillis(30000);	// 30 seconds
	}

	public void resetInternetConnectionAlertTime () {
		_showInternetAlertTime = Time.time + 10f;
	}

	private IEnumerator checkToShowInternetConnectionAlert () {
		resetInternetConnectionAlertTime();

		// Runs every frame until disableInternetAlert stops it. The alert is re-shown once it is
		// inactive and the deadline has passed, so closing it starts a new ten-second wait.
		while (true) {
			if (!internetConnectionAlert.active && Time.time > _showInternetAlertTime) {
				internetConnectionAlert.SetActiveRecursively(true);
			}

			yield return null;
		}
	}

	private void disableInternetAlert () {
		StopCoroutine("checkToShowInternetConnectionAlert");
		
		internetConnectionAlert.SetActiveRecursively(false);
	}
}
