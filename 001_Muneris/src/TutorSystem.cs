/*
 * Runs the tutorial flow: finished flags per step, sales tutorial dialogs, and timed or one-time
 * gameplay tips shown as toasts. Start loads the sales entries from XML and the tip save (host
 * player only). A Store event flips a ready flag that enables the dialog's action button. Step
 * queries read GameData's finished list and tutor definitions, and non-host players always count
 * as finished. ShowGameTips throttles tips per type and only shows them after all tutorials,
 * unless forced. One-time tips persist their flag before queuing text.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class TutorSystem : MonoBehaviour { 
	
	public static int currentTutorStep = 0;
	public static bool isProductCreatorShowingTutorial = false;

	private static TutorTipsSaveData _TutorTipsSaveData;	
	private static bool _IsFinishedGenStore = false;	
	private static SalesTutorData CurrentSalesTutorData;
	/// <summary>
	/// Per tip type, the Time.time after which that tip may show again.
	/// </summary>
	private static Dictionary<TipsType, float> _TipsShownInfo = new Dictionary<TipsType, float> ();
	private static Dictionary<string, SalesTutorData> SalesTutorDatas = new Dictionary<string, SalesTutorData>();
		
	private static string emptyDisplayIconPath = "texture/transparent";
	/// <summary>
	/// Subscribes only for the instance that survives the singleton check, so OnDestroy's
	/// unsubscribe matches exactly one subscription.
	/// </summary>
	public void Awake () {
		if (FindObjectsOfType(typeof(TutorSystem)).Length > 1) {
			Debug.LogWarning("More than 1 Tutor System");
			DestroyImmediate(gameObject);
			return;
		} else {			
			addListener();
		}
		
	}
	
	// Use this for initialization
	public void Start () {		
		// Computed before loading saves because it reads only GameData.
		currentTutorStep = checkCurrentTutorStep();
		init();
		loadSaves();
		// Reset so the sales button shows its loading state until the store fires its generated
		// event.
		_IsFinishedGenStore = false;
	}

	void OnDestroy(){
		removeListener();
	}

	private void addListener() {
		Store.OnAllPropsGenerated += onAllStorePropsGenerated;
	}

	private void removeListener() {
		Store.OnAllPropsGenerated -= onAllStorePropsGenerated;
	}

	/// <summary>
	/// Refreshes the sales dialog button right away in case the dialog is already open.
	/// </summary>
	private void onAllStorePropsGenerated() {
		_IsFinishedGenStore = true;
		UpdateBtn ();
	}
	
	private void init(){
		TextAsset xml = (TextAsset)Resources.Load("XML/SalesTutorData");
		List<SalesTutorData>  salesTutorDatas = new List<SalesTutorData>(GameSerializer.DeserializeObject2<List<SalesTutorData>>(xml.text));
		for(int i=0; i<salesTutorDatas.Count; i++){
			// On a duplicate tutorID, the first entry in the XML is kept.
			if(!SalesTutorDatas.ContainsKey(salesTutorDatas[i].tutorID))
				SalesTutorDatas.Add(salesTutorDatas[i].tutorID, salesTutorDatas[i]);
		}
	}
	
	/// <summary>
	/// Preference order: an existing versioned save, then the legacy save if present, otherwise the
	/// bundled default, which is immediately written out as the versioned save.
	/// </summary>
	private void loadSaves(){
		if (!GameData.IsHostPlayer) {
			return;
		}
		
		if(File.Exists(CrossPlatformManager.DocumentRoot()+"TutorTipsSaveData_versioned.xml")){			
			_TutorTipsSaveData = ServerSyncController.GetInstanceFromVersionedSave<TutorTipsSaveData>("TutorTipsSaveData_versioned.xml");
		}else if(!File.Exists(CrossPlatformManager.DocumentRoot()+"TutorTipsSaveData.xml")){
			_TutorTipsSaveData = GameSerializer.DeserializeObject2<TutorTipsSaveData>(((TextAsset)Resources.Load("XML/DefaultTutorTipsSaveData")).text);
			GameSerializer.SerializeObject<TutorTipsSaveData>(_TutorTipsSaveData, 
				CrossPlatformManager.DocumentRoot()+"TutorTipsSaveData_versioned.xml", true);
		}else{
			_TutorTipsSaveData = GameSerializer.DeserializeObject<TutorTipsSaveData>(CrossPlatformManager.DocumentRoot()+
                                                                                "TutorTipsSaveData.xml", true, true);
		}
	}
	
	/// <summary>
	/// Returns the index of the first unfinished step, or the list count when all are done.
	/// Example: flags [true, true, false] give 2. Non-host players get -1.
	/// </summary>
	public static int checkCurrentTutorStep (){
		if (!GameData.IsHostPlayer) {
			return -1;
		}
		for(int i=0; i<GameData.TutorFinishedDatas.Count; i++){
			if(!GameData.TutorFinishedDatas[i].isFinished) return i;
		}
		
		return (GameData.TutorFinishedDatas.Count);
	}
	
	/// <summary>
	/// Appends one fresh unfinished entry when step equals or passes the count, so querying the
	/// next new step returns false and grows the list. Example: with 3 entries, step 3 adds a
	/// fourth entry and returns false.
	/// </summary>
	public static bool CheckTutorFinish(int step){
		if (!GameData.IsHostPlayer) {
			return true;
		}
		
		if(step >= GameData.TutorFinishedDatas.Count){
			GameData.TutorFinishedDatas.Add(new TutorSaveData());					
		}
		if(GameData.TutorFinishedDatas.Count > 0 && GameData.TutorFinishedDatas[step].isFinished){
			return true;
		}
		return false;
	}
	
	public static bool FinishedAllTutor(){
		if (!GameData.IsHostPlayer) {
			return true;
		}
		
		// Compares against the number of tutor definitions, not against the finished-flag list.
		if(checkCurrentTutorStep() >= GameData.TutorDatas.Count)	{
			return true;
		}
		return false;
	}
	
	public static string GetTutorSentencese(int step){
		if (!GameData.IsHostPlayer) {
			return string.Empty;
		}
		return GameData.TutorDatas[step].tutorMsg;
	}
	
	/// <summary>
	/// Saves only when the flag actually changes. The navigation panel is shown only after every
	/// tutorial is finished.
	/// </summary>
	public static void FinishedTutorStep(int tutorStep){
		if (!GameData.IsHostPlayer) {
			return;
		}
		
		if(!GameData.TutorFinishedDatas[tutorStep].isFinished){
			GameData.TutorFinishedDatas[tutorStep].isFinished = true;
			GameData.SaveTutorData();
		}	
		
		if(!FinishedAllTutor()){
			//disable the entrance of store inventory
			GameView.ShowNavigationPanel(false);
		}else{
			GameView.ShowNavigationPanel(true);
		}
	}
	
	/// <summary>
	/// True only when step is exactly the current unfinished step. Earlier steps are already done,
	/// and later ones are not reached yet.
	/// </summary>
	public static bool checkNeedTutor(int step){
		if (!GameData.IsHostPlayer) {
			return false;
		}
		
		if(checkCurrentTutorStep() > step) return false;
		if(checkCurrentTutorStep() == step) return true;
		return false;
	}
	
	/// <summary>
	/// Clears the flag and saves at once, so checkCurrentTutorStep falls back to this step or an
	/// earlier unfinished one.
	/// </summary>
	public static void BackToTutorStep(int step){
		if (!GameData.IsHostPlayer) {
			return;
		}
		
		GameData.TutorFinishedDatas[step].isFinished = false;
		GameData.SaveTutorData();	
	}
	
	/// <summary>
	/// Throws on an unknown id. The panel is shown before it is looked up in ManagePanelMaps, and
	/// CurrentSalesTutorData is set before UpdateBtn, which reads its buttonDesc.
	/// </summary>
	public static void DisplaySalesDialog(string id){
		GameController.ShowManagePanel(GameDialogPanelType.SalesTutor);
		CurrentSalesTutorData = SalesTutorDatas[id];
		SalesTutorDialogInfo salesTutorDialogInfo = GameController.ManagePanelMaps[GameDialogPanelType.SalesTutor].GetComponentInChildren<SalesTutorDialogInfo>();
		salesTutorDialogInfo.titleText.text = TextUtils.WordWrap(CurrentSalesTutorData.tutorTitle, 40);
		salesTutorDialogInfo.descText.text = TextUtils.WordWrap(CurrentSalesTutorData.tutorDesc, 40);
		salesTutorDialogInfo.currentSalesTutorData = CurrentSalesTutorData;
		// An empty icon path falls back to a transparent texture, so a previous entry's icon does
		// not linger.
		if(CurrentSalesTutorData.displayIconPath != string.Empty) {
			salesTutorDialogInfo.displayIconRen.material.mainTexture = (Texture)Resources.Load(CurrentSalesTutorData.displayIconPath);
		} else {
			salesTutorDialogInfo.displayIconRen.material.mainTexture = (Texture)Resources.Load(emptyDisplayIconPath);
		}

		UpdateBtn();
		
		// The action button appears only for entries with a category, because openTargetInventory
		// parses that field.
		if(salesTutorDialogInfo.currentSalesTutorData.categoryIndex != string.Empty){
			salesTutorDialogInfo.button.SetActiveRecursively(true);
		}else{
			salesTutorDialogInfo.button.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Until the store props are generated, the button shows ".. Loading .." at half alpha. After
	/// that it shows the entry's label at full alpha. A time of 0 applies the change immediately.
	/// </summary>
	public static void UpdateBtn(){
		SalesTutorDialogInfo salesTutorDialogInfo = GameController.ManagePanelMaps[GameDialogPanelType.SalesTutor].GetComponentInChildren<SalesTutorDialogInfo>();

		if (salesTutorDialogInfo == null) {
			return;
		}

			if (_IsFinishedGenStore) {
				salesTutorDialogInfo.btnText.text = CurrentSalesTutorData.buttonDesc;
				iTween.ColorTo(salesTutorDialogInfo.button, 
					iTween.Hash("a", 1, "time", 0, "includechildren", false));
			}
			else {
				salesTutorDialogInfo.btnText.text = ".. Loading ..";
				iTween.ColorTo(salesTutorDialogInfo.button, 
				               iTween.Hash("a", 0.5, "time", 0, "includechildren", false));
			}
	}
	
	public void clicked(TutorBtnType tbt){
		switch (tbt) {
			case TutorBtnType.ToTarget:
				openTargetInventory();				
				break;
			case TutorBtnType.CloseDialog:
				closeSalesTutorDialog();
				break;	
		}
	}
	
	private void closeSalesTutorDialog(){
		GameController.CloseManagePanel(GameDialogPanelType.SalesTutor);
	}
	
	/// <summary>
	/// Ignored until the store is generated. categoryIndex must be a non-negative integer string
	/// for uint.Parse. The presets are set before opening the inventory so it opens on that
	/// category and item, and the dialog closes afterwards.
	/// </summary>
	private void openTargetInventory(){
		if (!_IsFinishedGenStore) {
			return;
		}
		SalesTutorDialogInfo salesTutorDialogInfo = GameController.ManagePanelMaps[GameDialogPanelType.SalesTutor].GetComponentInChildren<SalesTutorDialogInfo>();		
		// set up inventory category
		InventorySystem.PresetCategoryIndex = (int)uint.Parse(salesTutorDialogInfo.currentSalesTutorData.categoryIndex);
		//set up inventory selection
		
		InventorySystem.PresetItemIndex = salesTutorDialogInfo.currentSalesTutorData.itemIndex;
		InventorySystem.OpenMarketInventoryWithSelectedCategory();
		closeSalesTutorDialog();
	}

	public static void ShowGameTips(TipsType tipsType)
	{
		ShowGameTips(tipsType, false);
	}

	/// <summary>
	/// Throttled tips show only after every tutorial is finished, and at most once per 300 seconds
	/// per type. Example: shown at Time.time 100, it may show again after 400. forcedShow bypasses
	/// both checks.
	/// </summary>
	public static void ShowGameTips(TipsType tipsType, bool forcedShow)
	{
			if((FinishedAllTutor() && (!_TipsShownInfo.ContainsKey(tipsType) || Time.time > _TipsShownInfo[tipsType])) || forcedShow)
			{
				// The cooldown is stamped before the switch, so it still applies when a one-time
				// tip below returns early.
				_TipsShownInfo[tipsType] = Time.time + 300f;
				List<string> displayStrings = new List<string>();
				switch(tipsType)
				{
				case TipsType.NoProduct:
					displayStrings.Add("You don't have any food to serve the customers!");
					break;
				case TipsType.ProductLowInStock:
					displayStrings.Add("Your stock in dishes is running low.");
					break;
				case TipsType.NotEnoughSeats:
					displayStrings.Add("Your cafe needs more tables!");
					break;
				case TipsType.StoreIsClosed:
					displayStrings.Add("Your cafe is closed.");
					break;
				case TipsType.NotEnoughStaffs:
					displayStrings.Add("You need to hire more staffs, or train your current ones!");
					break;
				case TipsType.InteractiveEvent:
					displayStrings.Add("There's a special event! Check it out!");
					break;
				case TipsType.VIPAppearance:
					displayStrings.Add("Look who's visiting your cafe!");
					break;
				case TipsType.DesignModeExpTips:
					// One-time tips save their flag to the versioned file before queuing the text,
					// so the tip never shows again across sessions.
					if(_TutorTipsSaveData.isDesignExpTipsShown)
						return;
					_TutorTipsSaveData.isDesignExpTipsShown = true;
					GameSerializer.SerializeObject<TutorTipsSaveData>(_TutorTipsSaveData, 
						CrossPlatformManager.DocumentRoot()+"TutorTipsSaveData_versioned.xml", true);
					displayStrings.Add("You will earn bonus experience when you purchase any items!");
					break;
				case TipsType.ProductCreatorTips:
					if(_TutorTipsSaveData.isCookerTipsShown)
						return;
					_TutorTipsSaveData.isCookerTipsShown = true;
					GameSerializer.SerializeObject<TutorTipsSaveData>(_TutorTipsSaveData, 
						CrossPlatformManager.DocumentRoot()+"TutorTipsSaveData_versioned.xml", true);
					displayStrings.Add("The oven and grill give you different recipes!");
					break;
				case TipsType.StaffUpgradeTips:
					if(_TutorTipsSaveData.isStaffUpgradeTipsShown)
						return;
					_TutorTipsSaveData.isStaffUpgradeTipsShown = true;
					GameSerializer.SerializeObject<TutorTipsSaveData>(_TutorTipsSaveData, 
						CrossPlatformManager.DocumentRoot()+"TutorTipsSaveData_versioned.xml", true);
					displayStrings.Add("Leveling up your characters will increase their productivity!");
					break;
				case TipsType.HireStaffTips:
					if(_TutorTipsSaveData.isHireTipsShown)
						return;
					_TutorTipsSaveData.isHireTipsShown = true;
					GameSerializer.SerializeObject<TutorTipsSaveData>(_TutorTipsSaveData, 
						CrossPlatformManager.DocumentRoot()+"TutorTipsSaveData_versioned.xml", true);
					// This tip queues two separate toasts, shown one after the other.
					displayStrings.Add("Schedule your staff's working time will benefit your restaurant in the long run!");
					displayStrings.Add("Use the On-Duty and Off-Duty button to control their working hours!");
					break;
				case TipsType.PreparingStore:
					displayStrings.Add("Preparing your cafe...");
					break;
				case TipsType.NoNetworkReachability:
					displayStrings.Add("Please connect to the internet to backup your save data.");
					break;
				case TipsType.CanConnectToOnlineSaveAPI:
					displayStrings.Add("You are now connected to the network. Your game will be saved automatically to the server.");
					break;
				case TipsType.CannotConnectToOnlineSaveAPI:
					displayStrings.Add("Can't connect to the server. Server will be up shortly.");
					break;
				case TipsType.CheckingOnlineSaveConnection:
					displayStrings.Add("Checking network status...");
					break;
					
				}
				foreach(string displayString in displayStrings)
				{
					ToastController.ShowToast(displayString);
				}
			}
	}


	
	public class TipsSetting{
		public float nextShowTime;
		public bool showOnceInLife;
	}
}

/// <summary>
/// Persisted flags for the tips that show only once.
/// </summary>
public class TutorTipsSaveData{	
	public bool isCookerTipsShown;
	public bool isDesignExpTipsShown;
	public bool isStaffUpgradeTipsShown;
	public bool isHireTipsShown;
}
