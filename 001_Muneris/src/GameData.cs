/*
 * Loads the game's fixed definitions from XML resources into static lists and lookup dictionaries,
 * then restores each piece of saved progress into static fields that the rest of the game reads
 * and changes directly. For most saved types, Init first tries the versioned save, then the older
 * unversioned file, and otherwise builds a default and writes it as a versioned save. If the
 * result is still null, it marks the versioned save dirty with ServerSyncController and rebuilds a
 * default. The Save methods each write one field back to its versioned file. The lookup helpers
 * and IsInited depend on Init having run to the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class GameData
{
    #region Data static variables

    /// <summary>
    /// Filled from the GenericItemData resource; ItemGenericDataIDMaps indexes the same objects by
    /// the ID built in GetFullItemID.
    /// </summary>
    public static List<ItemGenericData> ItemGenericDatas;
    public static List<CategoryData> CategoryDatas;
    /// <summary>
    /// Created once at declaration and never cleared by Init, so a second Init keeps the earlier
    /// entries and only adds levels not yet present.
    /// </summary>
    public static Dictionary<int,LevelExpRequest> LevelExpRequestDatas = new Dictionary<int, LevelExpRequest>();
    /// <summary>
    /// Keys are category index, "_", item index; when two entries share a key, the first one read
    /// is kept.
    /// </summary>
    public static Dictionary<string, ItemGenericData> ItemGenericDataIDMaps;
    public static Dictionary<string, CategoryData> CategoryDataMaps;
    /// <summary>
    /// Keyed by productName; like LevelExpRequestDatas it persists across repeated Init calls, and
    /// a duplicate name keeps the first entry.
    /// </summary>
    public static Dictionary<string, PriceData> PriceDatas = new Dictionary<string, PriceData>();

    #endregion

    #region Data write/read variables

    public static InteractiveEventSaveData InteractiveEventNextActiveData;
    public static GameStatistics GameStatisticsDatas;
    /// <summary>
    /// TutorFinishedDatas is matched to TutorDatas by position: when Init creates it, it adds one
    /// save entry for each tutor definition.
    /// </summary>
    public static List<TutorData> TutorDatas = new List<TutorData>();
    public static List<TutorSaveData> TutorFinishedDatas = new List<TutorSaveData>();
    public static BackUpSpendMoney BackUpSpendMoneyDatas;
    public static PickableData PickableDatas;
    public static PlayerData CurrentPlayerData;
    public static OptionsData OptionsDatas;
    /// <summary>
    /// Starts as an empty list, which is what Init writes as the first versioned save when no
    /// timed-reward file exists.
    /// </summary>
    public static List<TimedReward> TimedRewardDatas = new List<TimedReward>();

    #endregion

    #region Private/Public Functions

    /// <summary>
    /// Set only on the last line of Init, so it stays false if any step before it throws.
    /// </summary>
    public static bool IsInited = false;
	/// <summary>
	/// Set when player data or game statistics had to be rebuilt from defaults, and reset at the
	/// start of each Init.
	/// </summary>
	public static bool IsCriticalDataCorrupted = false;
	/// <summary>
	/// Set when the neighbour's player data could not be read and a default was used; Init never
	/// resets it.
	/// </summary>
	public static bool IsCriticalNeighbourDataCorrupted = false;
    /// <summary>
    /// Chooses whether InitPlayerData reads local save files or the neighbour's synced save, and
    /// whether Init applies the quality level.
    /// </summary>
    public static bool IsHostPlayer = true;

    /// <summary>
    /// Runs on every Init, host or not; it writes the marker file only when Initialization reports
    /// a first-time player.
    /// </summary>
    static void InitHostOnlyData(){
        if(Initialization.IsFirstTimePlayer){
            RegisterAsOldPlayer();
        }
    }

    /// <summary>
    /// The order matters. IsHostPlayer must be set before InitPlayerData, and statistics must load
    /// before tutor data, because new tutor entries read numOfLoggedIn. An exception from any load
    /// stops the method and leaves IsInited false.
    /// </summary>
    public static void Init(bool isHostPlayerShop)
    {
        IsHostPlayer = isHostPlayerShop;
        IsCriticalDataCorrupted=false;
        InitHostOnlyData();

        #region Read pre-defined data files

        // Resources.Load returns null for a missing resource, so the cast and .text throw and end
        // Init at this point.
        ItemGenericDatas = GameSerializer.DeserializeObject2<List<ItemGenericData>>(((TextAsset)Resources.Load("XML/GenericItemData")).text);
        ItemGenericDataIDMaps = new Dictionary<string, ItemGenericData>();
        foreach(ItemGenericData data in ItemGenericDatas){
            // For example, category "3" and item "53_0" give the key "3_53_0"; a repeated key is
            // logged and skipped, so the first definition wins.
            string id = GetFullItemID(data.categoryIndex, data.itemIndex);
            if(ItemGenericDataIDMaps.ContainsKey(id)){
                Debug.LogError("Same Key of Generic Item Data:  category index- "+data.categoryIndex+" item index- "+data.itemIndex);
                continue;
            }
            ItemGenericDataIDMaps[id] = data;
        }

        CategoryDatas = GameSerializer.DeserializeObject2<List<CategoryData>>(((TextAsset)Resources.Load("XML/CategoryData")).text);
        CategoryDataMaps=new Dictionary<string, CategoryData>();
        foreach(CategoryData data in CategoryDatas){
            // A duplicate category index is logged and skipped, so lookups return the first
            // definition with that index.
            if(CategoryDataMaps.ContainsKey(data.categoryIndex)){
                Debug.LogError("Same Key of Category Data:  category index- "+data.categoryIndex);
                continue;
            }
            CategoryDataMaps[data.categoryIndex]=data;   
        }

        // Player data loads here, after the item and category maps are ready and before any other
        // saved data.
        InitPlayerData();

        TextAsset textAsset = (TextAsset)Resources.Load("XML/LevelUpRequest");
        List<LevelExpRequest> levelUpRequests = new List<LevelExpRequest>(GameSerializer.DeserializeObject2<LevelExpRequest[]>(textAsset.text));
        for (int i = 0; i < levelUpRequests.Count; i++)
        {
            // Duplicate levels are dropped without a log entry; the first one in the resource is
            // kept.
            if (!LevelExpRequestDatas.ContainsKey(levelUpRequests[i].level))
            {
                LevelExpRequestDatas.Add(levelUpRequests[i].level, levelUpRequests[i]);
            }
        }

        #endregion


        #region Initialize write/read data files

        // Versioned save first, then the legacy file, then a new default. A new default gets a
        // next-event time of now and is saved before it is read back through ServerSyncController.
        if (File.Exists(CrossPlatformManager.DocumentRoot() + "interactiveEvent_versioned.xml"))
        {
            InteractiveEventNextActiveData = ServerSyncController.GetInstanceFromVersionedSave<InteractiveEventSaveData>("interactiveEvent_versioned.xml");
        }
        else if (!File.Exists(CrossPlatformManager.DocumentRoot() + "interactiveEvent.xml"))
        {
            InteractiveEventNextActiveData = new InteractiveEventSaveData();
            InteractiveEventNextActiveData.nextInteractiveEventDateTime = DateTime.Now;
            SaveInteractiveEventData();
            // Reading back after saving makes the field hold the instance that
            // ServerSyncController returns for the new versioned file.
            InteractiveEventNextActiveData = ServerSyncController.GetInstanceFromVersionedSave<InteractiveEventSaveData>("interactiveEvent_versioned.xml");
        }
        else
        {
            InteractiveEventNextActiveData = GameSerializer.DeserializeObject<InteractiveEventSaveData>(CrossPlatformManager.DocumentRoot() + "interactiveEvent.xml", true, true);
        }


        // Any branch can leave the field null. Recovery gives a next-event time of now, saves it,
        // and logs the recovery both to Flurry and as a warning.
        if (InteractiveEventNextActiveData == null)
        {
            ServerSyncController.MarkVersionedSaveAsDirty("interactiveEvent_versioned.xml");
            InteractiveEventNextActiveData = new InteractiveEventSaveData();
            InteractiveEventNextActiveData.nextInteractiveEventDateTime = DateTime.Now;
            SaveInteractiveEventData();
            FlurryController.LogEvent("Data Recovery", "Data Type", "Interactve Event Data");
            Debug.LogWarning("Data Recovery: Interactve Event Data");
        }

        ///////price data designs
        textAsset = (TextAsset)Resources.Load("XML/PriceData");
        List<PriceData> priceDatas = new List<PriceData>(GameSerializer.DeserializeObject2<PriceData[]>(textAsset.text));
        for (int i = 0; i < priceDatas.Count; i++)
        {
            if (!PriceDatas.ContainsKey(priceDatas[i].productName))
            {
                PriceDatas.Add(priceDatas[i].productName, priceDatas[i]);
            }
        }

        // Options follow the same three-way load, but a missing save is seeded from the
        // DefaultOptionsData resource, not from an object built in code.
        if (File.Exists(CrossPlatformManager.DocumentRoot() + "OptionsData_versioned.xml"))
        {
            OptionsDatas =  ServerSyncController.GetInstanceFromVersionedSave<OptionsData>("OptionsData_versioned.xml");
        }
        else if(!File.Exists(CrossPlatformManager.DocumentRoot() + "OptionsData.xml"))
        {
            GameSerializer.SerializeObject(GameSerializer.DeserializeObject2<OptionsData>(((TextAsset)Resources.Load("XML/DefaultOptionsData")).text), CrossPlatformManager.DocumentRoot() + "OptionsData_versioned.xml",true);
            OptionsDatas =  ServerSyncController.GetInstanceFromVersionedSave<OptionsData>("OptionsData_versioned.xml");
        }
        else
        {
            OptionsDatas = GameSerializer.DeserializeObject<OptionsData>(CrossPlatformManager.DocumentRoot() + "OptionsData.xml", true, true);
        }

        // Marking the versioned save dirty comes before the default overwrites it.
        if(OptionsDatas == null)
        {
            ServerSyncController.MarkVersionedSaveAsDirty("OptionsData_versioned.xml");
            OptionsDatas = GameSerializer.DeserializeObject2<OptionsData>(((TextAsset)Resources.Load("XML/DefaultOptionsData")).text);
            GameSerializer.SerializeObject(OptionsDatas, CrossPlatformManager.DocumentRoot() + "OptionsData_versioned.xml",true);
            FlurryController.LogEvent("Data Recovery", "Data Type", "Options Data");
            Debug.LogWarning("Data Recovery: Options Data");
        }

        // Only the host session changes QualitySettings. High-res options select quality level 2;
        // otherwise level 0 is used, counting by the project's quality list order.
        if(IsHostPlayer){
            if (OptionsDatas.isHighRes)
            {
                QualitySettings.SetQualityLevel(2);
            }
            else
            {
                QualitySettings.SetQualityLevel(0);
            }
        }

        if (File.Exists(CrossPlatformManager.DocumentRoot() + "GameStatisticsData_versioned.xml"))
        {
            GameStatisticsDatas = ServerSyncController.GetInstanceFromVersionedSave<GameStatistics>("GameStatisticsData_versioned.xml");
        }
        else if (!File.Exists(CrossPlatformManager.DocumentRoot() + "GameStatisticsData.xml"))
        {
            GameSerializer.SerializeObject(GameSerializer.DeserializeObject2<GameStatistics>(((TextAsset)Resources.Load("XML/DefaultGameStatistics")).text), CrossPlatformManager.DocumentRoot() + "GameStatisticsData_versioned.xml",true);
            GameStatisticsDatas = ServerSyncController.GetInstanceFromVersionedSave<GameStatistics>("GameStatisticsData_versioned.xml");
        }
        else
        {
            GameStatisticsDatas = GameSerializer.DeserializeObject<GameStatistics>(CrossPlatformManager.DocumentRoot() + "GameStatisticsData.xml", true, true);
        }

        // Losing statistics counts as critical corruption, just like losing player data, so
        // IsCriticalDataCorrupted is raised before the defaults are written.
        if (GameStatisticsDatas == null)
        {
			IsCriticalDataCorrupted = true;
            ServerSyncController.MarkVersionedSaveAsDirty("GameStatisticsData_versioned.xml");
            GameStatisticsDatas = GameSerializer.DeserializeObject2<GameStatistics>(((TextAsset)Resources.Load("XML/DefaultGameStatistics")).text);
            GameSerializer.SerializeObject(GameStatisticsDatas, CrossPlatformManager.DocumentRoot() + "GameStatisticsData_versioned.xml",true);
            FlurryController.LogEvent("Data Recovery", "Data Type", "Game Statistics Data");
            Debug.LogWarning("Data Recovery: Game Statistics Data");
        }

        // reset no of spree customers that left this game session
        GameStatisticsDatas.maxSpreeCustomersLeaveDueToNotEnoughSeatsInThisSession = 0;
        // These zeroed counters stay in memory only; they reach disk the next time
        // SaveGameStatisticsData runs.
        GameStatisticsDatas.maxSpreeCustomersLeaveDueToNotEnoughStaffsInThisSession = 0;
        // end of reset

        ///////initial tutor data
        textAsset = (TextAsset)Resources.Load("XML/TutorData");
        // Tutor definitions always come from the resource, replacing the list from any earlier
        // Init.
        TutorDatas = new List<TutorData>(GameSerializer.DeserializeObject2<List<TutorData>>(textAsset.text));

        if (File.Exists(CrossPlatformManager.DocumentRoot() + "TutorSaveData_versioned.xml"))
        {
            TutorFinishedDatas = ServerSyncController.GetInstanceFromVersionedSave<List<TutorSaveData>>("TutorSaveData_versioned.xml");
        }
        else if (!File.Exists(CrossPlatformManager.DocumentRoot() + "TutorSaveData.xml"))
        {
            for (int i = 0; i < TutorDatas.Count; i++ )
            {
                TutorFinishedDatas.Add(new TutorSaveData());
                // A new entry counts as finished unless this is a first-time player who has never
                // logged in. For example, a first-time player with numOfLoggedIn 0 gets false for
                // every tutor, while a returning player gets true.
                TutorFinishedDatas[i].isFinished = !Initialization.IsFirstTimePlayer || GameStatisticsDatas.numOfLoggedIn > 0;
            }

            // The new list is written first and then read back from the versioned save.
            GameSerializer.SerializeObject(TutorFinishedDatas, CrossPlatformManager.DocumentRoot() + "TutorSaveData_versioned.xml",true);
            TutorFinishedDatas = ServerSyncController.GetInstanceFromVersionedSave<List<TutorSaveData>>("TutorSaveData_versioned.xml");
        }
        else
        {
            TutorFinishedDatas = GameSerializer.DeserializeObject<List<TutorSaveData>>(CrossPlatformManager.DocumentRoot() + "TutorSaveData.xml", true, true);
        }

        // Recovery only checks the first-time flag: returning players get every tutor marked
        // finished, and first-time players get none.
        if (TutorFinishedDatas == null)
        {
            TutorFinishedDatas = new List<TutorSaveData>();

            for (int i = 0; i < TutorDatas.Count; i++)
            {
                TutorFinishedDatas.Add(new TutorSaveData());
                TutorFinishedDatas[i].isFinished = !Initialization.IsFirstTimePlayer;
            }

            GameSerializer.SerializeObject(TutorFinishedDatas, CrossPlatformManager.DocumentRoot() + "TutorSaveData_versioned.xml",true);
            FlurryController.LogEvent("Data Recovery", "Data Type", "Tutor Data");
            Debug.LogWarning("Data Recovery: Tutor Data");
        }

        // When saved pickable data is loaded from either file, RetrievePickupDatasNeighbourTime
        // may replace its neighbour-visit time with the time from the offline reward system.
        if (File.Exists(CrossPlatformManager.DocumentRoot() + "PickableDatas_versioned.xml")) 
        {
            PickableDatas = ServerSyncController.GetInstanceFromVersionedSave<PickableData>("PickableDatas_versioned.xml");
            RetrievePickupDatasNeighbourTime();
        }
        else if (!File.Exists(CrossPlatformManager.DocumentRoot() + "PickableDatas.xml"))
        {
            // A new record starts both timers at now, and SavePickableData writes it straight to
            // the versioned file.
            PickableDatas = new PickableData();
            PickableDatas.lastTimeGenPickableItem = DateTime.Now;
            PickableDatas.lastTimeVisitNeighbour = DateTime.Now;
            SavePickableData();
        }
        else
        {
            PickableDatas = GameSerializer.DeserializeObject<PickableData>(CrossPlatformManager.DocumentRoot() + "PickableDatas.xml", true, true);
            RetrievePickupDatasNeighbourTime();
        }

        // Recovery restarts both timers at now, so time counted before the corruption is lost.
        if (PickableDatas == null)
        {
            ServerSyncController.MarkVersionedSaveAsDirty("PickableDatas_versioned.xml");
            PickableDatas = new PickableData();
            PickableDatas.lastTimeGenPickableItem = DateTime.Now;
            PickableDatas.lastTimeVisitNeighbour = DateTime.Now;
            SavePickableData();
            FlurryController.LogEvent("Data Recovery", "Data Type", "Back Up Pickable Data");
            Debug.LogWarning("Data Recovery: Back Up Pickable Data");
        }

        // The backup of spent money starts at zero coins and zero pcoins when no save exists or
        // the loaded one is null.
        if (File.Exists(CrossPlatformManager.DocumentRoot() + "BackUpSpendMoney_versioned.xml"))
        {
            BackUpSpendMoneyDatas = ServerSyncController.GetInstanceFromVersionedSave<BackUpSpendMoney>("BackUpSpendMoney_versioned.xml");
        }
        else if (!File.Exists(CrossPlatformManager.DocumentRoot() + "BackUpSpendMoney.xml"))
        {
            BackUpSpendMoneyDatas = new BackUpSpendMoney();
            BackUpSpendMoneyDatas.coins = 0;
            BackUpSpendMoneyDatas.pcoins = 0;
            SaveSpendedCoins();
        }
        else
        {
            BackUpSpendMoneyDatas = GameSerializer.DeserializeObject<BackUpSpendMoney>(CrossPlatformManager.DocumentRoot() + "BackUpSpendMoney.xml", true, true);
        }

        if(BackUpSpendMoneyDatas==null)
        {
            ServerSyncController.MarkVersionedSaveAsDirty("BackUpSpendMoney_versioned.xml");
            BackUpSpendMoneyDatas = new BackUpSpendMoney();
            BackUpSpendMoneyDatas.coins = 0;
            BackUpSpendMoneyDatas.pcoins = 0;
            SaveSpendedCoins();
            FlurryController.LogEvent("Data Recovery", "Data Type", "Back Up Spend Money Data");
        }

        // When no file exists, the list already held in the field is written, and the field keeps
        // that same list rather than reading it back.
        if (File.Exists(CrossPlatformManager.DocumentRoot() + "TimedRewardDatas_versioned.xml"))
        {
            TimedRewardDatas = ServerSyncController.GetInstanceFromVersionedSave<List<TimedReward>>("TimedRewardDatas_versioned.xml");
        }
        else if (!File.Exists(CrossPlatformManager.DocumentRoot() + "TimedRewardDatas.xml"))
        {
            GameSerializer.SerializeObject(TimedRewardDatas, CrossPlatformManager.DocumentRoot() + "TimedRewardDatas_versioned.xml",true);
        }
        else
        {
            TimedRewardDatas = GameSerializer.DeserializeObject<List<TimedReward>>(CrossPlatformManager.DocumentRoot() + "TimedRewardDatas.xml", true, true);
        }

        // Recovery replaces the field with a new empty list and overwrites the versioned file.
        if (TimedRewardDatas == null)
        {
            ServerSyncController.MarkVersionedSaveAsDirty("TimedRewardDatas_versioned.xml");
            TimedRewardDatas = new List<TimedReward>();
            GameSerializer.SerializeObject(TimedRewardDatas, CrossPlatformManager.DocumentRoot() + "TimedRewardDatas_versioned.xml",true);            
        }
        #endregion

        IsInited = true;
    }

    /// <summary>
    /// Writes the encrypted marker line only if the file is missing, replacing nothing; an I/O
    /// error is logged and swallowed so Init goes on.
    /// </summary>
    private static void RegisterAsOldPlayer()
    {
        string filename=CrossPlatformManager.DocumentRoot()+"RDataOP.xml";
        if(!File.Exists(filename)){
            try
            {
                var strwrite = new StreamWriter(filename, false, System.Text.Encoding.UTF8);
                
                strwrite.WriteLine(SecurityUtils.Encrypt("THANKSFORPLAYINGPETCAFE!DONOTDELETETHISFILE!0"));
                strwrite.Flush();
                strwrite.Close();
            }
            catch (System.Exception e)
            {
                Debug.Log("Error at saving file: " + e.Message);
            }
        }
    }

    /// <summary>
    /// On the host, player data uses the same versioned, legacy, default order, with a
    /// platform-specific default file. Otherwise, it decrypts and deserializes the neighbour's
    /// synced versioned save held by ServerSyncController.
    /// </summary>
    private static void InitPlayerData(){

        #region Read write/read playerData files

        if(IsHostPlayer){

                if (File.Exists(CrossPlatformManager.DocumentRoot() + "playerData_versioned.xml"))
                {
                    CurrentPlayerData = ServerSyncController.GetInstanceFromVersionedSave<PlayerData>("playerData_versioned.xml");
                }
                else if (!File.Exists(CrossPlatformManager.DocumentRoot() + "playerData.xml"))
                {
                    // The default file depends on CurrentPlatformSetting.currentPlatform, in both
                    // the first-run branch and the recovery branch below.
                    if (CurrentPlatformSetting.currentPlatform == Platform.Kindle)
                    {
                        CurrentPlayerData = GameSerializer.DeserializeObject2<PlayerData>(((TextAsset)Resources.Load("XML/DefaultPlayerDataKindle")).text);
                        GameSerializer.SerializeObject(CurrentPlayerData, CrossPlatformManager.DocumentRoot() + "playerData_versioned.xml",true);
                    }
                    else
                    {
                        CurrentPlayerData = GameSerializer.DeserializeObject2<PlayerData>(((TextAsset)Resources.Load("XML/DefaultPlayerData")).text);
                        GameSerializer.SerializeObject(CurrentPlayerData, CrossPlatformManager.DocumentRoot() + "playerData_versioned.xml",true);
                    }
                }
                else
                {
                    CurrentPlayerData = GameSerializer.DeserializeObject<PlayerData>(CrossPlatformManager.DocumentRoot() + "playerData.xml", true, true);
                }
                
                // Null host player data marks IsCriticalDataCorrupted and marks the versioned save
                // dirty before it is overwritten with the default.
                if (CurrentPlayerData == null)
                {
					IsCriticalDataCorrupted = true;
                    ServerSyncController.MarkVersionedSaveAsDirty("playerData_versioned.xml");
                    if (CurrentPlatformSetting.currentPlatform == Platform.Kindle)
                    {
                        CurrentPlayerData = GameSerializer.DeserializeObject2<PlayerData>(((TextAsset)Resources.Load("XML/DefaultPlayerDataKindle")).text);
                        GameSerializer.SerializeObject(CurrentPlayerData, CrossPlatformManager.DocumentRoot() + "playerData_versioned.xml",true);
                    }
                    else
                    {
                        CurrentPlayerData = GameSerializer.DeserializeObject2<PlayerData>(((TextAsset)Resources.Load("XML/DefaultPlayerData")).text);
                        GameSerializer.SerializeObject(CurrentPlayerData, CrossPlatformManager.DocumentRoot() + "playerData_versioned.xml",true);
                    }
                    FlurryController.LogEvent("Data Recovery", "Data Type", "Player Data");
                }


        }
        else
        {

            // A missing neighbour save leaves CurrentPlayerData null, and the block below then
            // fills it with a default.
            if(ServerSyncController.NeighbourSaves["playerData_versioned.xml"]==null)
            {
                CurrentPlayerData = null;
            }
            else
            {
                // The neighbour save holds encrypted text, so it is decrypted before it is
                // deserialized; a null result is logged both to Flurry and as a debug message.
                CurrentPlayerData = GameSerializer.DeserializeObject2<PlayerData>(SecurityUtils.Decrypt(ServerSyncController.NeighbourSaves["playerData_versioned.xml"].data));
                if (CurrentPlayerData == null)
				{
					Debug.Log("Error getting instance from neighbour's versioned save: playerData_versioned.xml");
                    FlurryController.LogEvent("Neighbour: Null instance deserialized from versioned save", "file", "playerData_versioned.xml");
				}
            }
            
            // The neighbour fallback default is never written to disk; it only sets
            // IsCriticalNeighbourDataCorrupted.
            if(CurrentPlayerData == null)
            {
				IsCriticalNeighbourDataCorrupted = true;
                if (CurrentPlatformSetting.currentPlatform == Platform.Kindle)
                {
                    CurrentPlayerData = GameSerializer.DeserializeObject2<PlayerData>(((TextAsset)Resources.Load("XML/DefaultPlayerDataKindle")).text);
                }
                else
                {
                    CurrentPlayerData = GameSerializer.DeserializeObject2<PlayerData>(((TextAsset)Resources.Load("XML/DefaultPlayerData")).text);
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Acts only after GenOfflineRewardSystem has made neighbour rewards. It copies their time into
    /// lastTimeVisitNeighbour and saves right away. The null check covers a failed load, which Init
    /// recovers only after this call.
    /// </summary>
    static void RetrievePickupDatasNeighbourTime(){
        if(GenOfflineRewardSystem.DidGenNeighbourRewards && PickableDatas != null){
            PickableDatas.lastTimeVisitNeighbour = GenOfflineRewardSystem.GenNeighbourRewardsTime;
            SavePickableData();
        }
    }

    /// <summary>
    /// Each Save method overwrites its versioned file with whatever the static field holds now.
    /// </summary>
    public static void SavePlayerData()
    {
        GameSerializer.SerializeObject(CurrentPlayerData, CrossPlatformManager.DocumentRoot() + "playerData_versioned.xml",true);
    }

    /// <summary>
    /// Only the versioned file is deleted, so a legacy playerData.xml that still exists would be
    /// loaded by the next host Init.
    /// </summary>
    public static void DeletePlayerData()
    {
        if (File.Exists(CrossPlatformManager.DocumentRoot() + "playerData_versioned.xml"))
        {
            File.Delete(CrossPlatformManager.DocumentRoot() + "playerData_versioned.xml");
        }
    }

    public static void SaveInteractiveEventData()
    {
        GameSerializer.SerializeObject(InteractiveEventNextActiveData, CrossPlatformManager.DocumentRoot() + "interactiveEvent_versioned.xml",true);
    }

    public static void SaveTimedRewardData()
    {
        GameSerializer.SerializeObject(TimedRewardDatas, CrossPlatformManager.DocumentRoot() + "TimedRewardDatas_versioned.xml",true);
    }

    public static void SaveOptionsData()
    {
        GameSerializer.SerializeObject(OptionsDatas, CrossPlatformManager.DocumentRoot() + "OptionsData_versioned.xml",true);
    }

    public static void SaveTutorData()
    {
        GameSerializer.SerializeObject(TutorFinishedDatas, CrossPlatformManager.DocumentRoot() + "TutorSaveData_versioned.xml",true);
    }

    public static void SaveGameStatisticsData()
    {
        GameSerializer.SerializeObject(GameStatisticsDatas, CrossPlatformManager.DocumentRoot() + "GameStatisticsData_versioned.xml",true);
    }

    public static void SaveSpendedCoins()
    {
        GameSerializer.SerializeObject(BackUpSpendMoneyDatas, CrossPlatformManager.DocumentRoot() + "BackUpSpendMoney_versioned.xml",true);
    }

    public static void SavePickableData()
    {
        GameSerializer.SerializeObject(PickableDatas, CrossPlatformManager.DocumentRoot() + "PickableDatas_versioned.xml",true);
    }

    /// <summary>
    /// The GameObject must carry an ItemData component; the lookup uses that component's
    /// categoryIndex.
    /// </summary>
    public static CategoryData GetCategoryData(GameObject go)
    {
        return GetCategoryData(go.GetComponent<ItemData>().categoryIndex);
    }

    /// <summary>
    /// An unknown index is logged as an error and gives null, so callers must handle null.
    /// </summary>
    public static CategoryData GetCategoryData(string categoryIndex)
    {
        if (CategoryDataMaps.ContainsKey(categoryIndex))
        {
            return CategoryDataMaps[categoryIndex];
        }

        Debug.LogError("No key is found in GetCategoryData: " + categoryIndex);

        return null;
    }

    public static ItemGenericData GetItemGenericData(string categoryIndex, string itemIndex)
    {
        return GetItemGenericData(GetFullItemID(categoryIndex,itemIndex));
    }

    /// <summary>
    /// Unlike the category lookup, a missing ID gives null without any log.
    /// </summary>
    public static ItemGenericData GetItemGenericData(string fullID)
    {
        if (ItemGenericDataIDMaps.ContainsKey(fullID))
        {
            return ItemGenericDataIDMaps[fullID];
        }
        return null;
    }

    /// <summary>
    /// For example, GetFullItemID("3", "53_0") returns "3_53_0", the same form the item map uses as
    /// its key.
    /// </summary>
    public static string GetFullItemID(string categoryIndex, string itemIndex){
        return categoryIndex + "_" + itemIndex;
    }

    #endregion

    /// <summary>
    /// Makes the next interactive event due now and saves it; InteractiveEventNextActiveData must
    /// already be set by Init.
    /// </summary>
    public static void ResetInteractiveEventData()
    {
        GameData.InteractiveEventNextActiveData.nextInteractiveEventDateTime = DateTime.Now;
        GameData.SaveInteractiveEventData();
    }
}
