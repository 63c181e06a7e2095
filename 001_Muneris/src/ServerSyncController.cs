/*
 * Keeps a set of versioned save files in step with a remote key-value store, reached through a
 * single form-post API, and fetches other players' saves for neighbour visits. On entering the
 * game, a reachability poll starts one comparison coroutine per syncDatas entry. Each one
 * downloads the server copy, compares versions with the local file, then uploads, overwrites the
 * local file or leaves both. A shared counter raises OnOnlineSavesCheckCompleted once every file
 * has settled, and later non-forced uploads are refused until then. Once three key files are
 * confirmed online, the device ID goes into a random numbered neighbour slot; LoadRandomNeighbour
 * reads another slot and CheckToLoadNeighbour then fetches that player's neighbourDatas files into
 * NeighbourSaves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using System.IO;
using System;



/// <summary>
/// Singleton component whose state is all static; the static entry points run their coroutines on
/// _Instance, so Awake must have run on the surviving object before any of them is called.
/// </summary>
public class ServerSyncController : MonoBehaviour {
	/// <summary>
	/// Shared by the initial save check, the neighbour slot lookup and the neighbour save fetch;
	/// InProgress makes a second start a no-op, and the polling loops keep retrying while the
	/// status is NotStarted.
	/// </summary>
	public enum ServerCheckStatus {
		NotStarted,
		InProgress,
		Completed
	}

	/// <summary>
	/// Counted versions start at -1 and only increase, so this sorts below them: when the server
	/// copy carries such a version, the initial check downloads it, and a non-forced upload of the
	/// dirty file is refused.
	/// </summary>
	private const int DIRTY_VERSION = -100;

	/// <summary>
	/// Set in Awake by the first instance only; every static method dereferences it.
	/// </summary>
	private static ServerSyncController _Instance;

	public static event Action OnOnlineSavesCheckCompleted;
	/// <summary>
	/// Raised once per neighbour fetch, with false when any neighbourDatas entry ended up null.
	/// </summary>
	public static event Action<bool> OnNeigbourSavesFetchCompleted;
	/// <summary>
	/// Raised with true only when a slot lookup returned an ID; every refusal or failure path
	/// raises it with false.
	/// </summary>
	public static event Action<bool> OnNeighbourUDIDFetchCompleted;
	
	public static Dictionary<string, VersionedSave> LocalSaves = new Dictionary<string, VersionedSave>(); //files loaded from local. ALSO CACHE online-saved files
	public static Dictionary<string, VersionedSave> OnlineSaves = new Dictionary<string, VersionedSave>(); //files loaded from server
	public static Dictionary<string, VersionedSave> NeighbourSaves = new Dictionary<string, VersionedSave>(); //files loaded from neighbour stores. 
	/// <summary>
	/// Keys confirmed present on the server, added after a successful download or upload; its
	/// contents gate device ID registration.
	/// </summary>
	public static List<string> FilesSavedOnline = new List<string>();
	
	/// <summary>
	/// Set only after the server accepts the slot write; once true, no further registration is
	/// attempted.
	/// </summary>
	public static bool IsUDIDRegistratedToServer = false;
	/// <summary>
	/// Slot this device wrote its ID to, in 0..70 (default 0); LoadRandomNeighbour steers away from
	/// it.
	/// </summary>
	public static int AssignedNeighbourIndex = 0;
	/// <summary>
	/// Highest slot index: Random.Range with int arguments excludes the upper bound, so Range(0,
	/// 71) gives 71 slots, 0 through 70.
	/// </summary>
	private static int _NumNeighbourSlots = 70; //default 70
	/// <summary>
	/// Keeps a second registration request from starting while one is in flight, since each newly
	/// confirmed file starts a registration coroutine.
	/// </summary>
	private static bool _IsRegisteringUDID = false;
	
	private static ServerCheckStatus _GetNeighbourUDIDStatus = ServerCheckStatus.NotStarted;
	
	private static ServerCheckStatus _InitialSaveCheckStatus = ServerCheckStatus.NotStarted;
	/// <summary>
	/// Files settled in the current initial check; retried files do not add to it until they
	/// settle.
	/// </summary>
	private static int _NumInitialSaveChecksDone = 0;
	
	/// <summary>
	/// Live neighbour requests keyed by file name, summed every frame by
	/// updateTotalNeighbourProgress; entries are replaced on each fetch, not removed.
	/// </summary>
	private Dictionary<string, WWW> _wwws = new Dictionary<string, WWW>();
	
	private static ServerCheckStatus _NeighbourLoadSaveStatus = ServerCheckStatus.NotStarted;
	private static int _NumNeighbourSaveChecksDone = 0;
	/// <summary>
	/// Neighbour download progress from 0 to 1, reset to 0 by checkToLoadNeighbour.
	/// </summary>
	public static float TotalNeighbourProgress = 0;
	
	/// <summary>
	/// When set, presetBundleID replaces the platform bundle ID in every request.
	/// </summary>
	public bool usePresetBundleID = false;
	public string presetBundleID = null;
	
	/// <summary>
	/// When set, presetVersion replaces the platform version in every request.
	/// </summary>
	public bool usePresetVersion = false;
	public string presetVersion = null;
	
	/// <summary>
	/// Files compared with and uploaded to the server; its length (12) is the count the initial
	/// check must reach.
	/// </summary>
	public string[] syncDatas = new string[]{
		"GameStatisticsData_versioned.xml",
		"interactiveEvent_versioned.xml",
		"InventoryStoreDatas_versioned.xml",
		"OptionsData_versioned.xml",
		"OwnExpansionDatas_versioned.xml",
		"playerData_versioned.xml",
		"ProductDrill_versioned.xml",
		"StaffSaveDatas_versioned.xml",
		"storeData_versioned.xml",
		"TutorSaveData_versioned.xml",
		"TutorTipsSaveData_versioned.xml",
		"VIPSave_versioned.xml",
		};
		
	/// <summary>
	/// Files fetched from a neighbour; its length (4) is both the completion count and the progress
	/// divisor.
	/// </summary>
	public string[] neighbourDatas = new string[]{
		"interactiveEvent_versioned.xml",
		"playerData_versioned.xml",
		"StaffSaveDatas_versioned.xml",
		"storeData_versioned.xml",
		};

	public string serverAPI = "petsalon-saves.example/api.php";
	/// <summary>
	/// When not empty, it replaces the device ID in every own-save request (see getUDID).
	/// </summary>
	public string testingUDID = string.Empty; //Use this for testing in Unity.
	
	void Awake()
	{
		// Logs the ID before the duplicate check, so a discarded copy logs it too.
		Debug.Log (getUDID());
		// A copy arriving with a later scene destroys its own GameObject and returns before
		// touching _Instance, so the first instance stays in charge.
		if (FindObjectsOfType(typeof(ServerSyncController)).Length > 1){
			DestroyImmediate(this.gameObject);
			return;
		}
		// Survives scene loads, so running coroutines and _Instance stay valid.
		DontDestroyOnLoad(this);
		_Instance = this;
	}

	private void forceUploadAll(){
		for(int i=0;i<syncDatas.Length;i++){
			StartCoroutine(uploadSaveData(syncDatas[i], true));
		}
	}
	
	//Trigger when go to MainGame scene. 
	public static void CheckToStartSync(){
		// Static wrapper so callers without a reference can start the coroutine on the singleton.
		_Instance.StartCoroutine(_Instance.checkToStartSync());
	}
	
	//When change to game scene, it triggers the initial external check.
	private IEnumerator checkToStartSync(){
		// Only the hosting player owns these saves; every sync path repeats this check.
		if(!GameData.IsHostPlayer){
			Debug.LogWarning("Not the hosting player. Ignore online-saving mechanism.");
			yield break;
		}
		
		if(_InitialSaveCheckStatus == ServerCheckStatus.InProgress){
			Debug.Log("Cannot check online saves, as it is already in progerss");
			yield break;
		}
		
		// Resets a Completed status, so entering the game again reruns the whole check.
		_InitialSaveCheckStatus = ServerCheckStatus.NotStarted;
		// A plain GET tests that the API is reachable; the loop ends only when
		// CompareVersionWithServer switches the status to InProgress, and an unreachable server is
		// retried every second with no limit.
		while(_InitialSaveCheckStatus == ServerCheckStatus.NotStarted){
			WWW www;		
			www = new WWW(serverAPI);
			yield return www;
			
			if(www.error == null){
				CompareVersionWithServer();
			}
			else{
				Debug.Log("Cannot access online saving API, do not start online sync");
				yield return new WaitForSeconds(1.0f);
			}
		}
	}
	
	/// <summary>
	/// Starts one compareVersionWithServer per syncDatas entry. A repeat call during a running
	/// check does nothing, and the counter is reset before any coroutine can advance it.
	/// </summary>
	public static void CompareVersionWithServer(){
		if(!GameData.IsHostPlayer){
			Debug.LogWarning("Not the hosting player. Ignore online-saving mechanism.");
			return;
		}
		
		if(_InitialSaveCheckStatus != ServerCheckStatus.InProgress){
			_NumInitialSaveChecksDone = 0;
			_InitialSaveCheckStatus = ServerCheckStatus.InProgress;
			for(int i=0;i<_Instance.syncDatas.Length;i++){
				_Instance.StartCoroutine(_Instance.compareVersionWithServer(_Instance.syncDatas[i]));
			}
		}
	}
	
	//This function queries the server saving (api.php) to check the saved version
	//If saved at server side, compare version backwards.
	private IEnumerator compareVersionWithServer(string saveFileName){
		if(!GameData.IsHostPlayer){
			Debug.LogWarning("Not the hosting player. Ignore online-saving mechanism.");
			yield break;
		}
		
		// The same udid/appid/ver/key JSON shape is used for every read; values are concatenated
		// in without escaping.
		string UDID = getUDID();
		string appID = usePresetBundleID? presetBundleID: CheckAppInstallController.GetBundleID();
		string ver = usePresetVersion? presetVersion: CheckAppInstallController.GetVersion();
		
		string jsonText = "{\"udid\":\""+UDID+"\",\"appid\":\""+appID+"\",\"ver\":\""+ver+"\",\"key\":\""+saveFileName+"\"}";
		WWWForm form = new WWWForm();
		form.AddField("method", "getvalue");
		form.AddField("data", jsonText);
		WWW www = new WWW(serverAPI, form);
		yield return www;
		
		// A network error restarts this file's check in a new coroutine after one second without
		// advancing the counter, so completion waits for it.
		if(www.error != null){
			Debug.Log("Error calling online save API - compareVersionWithServer - "+saveFileName+" - "+www.error);
			
			yield return new WaitForSeconds(1.0f);
			StartCoroutine(compareVersionWithServer(saveFileName));
			yield break;
		}
		
		Dictionary<string, string> jsonDict = JsonSerializer.ToDictionary(www.text);
		if(jsonDict != null){
			//check if the network request is successful
			if(jsonDict["result"] == "failure"){
				Debug.Log("Online save failed to be loaded- "+saveFileName+" - "+jsonDict["reason"]);
				OnlineSaves[saveFileName] = new VersionedSave();
				advanceNumInitialSavesChecked();
			}
			//continue when success.
			else if(jsonDict["result"] == "success"){
				Debug.Log("Online save successfully loaded: "+saveFileName);
				string onlineSaveText = jsonDict["data"];
				
				// Parses the downloaded text; parsing also validates the copy before it can be
				// written locally.
				VersionedSave onlineSave = GameSerializer.DeserializeObject2<VersionedSave>(onlineSaveText);
				if(onlineSave != null){
					OnlineSaves[saveFileName] = onlineSave;
					
					// Confirms the key is online, which may trigger device ID registration.
					registerSavedOnlineFile(saveFileName);
				}else{
					Debug.Log("ONLINE SAVE IS IN WRONG FORMAT: "+saveFileName);
					FlurryController.LogEvent("Sync: Online save is in wrong format", "details", saveFileName + " : " + onlineSaveText);
					OnlineSaves[saveFileName] = new VersionedSave();
					advanceNumInitialSavesChecked();
					yield break;
				}
				
				string localFilePath = CrossPlatformManager.DocumentRoot()+saveFileName;
				if(File.Exists(localFilePath)){
					// A local file that exists but fails to parse settles the check with nothing
					// cached and no transfer in either direction.
					VersionedSave save_versioned = GameSerializer.DeserializeObject<VersionedSave>(localFilePath);
					if(save_versioned == null){
						Debug.Log("Local save file (new format) cannot be deserialized: "+saveFileName);
						FlurryController.LogEvent("Sync: Can't deserialize local save at syncing state", "file", saveFileName);
						advanceNumInitialSavesChecked();
						yield break;
					}
					// Caching the local file lets later uploads and UpdateVersionedSaveWithNewData
					// continue from its version.
					LocalSaves[saveFileName] = save_versioned;
					
					// Example: local 7, online 5 means upload. It is forced because the status is
					// still InProgress, which would make a non-forced request drop out; it is sent
					// only if the data decrypts to non-empty text.
					if(save_versioned.version > onlineSave.version){
						Debug.Log("Local save version ("+save_versioned.version+") > Online save version ("+onlineSave.version+") - "+saveFileName+"......Sync TO server now");
						FlurryController.LogEvent("Sync: Local save version > Online save version", "Decryption Status", "Success");
						if(SecurityUtils.Decrypt(save_versioned.data)!=string.Empty){
							UploadSaveData(saveFileName, true);
						}else{
							Debug.Log("Local save: "+saveFileName+" 's data cannot be decrypted. Abandon upload.");
							FlurryController.LogEvent("Sync: Local save version > Online save version", "Decryption Status", "Failure");
						}
						advanceNumInitialSavesChecked();
					}else if(save_versioned.version == onlineSave.version){
						Debug.Log("Local save version ("+save_versioned.version+") = Online save version ("+onlineSave.version+") - "+saveFileName);
						FlurryController.LogEvent("Sync: Local save version = Online save version");
						advanceNumInitialSavesChecked();
						
					}else{
						Debug.Log("Local save version ("+save_versioned.version+") < Online save version ("+onlineSave.version+") - "+saveFileName+".....Sync FROM server now");
						FlurryController.LogEvent("Sync: Local save version < Online save version", "file", saveFileName);
						// Writes the server text over the local file; LocalSaves still holds the
						// older copy cached above until GetInstanceFromVersionedSave reads the
						// rewritten file.
						syncOnlineDataToLocalSave(localFilePath, onlineSaveText);
						advanceNumInitialSavesChecked();
					}
				
				}else{		//does not have locally, copy to local
					Debug.Log("Do not have save file in new format: "+saveFileName+".....Sync FROM server now");
					FlurryController.LogEvent("Sync: Do not have local save file in versioned format", "file", saveFileName);
					// With no local file there is nothing to compare, so the server copy is
					// written and nothing is cached in LocalSaves.
					syncOnlineDataToLocalSave(localFilePath, onlineSaveText);
					advanceNumInitialSavesChecked();
				}
				
			}else{
				// A result other than success or failure still settles the file, so the check can
				// complete.
				Debug.Log("Should not be happening");
				FlurryController.LogEvent("Sync: Online saving response:'result' cannot be interpreted");
				advanceNumInitialSavesChecked();
			}
		}else{
			Debug.Log("WWW returns wrong format data: "+www.text+" - "+saveFileName);
			FlurryController.LogEvent("Sync: WWW returns wrong format data", "file", saveFileName);
			
			// An unparsable response is retried like a network error.
			yield return new WaitForSeconds(1.0f);
			StartCoroutine(compareVersionWithServer(saveFileName));
		}
	}

	/// <summary>
	/// Called once per settled file; completion fires only when the count exactly equals
	/// syncDatas.Length, e.g. on the 12th call.
	/// </summary>
	private void advanceNumInitialSavesChecked(){
		_NumInitialSaveChecksDone++;
		if(_NumInitialSaveChecksDone == syncDatas.Length){
			Debug.Log("**** Online Saves Checking Completed ****");
			
			_InitialSaveCheckStatus = ServerCheckStatus.Completed;
			if(OnOnlineSavesCheckCompleted != null){
				OnOnlineSavesCheckCompleted();
			}
		}
	}
	
	/// <summary>
	/// Overwrites rather than appends, as UTF-8; WriteLine adds a trailing line break. Write errors
	/// are only logged, and the caller still advances the counter.
	/// </summary>
	private void syncOnlineDataToLocalSave(string localFilePath, string onlineSaveText){
		if(!GameData.IsHostPlayer){
			Debug.LogWarning("Not the hosting player. Ignore online-saving mechanism.");
			return;
		}
		
		try{
			using(StreamWriter writer = new StreamWriter(localFilePath, false, System.Text.Encoding.UTF8)){
				writer.WriteLine(onlineSaveText);
			}
		}catch(Exception e){
			Debug.Log("Error syncing online save to local save: "+e);
			FlurryController.LogEvent("Sync: Error syncing online save to local save", "file", localFilePath);
		}
	}
	
	//This function is triggered when local save is changed.
	//It will check version at client, if version >= online version, it updates the version and send to server.
	public static void UploadSaveData(string saveFileName){
		// Non-forced upload, subject to every guard in uploadSaveData.
		UploadSaveData(saveFileName, false);
	}
	public static void UploadSaveData(string saveFileName, bool forceSend){
		_Instance.StartCoroutine(_Instance.uploadSaveData(saveFileName, forceSend));
	}
	private IEnumerator uploadSaveData(string saveFileName, bool forceSend){
		if(!GameData.IsHostPlayer){
			Debug.LogWarning("Not the hosting player. Ignore online-saving mechanism.");
			yield break;
		}
			
		// Forced sends skip all checks below. Non-forced ones need a finished initial check,
		// intact data, both cached copies, and a local version not below the online one, so equal
		// versions are still sent.
		if(!forceSend){
			if(GameData.IsCriticalDataCorrupted){
				Debug.Log("Critical data corrupted, stop uploading: "+saveFileName);
				yield break;
			}
			if(_InitialSaveCheckStatus != ServerCheckStatus.Completed){
				Debug.Log("Initial online save checking is not done. Ignore uploadSaveData request: "+saveFileName);
				yield break;
			}
			if(!LocalSaves.ContainsKey(saveFileName)){
				Debug.Log("LocalSave not present, do NOT upload: "+saveFileName);
				yield break;
			}
			if(!OnlineSaves.ContainsKey(saveFileName)){
				Debug.Log("OnlineSave not present, do NOT upload: "+saveFileName);
				yield break;
			}
			if(LocalSaves[saveFileName].version < OnlineSaves[saveFileName].version){
				Debug.Log("Ignore uploadSaveData: Local save version ("+LocalSaves[saveFileName].version+") <= Online save version ("+OnlineSaves[saveFileName].version+") - "+saveFileName);
				yield break;
			}
		}
		
		string UDID = getUDID();
		string appID = usePresetBundleID? presetBundleID: CheckAppInstallController.GetBundleID();
		string ver = usePresetVersion? presetVersion: CheckAppInstallController.GetVersion();
		string fileContent = string.Empty;

		try
		{
			// Uploads the file on disk, not the cached data; an empty file ends the upload.
			using (StreamReader rdr = File.OpenText(CrossPlatformManager.DocumentRoot()+saveFileName))
			{
				fileContent = rdr.ReadToEnd();
				if(fileContent == string.Empty){
					Debug.Log("Null text from reading versioned save file");
					FlurryController.LogEvent("Sync: Null text read from versioned save file", "file", CrossPlatformManager.DocumentRoot()+saveFileName);
					yield break;
				}
			}
		}
		catch (Exception e) {
			Debug.Log("Error at Uploading versioned Save: "+e.Message);
			FlurryController.LogEvent("Sync: Error at uploading versioned save", "message", e.Message);
			yield break;
		}
			
		// Backslashes are doubled first so the ones added for quotes, CR and tab are not doubled
		// again; e.g. a"b becomes a\"b.
		string jsonText = "{\"udid\":\""+UDID+"\",\"appid\":\""+appID+"\",\"ver\":\""+ver+"\",\"key\":\""+saveFileName+"\",\"value\":\""+fileContent.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\t", "\\t")+"\"}";
		// Raw LF characters left in the payload are dropped rather than escaped, so line breaks in
		// the file are not kept.
		jsonText = jsonText.Replace("\n", string.Empty); //28/10/2013 - for 1 of the tutorial save which always fails this json validity check
		WWWForm form = new WWWForm();
		form.AddField("method", "setvalue");
		form.AddField("data", jsonText);
		WWW www = new WWW(serverAPI, form);
		yield return www;
		
		// Failed uploads are not retried here; the next upload of this file sends the whole file
		// again.
		if(www.error != null){
			Debug.Log("Error calling online save API - uploadSaveData - "+saveFileName+" - "+www.error);
			yield break;
		}
		
		Dictionary<string, string> jsonDict = JsonSerializer.ToDictionary(www.text);
		if(jsonDict != null){
			if(jsonDict["result"] == "failure"){
				Debug.Log("Upload save failed- "+saveFileName+" - "+jsonDict["reason"]);
		FlurryController.LogEvent("Sync: Upload save failed", "details", saveFileName + " : " + jsonDict["reason"]);
			}
			else if(jsonDict["result"] == "success"){
				Debug.Log("Save Uploaded: "+saveFileName+" ("+LocalSaves[saveFileName].version+")");
				//Update Local save cache version
				OnlineSaves[saveFileName].version = LocalSaves[saveFileName].version;
				OnlineSaves[saveFileName].data = LocalSaves[saveFileName].data;
				
				registerSavedOnlineFile(saveFileName);
			}
			else{
				Debug.Log("'result' from server unintrepretable");
			}
		}
		else{
			Debug.Log("Invalid server response at save upload: "+saveFileName+" - "+www.text);
			FlurryController.LogEvent("Sync: Invalid server response at save upload", "file", saveFileName);
		}
	}
	
	/*
	This function should be called when the save file needs updating, e.g. save game, add staff etc.
	#1 UpdateVersionedSaveWithNewData - Update local cache
	#2 UploadSaveData - come later. Automatically sent to server.
	*/
	public static VersionedSave UpdateVersionedSaveWithNewData(string fileName, string encryptedSerializedObject){
		if(!GameData.IsHostPlayer){
			Debug.LogWarning("Not the hosting player. Ignore online-saving mechanism.");
			return null;
		}
	
		if(!LocalSaves.ContainsKey(fileName)){
			LocalSaves[fileName] = new VersionedSave();
			LocalSaves[fileName].version = -1;
		}
		LocalSaves[fileName].data = encryptedSerializedObject;
		if(GameData.IsCriticalDataCorrupted){
			Debug.Log("Critical data corrupted, stop updating version: "+fileName);
		}else{
			LocalSaves[fileName].version ++;
		}
	
		return LocalSaves[fileName];
	}
	
	/*
	This function is called when the local copy save file is required to be fetched, e.g. switch to home/main game.
	This function DOES NOT invoke server querying anymore. Instead, call compareVersionWithServer() in Singleton initialization.
	It returns the save to the requester. 
	*/
	public static T GetInstanceFromVersionedSave<T>(string fileName){
		// Reads straight from disk, so this path needs no server access.
		VersionedSave versionedSave = GameSerializer.DeserializeObject<VersionedSave>(CrossPlatformManager.DocumentRoot()+fileName, false, true); //giveErrorMessage = false, returnWhenPathDoesNotExist = true
		
		// A missing or unreadable file gives default(T).
		if(versionedSave != null){
			try{
				// Decrypts, then parses into T; LocalSaves takes the file's copy only when this
				// yields a non-null object, so later version bumps continue from the file's
				// version.
				T obj = GameSerializer.DeserializeObject2<T>(SecurityUtils.Decrypt(versionedSave.data));
				if(obj == null){
					Debug.Log("Error getting instance from versioned save: "+fileName);
		FlurryController.LogEvent("Sync: Null instance deserialized from versioned save", "file", fileName);
					return default(T);
				}
				//-----optimization-----
				LocalSaves[fileName]= versionedSave;
				//----------------------
				return obj;
			}
			catch(Exception e){
		Debug.Log("Error getting instance from versioned save: "+e.ToString());
		FlurryController.LogEvent("Sync: Error getting instance from versioned save", "details", fileName + " : " + e.ToString());
				return default(T);
			}
		}
		else{
			return default(T);
		}
	}
	
	//This function marks the versioned save to be reset, mutually exclusive with UpdateVersionedSaveWithNewData.
	public static void MarkVersionedSaveAsDirty(string fileName){
		if(!GameData.IsHostPlayer){
			Debug.LogWarning("Not the hosting player. Ignore online-saving mechanism.");
			return;
		}
	
		// Acts only on files cached this session; others are left untouched.
		if(LocalSaves.ContainsKey(fileName)){
			// The cache is marked before the file is read, so it stays dirty even if the file
			// cannot be parsed.
			LocalSaves[fileName].version = DIRTY_VERSION;
			string localFilePath = CrossPlatformManager.DocumentRoot()+fileName;
			VersionedSave save_versioned = GameSerializer.DeserializeObject<VersionedSave>(localFilePath);
			if(save_versioned == null){
				Debug.Log("Cannot mark versioned save file as empty, as it doesn't exist: "+fileName);
				return;
			}
			save_versioned.version = DIRTY_VERSION;
			
			//1. Serialize Version file
			try{
				// An empty namespace and an omitted XML declaration keep the rewritten file in the
				// bare form read back by DeserializeObject.
				XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
				namespaces.Add("", "");
				XmlSerializer serializer = new XmlSerializer(typeof(VersionedSave));
				XmlWriterSettings settings = new XmlWriterSettings();
            	settings.OmitXmlDeclaration = true;
				// Overwrites the existing file with the re-serialized save.
				using(StreamWriter writer=new StreamWriter(localFilePath))
				using (XmlWriter xmlWriter = XmlWriter.Create(writer, settings)){
        			serializer.Serialize(xmlWriter, save_versioned, namespaces);
    			}
			}
			catch(Exception e){
				Debug.Log("Error at serializing versioned save: "+e.Message);
				FlurryController.LogEvent("Error at marking versioned save dirty", "message", e.Message);
			}
		}
		else{
			Debug.Log("Do not have versioned save: "+fileName);
		}
	}
	
	private void registerSavedOnlineFile(string saveFileName){
		// Each key is added once, and registration is attempted only when a new key appears.
		if(!FilesSavedOnline.Contains(saveFileName)){
			FilesSavedOnline.Add(saveFileName);
			StartCoroutine(checkAndRegisterUDIDToServer());
		}
	}
	
	private IEnumerator checkAndRegisterUDIDToServer(){
		// Registration needs the host, no earlier success, no request in flight, and all three of
		// these files confirmed online.
		if(GameData.IsHostPlayer && //don't do this is you don't have the rights to own other people's data
			!IsUDIDRegistratedToServer && 
			!_IsRegisteringUDID && 
			FilesSavedOnline.Contains("playerData_versioned.xml") &&
			FilesSavedOnline.Contains("StaffSaveDatas_versioned.xml") &&
			FilesSavedOnline.Contains("storeData_versioned.xml")){
			
			if(GameData.IsCriticalDataCorrupted){
				Debug.Log("Critical data corrupted, stop registering UDID");
				yield break;
			}
				
			Debug.Log ("Start registering neighbour UDID to server");
			_IsRegisteringUDID = true;
			string UDID = getUDID();
			string appID = usePresetBundleID? presetBundleID: CheckAppInstallController.GetBundleID();
			string ver = usePresetVersion? presetVersion: CheckAppInstallController.GetVersion();
			// A new slot is drawn on every attempt, 0..70; whatever ID was in that slot is
			// overwritten.
			AssignedNeighbourIndex = UnityEngine.Random.Range(0, _NumNeighbourSlots+1);
			
			// Stored under the shared udid "NeighbourShop" with key NeighbourShop plus the slot
			// number, so any device can look it up.
			string jsonText = "{\"udid\":\"NeighbourShop\",\"appid\":\""+appID+"\",\"ver\":\""+ver+"\",\"key\":\"NeighbourShop"+AssignedNeighbourIndex.ToString()+"\",\"value\":\""+UDID+"\"}";
			jsonText = jsonText.Replace("\n", string.Empty); //28/10/2013 - for 1 of the tutorial save which always fails this json validity check
			WWWForm form = new WWWForm();
			form.AddField("method", "setvalue");
			form.AddField("data", jsonText);
			WWW www = new WWW(serverAPI, form);
			yield return www;
			
			// Cleared before the outcome is checked, so any failure allows another attempt, but
			// one only starts when a new key is confirmed.
			_IsRegisteringUDID = false;
			
			if(www.error != null){
				Debug.Log("Error calling online save API - checkAndRegisterUDIDToServer");
			}else{
				Dictionary<string, string> jsonDict = JsonSerializer.ToDictionary(www.text);
				if(jsonDict != null){
					if(jsonDict["result"] == "failure"){
						Debug.Log("Register neighbour ID failed: "+jsonDict["reason"]);
						FlurryController.LogEvent("Sync: Register neighbour UDID failed", "msg", jsonDict["reason"]);
					}
					else if(jsonDict["result"] == "success"){
						Debug.Log("Register neighbour ID succeeded");
						IsUDIDRegistratedToServer = true;
					}
					else{
						Debug.Log("'result' from server unintrepretable");
					}
				}
				else{
					Debug.Log("Invalid server response at ID registration: "+www.text);
					FlurryController.LogEvent("Sync: Invalid server response at neighbour UDID registration");
				}
			}
			
		}
	}
	
	public static void LoadRandomNeighbour(){
		// Neighbour visits wait for the initial check, and the caller is told immediately with
		// false.
		if(_InitialSaveCheckStatus != ServerCheckStatus.Completed){
			Debug.Log("Initial online save checking is not done. Ignore load neighbour request");
			if(OnNeighbourUDIDFetchCompleted != null){
				OnNeighbourUDIDFetchCompleted(false);
			}
			return;
		}
		
		// Example: assigned 5 and drawn 5 gives 4; assigned 0 and drawn 0 redraws with Range(1,
		// 71), giving 1..70. Other draws are used as they are.
		int randomNeighbour = UnityEngine.Random.Range(0, _NumNeighbourSlots+1);
		if(randomNeighbour == AssignedNeighbourIndex){
			if(randomNeighbour == 0){
				randomNeighbour = UnityEngine.Random.Range(1, _NumNeighbourSlots+1);
			}else{
				randomNeighbour --;
			}
		}
		_Instance.StartCoroutine(_Instance.loadRandomNeighbour(randomNeighbour.ToString()));
	}
	
	//gets the neighbour UDID from server
	private IEnumerator loadRandomNeighbour(string neighbourIndex){
		// Only one slot lookup runs at a time; the extra request is answered with false.
		if(_GetNeighbourUDIDStatus == ServerCheckStatus.InProgress){
			Debug.Log("Cannot load neighbour UDID, it is already in progress");
			if(OnNeighbourUDIDFetchCompleted != null){
				OnNeighbourUDIDFetchCompleted(false);
			}
			yield break;
		}
		
		_GetNeighbourUDIDStatus = ServerCheckStatus.InProgress;
		
		string appID = usePresetBundleID? presetBundleID: CheckAppInstallController.GetBundleID(); 
		string ver = usePresetVersion? presetVersion: CheckAppInstallController.GetVersion();
		
		string jsonText = "{\"udid\":\"NeighbourShop\",\"appid\":\""+appID+"\",\"ver\":\""+ver+"\",\"key\":\"NeighbourShop"+neighbourIndex+"\"}";
		
		WWWForm form = new WWWForm();
		form.AddField("method", "getvalue");
		form.AddField("data", jsonText);
		WWW www = new WWW(serverAPI, form);
		yield return www;
		
		// Marked Completed once the response arrives, whatever it contains, so the next lookup is
		// allowed.
		_GetNeighbourUDIDStatus = ServerCheckStatus.Completed;
		
		if(www.error != null){
			Debug.Log("Error calling online save API - loadRandomNeighbour - "+www.error);
			if(OnNeighbourUDIDFetchCompleted != null){
				OnNeighbourUDIDFetchCompleted(false);
			}
			yield break;
		}
		
		Dictionary<string, string> jsonDict = JsonSerializer.ToDictionary(www.text);
		if(jsonDict != null){
			//check if the network request is successful
			if(jsonDict["result"] == "failure"){
				Debug.Log("Neighbour UDID failed to be loaded- "+jsonDict["reason"]);
				if(OnNeighbourUDIDFetchCompleted != null){
					OnNeighbourUDIDFetchCompleted(false);
				}
			}
			//continue when success.
			else if(jsonDict["result"] == "success"){
				// The true event is raised before the visit starts.
				string neighbourUDID = jsonDict["data"];
				if(OnNeighbourUDIDFetchCompleted != null){
					OnNeighbourUDIDFetchCompleted(true);
				}
				GameController.VisitNeighbourStore(neighbourUDID);
			}else{
				Debug.Log("Neighbour UDID format error");
				if(OnNeighbourUDIDFetchCompleted != null){
					OnNeighbourUDIDFetchCompleted(false);
				}
			}
		}else{
			Debug.Log("WWW returns wrong format data at fetching neighbour UDID: "+www.text);
			FlurryController.LogEvent("Sync: Neighbour UDID: WWW returns wrong format data");
			
			if(OnNeighbourUDIDFetchCompleted != null){
				OnNeighbourUDIDFetchCompleted(false);
			}
			yield break;
		}
	}
	
	public static void CheckToLoadNeighbour(string udid){
		// Neighbour fetches also wait for the initial check, but this refusal raises no event.
		if(_InitialSaveCheckStatus != ServerCheckStatus.Completed){
			Debug.Log("Initial online save checking is not done. Ignore load neighbour request");
			return;
		}
		
		_Instance.StartCoroutine(_Instance.checkToLoadNeighbour(udid));
	}
	
	public static ServerCheckStatus GetNeighbourLoadSaveStatus(){
		return _NeighbourLoadSaveStatus;
	}
	
	private IEnumerator checkToLoadNeighbour(string udid){
		if(_NeighbourLoadSaveStatus == ServerCheckStatus.InProgress){
			Debug.Log("Cannot load neighbour saves, it is already in progress");
			yield break;
		}
		
		// Reset before polling, so the progress shown starts from zero.
		_NeighbourLoadSaveStatus = ServerCheckStatus.NotStarted;
		TotalNeighbourProgress = 0;
		
		// Same reachability poll as checkToStartSync; it ends when GetNeighbourSavesFromServer
		// sets InProgress.
		while(_NeighbourLoadSaveStatus == ServerCheckStatus.NotStarted){
			WWW www;		
			www = new WWW(serverAPI);
			yield return www;
			
			if(www.error == null){
				GetNeighbourSavesFromServer(udid);
			}
			else{
				Debug.Log("Cannot access online saving API, do not start online sync");
				yield return new WaitForSeconds(1.0f);
			}
		}

	}
	private static void GetNeighbourSavesFromServer(string udid){
		// A repeat call during a running fetch does nothing.
		if(_NeighbourLoadSaveStatus != ServerCheckStatus.InProgress){
			_NumNeighbourSaveChecksDone = 0;
			_NeighbourLoadSaveStatus = ServerCheckStatus.InProgress;
			
			for(int i=0;i<_Instance.neighbourDatas.Length;i++){
				_Instance.StartCoroutine(_Instance.getNeighbourSaveFromServer(udid, _Instance.neighbourDatas[i]));
			}
			
			// Stopping by name works only for coroutines started by name, hence the string form on
			// both calls; this restarts progress tracking for the new fetch.
			_Instance.StopCoroutine("updateTotalNeighbourProgress");
			_Instance.StartCoroutine("updateTotalNeighbourProgress");
		}
	}
	
	private IEnumerator updateTotalNeighbourProgress(){
		// Example: progresses 1, 1, 0.5 and 0.5 sum to 3, and 3 / 4 gives 0.75; the loop ends once
		// every request reports full progress. It recomputes once per frame.
		while(TotalNeighbourProgress < 1){
			TotalNeighbourProgress = 0;
			
			foreach(KeyValuePair<string, WWW> kvp in _wwws){
				TotalNeighbourProgress += kvp.Value.progress;
			}
			TotalNeighbourProgress /= neighbourDatas.Length;
			
			yield return null;
		}
	}
	
	//This function queries the server saving (api.php) to check the saved version
	//It fetches .neighbourStore from server and put in memory
	private IEnumerator getNeighbourSaveFromServer(string udid, string saveFileName){
		
		string UDID = udid;
		string appID = usePresetBundleID? presetBundleID: CheckAppInstallController.GetBundleID(); 
		string ver = usePresetVersion? presetVersion: CheckAppInstallController.GetVersion(); 
		
		string jsonText = "{\"udid\":\""+UDID+"\",\"appid\":\""+appID+"\",\"ver\":\""+ver+"\",\"key\":\""+saveFileName+"\"}";
		WWWForm form = new WWWForm();
		form.AddField("method", "getvalue");
		form.AddField("data", jsonText);
		
		// Stored before yielding, so progress tracking can see this request while it downloads.
		_wwws[saveFileName] = new WWW(serverAPI, form);
		WWW www = _wwws[saveFileName];
		
		if(www.progress != 0){
			Debug.LogWarning("Previous www section doesn't finish yet");
		}
		
		yield return www;
		
		// Network errors retry after one second with a new request that replaces the stored one;
		// the counter waits.
		if(www.error != null){
			Debug.Log("Error calling online save API - getNeighbourSaveFromServer -"+udid+" - "+saveFileName+" - "+www.error);
			yield return new WaitForSeconds(1.0f);
			StartCoroutine(getNeighbourSaveFromServer(udid, saveFileName));
			yield break;
		}
		
		Dictionary<string, string> jsonDict = JsonSerializer.ToDictionary(www.text);
		if(jsonDict != null){
			//check if the network request is successful
			if(jsonDict["result"] == "failure"){
				Debug.Log("Neighbour save failed to be loaded- "+saveFileName+" - "+jsonDict["reason"]);
				// Null marks a failed file, which makes the completion event report false.
				NeighbourSaves[saveFileName] = null;
				advanceNumNeighbourSavesChecked();
			}
			//continue when success.
			else if(jsonDict["result"] == "success"){
				Debug.Log("Neighbour save successfully loaded: "+saveFileName);
				string onlineSaveText = jsonDict["data"];
				
				VersionedSave onlineSave = GameSerializer.DeserializeObject2<VersionedSave>(onlineSaveText);
				if(onlineSave != null){
					NeighbourSaves[saveFileName] = onlineSave;
					
					advanceNumNeighbourSavesChecked();
				}else{
					Debug.Log("NEIGHBOUR SAVE IS IN WRONG FORMAT: "+saveFileName);
					FlurryController.LogEvent("Sync: Neighbour: Online save is in wrong format", "details",  udid + saveFileName + " : " + saveFileName + " : " + onlineSaveText);
					NeighbourSaves[saveFileName] = null;
					advanceNumNeighbourSavesChecked();
					yield break;
				}
			}
		}else{
			Debug.Log("WWW returns wrong format data at neighbour save loading: "+www.text);
			FlurryController.LogEvent("Sync: Neighbour: WWW returns wrong format data", "details", udid + " : " + saveFileName);
			NeighbourSaves[saveFileName] = null;
			advanceNumNeighbourSavesChecked();
			yield break;
		}
	}
	
	private void advanceNumNeighbourSavesChecked(){
		_NumNeighbourSaveChecksDone ++;
		// Completes after all four files settle, whatever their outcome.
		if(_NumNeighbourSaveChecksDone == neighbourDatas.Length){
			Debug.Log("**** Neighbour Saves Fetched ****");
			
			_NeighbourLoadSaveStatus = ServerCheckStatus.Completed;
			if(OnNeigbourSavesFetchCompleted != null){
				foreach(string s in neighbourDatas){
					if(NeighbourSaves[s] == null){
						OnNeigbourSavesFetchCompleted(false);
						return;
					}
				}
				OnNeigbourSavesFetchCompleted(true);
			}
		}
	}
	
	
	/*=============================IUtils=============================*/
    public static ServerCheckStatus GetNeighbourUDIDStatus(){
		return _GetNeighbourUDIDStatus;
	}
	
	private string getUDID(){
		// Own-save requests use this ID; it is encrypted only for two Platform values, and a
		// non-empty testingUDID replaces it even then.
		string _udid = SystemInfo.deviceUniqueIdentifier;
		if(CurrentPlatformSetting.currentPlatform == Platform.IPad_1_Sandbox || CurrentPlatformSetting.currentPlatform==Platform.IPad_2_Production_PawsParlour){
			_udid = SecurityUtils.Encrypt(_udid);
		}
		
		if(testingUDID != string.Empty){
			_udid = testingUDID;
			Debug.LogWarning("Testing UDID is used");
		}
		return _udid;
	}
}
