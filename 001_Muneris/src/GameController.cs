/*
 * Runs the main store scene as one MonoBehaviour whose static members act as a shared hub for the
 * rest of the game. Awake sends the player to the initialization scene unless GameData is ready;
 * otherwise it stores the instance and subscribes to game-wide events, and Start then syncs
 * currency, options, rewards and platform services. Coin and experience changes go through
 * CurrencyController, are copied back into GameData.CurrentPlayerData before saving, and level-ups
 * are worked out from the accumulated experience. Dialog panels are looked up in ManagePanelMaps,
 * which panels fill through RegisterManagePanel before they are shown or closed. Scene resets
 * unsubscribe the handlers, tear down the subsystems and load another scene, while the neighbour
 * coin record stays in statics that the next Start applies.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GameController : MonoBehaviour {
	
#region Member
	public GameView 		    gameView;
	public InventorySystem	    inventorySystem;
	public Store			    store;
	public FingerManager	    fingerManager_UIs;
	public FingerManager	    fingerManager_facility;
	public TouchOrbit 		    touchOrbit;
	/// <summary>
	/// Parent transform for the bonus coins that genBonusCoin creates.
	/// </summary>
	public Transform		    container_coins;
	/// <summary>
	/// Online bonus coins created and not yet picked up; onCreateOnlineCoins raises it and
	/// onCollectCoins lowers it.
	/// </summary>
	public int 					currentBonusCoin = 0;
    /// <summary>
    /// genBonusCoin considers a coin whenever the served-customer count is a multiple of this
    /// value.
    /// </summary>
    public int                  numOfCustomerForBonusCoin = 5;
    /// <summary>
    /// Creation stops once currentBonusCoin exceeds this value; because the test is &lt;=, up to
    /// one more than this many coins can be out at once.
    /// </summary>
    public int                  limitOfBonusCoin = 40;

	/// <summary>
	/// ChangeState handles only InProgress and InInventory; Reset sets it back to InProgress.
	/// </summary>
	public static GameState	    State = GameState.InProgress;
	
	/// <summary>
	/// RegisterManagePanel fills this map. Every Show, Close and LoadBG call indexes it directly,
	/// so indexing a panel type that was never registered throws KeyNotFoundException.
	/// </summary>
	public static Dictionary<GameDialogPanelType,GameDialogPanel>   ManagePanelMaps = new Dictionary<GameDialogPanelType,GameDialogPanel>();

	public static bool		    IsInPhotoMode = false;	// useed by specail effect plus level up anim
    public static PathManagerComponent PathManager;
	public static PathManagerComponent PathManager_Facility;

    /// <summary>
    /// Static events for other components; each is raised only when it has subscribers.
    /// </summary>
    public static event System.Action<bool>         OnCamEnabled;
    public static event System.Action<int>          OnFinishOfflineEarning;
    public static event System.Action<int>          OnFinishLevelUp;
    public static event System.Action<string>       OnFinishBuyInAppPurchase;
#endregion
	
	
#region Member
	/// <summary>
	/// Open dialogs counted by AddDialog and DeductDialog; store interaction stays off while this
	/// list is non-empty.
	/// </summary>
	private static List<GameObject>  _ActiveDialogs = new List<GameObject>();
	
	/// <summary>
	/// Set in Awake. Every static method that reads _Instance depends on the scene's controller
	/// having passed Awake.
	/// </summary>
	private static GameController	 _Instance;
	
	/// <summary>
	/// Guards LateUpdate so that a corrupt-data sync starts once rather than on every frame.
	/// </summary>
	private static bool				 _IsFetchingDataFromServer = false;
	/// <summary>
	/// Reset does not clear these two statics, so neighbour pickups made while visiting survive the
	/// scene reload. resolveNeighbourPickupRecord then credits them in the host's Start.
	/// </summary>
	private static bool			     _ResolveNeighbourPickupRecordAfterHome = false;
	private static Dictionary<CurrencyType, int>    
									 _ToBeResolvedNeighbourCoinCollected = new Dictionary<CurrencyType, int>();
    /// <summary>
    /// Resources paths of the background materials that LoadBG puts on dialog backgrounds;
    /// ShowManagePanel picks one per panel type.
    /// </summary>
    private static string _PurchaseDialogPath = "UI/Materials/btn_generics_10";
    private static string _OptionsDialogPath = "UI/Materials/ui_mm_1";
    private static string _LevelUpDialogPath = "UI/Materials/lvup_broad_e";
    private static string _NormalDialogPath = "UI/Materials/btn_generics_5";
    private static string _BigDialogPath = "UI/Materials/btn_generics_16";
    private static string _ProductLevelUpPath = "UI/Materials/lvup_broad_a";
    private static string _VipInfoPath = "UI/Materials/vipbook_ui_b";
    private static string _VipDialogPath = "UI/Materials/vipbook_ui_a";
    private static string _NewsDialogPath = "UI/Materials/np_bg";

    public static int DoubleBonusTimes = 200;
    public static int OneFiveBonusTimes = 400;

    /// <summary>
    /// Delay in seconds before toNextTutor finishes tutor step 12.
    /// </summary>
    private float _tutorWaitingTime = 3f;
    /// <summary>
    /// Added to the room range in updateAudioControllerPos to give the BGM source's minimum and
    /// maximum distance.
    /// </summary>
    private int _ASMinDisAddValue = 6;
    private int _ASMaxDisAddValue = 12;
    /// <summary>
    /// Compared with Time.frameCount in LateUpdate, so GC.Collect runs every 30th frame.
    /// </summary>
    private float _forceGCInterval = 30f;
	
	/// <summary>
	/// Puts the controller's static state back to its starting values. Statics outlive a scene
	/// load, so ResetGameData calls this before another scene is loaded. The neighbour pickup
	/// record and _IsFetchingDataFromServer are left unchanged.
	/// </summary>
	private static void Reset()
	{
		State = GameState.InProgress;
		ManagePanelMaps = new Dictionary<GameDialogPanelType,GameDialogPanel>();
		IsInPhotoMode = false;
		_ActiveDialogs = new List<GameObject>();
	}
	
	// Use this for initialization
	void Awake () 
	{
		// Nothing in this scene works without initialized GameData. The component therefore
		// disables itself and loads the initialization scene instead, and returning early leaves
		// _Instance and the event subscriptions unset.
		if(!GameData.IsInited)
		{
            enabled = false;
            RemindSystem.restoreScene();
            Application.LoadLevel("initialization");
			return;
		}
		
		_Instance = this;
		
		// Cleared on each scene entry so that LateUpdate can trigger a server sync again if data
		// turns corrupt. ResetGameData sets it to true so the sync is not restarted on every
		// frame.
		_IsFetchingDataFromServer = false;

		// These subscriptions go to static events, which keep this instance reachable and keep
		// calling it until removeListeners runs in ResetGameData.
		addListeners();

		GameView.ShowHostPlayerGamePanel(GameData.IsHostPlayer);
		AudioController.PlayMusic(0);
	}

    /// <summary>
    /// Runs after Awake, so _Instance is already set when ApplyOptionChoicesToGame reads
    /// touchOrbit. CurrencyController is seeded from the saved balances before
    /// resolveNeighbourPickupRecord adds coins through it.
    /// </summary>
    void Start() {

        gameView.updateStats();

        ApplyOptionChoicesToGame();

        initCurrencyController();
        initEnvSystem();

        // checkFinishPPA reads numOfLoggedIn before increasePlayerLogin raises it, so on the very
        // first login the first-login time still gets stamped.
        checkFinishPPA();
        increasePlayerLogin();

        updateAudioControllerPos();


        askForRanking();

        showParentalNotice();

        checkAndGiveSecondDayReward();

        resolveNeighbourPickupRecord();

        // Called by name three seconds later; getMunerisMsg acts only on IPhonePlayer.
        Invoke("getMunerisMsg", 3);

        loadFeaturedAD();
        if (Application.platform == RuntimePlatform.Android)
        {
            MunerisBridge.Init();
        }

        FlurryController.LogEvent("Game Start");
    }

    void showParentalNotice() {
        // Shown only when the current platform setting is Platform.Kindle and
        // checkCurrentTutorStep returns 0.
        if (TutorSystem.checkCurrentTutorStep() == 0 && CurrentPlatformSetting.currentPlatform == Platform.Kindle)
        {
            ShowManagePanel(GameDialogPanelType.NoticeBoard, "Pet Cafe is a freemium game, but some of the items and staff require extra pet points or coins. Purchasing pet points will charge your Amazon account. You can enable Parental Controls in your phone's Settings to prevent unwanted purchases.");
        }
    }

    /// <summary>
    /// Called from Start with a delay, on each resume from pause and from onMunerisMsgReceived. On
    /// any platform other than IPhonePlayer it does nothing.
    /// </summary>
    private void getMunerisMsg()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Muneris.Manager.GetMessages(new Muneris.MessageImpl());
        }
    }

    /// <summary>
    /// On IPhonePlayer a takeover is loaded. On other platforms ChartBoostController shows an
    /// interstitial, unless the current platform setting is Kindle or w3i, in which case nothing is
    /// shown.
    /// </summary>
    void loadFeaturedAD() {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Muneris.Manager.LoadTakeover("featuredApp", new TestTakeoverDelegate());
        }
        else if (CurrentPlatformSetting.currentPlatform != Platform.Kindle && CurrentPlatformSetting.currentPlatform != Platform.w3i)
        {
            ChartBoostController.showInterstitial(String.Empty);
        }


    }

    void giveCompenstation()
    {
        // On Android only, the reward is awarded through OneTimeRewardController under the id "1",
        // together with the fixed message.
        if (Application.platform == RuntimePlatform.Android)
        {
            OneTimeRewardController.AwardLatestReward("1", CurrencyType.PremiumCoin, 30, "Our team is working very hard to solve the problems that some of the android users are experiencing at the moment. " +
                                                                                         "We are giving out 30 pet points in appreciation for the continual support for Pet Cafe. " +
                                                                                         "            Thank you for your patience!");
         }
    }

    void checkAndGiveSecondDayReward() {
        OneTimeRewardController.GiveTimedRewards();
    }

    /// <summary>
    /// Each += here has a matching -= in removeListeners. A handler left subscribed would keep
    /// firing on this instance after the scene is replaced.
    /// </summary>
    void addListeners()
	{
		ServerSyncController.OnNeighbourUDIDFetchCompleted += onNeighbourUDIDFetchCompleted;
		QuestSystem.OnQuestCompleted                       += onQuestCompleted;
		ProductProgressCompleteRewardStar.OnExperienceRewardStarInited
														   += onProductProgressCompleteRewardInited;
		InventorySystem.OnInventoryBookOpen				   += onInventoryOpened;
		InventorySystem.OnInventoryBookClose			   += onInventoryClosed;
		Store.OnAllPropsGenerated 						   += onAllStorePropsGenerated;
		InteractiveEventSystem.OnFinishInteractiveEvent	   += onFinishInteractiveEvent;
		OptionsController.OnChangeOptionsState			   += onChangeOptionsState;
		PurchaseManager.OnPurchaseSuccessProduct		   += onPurchaseSuccessProduct;
		PurchaseManager.OnOfferWallSuccessGetPoint		   += onOfferWallSuccessGetPoint;
		PurchaseManager.OnPurchaseLoading				   += onPurchaseLoading;
		PurchaseManager.OnPurchaseFinish				   += onPurchaseFinish;
		PurchaseManager.OnPurchaseFail					   += onPurchaseFail;
		EtceteraAndroidManager.alertButtonClickedEvent	   += alertButtonClickedEvent;
		CoinsReward.OnCollectCoins						   += onCollectCoins;
		CoinsRewardCreator.OnCreateOnlineCoins			   += onCreateOnlineCoins;
		Customer.OnCustomerPaid							   += onCustomerPaid;
		Customer.OnCustomerLeftDueToNotEnoughSeats		   += onCustomerLeftDueToNotEnoughSeats;
		Customer.OnCustomerLeftDueToNotEnoughStaffs		   += onCustomerLeftDueToNotEnoughStaffs;
		Customer.OnCustomerFoundASeat					   += onCustomerFoundASeat;
		Customer.OnCustomerHostedByStaffs					+= onCustomerHostedByStaffs;

		MunerisBridge.OnCreditsReceived					   += onMunerisCreditsReceived;

        CurrencyController.OnFinishConvertCurrency         += onFinishConvertCurrency;
	}
	
	void removeListeners()
	{
		ServerSyncController.OnNeighbourUDIDFetchCompleted -= onNeighbourUDIDFetchCompleted;
		QuestSystem.OnQuestCompleted                       -= onQuestCompleted;
		ProductProgressCompleteRewardStar.OnExperienceRewardStarInited
														   -= onProductProgressCompleteRewardInited;
		InventorySystem.OnInventoryBookOpen				   -= onInventoryOpened;
		InventorySystem.OnInventoryBookClose			   -= onInventoryClosed;
		Store.OnAllPropsGenerated 						   -= onAllStorePropsGenerated;
		InteractiveEventSystem.OnFinishInteractiveEvent	   -= onFinishInteractiveEvent;
		OptionsController.OnChangeOptionsState			   -= onChangeOptionsState;
		PurchaseManager.OnPurchaseSuccessProduct		   -= onPurchaseSuccessProduct;
		PurchaseManager.OnOfferWallSuccessGetPoint		   -= onOfferWallSuccessGetPoint;
		PurchaseManager.OnPurchaseLoading				   -= onPurchaseLoading;
		PurchaseManager.OnPurchaseFinish				   -= onPurchaseFinish;
		PurchaseManager.OnPurchaseFail					   -= onPurchaseFail;
		EtceteraAndroidManager.alertButtonClickedEvent	   -= alertButtonClickedEvent;
		CoinsReward.OnCollectCoins						   -= onCollectCoins;
		CoinsRewardCreator.OnCreateOnlineCoins			   -= onCreateOnlineCoins;
		Customer.OnCustomerPaid							   -= onCustomerPaid;
		Customer.OnCustomerLeftDueToNotEnoughSeats		   -= onCustomerLeftDueToNotEnoughSeats;
		Customer.OnCustomerLeftDueToNotEnoughStaffs		   -= onCustomerLeftDueToNotEnoughStaffs;
		Customer.OnCustomerFoundASeat					   -= onCustomerFoundASeat;
		Customer.OnCustomerHostedByStaffs					-= onCustomerHostedByStaffs;
		MunerisBridge.OnCreditsReceived					   -= onMunerisCreditsReceived;
        CurrencyController.OnFinishConvertCurrency         -= onFinishConvertCurrency;

	}

	/// <summary>
	/// Coins and experience are granted with saving off, so a quest with several rewards writes
	/// player data once, at the end. Item rewards save the inventory after each gift, and reward
	/// types other than the four listed are ignored. GainExp still runs CheckLevelUp with saving
	/// off, so a quest can open the level-up dialog.
	/// </summary>
	void onQuestCompleted(Quest quest)
	{
        foreach (RewardData rewardData in quest.rewards)
        {
            switch (rewardData.rewardType)
            {
                case "coins":
                    AddCoins(CurrencyType.BasicCoin, (int)rewardData.amount, false);
                    break;

                case "pCoins":
                    AddCoins(CurrencyType.PremiumCoin, (int)rewardData.amount, false);
                    break;

                case "exp":
                    GainExp((int)rewardData.amount, false);
                    break;

                case "item":
                    InventorySystem.GiftItem(rewardData.additionalInfo, (int)rewardData.amount);
                    InventorySystem.SaveInventoryItemStoreDatas();
                    break;
            }
        }

		SavePlayerData();
	}
#endregion


	
#region Member
	void onMunerisMsgReceived()
	{
		Debug.Log("onMunerisMsgReceived");
		getMunerisMsg();
	}
	
	void onMunerisCreditsReceived(int amount)
	{
		// Negative amounts are dropped. Zero still passes and shows the reward notice for 0
		// points.
		if(amount >= 0)
		{
			GiveMunerisPoints(amount);
		}
	}
	
	void onAllStorePropsGenerated()
	{
		// The design button appears only once TutorSystem reports every tutorial step finished.
		if(TutorSystem.FinishedAllTutor())
        {
			gameView.substantiateDesignButton(true);
        }
	}
	
	/// <summary>
	/// Splits a product's experience reward across its interactive steps. Each interaction earns
	/// 20% of expGained divided by the number of interactions, rounded and at least 1, and the
	/// Prepared step gets the remainder, floored at 0. Example: expGained 50 and three progress
	/// steps give numInteractions 2, so each interaction earns round(10 / 2) = 5 and the Prepared
	/// step earns 50 - 5 * 2 = 40.
	/// </summary>
	void onProductProgressCompleteRewardInited(ProductLifeCycle plc)
	{
		ItemData iData = plc.getItemData();
		// numInteractions is one less than the interactive progress count; a product with a
		// single progress step has none, and its divisor is kept at 1.
		int numInteractions = plc.getNumInteractiveProgress() - 1;
		int exp = (int)Mathf.Max(1, Mathf.Round((0.2f * ProductSystem.GetProductGenericData(
			iData.categoryIndex,iData.itemIndex).expGained) / (float)Mathf.Max(1, numInteractions)));
		if(plc.state == ProductLifeCycleState.Prepared)
		{
			exp = Mathf.Max(0,ProductSystem.GetProductGenericData(iData.categoryIndex,
				iData.itemIndex).expGained - exp * numInteractions);
		}
		GainExp(exp);
		UpdateGameView();
	}

	/// <summary>
	/// Inventory open and close events drive the state machine. ChangeState does the heavy work
	/// only for the InProgress to InInventory transition and back.
	/// </summary>
	void onInventoryOpened()
	{
		ChangeState(GameState.InInventory);
	}
	
	void onInventoryClosed()
	{
		ChangeState(GameState.InProgress);
	}
	
	/// <summary>
	/// The audio toggles flip the current state, so each is called only when the requested state
	/// differs; an unconditional call would invert a setting that already matches. High resolution
	/// selects quality level 2; otherwise level 0 is used.
	/// </summary>
	void onChangeOptionsState(OptionsBtnType obt, bool isOn)
	{
		switch(obt)
		{
		case OptionsBtnType.SFX:
			if(isOn != AudioController.GetAudioController().isSoundOn)
				AudioController.ToggleSound();
			break;
		case OptionsBtnType.BGM:
			if(isOn != AudioController.GetAudioController().isMusicOn)
				AudioController.ToggleMusic();
			break;
		case OptionsBtnType.HighResolution:
			if(isOn)
				QualitySettings.SetQualityLevel(2);
			else
				QualitySettings.SetQualityLevel(0);
			break;
		}
	}
	
	/// <summary>
	/// Maps the purchased product index, 0 to 5, onto the price string that keys
	/// GameData.PriceDatas, which supplies the number of premium coins granted. Example: result 3
	/// looks up "9.99". The same price string is passed on to OnFinishBuyInAppPurchase listeners.
	/// </summary>
	void onPurchaseSuccessProduct(int result)
	{
		string price = String.Empty;
		switch(result)
		{
		case 0:
			price = "0.99";
			break;
		case 1:
			price = "1.99";
			break;
		case 2:
			price = "3.99";
			break;
		case 3:
			price = "9.99";
			break;
		case 4:
			price = "19.99";
			break;
		case 5:
			price = "29.99";
			break;
		default:
			break;
		}
		AddCoins(CurrencyType.PremiumCoin, GameData.PriceDatas[price].numOfPremiumCoins);
		CloseManagePanel(GameDialogPanelType.PurchaseLoadingDialog, TweeningType.Hide);
		ShowManagePanel(GameDialogPanelType.MsgDialog, "You've received " + GameData.PriceDatas[price].numOfPremiumCoins + " Pet Points!");
        if (OnFinishBuyInAppPurchase != null) {
            OnFinishBuyInAppPurchase(price);
        }
	}
	
	/// <summary>
	/// Unlike a store purchase, the credited amount comes straight from the event instead of from
	/// GameData.PriceDatas.
	/// </summary>
	void onOfferWallSuccessGetPoint(int amount)
	{
		AddCoins(CurrencyType.PremiumCoin, amount);
		CloseManagePanel(GameDialogPanelType.PurchaseLoadingDialog);
		ShowManagePanel(GameDialogPanelType.MsgDialog, "You've received " + amount + " Pet Points!");
	}
	
	/// <summary>
	/// The loading dialog opened here is closed by a success, a finish or a failure; only a failure
	/// shows the connection message.
	/// </summary>
	void onPurchaseLoading()
	{
		ShowManagePanel(GameDialogPanelType.PurchaseLoadingDialog);
	}
	
	void onPurchaseFinish()
	{
		CloseManagePanel(GameDialogPanelType.PurchaseLoadingDialog);
	}
	
	void onPurchaseFail()
	{
		CloseManagePanel(GameDialogPanelType.PurchaseLoadingDialog);
		ShowManagePanel(GameDialogPanelType.MsgDialog2, "Connection Fail!");
	}
	
	/// <summary>
	/// Online coins are the ones genBonusCoin creates and onCreateOnlineCoins counts, so picking
	/// one up lowers currentBonusCoin, clamped at 0. Every other reward type counts as an offline
	/// pickup. Statistics are saved only when the caller passes saveStats.
	/// </summary>
	void onCollectCoins(RewardType rt, bool saveStats, CurrencyType ct, int amount)
	{
		if(rt == RewardType.Online)
		{
			currentBonusCoin--;
			if(currentBonusCoin < 0)
				currentBonusCoin = 0;
			
			GameData.GameStatisticsDatas.numOfPickBonus++;
			FlurryController.LogEvent("Pick Online Bonus Coins");
			
		}
		else
		{
			GameData.GameStatisticsDatas.numOfPickOfflineBonus++;
			FlurryController.LogEvent("Pick Offline Bonus Coins");
		}
		
		if (saveStats)
		{
			GameData.SaveGameStatisticsData();
		}
	}
	
	/// <summary>
	/// Counts outstanding online bonus coins; genBonusCoin compares this value with
	/// limitOfBonusCoin.
	/// </summary>
	void onCreateOnlineCoins()
	{
		currentBonusCoin++;
	}
	
	/// <summary>
	/// Each payment is saved to the statistics at once, and genBonusCoin then uses the updated
	/// count to decide whether a bonus coin appears.
	/// </summary>
	void onCustomerPaid(Customer c)
	{
		GameData.GameStatisticsDatas.numCustomersServed++;
		GameData.SaveGameStatisticsData();
		
		genBonusCoin(c);
	}
	
	void genBonusCoin(Customer c)
	{
		// Only the host player gets bonus coins. Example with the defaults: customers 5, 10, 15
		// and so on can each produce a coin, as long as at most 40 coins are still uncollected at
		// that moment.
		if(GameData.IsHostPlayer && GameData.GameStatisticsDatas.numCustomersServed % numOfCustomerForBonusCoin == 0
			&& currentBonusCoin <= limitOfBonusCoin)
		{
			CoinsRewardCreator.CreateRewardCoin(c.transform.position, RewardType.Online, container_coins);
			FlurryController.LogEvent("Bonus Coins Data", "Gen From", "Open App Playing from Customers");
		}
	}
	
	/// <summary>
	/// Each leave for lack of seats extends the streak, and two or more in a row show the tip.
	/// onCustomerFoundASeat resets the streak to 0. The staff streak below works the same way and
	/// is reset by onCustomerHostedByStaffs.
	/// </summary>
	void onCustomerLeftDueToNotEnoughSeats(Customer c)
	{
		GameData.GameStatisticsDatas.maxSpreeCustomersLeaveDueToNotEnoughSeatsInThisSession++;
		if(GameData.GameStatisticsDatas.maxSpreeCustomersLeaveDueToNotEnoughSeatsInThisSession >= 2)
        {
			TutorSystem.ShowGameTips(TipsType.NotEnoughSeats);
        }
	}
	
	void onCustomerLeftDueToNotEnoughStaffs(Customer c)
	{
		GameData.GameStatisticsDatas.maxSpreeCustomersLeaveDueToNotEnoughStaffsInThisSession++;
		if(GameData.GameStatisticsDatas.maxSpreeCustomersLeaveDueToNotEnoughStaffsInThisSession >= 2)
        {
			TutorSystem.ShowGameTips(TipsType.NotEnoughStaffs);
        }
	}
	
	void onCustomerHostedByStaffs(Customer c)
	{
		GameData.GameStatisticsDatas.maxSpreeCustomersLeaveDueToNotEnoughStaffsInThisSession = 0;
	}
	
	void onCustomerFoundASeat(Customer c)
	{
		GameData.GameStatisticsDatas.maxSpreeCustomersLeaveDueToNotEnoughSeatsInThisSession = 0;
	}

    /// <summary>
    /// After a conversion CurrencyController holds the new balances. They are copied into player
    /// data and saved here, which is how ConvertCoins gets persisted.
    /// </summary>
    void onFinishConvertCurrency() {
        GameData.CurrentPlayerData.basicCoins = CurrencyController.PlayerOwnedCurrency[CurrencyType.BasicCoin];
        GameData.CurrentPlayerData.premiumCoins = CurrencyController.PlayerOwnedCurrency[CurrencyType.PremiumCoin];
        SavePlayerData();
    }

	/// <summary>
	/// The native alert reports the label of the pressed button. Only "Quit" acts; "Cancel" closes
	/// the alert and nothing else happens.
	/// </summary>
	void alertButtonClickedEvent(string n)
	{
		if(n == "Quit")
			StartCoroutine(quitGame());
	}
#endregion
	
	
#region Member Functions
	/// <summary>
	/// Runs the end-game save through OnApplicationQuit first, since Process.Kill ends the app
	/// without further Unity callbacks. It then waits one frame and kills the process, and nothing
	/// after Kill runs.
	/// </summary>
	IEnumerator quitGame()
	{
		Debug.Log ("- Quit Game -");
		OnApplicationQuit();
		yield return null;
		System.Diagnostics.Process.GetCurrentProcess().Kill();
		
		Debug.Log ("Should not show this log");
	}
	
	public void LateUpdate() 
    {
		// Three independent checks run each frame: corrupt data forces a server sync, the Escape
		// key asks whether to quit, and a periodic garbage collection runs.
		if(GameData.IsCriticalDataCorrupted && !_IsFetchingDataFromServer)
		{
			Debug.Log("## Found corrupted data ##");
			FlurryController.LogEvent("Sync: Found local corrupted data, sync from server");
			ForceSyncWithServer();
		}
		
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			// Store settings are saved as soon as Escape is released, before the player answers
			// the alert. The answer comes back through alertButtonClickedEvent, and the message
			// differs for first-time players.
			SaveAllStoreSettings(true);
			if(Initialization.IsFirstTimePlayer)
				EtceteraAndroid.showAlert("Quit", "Come back tomorrow and get a chance to win up to 200 Pet Points! " +
                    "It's a one time chance only! Don't miss out! See you soon!", "Quit", "Cancel");
			else
				EtceteraAndroid.showAlert("Quit", "Your cafe needs you! Come back soon!!", "Quit", "Cancel");
		}

        // frameCount is an int and the interval a float; with 30 the remainder is 0 on frames 30,
        // 60, 90 and so on.
        if (Time.frameCount % _forceGCInterval == 0)
        {
            GC.Collect();
        }            

		
	}

	public static GameController GetInstance()
	{
		return _Instance;
	}
	
	/// <summary>
	/// Photo mode hides the reminder icon, and CheckLevelUp does nothing while the mode is on.
	/// Leaving photo mode runs CheckLevelUp, so experience gained in the meantime is applied then.
	/// </summary>
	public static void ToPhotoMode(bool isOn)
	{
		RemindSystem.ShowRemindIcon(!isOn);
		IsInPhotoMode = isOn;
		if(!IsInPhotoMode)
		{
			CheckLevelUp();
		}
	}
	
	/// <summary>
	/// Returning early for an unchanged state stops the store from being set up or torn down twice.
	/// State is written only after the switch, so the inner checks compare against the previous
	/// state. A switch to InProgress from a state other than InInventory only sets the base flags,
	/// and a switch to InInventory from a state other than InProgress changes nothing but State.
	/// </summary>
	public static void ChangeState(GameState gs)
	{
		if(gs == State)
			return;
		
		switch(gs)
		{
		case GameState.InProgress:
			
			ItemNote.MasterEnabled = true;
			ActionSelectableItem.MasterLockAction = false;
			SelectionSystem.DragToCancelSelection = true;
			Store.CurrentStore.furnishingSystem.enable(false);
            Store.CurrentStore.customerGenerator.setLockState(false);
			CameraManager.EnableCam(CameraType.FaceCamUIs_NonScaled, true);
			EnableStoreInteraction(true);

			// Leaving the inventory takes staff out of the furnishing system, restores ground
			// props and reprocesses the props data. SaveAll(false) then writes the store data
			// without consulting the inventory display mode.
			if(State == GameState.InInventory)
			{
				StaffServiceManager.IsEnabled = true;
				StaffManager.RemoveStaffsFromFurnishSys();
				Store.CurrentStore.showGroundProps(true);
				Store.CurrentStore.processPropsData();
				NavigationPanelController.ShowFreeRotationBtn(true, true);
                NavigationPanelController.ShowFreeCamBtnsGroup(false);
				
				InventorySystem.ShowInventoryStatsPanel(false);
				InventorySystem.ShowSelectedItemPanel(false);
				_Instance.gameView.showNormalGamePanels(true);
				
				AudioController.PlayMusic(0);
				SaveAll(false);
			}
			break;
			
		case GameState.InInventory:
			// Entering the inventory clears selection, staff tasks, tables and customers, and
			// locks the customer generator. Staff are put into the furnishing system only after
			// the store has been emptied.
			if(State == GameState.InProgress)
			{
				ItemNote.MasterEnabled = false;
				ActionSelectableItem.MasterLockAction = true;
				SelectionSystem.DragToCancelSelection = false;
				
				SelectionSystem.SetSelectedItem(null);
				
				StaffManager.CancelAllPathChecking();
				StaffServiceManager.IsEnabled = false;
				StaffServiceManager.RemoveTasksAssignedFromAllStaffs();
				StaffServiceManager.RemoveAllPendingTasks();
				
				Store.CurrentStore.furnishingSystem.enable(true);
				Store.CurrentStore.closeDoorNow();
				Store.CurrentStore.clearAllTables();
				Store.CurrentStore.removeAllCustomers();
				
				StaffManager.IntegrateStaffsIntoFurnishSys();
				Store.CurrentStore.customerGenerator.stopGenerateRoutine();
                Store.CurrentStore.customerGenerator.setLockState(true);
				CameraManager.EnableCam(CameraType.FaceCamUIs_NonScaled, false);
				
				InventorySystem.ShowInventoryStatsPanel(true);
				
				_Instance.gameView.showNormalGamePanels(false);

				FreeCamController.EnableFreeCamMode(false);
				NavigationPanelController.ShowFreeRotationBtn(false, true);
				
				AudioController.PlayMusic(1);
			}
			
			break;
		}
		
		State = gs;
	}
	
	/// <summary>
	/// Works as a counter: the first registered dialog turns store touch and camera interaction
	/// off, and removing the last one turns them back on. Duplicate registrations are logged and
	/// ignored, so each dialog counts once.
	/// </summary>
	public static void AddDialog(GameObject dialog)
	{
		if(!_ActiveDialogs.Contains(dialog))
		{
			_ActiveDialogs.Add(dialog);
			if(_ActiveDialogs.Count == 1)
				EnableStoreInteraction(false);
		}
		else
		{
			Debug.Log("Dialog already registered");
		}
	}
	
	/// <summary>
	/// Removing a dialog that was never registered is only logged and leaves the interaction state
	/// unchanged.
	/// </summary>
	public static void DeductDialog(GameObject dialog)
	{
		if(_ActiveDialogs.Contains(dialog))
		{
			_ActiveDialogs.Remove(dialog);
			if(_ActiveDialogs.Count == 0)
				EnableStoreInteraction(true);
		}
		else
		{
			Debug.Log("Dialog not registered?");
		}
	}

    /// <summary>
    /// Seeds CurrencyController from the saved balances. Later coin changes flow the other way,
    /// copied back by SetCoinsFromCurrencyController.
    /// </summary>
    public void initCurrencyController() {
        CurrencyController.InitAmount(GameData.CurrentPlayerData.basicCoins, GameData.CurrentPlayerData.premiumCoins);
    }

    public void initEnvSystem() {
        EnviromentSystem.InitEnvSystem(GameData.CurrentPlayerData.playerLevel);
    }
	
	public static void UpdateGameView()
	{
		// Static, and reads _Instance, so it needs the controller to have passed Awake.
		_Instance.gameView.updateStats();
		_Instance.inventorySystem.updateStats();
		ProductSystem.UpdateStats();
	}
	
	public static void SaveAll(bool safeSave)
	{
		SaveAllStoreSettings(safeSave);
		SavePlayerData();
	}
	
	/// <summary>
	/// With safeSave the store is saved only while the inventory display is closed, and then
	/// areAllPropsGenerated is passed as the first flag; while the inventory is open nothing is
	/// saved here. Without safeSave all three flags are true.
	/// </summary>
	public static void SaveAllStoreSettings(bool safeSave)
	{
		if(safeSave)
		{
			if(InventorySystem.CurrentInventoryDisplayMode == InventoryDisplayMode.Close)
			{
				Store.SaveCurrentStoreData(Store.CurrentStore.areAllPropsGenerated, true, true);
			}
			else
			{
			}
		}
		else
		{
			Store.SaveCurrentStoreData(true, true, true);
		}
	}
	
	/// <summary>
	/// Each of these passes a single true flag to SaveCurrentStoreData, whereas
	/// SaveAllStoreSettings sets all three.
	/// </summary>
	public static void SaveProductLifeCycles()
	{
		Store.SaveCurrentStoreData(false, true, false);
	}
	
	public static void SaveProductPools()
	{
		Store.SaveCurrentStoreData(false, false, true);
	}
	
	public static void SavePlayerData()
	{
		GameData.SavePlayerData();
	}
	
	public static void ResetGame()
	{
		// Deletes both local saves, then reloads through ForceSyncWithServer.
		Store.DeleteStoreData();
		GameData.DeletePlayerData();
		
		ForceSyncWithServer();
	}

	/// <summary>
	/// Needs _Instance for touchOrbit. Each audio toggle is used only when the saved option differs
	/// from the current audio state, because toggling flips it.
	/// </summary>
	public static void ApplyOptionChoicesToGame()
	{
		// Changes Music & Sound
		if(GameData.OptionsDatas.canSFX != AudioController.IsSoundOn())
			AudioController.ToggleSound();
		if(GameData.OptionsDatas.canBGM != AudioController.IsMusicOn())
			AudioController.ToggleMusic();
		
		// Camera Orbit
		_Instance.touchOrbit.x = GameData.OptionsDatas.camAngleX;
		_Instance.touchOrbit.y = GameData.OptionsDatas.camAngleY;
	}
	
    private void askForRanking() {
	    // Asks only at player level 5 or above on IPhonePlayer. It runs at Start, on each resume
	    // and after each level-up, and the review URL is built from
	    // CurrentPlatformSetting.ituneID.
	    if(GameData.CurrentPlayerData.playerLevel >= 5 && Application.platform == RuntimePlatform.IPhonePlayer)
        {
			EtceteraBinding.askForReview(3, 8, "Rate Pet Cafe! Thankyou!", string.Empty, "itms-apps://ax.itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?type=Purple+Software&id=" + CurrentPlatformSetting.ituneID);
        }
	}
	
	/// <summary>
	/// Android only. On the first login, with numOfLoggedIn still 0, the first-login time is
	/// stamped. After that, the seconds since that time choose one of three action IDs: 1 to 2 days
	/// sends index 4, 2 to 3 days index 5, and 3 to 4 days index 6.
	/// </summary>
	void checkFinishPPA()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			if (GameData.GameStatisticsDatas.numOfLoggedIn < 1)
			{
				GameData.CurrentPlayerData.FirstLoginTime = DateTime.Now;
			}
			DateTime first = GameData.CurrentPlayerData.FirstLoginTime;
			int t = (int)(DateTime.Now - first).TotalSeconds; 
			int day = 24 * 3600;
			// Example: 1.5 days is 129600 s, which lies between 86400 and 172800, so index 4 is
			// sent. At exactly 172800 s the first branch wins, and before one day or after four
			// days nothing is sent.
			if(t >= day && t <= day * 2)
			{
				TapjoyController.actionComplete(CurrentPlatformSetting.tapjoyPlayPerActionIDs[4]);
			}
			else if (t >= day * 2 && t <= day * 3)
			{
				TapjoyController.actionComplete(CurrentPlatformSetting.tapjoyPlayPerActionIDs[5]);
			}
			else if (t >= day * 3 && t <= day * 4)
			{
				TapjoyController.actionComplete(CurrentPlatformSetting.tapjoyPlayPerActionIDs[6]);
			}
		}
		
	}
	
	void increasePlayerLogin()
	{
		GameData.GameStatisticsDatas.numOfLoggedIn++;
		GameData.SaveGameStatisticsData();
	}

	/// <summary>
	/// The Application.isPlaying test keeps the end routine from running outside play mode;
	/// quitGame also calls this method directly.
	/// </summary>
	void OnApplicationQuit()
	{
		if(Application.isPlaying)
			enterEndGameRoutine();
	}
	
	void OnApplicationPause(bool b)
	{
		// Build 8130: UI do not show after resuming from pause, so maybe this is an unity bug
		if(Application.platform == RuntimePlatform.Android)
		{
			GL.InvalidateState();
		}
		// Store work runs only while a store exists. Pausing saves through enterPauseGameRoutine,
		// and resuming credits offline earnings only when the store is Running.
		if(Store.CurrentStore)
		{
			if(b)		// Pause game
			{
				enterPauseGameRoutine();
			}
			else 		// Resume game
			{
				if(Store.CurrentStore.state == StoreState.Running)
					RedeemOfflineEarning();
			}
		}
		
		// On pause, local notifications are scheduled for the nearest product, staff sleep and
		// staff recovery times. On resume they are cancelled, and the message, review and Android
		// point checks run again.
		if(b)
		{
			checkNotification();
			FlurryController.onEndSession();
		}
		else
		{
			if (Application.platform == RuntimePlatform.Android)
			{
				if(CurrentPlatformSetting.currentPlatform != Platform.Kindle && 
				   Application.internetReachability != NetworkReachability.NotReachable) 
				{
					 PurchaseManager.CheckW3iPoint();
				}
			}

			getMunerisMsg();
			stopNotification(); 
			askForRanking();
			FlurryController.onStartSession();
		}
	}
	
	/// <summary>
	/// Only the host player is handled: the routine records the logout time, schedules
	/// notifications, queues a timed premium-coin reward for first-time players and saves with
	/// safeSave. The reward's two target times are one and two days ahead, 86400 and 172800
	/// seconds.
	/// </summary>
	void enterEndGameRoutine()
	{
		if(GameData.IsHostPlayer)
		{
			GameData.CurrentPlayerData.lastLogoutTime = TimeManager.GetCurrentDateTime();
			StaffManager.LeaveAppStaffRemainingTimeChecking();
			checkNotification();
			checkFinishPPA();
			FlurryController.onEndSession();
			
			GameData.PickableDatas.lastTimeGenPickableItem = System.DateTime.Now;
			GameData.SavePickableData();
			GameData.SaveGameStatisticsData();
			
            if (Initialization.IsFirstTimePlayer)
            {
                OneTimeRewardController.AddTimedReward(new TimedReward("SD", CurrencyType.PremiumCoin, 200,
                    "Congratulations! You've earned 200 Pet Points! We hope you enjoy playing Pet Cafe!",
                    "Congratulations! You've earned 100 Pet Points! We hope you enjoy playing Pet Cafe!",
                    TimeManager.GetTargetDateTime(86400),
                    TimeManager.GetTargetDateTime(172800),
                    0.5f));
            }

			SaveAll(true);
		}
	}
	
	/// <summary>
	/// Matches the end routine, except that OnApplicationPause schedules the notifications itself
	/// and this routine fetches staff work hours from OfflineEarningController. Unused assets are
	/// unloaded whether or not the player is the host. VisitNeighbourStore also calls it to save
	/// before leaving.
	/// </summary>
	void enterPauseGameRoutine()
	{
		if(GameData.IsHostPlayer)
		{
			GameData.CurrentPlayerData.lastLogoutTime = TimeManager.GetCurrentDateTime();
			StaffManager.LeaveAppStaffRemainingTimeChecking();
			OfflineEarningController.FetchStaffsWorkHoursLeft();
			checkFinishPPA();
			
			GameData.PickableDatas.lastTimeGenPickableItem = System.DateTime.Now;
			GameData.SavePickableData();
			GameData.SaveGameStatisticsData();
			SaveAll(true);
		}
		
		Resources.UnloadUnusedAssets();
	}
	
	public static void GainExp(int amount)
	{
		GainExp(amount, true);
	}
	
	/// <summary>
	/// The sound plays even at the maximum level. Experience is added only while playerLevel is
	/// below the number of level entries, so a maxed player's exp stays fixed. With save false the
	/// caller must save later, but the level-up check still runs.
	/// </summary>
	public static void GainExp(int amount, bool save)
	{
		AudioController.PlayOneShot(17);
		if(GameData.CurrentPlayerData.playerLevel < GameData.LevelExpRequestDatas.Count)
		{
			GameData.CurrentPlayerData.playerExp += amount;
			CheckLevelUp();
			UpdateGameView();
			
			if(save)
			{
				SavePlayerData();
			}
		}
	}
	
	/// <summary>
	/// Walks up the levels from the current one and stops at the first level whose expNeed is not
	/// reached, adding each passed level's gift to the coin or premium total. Example: at level 3
	/// with 500 exp, where levels 4 and 5 need 300 and 450 and level 6 needs 600, it passes 4 and
	/// 5, ends at level 5 and pays both gifts in one dialog. It does nothing in photo mode or at
	/// the maximum level.
	/// </summary>
	private static void CheckLevelUp()
	{
		if(!IsInPhotoMode)
		{
			int currentExp = GameData.CurrentPlayerData.playerExp;
			int currentLevel = GameData.CurrentPlayerData.playerLevel;
			int maxLevel = GameData.LevelExpRequestDatas.Count;
			
			int totalCoins = 0;
			int totalPremiumCoins = 0;
			
			bool isLevelUp = false;
			
			if(currentLevel == GameData.LevelExpRequestDatas.Count)
				return;
			
			for(int i=currentLevel+1; i<=maxLevel; i++)
			{
				if(currentExp >= GameData.LevelExpRequestDatas[i].expNeed)
				{
					isLevelUp = true;
					currentLevel++;
				
					if(GameData.LevelExpRequestDatas[i].giftInfo.giftType == GiftType.Coins)
					{
						totalCoins += GameData.LevelExpRequestDatas[i].giftInfo.valueOfGift;
					}
					else 
					{
						totalPremiumCoins += GameData.LevelExpRequestDatas[i].giftInfo.valueOfGift;
					}
				}
				else
				{
					break;
				}
			}
			
			if(isLevelUp)
			{
				AddCoins(CurrencyType.BasicCoin, totalCoins);
				AddCoins(CurrencyType.PremiumCoin, totalPremiumCoins);
				
				GameData.CurrentPlayerData.playerLevel = currentLevel;
				// The owned product-creator slots only rise, up to the new level's unlock count; a
				// larger count already owned is kept.
				if(GameData.CurrentPlayerData.ownProductCreatorSlot < 
					MarketSystem.UnlockSlotReqDatas[currentLevel].UnlockProductCreator)
				{
					GameData.CurrentPlayerData.ownProductCreatorSlot = 
						MarketSystem.UnlockSlotReqDatas[currentLevel].UnlockProductCreator;
				}
				
				// Closes the other panels so the level-up dialog stands alone, but leaves a
				// product level-up dialog open.
				CloseAllPanelExcept(GameDialogPanelType.ProductLevelUpDialog);
				// The coin totals travel as strings and are parsed back with int.Parse in
				// ShowManagePanel's LevelUpDialog case.
				ShowManagePanel(GameDialogPanelType.LevelUpDialog, currentLevel, totalCoins.ToString(), totalPremiumCoins.ToString(), TweeningType.Scale);
				EnviromentSystem.updateEnvByLv(currentLevel);
				
				AudioController.PlayOneShot(13);
				FlurryController.LogEvent("Cafe Level", "Level", GameData.CurrentPlayerData.playerLevel.ToString());
				
				_Instance.askForRanking();

                if (OnFinishLevelUp != null) {
                    OnFinishLevelUp(GameData.CurrentPlayerData.playerLevel);
                }
			}
			// This test sits outside the isLevelUp block, so it runs on every call that gets this
			// far once the level is 3 or more.
			if(GameData.CurrentPlayerData.playerLevel >= 3)
				TapjoyController.actionComplete(CurrentPlatformSetting.tapjoyPlayPerActionIDs[2]);
		}
	}
	
	public static int GetLevelRequiredExp(int lv)
	{
		if(lv > GameData.LevelExpRequestDatas.Count)
			return -1;
		
		return GameData.LevelExpRequestDatas[lv].expNeed;
	}
	
	public static void ProductLevelUp(string categoryIndex, string itemIndex)
	{
		// The dialog component is fetched after the panel is shown and then set up for the given
		// product.
		ShowManagePanel(GameDialogPanelType.ProductLevelUpDialog, TweeningType.Scale);
		ProductLevelUpDialog PLUD = ManagePanelMaps[GameDialogPanelType.ProductLevelUpDialog].GetComponent<ProductLevelUpDialog>();
		PLUD.initProductLevel(categoryIndex, itemIndex);
	}
	
	/// <summary>
	/// CanSpendCoins checks the GameData copy. On success CurrencyController deducts the amount,
	/// and the new balances are copied back and saved. When funds are short it returns false and
	/// nothing changes.
	/// </summary>
	public static bool SpendCoins(CurrencyType ct, int amount)
	{
		bool b = CanSpendCoins(ct, amount);
		if(b)
		{
			CurrencyController.SpendCoins(ct, amount);
			SetCoinsFromCurrencyController(true);
		}

		return b;
	}
	
	/// <summary>
	/// Reads the balances from GameData.CurrentPlayerData, which SetCoinsFromCurrencyController
	/// keeps in step with CurrencyController. Any currency type other than the two cases returns
	/// false.
	/// </summary>
	public static bool CanSpendCoins(CurrencyType gc, int amount)
	{
		bool b = false;
		switch(gc)
		{
		case CurrencyType.BasicCoin:
			if(GameData.CurrentPlayerData.basicCoins >= amount)
				b = true;
			break;
		case CurrencyType.PremiumCoin:
			if(GameData.CurrentPlayerData.premiumCoins >= amount)
				b = true;
			break;
		}
		return b;
	}
	
	public static void AddCoins(CurrencyType ct, int amount)
	{
		AddCoins(ct, amount, true);
	}
	
	/// <summary>
	/// Each coin addition goes through CurrencyController first, and GameData is then updated from
	/// it. With save false, writing player data is left to the caller.
	/// </summary>
	public static void AddCoins(CurrencyType ct, int amount, bool save)
	{
		CurrencyController.AddCoins(ct, amount);
		SetCoinsFromCurrencyController(save);
	}

	/// <summary>
	/// Basic coins are set with save false and premium coins with the caller's flag, so the pair
	/// triggers at most one SavePlayerData. It also plays the coin sound and refreshes the stat
	/// views.
	/// </summary>
	private static void SetCoinsFromCurrencyController(bool save)
	{
		SetCoin(CurrencyType.BasicCoin, CurrencyController.PlayerOwnedCurrency[CurrencyType.BasicCoin], false);
		SetCoin(CurrencyType.PremiumCoin, CurrencyController.PlayerOwnedCurrency[CurrencyType.PremiumCoin], save);
		AudioController.PlayOneShot(5);
		UpdateGameView();
	}
	
	private static void SetCoin(CurrencyType ct, int amount)
	{
		SetCoin(ct, amount, true);
	}
	
	private static void SetCoin(CurrencyType ct, int amount, bool save)
	{
		// A negative amount is ignored, so the stored balance keeps its old value and no save
		// happens for it.
		if(amount < 0)
		{
			return;
		}
		
		switch(ct)
		{
		case CurrencyType.BasicCoin:
			GameData.CurrentPlayerData.basicCoins = amount;
			break;
		case CurrencyType.PremiumCoin:
			GameData.CurrentPlayerData.premiumCoins = amount;
			break;
		}
		
		if(save)
		{
			SavePlayerData();
		}
	}
	
	/// <summary>
	/// The view is refreshed in both branches; the balances are saved through onFinishConvertCurrency.
	/// </summary>
	public static void ConvertCoins(int amount)
	{
		if(CanSpendCoins(CurrencyType.PremiumCoin, amount))
		{
			CurrencyController.ConvertCoins(amount);
		}
		else
		{
			ShowManagePanel(GameDialogPanelType.NotEnoughPremiumCoinsDialog);
		}
		UpdateGameView();
	}
	
	public static void GiveMunerisPoints(int amount)
	{
		// Reached from onMunerisCreditsReceived only with non-negative amounts; the premium coins
		// are credited and saved before the notice is shown.
		AddCoins(CurrencyType.PremiumCoin, amount);
		ShowManagePanel(GameDialogPanelType.BonusNotice, "You have been rewarded " + amount + " Pet Points!", "Thanks for your support!");
	}
	
	/// <summary>
	/// When the premium roll succeeds, only the event's PremiumCoins gifts are paid; otherwise only
	/// its Coins and Exp gifts are, so one event never pays both kinds. Each gift spawns its effect
	/// at position v. If tutor step 11 is pending it is finished here, and toNextTutor, started by
	/// name, completes step 12 after _tutorWaitingTime.
	/// </summary>
	void onFinishInteractiveEvent(InteractiveEventData ied, Vector3 v)
	{
        //if finish this step, the customer will be guided to north to wait for the staff service. Trigger the tutor dialog in advance.
        if (checkNeedTutor(11))
        {
            TutorSystem.FinishedTutorStep(11);

            StartCoroutine("toNextTutor", _tutorWaitingTime);
        }

		if(InteractiveEventSystem.CanGetPremiumCoins(ied.chanceToGetPremiumCoins))
		{
			for(int i=0; i<ied.interactiveEventGift.Length; i++)
			{
				if(ied.interactiveEventGift[i].giftType == GiftType.PremiumCoins)
				{
					AddCoins(CurrencyType.PremiumCoin, ied.interactiveEventGift[i].valueOfGift);
					RecieveAndSpendCoinEffController.CreateGainPremiumCoinsEff(v, ied.interactiveEventGift[i].valueOfGift);
				}
			}
		}
		else
		{
			for(int i=0; i<ied.interactiveEventGift.Length; i++)
			{
				if(ied.interactiveEventGift[i].giftType == GiftType.Coins)
				{
					AddCoins(CurrencyType.BasicCoin, ied.interactiveEventGift[i].valueOfGift);
					RecieveAndSpendCoinEffController.CreateGainCoinsEff(v, ied.interactiveEventGift[i].valueOfGift);
				}
				else if(ied.interactiveEventGift[i].giftType == GiftType.Exp)
				{
					GainExp(ied.interactiveEventGift[i].valueOfGift);
					RewardStarCreator.CreateRewardStar(v);
				}				
			}
		}

        FlurryController.LogEvent("Special Event");
	}
#endregion
	
	
#region Dialog Manipulate
	public static void RegisterManagePanel(GameDialogPanelType gdpt, GameDialogPanel gdp)
	{
		// Registering the same type again replaces the earlier panel.
		ManagePanelMaps[gdpt] = gdp;
    }

	public static void ShowManagePanel(GameDialogPanelType gdpt)
	{
		// The shorter overloads fill in defaults: amount 0, empty messages and TweeningType.Hide.
		ShowManagePanel(gdpt, 0, String.Empty, String.Empty, TweeningType.Hide);
	}
	
	public static void ShowManagePanel(GameDialogPanelType gdpt, TweeningType tt)
	{
		ShowManagePanel(gdpt, 0, String.Empty, String.Empty, tt);
	}

	public static void ShowManagePanel(GameDialogPanelType gdpt, int amount)
	{
		ShowManagePanel(gdpt, amount, String.Empty, String.Empty, TweeningType.Hide);
	}
	
	public static void ShowManagePanel(GameDialogPanelType gdpt, string msg, TweeningType tt)
	{
		ShowManagePanel(gdpt, 0, msg, String.Empty, tt);
	}
	
	public static void ShowManagePanel(GameDialogPanelType gdpt, string msg)
	{
		ShowManagePanel(gdpt, 0, msg, String.Empty, TweeningType.Hide);
	}
	
	public static void ShowManagePanel(GameDialogPanelType gdpt, string msg, string msg2)
	{
		ShowManagePanel(gdpt, 0, msg, msg2, TweeningType.Hide);
	}
	
	public static void ShowManagePanel(GameDialogPanelType gdpt, string msg, string msg2, DialogInfo.EmptyDelegate yesAction,
	                                   DialogInfo.EmptyDelegate noAction)
	{
		// The delegates are appended; they are removed only by a Yes or No click, so a panel
		// closed otherwise keeps them for its next showing.
		ManagePanelMaps[gdpt].dialogInfo.yesAction += yesAction;
		ManagePanelMaps[gdpt].dialogInfo.noAction += noAction;
		ShowManagePanel(gdpt, 0, msg, msg2, TweeningType.Hide);
	}


	public static void ShowManagePanel(GameDialogPanelType gdpt, int amount, string msg, string msg2, TweeningType tt)
	{
		// The panel is enabled before its background and texts are set.
		ManagePanelMaps[gdpt].enable(true, tt);
		GameDialogInfo gdi = ManagePanelMaps[gdpt].GetComponentInChildren<GameDialogInfo>();

		// Each case picks a background material path. Types not listed are shown without any
		// background change.
		switch (gdpt)
		{
		case GameDialogPanelType.NotEnoughPremiumCoinsDialog:
			LoadBG(true, gdpt, _NormalDialogPath);
			break;

        case GameDialogPanelType.QuestDialog:
			LoadBG(true, gdpt, _PurchaseDialogPath);
			break;
				
		case GameDialogPanelType.QuestCompleteDialog:
			LoadBG(true, gdpt, _BigDialogPath);
			break;

		case GameDialogPanelType.NotEnoughCoinsDialog:
			LoadBG(true, gdpt, _NormalDialogPath);

			ConvertGameCoinsBtn ConvertBtn = ManagePanelMaps[gdpt].GetComponentInChildren<ConvertGameCoinsBtn>();
			// Rounds the missing amount up to whole conversion units, then works out the
			// premium-coin cost and how many unit purchases that makes. Example: if atLeastConvert
			// were 100 and changeRatio 10, amount 130 gives needCovertAmount 200,
			// needCovertPCAmount 20 and buyAmount 20 / 10 = 2.
			int needCovertAmount = (int)Mathf.Ceil((float)amount / (float)CurrencyController.atLeastConvert) * CurrencyController.atLeastConvert;
			int needCovertPCAmount = (int)Mathf.Ceil((float)needCovertAmount / (float)CurrencyController.changeRatio);
			ConvertBtn.buyAmount = needCovertPCAmount / (int)Mathf.Ceil((float)CurrencyController.atLeastConvert / (float)CurrencyController.changeRatio);

			if(gdi.description1 != null)	gdi.description1.text = needCovertAmount.ToString();
            // Shows the premium-coin cost as needCovertAmount divided by changeRatio, which is 20
            // in the example above.
            if (gdi.description2 != null) gdi.description2.text = needCovertAmount / CurrencyController.changeRatio + " ?";
			break;
		case GameDialogPanelType.SalesTutor:
			break;
					
		case GameDialogPanelType.MsgDialog:				
		case GameDialogPanelType.OfflineEarning:		
		case GameDialogPanelType.YesNoPanel:		
		case GameDialogPanelType.BonusNotice:		
		case GameDialogPanelType.MsgDialog2:	
			LoadBG(true, gdpt, _NormalDialogPath);

            // Normal dialogs wrap text at 25 characters; the notice board wraps at 45.
            if (gdi.description1 != null) gdi.description1.text = TextUtils.WordWrap(msg, 25);
            if (gdi.description2 != null) gdi.description2.text = TextUtils.WordWrap(msg2, 25);
			break;

        case GameDialogPanelType.NoticeBoard:
            LoadBG(true, gdpt, _BigDialogPath);

            if (gdi.description1 != null) gdi.description1.text = TextUtils.WordWrap(msg, 45);
            if (gdi.description2 != null) gdi.description2.text = TextUtils.WordWrap(msg2, 45);
			break;

		case GameDialogPanelType.SellingDialog:
			LoadBG(true, gdpt, _NormalDialogPath);

            if (gdi.description1 != null) gdi.description1.text = TextUtils.WordWrap(msg, 25);
            if (gdi.description2 != null) gdi.description2.text = TextUtils.WordWrap(msg2, 25);
			break;

		case GameDialogPanelType.ConventCoinsDialog:
		case GameDialogPanelType.ConvertCoinsDialog_Kindle:
			LoadBG(true, gdpt, _PurchaseDialogPath);
			break;

		case GameDialogPanelType.PurchaseDialog:
			LoadBG(true, gdpt, _PurchaseDialogPath);
				
			// Each purchase button is initialized again every time the dialog opens.
			PurchaseBtn[] pbs = ManagePanelMaps[gdpt].GetComponentsInChildren<PurchaseBtn>();
			for(int i=0; i<pbs.Length; i++)
			{
				pbs[i].init();
			}
			break;
					
		case GameDialogPanelType.AndroidOfferWall:
			LoadBG(true, gdpt, _PurchaseDialogPath);
			break;

		case GameDialogPanelType.ExpendAreaDialog:	
			ExpandAreaDialogController EADC = ManagePanelMaps[gdpt].GetComponentInChildren<ExpandAreaDialogController>();
			EADC.init();
            break;
						
		case GameDialogPanelType.LevelUpDialog:
			LoadBG(true, gdpt, _LevelUpDialogPath);

			LevelUpDialogController LUD_Controller = ManagePanelMaps[gdpt].GetComponent<LevelUpDialogController>();
			// msg and msg2 must hold integer strings here, and CheckLevelUp passes the coin totals
			// in that form. Any other text makes int.Parse throw FormatException.
			LUD_Controller.initLevelUpDialog(amount, int.Parse(msg), int.Parse(msg2));
			break;
					
		case GameDialogPanelType.OptionsDialog:
		case GameDialogPanelType.MainMenuDialog:		
		case GameDialogPanelType.NotificationPanel:	
		case GameDialogPanelType.FacebookOptionsPanel:
			LoadBG(true, gdpt, _OptionsDialogPath);
			break;

        case GameDialogPanelType.ProductLevelUpDialog:
			LoadBG(true, gdpt, _ProductLevelUpPath);
			break;
					
		case GameDialogPanelType.VIPInfoDialog:
			LoadBG(true, gdpt, _VipInfoPath);
			break;
						
		case GameDialogPanelType.VIPSelectionDialog:
			LoadBG(true, gdpt, _VipDialogPath);
			break;
		
		case GameDialogPanelType.NewsDialog:
			LoadBG(true, gdpt, _NewsDialogPath);
			break;
		}
	}
	
	public static void CloseManagePanel(GameDialogPanelType gdpt)
	{
		CloseManagePanel(gdpt, TweeningType.Hide);
	}
	
	public static void CloseManagePanel(GameDialogPanelType gdpt, TweeningType tt)
	{
		// Drops the background material set in ShowManagePanel before the panel is hidden.
		LoadBG(false, gdpt);
		ManagePanelMaps[gdpt].enable(false, tt);
	}
	
	public static void CloseALlPanel()
	{
		// Closes each registered panel; CloseAllPanelExcept does the same but skips one type.
		foreach(KeyValuePair<GameDialogPanelType,GameDialogPanel> kvp in ManagePanelMaps)
		{
			CloseManagePanel(kvp.Key);
		}
	}
	
	public static void CloseAllPanelExcept(GameDialogPanelType gdpt)
	{
		foreach(KeyValuePair<GameDialogPanelType,GameDialogPanel> kvp in ManagePanelMaps)
		{
			if(gdpt != kvp.Key)
			{
				CloseManagePanel(kvp.Key);
			}
		}
	}
	
	public static void LoadBG(bool isOn, GameDialogPanelType gdpt)
	{
		LoadBG(isOn, gdpt, String.Empty);
	}
	
	public static void LoadBG(bool isOn, GameDialogPanelType gdpt, string path)
	{
		// Panels without a dialogBg are left alone. Turning a background on loads the material at
		// path from Resources; if no material is found there, Resources.Load returns null and the
		// background is left with null.
		if(ManagePanelMaps[gdpt].dialogBg != null)
		{
			if(isOn)
			{
				ManagePanelMaps[gdpt].dialogBg.material = Resources.Load(path) as Material;
			}
			else
			{
				ManagePanelMaps[gdpt].dialogBg.material = null;
			}
		}
	}
#endregion
	

#region ServerRelevant Functions
	/// <summary>
	/// Credits the coins picked up at a neighbour's cafe once the player is back home. It runs from
	/// Start, acts only for the host player after PickUpNeighbourCoin has set the flag, and zeroes
	/// each entry after crediting so the coins are not paid twice.
	/// </summary>
	private void resolveNeighbourPickupRecord()
	{
		if(_ResolveNeighbourPickupRecordAfterHome && GameData.IsHostPlayer)
		{
			if(_ToBeResolvedNeighbourCoinCollected.ContainsKey(CurrencyType.BasicCoin))
			{
				AddCoins(CurrencyType.BasicCoin, _ToBeResolvedNeighbourCoinCollected[CurrencyType.BasicCoin]);
				_ToBeResolvedNeighbourCoinCollected[CurrencyType.BasicCoin] = 0;
			}
			if(_ToBeResolvedNeighbourCoinCollected.ContainsKey(CurrencyType.PremiumCoin))
			{
				AddCoins(CurrencyType.PremiumCoin, _ToBeResolvedNeighbourCoinCollected[CurrencyType.PremiumCoin]);
				_ToBeResolvedNeighbourCoinCollected[CurrencyType.PremiumCoin] = 0;
			}
			_ResolveNeighbourPickupRecordAfterHome = false;
		}
	}
	
	/// <summary>
	/// Offline seconds are measured from the lastLogoutTime saved on pause or quit.
	/// ComputeOfflineEarning returns the coins and fills numProducts, which the store then consumes
	/// from its products. An earning of zero or less shows nothing and raises no event.
	/// </summary>
	public static void RedeemOfflineEarning()
	{
		if(GameData.IsHostPlayer)
		{
			int numProducts = 0;
			int earning = OfflineEarningController.ComputeOfflineEarning((float) (TimeManager.GetCurrentDateTime() - 
				GameData.CurrentPlayerData.lastLogoutTime).TotalSeconds, ref numProducts);
			
			if(earning > 0)
			{
				AddCoins(CurrencyType.BasicCoin, earning);
				Store.CurrentStore.consumeRandomProductsEvenly(numProducts);
				ShowManagePanel(GameDialogPanelType.OfflineEarning, earning.ToString());
			
                if (OnFinishOfflineEarning != null) {
                    OnFinishOfflineEarning(earning);
                }
			}
		}
	}
	
	/// <summary>
	/// Clears the scene state and loads the sync scene with LoadNeighbourSaves off.
	/// </summary>
	public static void ForceSyncWithServer()
	{
		ResetGameData();
		
		SyncWithServerAndLoadStore.LoadNeighbourSaves = false;
		LoadScene.LoadLevel("syncWithServerSaving");
	}
	
	/// <summary>
	/// Listeners are removed first, so no event reaches a half-destroyed controller. Staff tasks
	/// are cleaned up according to the current State before GameController.Reset sets State back to
	/// InProgress. Setting _IsFetchingDataFromServer stops LateUpdate from starting another sync.
	/// </summary>
	private static void ResetGameData()
	{
		_IsFetchingDataFromServer = true;
		
		_Instance.removeListeners();
		_Instance.store.destroy();
		
		RemindSystem.restoreScene();

		if(State == GameState.InProgress)
		{
			StaffServiceManager.RemoveTasksAssignedFromAllStaffs();
		}
		else if(State == GameState.InInventory)
		{
			StaffManager.RemoveStaffsFromFurnishSys();
		}
		StaffServiceManager.Reset();
		
		Store_Test.Enable(false);
		InventorySystem.Reset();
		ProductSystem.Reset();
		StaffManager.Reset();
		WorldPresetData.Reset();
		VIPSystem.Reset();
		FunctionalItemManager.Reset();
		QuestSystem.Reset();
        FeatureTrialController.Reset();

		GameController.Reset();
	}
#endregion
	
	
#region Store Control
	////// SCENE CONTROL //////
	public static void EnableStoreInteraction(bool b)
	{
		EnableTouchInteraction(b);
		EnableCamInteraction(b);
	}
	
	public static void ReloadStore()
	{
		// Reinitializes GameData and reloads the Store scene directly, without going through the
		// sync scene.
		ShowManagePanel(GameDialogPanelType.PurchaseLoadingDialog);
		
		ResetGameData();
		GameData.Init(true);
		LoadScene.LoadLevel("Store");
	}
	
	public static void PickUpNeighbourCoin(CurrencyType currencyType, int amount)
	{
		// Amounts add up per currency until resolveNeighbourPickupRecord credits them; the flag
		// marks that there is something to credit.
		_ResolveNeighbourPickupRecordAfterHome = true;
		if(!_ToBeResolvedNeighbourCoinCollected.ContainsKey(currencyType))
			_ToBeResolvedNeighbourCoinCollected[currencyType] = 0;
		_ToBeResolvedNeighbourCoinCollected[currencyType] += amount;
	}
	
	public static void VisitNeighbourStore()
	{
		// Ignored while a neighbour lookup is in progress, so repeated taps start only one
		// request. The result arrives in onNeighbourUDIDFetchCompleted, which hides the sand clock
		// and re-enables the home button for a visiting player.
		if(ServerSyncController.GetNeighbourUDIDStatus() != ServerSyncController.ServerCheckStatus.InProgress)
		{
			FlurryController.LogEvent("Neighbour System - Clicked Random Neigbour Button");
			
			if(!GameData.IsHostPlayer)
			{
				GameView.EnableHomeBtn(false);
			}
			
			_Instance.gameView.showNeighbourBtnSandclock(true);
			ToastController.ShowToast("Visiting your neighbour's cafe...");
			ServerSyncController.LoadRandomNeighbour();
		}
	}
	
	public static void VisitNeighbourStore(string udid)
	{
		// Saves through the pause routine before the scene state is torn down, then loads the sync
		// scene with the given neighbour's udid and LoadNeighbourSaves on.
		_Instance.enterPauseGameRoutine();
		ShowManagePanel(GameDialogPanelType.PurchaseLoadingDialog);

		ResetGameData();
			
		SyncWithServerAndLoadStore.LoadNeighbourSaves = true;
		SyncWithServerAndLoadStore.NeighbourUDID = udid;
			
		LoadScene.LoadLevel("syncWithServerSaving");
	}
	
	void onNeighbourUDIDFetchCompleted(bool succeed)
	{
		gameView.showNeighbourBtnSandclock(false);
		if(!succeed)
			ToastController.ShowToast("Cannot load the neighbour cafe, please try again later.");

		if(!GameData.IsHostPlayer)
		{
			GameView.EnableHomeBtn(true);
		}
	}
#endregion
	

#region Misc Control
	public static void EnableCamInteraction(bool b)
	{
		// OnCamEnabled listeners hear every change, including the ones AddDialog and DeductDialog
		// cause.
		if(b)
			_Instance.touchOrbit.enableCamRotate();
		else
			_Instance.touchOrbit.disableCamRotate();
        if (OnCamEnabled != null)
        {
            OnCamEnabled(b);
        }
	}
	
	public static void EnableTouchInteraction(bool b)
	{
		// Only the facility finger manager is switched; fingerManager_UIs is not changed here.
		_Instance.fingerManager_facility.enabled = b;
	}
#endregion
	
	
#region Item Control
	////// ITEM CONTROL //////
	public static bool BuyItem(GameObject go)
	{
		// A positive basic price wins. The premium price is tried only when the basic price is 0
		// or less, and an item with neither price, or one missing from MarketingItemDatas, cannot
		// be bought. The result says whether the coins were spent.
		ItemData iData = go.GetComponent<ItemData>();
		if(iData)
		{
			string id = GameData.GetFullItemID(iData.categoryIndex,iData.itemIndex);
			if(InventorySystem.MarketingItemDatas.ContainsKey(id))
			{
				int basicPrice = (int)InventorySystem.MarketingItemDatas[id].buyPrice;
				if(basicPrice > 0)
				{
					if(SpendCoins(CurrencyType.BasicCoin, basicPrice))
						return true;
					else
						return false;
				}
				else
				{
					int premiumPrice = (int)InventorySystem.MarketingItemDatas[id].buyPremiumPrice;
					if(premiumPrice > 0)
					{
						if(SpendCoins(CurrencyType.PremiumCoin, premiumPrice))
							return true;
						else
							return false;
					}
					else
						return false;
				}
			}
			else
			{
				return false;
			}
		}
		return false;
	}
	
	public static bool SellItem(GameObject go)
	{
		ItemData iData = go.GetComponent<ItemData>();
		if(iData)
		{
			string id = GameData.GetFullItemID(iData.categoryIndex,iData.itemIndex);
			if(InventorySystem.MarketingItemDatas.ContainsKey(id))
			{
				// Selling always pays basic coins at sellPrice, truncated to an int.
				AddCoins(CurrencyType.BasicCoin, (int)InventorySystem.MarketingItemDatas[id].sellPrice);
				return true;
			}
			else
			{
				return false;
			}
		}
		return false;
	}
	
	public static GameObject Instantiate(string categoryIndex, string itemIndex)
	{
		ItemGenericData iGData = GameData.GetItemGenericData(categoryIndex,itemIndex);
		if(iGData != null)
		{
			// Loads the prefab from Resources under prefabs/ plus the item's asset path, then
			// attaches the item data and, for grid categories, a GridObject. Returns null when the
			// item has no generic data.
			GameObject go = UnityEngine.Object.Instantiate(Resources.Load("prefabs/" + iGData.assetPath) as GameObject) as GameObject;
			AddItemData(go, categoryIndex, itemIndex);
            AddGridObject(go, categoryIndex);
			return go;
		}
		return null;
	}
	
	public static void DestroyItem(GameObject go)
	{
		// The item is unregistered before it is destroyed, because UnregisterItem reads the
		// ItemData on the object.
		UnregisterItem(go);
		UnityEngine.Object.Destroy(go);
	}
	
	public static void RegisterItem(GameObject go)
	{
		ItemData iData = go.GetComponent<ItemData>();
		Store.CurrentStore.registerItem(go,iData.categoryIndex);
	}
	
	public static void UnregisterItem(GameObject go)
	{
		ItemData iData = go.GetComponent<ItemData>();
		Store.CurrentStore.unregisterItem(go,iData.categoryIndex);
	}

    public static void AddGridObject(GameObject go, string categoryIndex) {
        CategoryData cd = GameData.GetCategoryData(categoryIndex);
        // Only categories that name a grid system get a GridObject.
        if (cd.gridSystemID != String.Empty)
        {
            GridObject gRef = go.AddComponent<GridObject>();
            _Instance.store.furnishingSystem.initGrid(gRef, cd);
        }
    }
	
	public static void AddItemData(GameObject go, string categoryIndex, string itemIndex)
	{
        // An ItemData already on the prefab is reused, so a second one is never added.
        ItemData iData = go.GetComponent<ItemData>();
        if (!iData) {
            iData = go.AddComponent<ItemData>();
        }

        iData.init(categoryIndex, itemIndex);
	}
#endregion
	
	
#region Notification Control
	/// <summary>
	/// Schedules up to three local notifications, each for the soonest pending event: the first
	/// product to finish preparing, the first on-duty staff to run out of work time, and the first
	/// staff to recover. A minTime of 0 means no candidate has been found yet.
	/// </summary>
	public void checkNotification()
	{
		if(GameData.OptionsDatas.foodNotification)
		{
			List<int> times = new List<int>();
			List<string> names = new List<string>();
			
			int minTime = 0;
			string itemName = String.Empty;
			
			for(int i=0; i<Store.CurrentStore.productCreators.Count; i++)
			{
				if(Store.CurrentStore.productCreators[i].productLifeCycle != null)
				{
					int remainingTime = (int)Mathf.Round(TimeManager.GetRemainingTime(Store.CurrentStore.productCreators[i].productLifeCycle.completePreparationDateTime));
					times.Add(remainingTime);
					names.Add(Store.CurrentStore.productCreators[i].productLifeCycle.getItemData().name);
				}
			}
			
			for(int i=0; i<times.Count; i++)
			{
				// Example: product times of 120, 45 and -10 seconds give a notification in 45
				// seconds, because times of zero or less are skipped. Product times are filtered
				// here, while staff times are filtered before they are added to their lists.
				if(times[i] > 0)
				{
					if(minTime == 0)
					{
						minTime = times[i];
						itemName = names[i];
					}
					else if(minTime > times[i])
					{
						minTime = times[i];
						itemName = names[i];
					}
				}
			}
			
			if(minTime > 0)
                NotificationController.ScheduleLocalNotification(minTime, "Pet Cafe", itemName + " is ready to be served!", "OK", "ProductNotification");
		}
		
		if(GameData.OptionsDatas.staffNotification)
		{
			List<int> times = new List<int>();
			List<string> names = new List<string>();
			
			int minTime = 0;
			string itemName = String.Empty;
			
			foreach(KeyValuePair<string, StaffSaveData> kvp in StaffManager.StaffSaveDatas)
			{
				if(kvp.Value.isOnDuty)
				{
					int remainingTime = (int)Mathf.Round(TimeManager.GetRemainingTime(kvp.Value.workFinishTime));
					
					if(remainingTime > 0)
					{
						times.Add(remainingTime);
						names.Add(StaffManager.StaffDatasMap[kvp.Value.staffID].staffName);
					}
				}
			}
			
			for(int i=0; i<times.Count; i++)
			{
				if(minTime == 0)
				{
					minTime = times[i];
					itemName = names[i];
				}
				else if(minTime > times[i])
				{
					minTime = times[i];
					itemName = names[i];
				}
			}
			
			if(minTime > 0)
                NotificationController.ScheduleLocalNotification(minTime, "Pet Cafe", itemName + " fell asleep!", "OK", "StaffNotification");
			
			// Staff recover
			List<int> timesRecoverNeed = new List<int>();
			List<string> namesRecover = new List<string>();
			
			int minTimeRecover = 0;
			string itemNameRecover = String.Empty;
			
			foreach(KeyValuePair<string, StaffSaveData> kvp in StaffManager.StaffSaveDatas)
			{
				if(kvp.Value.isOnDuty && StaffManager.StaffDatasMap.ContainsKey(kvp.Value.staffID))
				{
					// Recovery time is the remaining work time plus the staff's recover seconds.
					int remainingTime = (int)Mathf.Round(TimeManager.GetRemainingTime(kvp.Value.workFinishTime) + StaffManager.StaffDatasMap[kvp.Value.staffID].recoverNeedSec);
					
					if(remainingTime > 0)
					{
						timesRecoverNeed.Add(remainingTime);
						namesRecover.Add(StaffManager.StaffDatasMap[kvp.Value.staffID].staffName);
					}
				}
			}
			
			for(int i=0; i<timesRecoverNeed.Count; i++)
			{
				if(minTimeRecover == 0)
				{
					minTimeRecover = timesRecoverNeed[i];
					itemNameRecover = namesRecover[i];
				}
				else if(minTimeRecover > timesRecoverNeed[i])
				{
					minTimeRecover = timesRecoverNeed[i];
					itemNameRecover = namesRecover[i];
				}
			}

			if(minTimeRecover > 0){
                NotificationController.ScheduleLocalNotification(minTimeRecover, "Pet Cafe", itemNameRecover + " is ready for work!", "OK", "StaffRechargedNotification");
				
			}
		}
	}
	
	public void stopNotification()
	{
        // Cancels every pending local notification on resume; the next pause schedules them again.
        NotificationController.CancelAllLocalNotifications();
	}
#endregion


#region Tutor Control
	public bool checkNeedTutor(int step)
	{
		return TutorSystem.checkNeedTutor(step);
	}
	
	public void finishTutor(int step)
	{
		TutorSystem.FinishedTutorStep(step);
	}
	
	/// <summary>
	/// After the delay it finishes step 12, then clears the camera's reference destination before
	/// moveCamToTutorStaff sets a new one.
	/// </summary>
	public IEnumerator toNextTutor(float time)
	{
		yield return new WaitForSeconds(time);
		finishTutor(12);
		
		// move cam
		GetInstance().touchOrbit.cameraPanAgent.setReferenceDestination(null);
        moveCamToTutorStaff();
	}
	
	/// <summary>
	/// Looks for the on-duty staff saved under the key "waiter0". If none is found, the camera
	/// stays where it is.
	/// </summary>
	public static void moveCamToTutorStaff()
	{
		Staff ss = null;
		foreach(KeyValuePair<string, StaffSaveData> kvp in StaffManager.StaffSaveDatas)
		{
			if(kvp.Value.isOnDuty && kvp.Key == "waiter0")
			{
				ss = StaffManager.GetActiveOrInactiveStaff(kvp.Key);
			}
		}
		
		if(ss != null)
		{
			TouchLocalMovement tlm = GetInstance().touchOrbit.cameraPanAgent;
			tlm.setReferenceDestination(ss.transform);
		}
	}
	
	public static void StartGenCustomer()
	{
		_Instance.store.StartGenCustomer();
	}
	
	/// <summary>
	/// Called when the tutorial ends: it refreshes the views, starts customer generation, shows the
	/// closing message and reports the action ID at index 1.
	/// </summary>
	public static void FinishTutorSetting()
	{
		UpdateGameView();
		
		StartGenCustomer();
		ShowManagePanel(GameDialogPanelType.MsgDialog, "Tutorial Finish!", " You can start running your bistro!");
		GameView.substantiateNewsButton(true);

		TapjoyController.actionComplete(CurrentPlatformSetting.tapjoyPlayPerActionIDs[1]);
	}
#endregion
	

#region Update Store
    // In order to let audio controller always in the centre area of store, we need to recalculate its position when using start new store.
    public static void updateAudioControllerPos()
    {
        // Example: a store of 8 rows and 10 columns gives roomRange ceil(10 / 2) = 5 and places
        // the controller at (4.5, 0, 3.5). With the default add values the BGM source's distances
        // become 11 and 17.
        int numRows = Store.CurrentStore.storeData.numRow;
        int numCols = Store.CurrentStore.storeData.numCols;
        int roomRange = (int)Mathf.Ceil(Mathf.Max(numRows, numCols) / 2f);

        AudioController.GetAudioController().gameObject.transform.position = new Vector3((numCols - 1) / 2f, 0, (numRows - 1) / 2f);

        AudioSource audioSource = AudioController.GetBGMAudioSource();

        audioSource.minDistance = roomRange + _Instance._ASMinDisAddValue;
        audioSource.maxDistance = roomRange + _Instance._ASMaxDisAddValue;
    }
#endregion
	
}
