/*
 * Builds and runs the single store scene. It loads saved StoreData, either from the player's own
 * files or from a neighbour's save, and spawns tiles, walls, furniture, counters and creators from
 * it. It then moves through a StoreState sequence of path checks before customers start arriving.
 * changeState is the hub: Init loads and spawns; InitialFacilityPathCheck asks the door to test
 * paths to host tables and chairs; initialFacilityPathCheckCompleted drops unreachable ones and
 * moves to PrepareStaffs, which leads to InitialStaffPathCheck and then, through
 * initialStaffPathCheckCompleted, to Running, or else to Closed. The lists of tables, chairs and
 * product counters are shared state, kept current by registerItem, unregisterItem and the
 * ProductCounter quantity event, and read by the serving, consuming and customer code. Popularity
 * sets the customer generation rate, VIP customers change the multipliers used for it, and
 * expandArea grows the grid with new floor and wall pieces.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;

/// <summary>
/// Scene component. Awake keeps at most one instance as CurrentStore, and Start begins the state
/// sequence, reading GameController.PathManager and PathManager_Facility, so both must be set
/// before Start runs.
/// </summary>
public class Store : MonoBehaviour
{   
    public delegate void EmptyDelegate();
    /// <summary>
    /// Raised when the initial facility path check ends: from processPropsData when the door is not
    /// enterable, or from initialFacilityPathCheckCompleted. Listeners run before canOpenStore is
    /// updated.
    /// </summary>
    public static event EmptyDelegate InitialPathCheckCompleted;
    /// <summary>
    /// Raised by initGeneralProps after the last deferred prop is spawned; areAllPropsGenerated is
    /// still false while listeners run.
    /// </summary>
    public static event EmptyDelegate OnAllPropsGenerated;
    
    /// <summary>
    /// World units per grid cell. instantiateItem places an item at (col * GridSize, 0, row *
    /// GridSize), while the save code rounds world x and z straight back to col and row, so the two
    /// agree only while this is 1.
    /// </summary>
    public static float GridSize = 1f;
    public static int MinArea = 63;
    /// <summary>
    /// Ends of the popularity-to-rate mapping in getCustomerGenerationPerMin: popularity 0 gives
    /// the minimum and 100 gives the maximum, before the multiplier is applied.
    /// </summary>
    public static float minNumCustomersPerMin = 8;
    public static float maxNumCustomersPerMin = 20;
    
    /// <summary>
    /// Set by Awake and, lazily, by GetInstance. GetNumParkingItems and GetNumActiveProductCreators
    /// read it directly, so they need a live store.
    /// </summary>
    public static Store CurrentStore;
    
    /// <summary>
    /// Bundled default layout. It is deserialized when no host save exists, when a host save fails
    /// to load, or when a neighbour's save is missing or unreadable.
    /// </summary>
    public TextAsset ta_defaultStoreData;
    /// <summary>
    /// Shader that showGroundProps swaps onto ground prop materials while they are faded.
    /// </summary>
    public Shader shader_fadeGroundProp;
    
    /// <summary>
    /// Main path manager, taken from GameController in Start; it is enabled and started only when
    /// the store reaches Running.
    /// </summary>
    [HideInInspector]
    public PathManagerComponent pathManager;
    /// <summary>
    /// Second path manager, used only for the door-to-facility reachability check; it is disabled
    /// again on entering Running.
    /// </summary>
    [HideInInspector]
    public PathManagerComponent pathManager_facilityCheck;
    
    /// <summary>
    /// Each _facilityCheck component mirrors its main counterpart for the facility path check;
    /// initPathCheckProperties sizes both path grids to the store's rows and columns.
    /// </summary>
    public PathGridComponent gridComponent;
    public PathGridComponent gridComponent_facilityCheck;
    public ObstacleGridComponent obstacleGridComponent;
    public ObstacleGridComponent obstalceGridComponent_facilityCheck;
    public PathTerrainComponent pathTerrainComponent;
    public PathTerrainComponent pathTerrainComponent_facilityCheck;
    
    public TouchLocalMovement cameraTouchMovement;
    public FurnishingSystem furnishingSystem;
    
    /// <summary>
    /// Grids reported free by the first grid system; refreshed in processPropsData.
    /// </summary>
    [HideInInspector]
    public List<int[]> availableGrids;
    
    /// <summary>
    /// Current step of the startup sequence; changeState writes it before running the step's
    /// handler.
    /// </summary>
    public StoreState state;
    public StoreData storeData;
    
    public int defaultDoorCol = 1;
    public int defaultDoorRow;
    
    /// <summary>
    /// Store extent in world units (numCols * GridSize by numRow * GridSize), recomputed by
    /// processStoreData.
    /// </summary>
    [HideInInspector]
    public float width;
    [HideInInspector]
    public float height;
    /// <summary>
    /// Counts entries into PrepareStaffs. Only the first entry redeems offline earnings, so later
    /// entries do not pay out again.
    /// </summary>
    [HideInInspector]
    public int numStaffPreparation;
    /// <summary>
    /// False when the door cannot be entered or when no host table or no chair stays reachable;
    /// prepareStaffs then goes to Closed instead of the staff check.
    /// </summary>
    [HideInInspector]
    public bool canOpenStore;
    
    public StaffManager staffManager;
    
    public VIPSystem vipSystem;
    public InstanceGenerator customerGenerator;
    /// <summary>
    /// VIP chosen by canAddCustomers for the next customer; onCustomerGenerated applies it to that
    /// customer and then clears it.
    /// </summary>
    private VIPData _nextCustomerVIPData;
    
    /// <summary>
    /// Scales the per-minute customer rate; applyVIPEffect sets it and cancelVIPEffect resets it to
    /// 1.
    /// </summary>
    public float customerGenerationFreqMultiplier = 1f;
    /// <summary>
    /// Passed to every current customer's scaleUseProductTime when a VIP arrives; reset to 1 on
    /// cancel.
    /// </summary>
    public float customerUseProductTimeMutliplier = 1f;
    
    /// <summary>
    /// Live customers. onCustomerGenerated adds them, and removeCustomer or removeAllCustomers
    /// takes them out; the count is checked against maxNumCustomers before each generation.
    /// </summary>
    [HideInInspector]
    public List<Customer> customers = new List<Customer>();
    public int maxNumCustomers = 50;
    
    /// <summary>
    /// Facing checks that pick which walls and wall props are shown: bottom and left follow
    /// isActive, top and right follow its inverse.
    /// </summary>
    public FaceCamCheckEnabler zChecker;
    public FaceCamCheckEnabler xChecker;
    
    /// <summary>
    /// Parent of every ground prop container; showGroundProps fades all renderers under it.
    /// </summary>
    public GameObject container_groudPropsContainers;
    public GameObject container_chairs;
    public GameObject container_props_ground;
    public GameObject container_tiles;    
    
    public GameObject container_wallPropsContainers;
    public GameObject container_wallProps_top;
    public GameObject container_wallProps_bottom;
    public GameObject container_wallProps_left;
    public GameObject container_wallProps_right;
    
    public GameObject container_wallContainers;
    public GameObject container_walls_top;
    public GameObject container_walls_bottom;
    public GameObject container_walls_left;
    public GameObject container_walls_right;
    
    public GameObject container_productCreators;
    public GameObject container_productCounters;
    
    /// <summary>
    /// Door used for the path checks, as the customer spawn point and for the open-close animation.
    /// </summary>
    public Door door;
    
    /// <summary>
    /// Host table owning closestAvailableHostTableEntrancePoint, the reachable entrance point
    /// nearest the door.
    /// </summary>
    [HideInInspector]
    public HostTable activeHostTable;
    [HideInInspector]
    public EntrancePoint closestAvailableHostTableEntrancePoint;
    /// <summary>
    /// Host tables still reachable after initialFacilityPathCheckCompleted; rebuilt from hostTables
    /// on every facility check.
    /// </summary>
    [HideInInspector]
    public List<HostTable> availableHostTables = new List<HostTable>();
    /// <summary>
    /// Chairs that belong to a table, are reachable and are not occupied; setChairOccupied moves
    /// chairs in and out of it.
    /// </summary>
    [HideInInspector]
    public List<Chair> availableChairs;
    /// <summary>
    /// These lists hold every registered chair, table, host table, tile, wall and product creator,
    /// kept by registerItem and unregisterItem regardless of reachability.
    /// </summary>
    [HideInInspector]
    public List<Chair> chairs = new List<Chair>();
    [HideInInspector]
    public List<Table> tables = new List<Table>();
    [HideInInspector]
    public List<HostTable> hostTables = new List<HostTable>();
    [HideInInspector]
    public List<Tile> tiles = new List<Tile>();    
    [HideInInspector]
    public List<Wall> walls = new List<Wall>();
    [HideInInspector]
    public List<ProductCreator> productCreators = new List<ProductCreator>();
    /// <summary>
    /// A counter is meant to sit in exactly one of these two lists: empty when it has no pool or a
    /// quantity of zero or less, non-empty otherwise.
    /// </summary>
    [HideInInspector]
    public List<ProductCounter> emptyProductCounters = new List<ProductCounter>();
    [HideInInspector]
    public List<ProductCounter> nonEmptyProductCounters = new List<ProductCounter>();
    
    /// <summary>
    /// Counters and creators keyed by "col_row" of their first occupied grid (column 3, row 5 gives
    /// "3_5"); generateStore uses these keys to attach saved pools and life cycles.
    /// </summary>
    private Dictionary<string, Transform> _rowColProductCounterMaps = new Dictionary<string, Transform>();
    private Dictionary<string, Transform> _rowColProductCreatorMaps = new Dictionary<string, Transform>();
    /// <summary>
    /// Parking items whose category has no dedicated list in generateStore; initGeneralProps spawns
    /// them one per frame.
    /// </summary>
    private List<ParkingItemData> _propPIDs = new List<ParkingItemData>();
    
    /// <summary>
    /// Number of chairs still available right after the facility check, before any customer sits
    /// down.
    /// </summary>
    [HideInInspector]
    public int initialNumAvailableChairs;
    /// <summary>
    /// True only after initGeneralProps has spawned every deferred prop; generateStore clears it
    /// when it starts.
    /// </summary>
    [HideInInspector]
    public bool areAllPropsGenerated;
    [HideInInspector]
    public bool isShowingGroundProps = true;
    /// <summary>
    /// Original shader of each faded renderer. It is filled when hiding and read when showing, and
    /// a new map is made on each hide.
    /// </summary>
    private Dictionary<Renderer, Shader> _rendererShaderMaps = new Dictionary<Renderer, Shader>();
    
    private void Awake()
    {
        // FindObjectsOfType counts this instance too, so more than one result means another Store
        // is present; this one is then destroyed at once and never becomes CurrentStore.
        if(FindObjectsOfType(typeof(Store)).Length > 1)
        {
            Debug.LogWarning("More than 1 store? Delete and return");
            DestroyImmediate(gameObject);
            return;
        }
        
        CurrentStore = this;
    }

    public static Store GetInstance()
    {
        // Unity's bool conversion treats a destroyed store as missing, so the search also runs
        // after the old instance is gone; the result is null when no Store exists.
        if(!CurrentStore)
        {
            CurrentStore = FindObjectOfType(typeof(Store)) as Store;
        }
        return CurrentStore;
    }

    void Start()
    {
        // Both path managers come from GameController, so these lines fail if it has not set them
        // yet.
        pathManager = GameController.PathManager;
        pathManager_facilityCheck = GameController.PathManager_Facility;
        
        //set these before changeState(StoreState.Init) since these two pathManager will immediately use those components in changeState(StoreState.Init)
        pathManager.m_pathTerrainComponent = pathTerrainComponent;
        pathManager_facilityCheck.m_pathTerrainComponent = pathTerrainComponent_facilityCheck;
        
        // Entering Init can run several later states within this same call, because each handler
        // calls changeState again.
        changeState(StoreState.Init);
    }
    
    public void changeState(StoreState ss)
    {
        // state is set before the handler runs, so a nested changeState call made inside the
        // handler leaves its own, later state.
        state = ss;
        // Each handler leads to the next state itself, either directly or through a completion
        // callback, so changeState calls nest rather than returning to a loop.
        switch(ss)
        {
            case StoreState.Init:
                init();
                break;
            case StoreState.InitialFacilityPathCheck:
                fetchAvailableHostTablesAndChairs();
                break;
            case StoreState.PrepareStaffs:
                numStaffPreparation++;
                if(numStaffPreparation == 1)
                {
                    GameController.RedeemOfflineEarning();
                }
                prepareStaffs(); //will call InitialStaffPathCheck if can open store, will call Closed if not
                break;
            case StoreState.InitialStaffPathCheck:
                // The tip appears before staff path setup begins, and only for a store with more
                // than 5 on-duty staff and more than 20 chairs plus counters.
                showPreparingStoreTips();
                performStaffPathInit();
                break;
            case StoreState.Running:
                // The facility check is finished by now, so its path manager is turned off before
                // the main one starts.
                pathManager_facilityCheck.enabled = false;
                
                // The main obstacle grid is rasterized only here; the facility obstacle grid was
                // rasterized earlier, in processPropsData.
                obstacleGridComponent.Rasterize();
                
                #region Init staff pathfinding after store is running
                StaffManager.InitPathFinding();
                #endregion
                
                // Customers start arriving automatically only once every tutorial is finished;
                // otherwise the generator is not started here.
                if(TutorSystem.FinishedAllTutor())
                {
                    customerGenerator.startGenerateRoutine();
                }
                
                // Enabled and then started; destroy reverses this by disabling it and dropping its
                // pending requests.
                pathManager.enabled = true;
                pathManager.Start();
                
                break;
            case StoreState.Closed:
                TutorSystem.ShowGameTips(TipsType.StoreIsClosed, true);
                break;
            default:
                break;
        }
    }
    
    
    /// <summary>
    /// Order matters: store data is loaded before processStoreData reads it, the furnishing system
    /// is set up before generateStore registers grid objects, and processPropsData reads the grid
    /// system and door after spawning. processPropsData ends either in PrepareStaffs or at the
    /// start of the facility path check.
    /// </summary>
    public void init()
    {  
        // Listeners are attached before any item spawns, so any quantity change raised while
        // counters are built already reaches onProductCounterPoolQuantityChanged.
        addListeners();
        
        initNavigation();
        initStoreData();
        processStoreData();
        
        initFurnishingSystem();
        generateStore(); //call processPropsData after generateStore
        processPropsData();
        
        initCustomerGenerator();
    }
    
    private void addListeners()
    {
        // One instance callback and two static events. removeListeners detaches them again; a
        // static event keeps calling a handler until it is removed, even after the store is gone.
        customerGenerator.onInstanceGenerated += onCustomerGenerated;
        ProductCounter.OnQuantityChanged += onProductCounterPoolQuantityChanged;
        Customer.OnEmotionChanged += OnCustomerEmotionChanged;
    }
    
    private void removeListeners()
    {
        customerGenerator.onInstanceGenerated -= onCustomerGenerated;
        ProductCounter.OnQuantityChanged -= onProductCounterPoolQuantityChanged;
        Customer.OnEmotionChanged -= OnCustomerEmotionChanged;
    }
    
    
    private void initNavigation()
    {
        // Bounds takes a center and a full size, giving a 44 by 44 area on x and z. The values are
        // fixed and do not depend on numRow or numCols, so expandArea leaves the camera bounds
        // unchanged.
        cameraTouchMovement.setBounds(new Bounds(new Vector3(44 * 0.25f, 0, 44 * 0.19318181818181817f),
                                 new Vector3(44, 0, 44)));
    }


    /// <summary>
    /// Picks the StoreData source. The host player reads local files; anyone else reads the
    /// neighbour save held by ServerSyncController. On either path, a failed load falls back to the
    /// bundled defaults.
    /// </summary>
    private void initStoreData()
    {
        if(GameData.IsHostPlayer) //is host player
        {
            // A versioned save takes priority over the plain storeData.xml file.
            if(File.Exists(CrossPlatformManager.DocumentRoot() + "storeData_versioned.xml") == true)
            {   
                //Try to retrieve var from versioned save
                storeData = ServerSyncController.GetInstanceFromVersionedSave<StoreData>("storeData_versioned.xml");
            }
            else if(File.Exists(CrossPlatformManager.DocumentRoot() + "storeData.xml") == false)
            {
                // With no save of either kind, the defaults are first written to the versioned
                // file and then read back through the same versioned path as a normal load.
                createStoreDataUsingDefaultData();
                
                //Try to retrieve var from versioned save
                storeData = ServerSyncController.GetInstanceFromVersionedSave<StoreData>("storeData_versioned.xml");
            }
            else
            {
                // Only a plain storeData.xml exists, so it is deserialized directly.
                storeData = GameSerializer.DeserializeObject<StoreData>(CrossPlatformManager.DocumentRoot() + "storeData.xml", true, true);
            }
            
            // Any branch above can yield null. In that case the corrupted flag is raised, the
            // versioned save is marked dirty, and the defaults are rewritten and read back.
            if(storeData == null)
            {
                GameData.IsCriticalDataCorrupted = true;
                
                ServerSyncController.MarkVersionedSaveAsDirty("storeData_versioned.xml");
                
                createStoreDataUsingDefaultData();
                
                //Try to retrieve var from versioned save
                storeData = ServerSyncController.GetInstanceFromVersionedSave<StoreData>("storeData_versioned.xml");
                
                FlurryController.LogEvent("Data Recovery", "Data Type", "Store Data");
            }
        }
        else
        {
            // Neighbour data is read from memory and decrypted; nothing on this path writes to the
            // player's own files.
            if(ServerSyncController.NeighbourSaves["storeData_versioned.xml"] == null)
            {
                storeData = null;
            }
            else
            {
                storeData = GameSerializer.DeserializeObject2<StoreData>(SecurityUtils.Decrypt(ServerSyncController.NeighbourSaves["storeData_versioned.xml"].data));
                if(storeData == null)
                {
                    Debug.Log("Error getting instance from neighbour's versioned save: storeData_versioned.xml");
                    FlurryController.LogEvent("Neighbour: Null instance deserialized from versioned save", "file", "storeData_versioned.xml");
                }
            }
            
            // Missing or unreadable neighbour data raises the neighbour corruption flag and falls
            // back to the bundled defaults, parsed straight from the text asset.
            if(storeData == null)
            {
                GameData.IsCriticalNeighbourDataCorrupted = true;
                
                storeData = GameSerializer.DeserializeObject2<StoreData>(ta_defaultStoreData.text);
            }
        }
    }
    
    
    /// <summary>
    /// Derives width and height from the grid counts (8 columns with GridSize 1 give a width of 8)
    /// and re-applies the saved popularity so the customer rate matches it; called at startup and
    /// again by expandArea.
    /// </summary>
    private void processStoreData()
    {
        if(storeData != null)
        {
            width = storeData.numCols * GridSize;
            height = storeData.numRow * GridSize;

            // setPopularity writes the clamped value back into storeData and resets the generator
            // rate.
            setPopularity(storeData.popularity);
        }
        else
        {
            Debug.Log("Store data is not inited");
        }
    }


    /// <summary>
    /// Runs before generateStore, which registers every spawned object with furnishingSystem.
    /// </summary>
    private void initFurnishingSystem()
    {
        furnishingSystem.init();
    }
    
    
    /// <summary>
    /// Spawns the deferred props one per frame, spreading the work over several frames, then raises
    /// OnAllPropsGenerated and finally sets areAllPropsGenerated.
    /// </summary>
    private IEnumerator initGeneralProps()
    {
        foreach(ParkingItemData pid in _propPIDs)
        {
            instantiateParkingItem(pid);
            yield return null;
        }
        
        if(OnAllPropsGenerated != null)
        {
            OnAllPropsGenerated();
        }
        
        areAllPropsGenerated = true;
    }
    
    private void initCustomerGenerator()
    {
        // canAddCustomers becomes the generator's check before each customer; it enforces
        // maxNumCustomers and may queue a VIP.
        customerGenerator.setCheckToGenerateDelate(canAddCustomers);
    }
    
    /// <summary>
    /// Sizes both path grids to the store's rows and columns and then builds them; processPropsData
    /// calls this before rasterizing the facility obstacle grid.
    /// </summary>
    private void initPathCheckProperties()
    {
        gridComponent.m_numberOfRows = storeData.numRow;
        gridComponent.m_numberOfColumns = storeData.numCols;
        
        gridComponent_facilityCheck.m_numberOfRows = storeData.numRow;
        gridComponent_facilityCheck.m_numberOfColumns = storeData.numCols;
        
        gridComponent_facilityCheck.initPathGrid();
        gridComponent.initPathGrid();
    }
    
    /// <summary>
    /// Runs right after generateStore, while deferred props may still be spawning one per frame, so
    /// only tables, chairs, ground props, counters and creators are sure to exist. If the door
    /// cannot be entered, the facility check is skipped and the store is marked unable to open;
    /// otherwise the path grids are built and the facility check begins.
    /// </summary>
    public void processPropsData()
    {
        availableGrids = furnishingSystem.gridSystems[0].getAllAvailableGrids();

        if(door.checkEnterable() == false)
        {
            if(InitialPathCheckCompleted != null)
            {
                InitialPathCheckCompleted();
            }
            
            canOpenStore = false;
            changeState(StoreState.PrepareStaffs);
        }
        else
        {
            initPathCheckProperties();
            
            // The facility obstacle footprints are scaled down and rasterized here; the main
            // obstacle grid waits for the Running state.
            obstalceGridComponent_facilityCheck.scaleDownFootPrintComponents();
            obstalceGridComponent_facilityCheck.Rasterize();
            
            // Both counter lists are rebuilt here from the container, replacing whatever
            // registerItem had sorted.
            fetchAvailableProductCounters();
            
            changeState(StoreState.InitialFacilityPathCheck);
        }
    }
    
    /// <summary>
    /// Unlike registerItem, which sorts only by whether a pool exists, this also checks quantity,
    /// so a counter whose pool holds 0 counts as empty. For example, pools of 4, 0 and none give
    /// one non-empty and two empty counters. GetComponentsInChildren without an argument skips
    /// inactive counters.
    /// </summary>
    private void fetchAvailableProductCounters()
    {
        nonEmptyProductCounters = new List<ProductCounter>();
        emptyProductCounters = new List<ProductCounter>();
        
        List<ProductCounter> productCounters = new List<ProductCounter>(container_productCounters.GetComponentsInChildren<ProductCounter>());
        
        foreach(ProductCounter pc in productCounters)
        {
            if(pc.productPool && pc.productPool.quantity > 0)
            {
                nonEmptyProductCounters.Add(pc);
            }
            else
            {
                emptyProductCounters.Add(pc);
            }
        }
    }
    
    /// <summary>
    /// Handler for InitialFacilityPathCheck. It builds the candidate host tables and chairs, resets
    /// their entrance points' blocking flags, and hands them all to door.checkIsPathClearTo on a
    /// freshly restarted facility path manager; initialFacilityPathCheckCompleted later reads the
    /// results.
    /// </summary>
    private void fetchAvailableHostTablesAndChairs()
    {
        // A fresh copy, so removing unreachable tables later leaves hostTables untouched.
        availableHostTables = new List<HostTable>();
        foreach(HostTable ht in hostTables)
        {
            availableHostTables.Add(ht);
        }
        
        List<Enterable> reachables = new List<Enterable>();
        foreach(HostTable ht in availableHostTables)
        {
            reachables.Add(ht);
            
            //reset blocking (might checked in prev store setting)
            foreach(EntrancePoint ep in ht.entrancePoints)
            {
                ep.checkedBlocking = false;
            }
        }
            
        availableChairs = new List<Chair>();
        foreach(Chair c in chairs)
        {
            availableChairs.Add(c);
        }
        
        foreach(Table t in tables)
        {
            // Unity's null check skips tables whose object has been destroyed.
            if(t) 
            {
                t.init();
            }
        }
        
        // belongTo is worked out again after the tables are initialized; chairs with no table are
        // then dropped.
        foreach(Chair c in availableChairs)
        {
            c.checkAndSetBelongTo();
        }
        
        List<Chair> chairsBelongToNonHostingTable = new List<Chair>();
        foreach(Chair c in availableChairs)
        {
            if(!c.belongTo)
            {
                chairsBelongToNonHostingTable.Add(c);
            }
        }
        
        // Removal happens in a second loop because removing from a List while foreach walks it
        // throws.
        foreach(Chair c in chairsBelongToNonHostingTable)
        {
            availableChairs.Remove(c);
        }
        
        foreach(Chair c in availableChairs)
        {
            reachables.Add(c);
            
            //reset blocking (might checked in prev store setting)
            foreach(EntrancePoint ep in c.entrancePoints)
            {
                ep.checkedBlocking = false;
            }
        }
        
        
        // Requests left over from an earlier check are cleared before the manager restarts.
        pathManager_facilityCheck.enabled = true;
        
        pathManager_facilityCheck.RemoveAllRequest();
        pathManager_facilityCheck.Start();
        
        door.checkIsPathClearTo(reachables);
    }
    
    /// <summary>
    /// Ends the facility check. When paths were checked, it initializes the candidates, drops host
    /// tables and chairs with no available entrance point, picks the host-table entrance point
    /// nearest the door, and clears canOpenStore if no host table or no chair is left. When no path
    /// was checked, the lists stay as built and canOpenStore stays true. In both cases it moves to
    /// PrepareStaffs.
    /// </summary>
    public void initialFacilityPathCheckCompleted(bool anyPathIsChecked)
    {   
        if(InitialPathCheckCompleted != null)
        {
            InitialPathCheckCompleted();
        }
        
        canOpenStore = true;
        
        //if there's any path to check, i.e. door to chair or any tap
        if(anyPathIsChecked)
        {
            foreach(HostTable ht in availableHostTables)
            {
                // Each host table is initialized before its available entrance points are counted
                // below.
                ht.init();
            }
            
            #region check again and find closest hosttables
            List<HostTable> unreachableHostTables = new List<HostTable>();
            foreach(HostTable ht in availableHostTables)
            {
                if(ht.getAvailableEntrancePoints().Count == 0)
                {
                    unreachableHostTables.Add(ht);
                }
            }
            
            foreach(HostTable ht in unreachableHostTables)
            {
                availableHostTables.Remove(ht);
            }
                
            // Squared distances order points the same way as true distances without a square root.
            // For example, points 3 and 4 units from the door give 9 and 16, so the first wins; on
            // a tie the earlier point is kept because the test is strict.
            if(availableHostTables.Count > 0)
            {
                float shortestDistance = Mathf.Infinity;
                foreach(HostTable ht in availableHostTables)
                {
                    List<EntrancePoint> aeps = ht.getAvailableEntrancePoints();
                    foreach(EntrancePoint ep in aeps)
                    {
                        float eps_dist = Vector3.SqrMagnitude(ep.transform.position - door.transform.position);
                        if(eps_dist < shortestDistance)
                        {
                            closestAvailableHostTableEntrancePoint = ep;
                            shortestDistance = eps_dist;
                            activeHostTable = ht;
                        }
                    }
                }
            }
            else
            {
                canOpenStore = false;
            }
            #endregion
            
            #region check again
            if(availableChairs.Count > 0)
            {
                foreach(Chair c in availableChairs)
                {
                    // Chairs are initialized with the door transform before their entrance points
                    // are counted.
                    c.init(door.transform);
                }
                
                List<Chair> unreachableChairs = new List<Chair>();
                foreach(Chair c in availableChairs)
                {
                    if(c.getAvailableEntrancePoints().Count == 0)
                    {
                        unreachableChairs.Add(c);
                    }
                }
                
                foreach(Chair c in unreachableChairs)
                {
                    availableChairs.Remove(c);
                }            
            }
            else
            {
                canOpenStore = false;
            }
            #endregion
        }
        
        // Recorded after filtering, even when the store cannot open.
        initialNumAvailableChairs = availableChairs.Count;
        
        changeState(StoreState.PrepareStaffs);
    }
    
    /// <summary>
    /// Puts every staff member saved as on duty back on duty. It then continues to
    /// InitialStaffPathCheck only when the store can open and the game is running, and to Closed
    /// otherwise.
    /// </summary>
    private void prepareStaffs()
    {
        foreach(KeyValuePair<string, StaffSaveData> kvp in StaffManager.StaffSaveDatas)
        {
            if(kvp.Value.isOnDuty)
            {
                StaffManager.SetStaffOnDuty(kvp.Key, true, false);
            }
        }
        
        if(canOpenStore && GameController.State == GameState.Running)
        {
            changeState(StoreState.InitialStaffPathCheck);
        }
        else
        {
            changeState(StoreState.Closed);
        }
    }
    
    /// <summary>
    /// Starts staff reachability setup; initialStaffPathCheckCompleted is the step that moves the
    /// store to Running.
    /// </summary>
    private void performStaffPathInit()
    {
        StaffManager.InitReachableLists();
    }
    
    public void initialStaffPathCheckCompleted()
    {
        changeState(StoreState.Running);
    }

    
    
    /// <summary>
    /// The attribute adds this method to the component's context menu in the editor. It parses the
    /// bundled text into a StoreData and writes it to storeData_versioned.xml, overwriting any
    /// versioned save already there.
    /// </summary>
    [ContextMenu("Create and Overwrite storeData.xml from DEFAULT settings")]
    private void createStoreDataUsingDefaultData()
    {
        GameSerializer.SerializeObject<StoreData>(GameSerializer.DeserializeObject2<StoreData>(ta_defaultStoreData.text), CrossPlatformManager.DocumentRoot() + "storeData_versioned.xml", true);
    }
    
    /// <summary>
    /// Editor menu entry that rebuilds and saves all three parts: props, life cycles and pools.
    /// </summary>
    [ContextMenu("Create and Overwrite storeData.xml from current settings")]
    public void saveCurrentStoreData()
    {
        SaveCurrentStoreData(true, true, true);
    }
    
    /// <summary>
    /// Goes through GetInstance, so it needs a Store in the scene. The three flags choose which
    /// parts of storeData are rebuilt from the live scene before the whole object is written to the
    /// versioned file.
    /// </summary>
    public static void SaveCurrentStoreData(bool updateGeneralProps, bool updateProductLifeCycles, bool updateProductPools)
    {
        GameSerializer.SerializeObject<StoreData>(GetInstance().createStoreDataFromCurrentSetting(updateGeneralProps, updateProductLifeCycles, updateProductPools), CrossPlatformManager.DocumentRoot() + "storeData_versioned.xml", true);
    }
    
    /// <summary>
    /// Removes only the plain storeData.xml; the versioned save stays as it is.
    /// </summary>
    public static void DeleteStoreData()
    {
        if(File.Exists(CrossPlatformManager.DocumentRoot() + "storeData.xml") == true)
        {
            File.Delete(CrossPlatformManager.DocumentRoot() + "storeData.xml");
        }
        else
        {
            Debug.Log("No store data is found, can't delete");
        }
    }
    
    /// <summary>
    /// The local refers to the same object as this.storeData, so the chosen lists are replaced on
    /// the live data as well as in the returned value. Parts whose flag is false keep their loaded
    /// or last-saved content.
    /// </summary>
    public StoreData createStoreDataFromCurrentSetting(bool updateGeneralProps, bool updateProductLifeCycles, bool updateProductPools)
    {
        StoreData storeData = this.storeData;
        
        if(updateGeneralProps)
        {
            storeData.parkingItemDatas = createGeneralPropsParkingDataFromCurrentSetting();
        }
        
        if(updateProductPools)
        {
            storeData.productPoolDatas = createProductPoolDataFromCurrentSetting();
        }
        
        if(updateProductLifeCycles)
        {
            storeData.productLifeCycleDatas = createProductLifeCycleDataFromCurrentSetting();
        }
        
        return storeData;
    }
    
    /// <summary>
    /// Turns every ItemData under the store into a ParkingItemData, skipping pools and life cycles,
    /// which are saved in their own lists. The wall and wall-prop containers are made active first
    /// because GetComponentsInChildren without an argument skips inactive objects; their earlier
    /// active states are restored afterwards.
    /// </summary>
    public List<ParkingItemData> createGeneralPropsParkingDataFromCurrentSetting()
    {
        List<ParkingItemData> pids = new List<ParkingItemData>();
        
        bool wbActive = container_wallProps_bottom.active;
        bool wtActive = container_wallProps_top.active;
        bool wlActive = container_wallProps_left.active;
        bool wrActive = container_wallProps_right.active;
        bool wsbActive = container_walls_bottom.active;
        bool wstActive = container_walls_top.active;
        bool wslActive = container_walls_left.active;
        bool wsrActive = container_walls_right.active;
        
        container_wallProps_bottom.SetActiveRecursively(true);
        container_wallProps_top.SetActiveRecursively(true);
        container_wallProps_left.SetActiveRecursively(true);
        container_wallProps_right.SetActiveRecursively(true);
        container_walls_bottom.SetActiveRecursively(true);
        container_walls_top.SetActiveRecursively(true);
        container_walls_left.SetActiveRecursively(true);
        container_walls_right.SetActiveRecursively(true);
        
        ItemData[] itemDatas = GetComponentsInChildren<ItemData>();
        foreach(ItemData itemData in itemDatas)
        {
            if(itemData.GetComponent<ProductPool>() != null) //pool and product
            {
                continue;
            }
            else if(itemData.GetComponent<ProductLifeCycle>() != null)
            {
                continue;
            }
            
            ParkingItemData pid = new ParkingItemData();
            pid.categoryIndex = itemData.categoryIndex;
            pid.itemIndex = itemData.itemIndex;
            
            // World position is rounded to the nearest cell: x 3.4 gives col 3, and z 5.6 gives
            // row 6.
            pid.col = (int)Mathf.Round(itemData.transform.position.x);
            pid.row = (int)Mathf.Round(itemData.transform.position.z);
            pid.angle = itemData.transform.eulerAngles;                        
            
            pids.Add(pid);
        }
        
        container_wallProps_bottom.SetActiveRecursively(wbActive);
        container_wallProps_top.SetActiveRecursively(wtActive);
        container_wallProps_left.SetActiveRecursively(wlActive);
        container_wallProps_right.SetActiveRecursively(wrActive);
        container_walls_bottom.SetActiveRecursively(wsbActive);
        container_walls_top.SetActiveRecursively(wstActive);
        container_walls_left.SetActiveRecursively(wslActive);
        container_walls_right.SetActiveRecursively(wsrActive);
        
        return pids;
    }
    
    /// <summary>
    /// Saves one ProductPoolData per counter that holds a pool, with its quantity, pool and
    /// life-cycle indices and the counter's rounded position; counters without a pool are not
    /// saved. generateStore finds the counter again by its "col_row" key, so the rounded position
    /// has to match the counter's first occupied grid.
    /// </summary>
    public List<ProductPoolData> createProductPoolDataFromCurrentSetting()
    {
        List<ProductPoolData> poolDatas = new List<ProductPoolData>();
        
        ProductCounter[] productCounters = GetComponentsInChildren<ProductCounter>();
        foreach(ProductCounter pc in productCounters)
        {
            if(pc.productPool) //has pool
            {
                ProductPoolData poolData = new ProductPoolData();
                poolData.quantity = pc.productPool.quantity;
                
                ItemData itemData = pc.productPool.GetComponent<ItemData>();
                poolData.poolCategoryIndex = itemData.categoryIndex;
                poolData.poolItemIndex = itemData.itemIndex;
                poolData.lifeCycleCategoryIndex = pc.productPool.lifeCycleCategoryIndex;
                poolData.lifeCycleItemIndex = pc.productPool.lifeCycleItemIndex;
                
                poolData.col = (int)Mathf.Round(pc.transform.position.x);
                poolData.row = (int)Mathf.Round(pc.transform.position.z);

                poolDatas.Add(poolData);
            }
        }
        
        return poolDatas;
    }
    
    /// <summary>
    /// Saves one entry per creator that currently holds a life cycle, keeping its cycle index and
    /// both date-times, which generateStore sets back before calling updateStateFromCycleIndex.
    /// </summary>
    public List<ProductLifeCycleData> createProductLifeCycleDataFromCurrentSetting()
    {
        List<ProductLifeCycleData> plds = new List<ProductLifeCycleData>();
        
        ProductCreator[] productCreators = GetComponentsInChildren<ProductCreator>();
        
        foreach(ProductCreator pc in productCreators)
        {
            if(pc.productLifeCycle) //has product
            {
                ProductLifeCycleData pld = new ProductLifeCycleData();
                pld.categoryIndex = pc.productLifeCycle.GetComponent<ItemData>().categoryIndex;
                pld.itemIndex = pc.productLifeCycle.GetComponent<ItemData>().itemIndex;
                pld.cycleIndex = pc.productLifeCycle.cycleIndex;
                pld.voidDateTime = pc.productLifeCycle.voidDateTime;
                pld.completePreparationDateTime = pc.productLifeCycle.completePreparationDateTime;
                
                pld.col = (int)Mathf.Round(pc.transform.position.x);
                pld.row = (int)Mathf.Round(pc.transform.position.z);

                plds.Add(pld);
            }
        }
        
        return plds;
    }
    
    /// <summary>
    /// Spawns the saved layout in dependency order: tables before chairs so each chair can find its
    /// table, counters before their pools, and creators before their life cycles. Every other
    /// category is queued in _propPIDs and spawned over later frames by initGeneralProps.
    /// </summary>
    public void generateStore()
    {
        areAllPropsGenerated = false;
        
        List<ParkingItemData> chairPIDs = new List<ParkingItemData>();
        List<ParkingItemData> tablePIDs = new List<ParkingItemData>();
        List<ParkingItemData> groundPropPIDs = new List<ParkingItemData>();
        List<ParkingItemData> productCounterPIDs = new List<ParkingItemData>();
        List<ParkingItemData> productCreatorPIDs = new List<ParkingItemData>();
        
        
        #region populate list of PID based on category, the rest are generated over several frames
        foreach(ParkingItemData pid in storeData.parkingItemDatas)
        {
            // Category indices are strings; any value not listed here, walls and tiles included,
            // goes to the deferred list.
            switch(pid.categoryIndex)
            {
                case "0":
                    tablePIDs.Add(pid); break;
                case "1":
                    chairPIDs.Add(pid); break;
                case "3":
                    groundPropPIDs.Add(pid); break;
                case "6":
                    productCreatorPIDs.Add(pid); break;
                case "7":
                    productCounterPIDs.Add(pid); break;
                default:
                    _propPIDs.Add(pid); break;
            }
        }
        #endregion
        
        #region generate tables, then chairs, then set chairs that belong to tables
        foreach(ParkingItemData pid in tablePIDs)
        {
            instantiateParkingItem(pid);
        }

        foreach(ParkingItemData pid in chairPIDs)
        {
            instantiateParkingItem(pid);
        }
        
        // With every table present, each chair can now work out which table it belongs to.
        foreach(Chair c in chairs)
        {
            c.checkAndSetBelongTo();
        }
        #endregion
        
        foreach(ParkingItemData pid in groundPropPIDs)
        {
            instantiateParkingItem(pid);
        }
        
        #region generate productCounters & productPools
        foreach(ParkingItemData pid in productCounterPIDs)
        {
            instantiateParkingItem(pid);
        }
        
        foreach(ProductPoolData pd in storeData.productPoolDatas)
        {
            GameObject go = GameController.Instantiate(pd.poolCategoryIndex, pd.poolItemIndex);
            ProductPool productPool = go.GetComponent<ProductPool>();
            productPool.quantity = pd.quantity;
            productPool.lifeCycleCategoryIndex = pd.lifeCycleCategoryIndex;
            productPool.lifeCycleItemIndex = pd.lifeCycleItemIndex;
            
            // The pool is parented to the counter's AttachPoint and zeroed there. This lookup has
            // no ContainsKey check, unlike the life-cycle loop, so each saved pool needs a counter
            // registered under the same col_row key.
            go.transform.parent = _rowColProductCounterMaps[pd.col + "_" + pd.row].GetComponentInChildren<AttachPoint>().transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localEulerAngles = Vector3.zero;
            
            // processPropsData rebuilds both counter lists from the pools assigned here.
            _rowColProductCounterMaps[pd.col + "_" + pd.row].GetComponent<ProductCounter>().productPool = productPool;
        }
        #endregion
        
        #region generate productCreators & productLifeCycles
        foreach(ParkingItemData pid in productCreatorPIDs)
        {
            instantiateParkingItem(pid);
        }

        foreach(ProductLifeCycleData pld in storeData.productLifeCycleDatas)
        {
            GameObject go = GameController.Instantiate(pld.categoryIndex, pld.itemIndex);
            if(go != null)
            {
                ProductLifeCycle productLifeCycle = go.GetComponent<ProductLifeCycle>();
                productLifeCycle.completePreparationDateTime = pld.completePreparationDateTime;
                productLifeCycle.voidDateTime = pld.voidDateTime;
                
                productLifeCycle.cycleIndex = pld.cycleIndex;
                // The dates and cycle index are set first, so updateStateFromCycleIndex works from
                // the saved values.
                productLifeCycle.updateStateFromCycleIndex();
                
                string id = pld.col + "_" + pld.row;
                
                // A life cycle whose creator key is missing is only logged, and the spawned object
                // is left without a creator.
                if(_rowColProductCreatorMaps.ContainsKey(id))
                {
                    _rowColProductCreatorMaps[id].GetComponent<ProductCreator>().assignProductLifeCycle(productLifeCycle);
                }
                else
                {
                    Debug.LogWarning("Do not have data of this product creator");
                }
            }
            else
            {
                Debug.LogWarning("Do not have data of this product");
            }
        }
        #endregion
        
        // StartCoroutine runs up to the first yield at once, so the first deferred prop spawns
        // before this returns and the rest follow one per frame.
        StartCoroutine(initGeneralProps());
    }

    private void instantiateParkingItem(ParkingItemData pid)
    {
        instantiateItem(pid.categoryIndex, pid.itemIndex, pid.row, pid.col, pid.angle);
    }

    /// <summary>
    /// Spawns by category and item index, places the object on the grid (with GridSize 1, row 3 and
    /// col 5 give position (5, 0, 3)), and registers it with the furnishing grid and then with this
    /// store. An unknown item is only logged.
    /// </summary>
    private void instantiateItem(string categoryIndex, string itemIndex, int row, int col, Vector3 angle)
    {
        GameObject go = GameController.Instantiate(categoryIndex, itemIndex);
        if(go != null)
        {         
            go.transform.position = new Vector3(col * GridSize, 0, row * GridSize);
            go.transform.eulerAngles = angle;
            
            // Grid registration comes before registerItem, which reads occupyingGrids for counters
            // and creators.
            furnishingSystem.registerGridObject(go);
            
            registerItem(go, categoryIndex);
        }
        else
        {
            Debug.LogWarning("Do not have data of the item");
        }
    }
    
    /// <summary>
    /// Adds the object to the list for its category and then reparents it; it can also be called
    /// from outside for items placed later.
    /// </summary>
    public void registerItem(GameObject go, string categoryIndex)
    {
        switch(categoryIndex) 
        {
            case "0":
                tables.Add(go.GetComponent<Table>());
                HostTable ht = go.GetComponent<HostTable>();
                if(ht)
                {
                    hostTables.Add(ht);
                }
                break;
            case "1":
                chairs.Add(go.GetComponent<Chair>());
                break;
            case "4":
                walls.Add(go.GetComponent<Wall>());
                break;
            case "5":
                tiles.Add(go.GetComponent<Tile>());
                break;
            case "6":
                GridObject gp = go.GetComponent<GridObject>();
                // Keyed by the first occupied grid; a later item on the same grid replaces the
                // earlier entry.
                _rowColProductCreatorMaps[gp.occupyingGrids[0].col + "_" + gp.occupyingGrids[0].row] = go.transform;
                
                productCreators.Add(go.GetComponent<ProductCreator>());
                break;
            case "7":
                GridObject gpo = go.GetComponent<GridObject>();
                _rowColProductCounterMaps[gpo.occupyingGrids[0].col + "_" + gpo.occupyingGrids[0].row] = go.transform;

                ProductCounter pc = go.GetComponent<ProductCounter>();
                // Sorted only by whether a pool exists; the Contains checks keep a counter from
                // being listed twice.
                if(pc.productPool != null && !nonEmptyProductCounters.Contains(pc))
                {
                    nonEmptyProductCounters.Add(pc);
                }
                else if(pc.productPool == null && !emptyProductCounters.Contains(pc))
                {
                    emptyProductCounters.Add(pc);
                }

                break;
            default:
                break;
        }
        reparentItem(go, categoryIndex);
    }
    
    /// <summary>
    /// Moves the object under the container for its category. Walls and wall props are sorted by
    /// their y rotation, within 0.1 degrees, and shown or hidden to match the current facing
    /// checks; a rotation that matches none of the four sides leaves the parent unchanged.
    /// </summary>
    public void reparentItem(GameObject go, string categoryIndex)
    {
        
        switch(categoryIndex)
        {
            case "0":
                //table
                go.transform.parent = container_chairs.transform;
                break;
            case "1":
                //chair
                go.transform.parent = container_chairs.transform;
                break;
            case "2":
                //wall prop
                float yr = go.transform.eulerAngles.y;
                // A y near 0 (or -360) is the bottom side, 90 is left, 180 is top and 270 is
                // right. Opposite sides take opposite visibility, so exactly one of bottom and top
                // is shown.
                if(MathUtils.Equals(yr, 0, 0.1f) || MathUtils.Equals(yr, -360, 0.1f))
                {
                    go.transform.parent = container_wallProps_bottom.transform;
                    go.SetActiveRecursively(zChecker.isActive); //hide when face for't, show when face back
                }
                else if(MathUtils.Equals(yr, 90, 0.1f) || MathUtils.Equals(yr, -270, 0.1f))
                {
                    go.transform.parent = container_wallProps_left.transform;
                    go.SetActiveRecursively(xChecker.isActive); //hide when face for't (left), show when face back(right)
                }                
                else if(MathUtils.Equals(yr, 180, 0.1f) || MathUtils.Equals(yr, -180, 0.1f))
                {
                    go.transform.parent = container_wallProps_top.transform;
                    go.SetActiveRecursively(!zChecker.isActive); //hide when face back, show when face for't                
                }
                else if(MathUtils.Equals(yr, 270, 0.1f) || MathUtils.Equals(yr, -90, 0.1f))
                {
                    go.transform.parent = container_wallProps_right.transform;
                    go.SetActiveRecursively(!xChecker.isActive); //hide when face back (right), show when face for(left)
                }

                // Any ItemNote under a wall prop is disabled when the prop is placed.
                ItemNote jukeboxNote = go.GetComponentInChildren<ItemNote>();
                if(jukeboxNote)
                {
                    jukeboxNote.enable(false);
                }
                break;
            case "4":
                //wall
                float y = go.transform.eulerAngles.y;
                if(MathUtils.Equals(y, 0, 0.1f) || MathUtils.Equals(y, -360, 0.1f))
                {
                    go.transform.parent = container_walls_bottom.transform;
                    go.SetActiveRecursively(zChecker.isActive); //hide when face for't, show when face back
                }
                else if(MathUtils.Equals(y, 90, 0.1f) || MathUtils.Equals(y, -270, 0.1f))
                {
                    go.transform.parent = container_walls_left.transform;
                    go.SetActiveRecursively(xChecker.isActive); //hide when face for't (left), show when face back(right)
                }
                else if(MathUtils.Equals(y, 180, 0.1f) || MathUtils.Equals(y, -180, 0.1f))
                {
                    go.transform.parent = container_walls_top.transform;
                    go.SetActiveRecursively(!zChecker.isActive); //hide when face back, show when face for't
                }
                else if(MathUtils.Equals(y, 270, 0.1f) || MathUtils.Equals(y, -90, 0.1f))
                {
                    go.transform.parent = container_walls_right.transform;
                    go.SetActiveRecursively(!xChecker.isActive); //hide when face back (right), show when face for't (left)
                }
                break;
            case "5":
                //tile
                go.transform.parent = container_tiles.transform;
                break;
            case "6":
                //product creator
                go.transform.parent = container_productCreators.transform;
                break;
            case "7":
                //product counter
                go.transform.parent = container_productCounters.transform;
                break;
            default:
                //other props
                go.transform.parent = container_props_ground.transform;
                break;
        }
    }
    
    /// <summary>
    /// Reverses registerItem's list bookkeeping and detaches the object from its container; the
    /// object itself is not destroyed here.
    /// </summary>
    public void unregisterItem(GameObject go, string categoryIndex)
    {
        switch(categoryIndex)
        {
            case "0":
                tables.Remove(go.GetComponent<Table>());
                HostTable ht = go.GetComponent<HostTable>();
                if(ht)
                {
                    hostTables.Remove(ht);
                }
                break;
            case "1":
                chairs.Remove(go.GetComponent<Chair>());
                break;
            case "4":
                walls.Remove(go.GetComponent<Wall>());
                break;
            case "5":
                tiles.Remove(go.GetComponent<Tile>());
                break;
            case "6":
                productCreators.Remove(go.GetComponent<ProductCreator>());
                break;
            case "7":
                ProductCounter pc = go.GetComponent<ProductCounter>();
                if(nonEmptyProductCounters.Contains(pc))
                {
                    nonEmptyProductCounters.Remove(pc);
                }
                else if(emptyProductCounters.Contains(pc))
                {
                    emptyProductCounters.Remove(pc);
                }
                break;
            default:
                break;
        }
        go.transform.parent = null;
    }
    
    /// <summary>
    /// Sets the flag and keeps availableChairs in step: occupying a chair removes it and freeing it
    /// adds it back. The Contains checks stop a chair from being removed twice or listed twice, and
    /// only log instead.
    /// </summary>
    public void setChairOccupied(Chair c, bool occupied)
    {
        c.isOccupied = occupied;
        if(occupied)
        {
            if(availableChairs.Contains(c))
            {
                availableChairs.Remove(c);
            }
            else
            {
                Debug.LogWarning("Chair is already non-occupied, do nth.");
            }
        }
        else
        {
            if(availableChairs.Contains(c))
            {
                Debug.LogWarning("Chair is already occupied, do nth.");
            }
            else
            {
                availableChairs.Add(c);
            }
        }
    }
    
    /// <summary>
    /// Empties every table that still exists; Unity's null check skips destroyed tables.
    /// </summary>
    public void clearAllTables()
    {
        foreach(Table t in tables)
        {
            if(t)
            {
                t.removeObjectFromTable();
            }
        }
    }
    
    /// <summary>
    /// Random.Range with int arguments excludes the upper bound, so every index can be drawn; the
    /// result is null when no chair is free.
    /// </summary>
    public Chair getRandomAvailableChair()
    {
        if(availableChairs.Count > 0)
        {
            return availableChairs[UnityEngine.Random.Range(0, availableChairs.Count)];
        }
        
        return null;
    }
    
    public void putProductOnTable(Table table, Product product)
    {
        table.putObjectOnTable(product);
    }
    
    public void removeProductFromTable(Table table)
    {
        table.removeObjectFromTable();
    }
    
    /// <summary>
    /// Pays coins only when a Product is on the table: the dish's coinsEarnedPerDish plus
    /// additionalAmount, in one AddCoins call with separate effects. For example, 12 per dish and 5
    /// extra add 17 coins, showing 12 at once and 5 after 0.8 seconds.
    /// </summary>
    public void earnProductGainFromTable(Table table, int additionalAmount)
    {
        if(table.objectServed != null && table.objectServed is Product)
        {
            Product product = table.objectServed as Product;
            int productInGameCoin = ProductSystem.GetProductGenericData(product.productLifeCycleCategoryIndex, product.productLifeCycleItemIndex).coinsEarnedPerDish;
            int coinIncrement = additionalAmount + productInGameCoin;
            
            //gain game coin
            GameController.AddCoins(CurrencyType.BasicCoin, coinIncrement);
            StartCoroutine(createCoinEff(product.transform.position, productInGameCoin, 0));
            
            if(additionalAmount != 0)
            {
                StartCoroutine(createCoinEff(product.transform.position, additionalAmount, 0.8f));   
            }
        }
    }
    
    /// <summary>
    /// Experience is granted at once, and the star appears after the delay at the position read
    /// beforehand, so the star uses where the product was even if the table changes meanwhile.
    /// </summary>
    public IEnumerator earnProductExpGainFromTable(Table table, int amount, float delay)
    {
        if(amount > 0 && table.objectServed != null && table.objectServed is Product)
        {
            Vector3 pos = (table.objectServed as Product).transform.position;
            GameController.GainExp(amount);
            
            yield return new WaitForSeconds(delay);
            
            RewardStarCreator.CreateRewardStar(pos);
        }
    }
    
    /// <summary>
    /// Waits before showing the effect, which lets two effects for one table appear one after the
    /// other.
    /// </summary>
    private IEnumerator createCoinEff(Vector3 pos, int amount, float delay)
    {
        yield return new WaitForSeconds(delay);
        
        RecieveAndSpendCoinEffController.CreateGainCoinsEff(pos, amount);
    }
    
    //return true if successfully added/merged pool
    //called by staff and productLifeCycle
    public bool serveProductPoolOnCounter(ProductLifeCycle plc)
    {
        // Checks counters in list order. The first non-empty counter holding the same life-cycle
        // item gets numPlatesPerPreparation added to its quantity; failing that, the first empty
        // counter takes the whole life cycle as a new pool. For example, a counter of the same
        // dish at 3, with 4 plates per preparation, goes to 7.
        bool served = false;
        
        //Deliver to the counter that has the same type of food
        foreach(ProductCounter pc in nonEmptyProductCounters)
        {
            if(pc.productPool.lifeCycleCategoryIndex == plc.getItemData().categoryIndex && pc.productPool.lifeCycleItemIndex == plc.getItemData().itemIndex)
            {
                pc.setProductPoolQuantity(pc.productPool.quantity + ProductSystem.GetProductGenericData(plc.getItemData().categoryIndex, plc.getItemData().itemIndex).numPlatesPerPreparation);
                served = true;
                break;
            }
        }
        
        //Deliver to an empty counter
        if(!served && emptyProductCounters != null)
        {
            if(emptyProductCounters.Count > 0)
            {
                emptyProductCounters[0].assignProductPool(plc);
                served = true;
            }
        }
        
        if(served)
        {
            // Each successful serve counts one cooked dish and saves the statistics at once.
            GameData.GameStatisticsDatas.numDishesCooked++;
            GameData.SaveGameStatisticsData();
            
            //tapjoy
            if(GameData.GameStatisticsDatas.numDishesCooked >= 3)
            {
                // TapjoyController actions are reported at three or more cooked dishes and for two
                // specific item indices; entries 3 and 7 of the ID list are checked for null
                // first.
                TapjoyController.actionComplete(CurrentPlatformSetting.tapjoyPlayPerActionIDs[0]);
            }
            
            if(plc.getItemData().categoryIndex == "Stove_Dessert" && plc.getItemData().itemIndex == "0_18" && CurrentPlatformSetting.tapjoyPlayPerActionIDs[3] != null)
            {
                TapjoyController.actionComplete(CurrentPlatformSetting.tapjoyPlayPerActionIDs[3]);
            }
            
            if(plc.getItemData().categoryIndex == "Stove_Breakfast" && plc.getItemData().itemIndex == "0_5" && CurrentPlatformSetting.tapjoyPlayPerActionIDs[7] != null)
            {
                TapjoyController.actionComplete(CurrentPlatformSetting.tapjoyPlayPerActionIDs[7]);
            }
        }
        
        if(served)
        {
            // The log reads this item's current drill count from
            // ProductSystem.CurrentProductDrillDatas by its full item ID.
            string itemName = plc.getItemData().name;
            int quantity = ProductSystem.CurrentProductDrillDatas[GameData.GetFullItemID(plc.getItemData().categoryIndex, plc.getItemData().itemIndex)];
            
            FlurryController.LogEvent("Food Cooked", itemName, quantity.ToString());
            FlurryController.LogEvent("Food Cooked", "All", quantity.ToString());
        }
        
        return served;
    }
    
    //return true if a pool can be added/merged
    //called by staff and productLifeCycle
    public bool canServeProductPoolOnCounter(ProductLifeCycle plc)
    {
        // Same search as serveProductPoolOnCounter without changing anything; while the two stay
        // in step, true here means serving would succeed.
        bool served = false;
        
        //Deliver to the counter that has the same type of food
        foreach(ProductCounter pc in nonEmptyProductCounters)
        {
            if(pc.productPool.lifeCycleCategoryIndex == plc.getItemData().categoryIndex && pc.productPool.lifeCycleItemIndex == plc.getItemData().itemIndex)
            {
                served = true;
                break;
            }
        }
        
        //Deliver to an empty counter
        if(!served && emptyProductCounters != null)
        {
            if(emptyProductCounters.Count > 0)
            {
                served = true;
            }
        }
        
        return served;
    }
    
    public Product consumeProduct(ProductCounter targetProductCounter, int amount)
    {
        // Reduces the chosen counter's pool by amount and returns the pool's product;
        // consumeRandomProduct calls this with an amount of 1.
        targetProductCounter.reduceProductPoolQuantity(amount);
        return targetProductCounter.productPool.product;
    }
    
    /// <summary>
    /// Takes targetTotalQuantity units spread over the non-empty counters in passes, where each
    /// pass takes the same amount from every counter. That amount is the even share (at least 1),
    /// capped by the smallest quantity so no counter goes below zero. The total never exceeds the
    /// target: the share times the counter count is at most the amount left, and passes with a
    /// share of 1 stop when the amount reaches 0.
    /// </summary>
    public void consumeRandomProductsEvenly(int targetTotalQuantity)
    {
        if(nonEmptyProductCounters.Count > 0)
        {
            int amountToConsume = targetTotalQuantity;
    
            while(nonEmptyProductCounters.Count > 0 && amountToConsume > 0)
            {
                int minAmountPerCountertoReduce = 0;
                if(amountToConsume >= nonEmptyProductCounters.Count)
                {
                    // Example: 7 left over 3 counters gives 2 each; 2 left over 3 counters falls
                    // to the branch below and takes 1 from each counter until the amount reaches
                    // 0.
                    minAmountPerCountertoReduce = amountToConsume / nonEmptyProductCounters.Count;               
                }
                else
                {
                    minAmountPerCountertoReduce = 1;
                }
                
                ProductCounter counterWithLeastReserve = getLeastReserveProductCounter();
                if(counterWithLeastReserve != null)
                {
                    // Capped by the least stocked counter: with a share of 2 and a counter holding
                    // 1, every counter gives 1 this pass and that counter empties.
                    int amountPerCountertoReduce = counterWithLeastReserve.productPool.quantity > minAmountPerCountertoReduce ? minAmountPerCountertoReduce : counterWithLeastReserve.productPool.quantity;
                    
                    ProductCounter pc = null;
                    for(int i=0; i < nonEmptyProductCounters.Count && amountToConsume > 0 ; i++)
                    {
                        pc = nonEmptyProductCounters[i];
                        // Example: quantities 5, 2 and 7 with a share of 2. When the 2 reaches
                        // zero, onProductCounterPoolQuantityChanged takes it out of the list and
                        // the 7 moves into its slot, which is where the loop looks next after
                        // stepping back.
                        if(pc.productPool.quantity == amountPerCountertoReduce)
                        {   
                            i--; //since we're removing pc while iterating thru nonEmptyProductCounter, if remains the same i, skip the next one. So we need i-- here
                        }
                        pc.reduceProductPoolQuantity(amountPerCountertoReduce);
                        
                        amountToConsume -= amountPerCountertoReduce;
                    }
                }
                else
                {
                    Debug.LogWarning("No non-empty product counters left?");
                    break;
                }
            }
        }
    }
    
    
    /// <summary>
    /// Linear scan for the smallest pool quantity; on a tie the earliest counter wins because the
    /// comparison is strict. The result is null when no counter is non-empty.
    /// </summary>
    private ProductCounter getLeastReserveProductCounter()
    {
        if(nonEmptyProductCounters.Count > 0)
        {
            int smallestQuantityIndex = 0;
            for(int i=1; i<nonEmptyProductCounters.Count; i++)
            {
                if(nonEmptyProductCounters[i].productPool.quantity < nonEmptyProductCounters[smallestQuantityIndex].productPool.quantity)
                {
                    smallestQuantityIndex = i;
                }
            }
            
            return nonEmptyProductCounters[smallestQuantityIndex];
        }
        
        return null;
    }
    
    /// <summary>
    /// Uniform pick among the non-empty counters, taking one unit; null when all are empty.
    /// </summary>
    public Product consumeRandomProduct()
    {
        if(nonEmptyProductCounters.Count > 0)
        {
           int index = UnityEngine.Random.Range(0, nonEmptyProductCounters.Count);
           return consumeProduct(nonEmptyProductCounters[index], 1);
        }
        
        return null;
    }
    
    /// <summary>
    /// Keeps each counter in exactly one of the two lists as its quantity changes: zero or below
    /// goes to empty, anything above goes to non-empty. The Contains checks make a repeated event
    /// change nothing. When no stocked counter remains, the NoProduct tip is shown.
    /// </summary>
    private void onProductCounterPoolQuantityChanged(ProductCounter pc, int newQuantity)
    {
        if(newQuantity <= 0)
        {
            if(!emptyProductCounters.Contains(pc))
            {
                emptyProductCounters.Add(pc);
            }
            
            if(nonEmptyProductCounters.Contains(pc))
            {
                nonEmptyProductCounters.Remove(pc);
            }
        }
        else
        {
            if(emptyProductCounters.Contains(pc))
            {
                emptyProductCounters.Remove(pc);
            }
            
            if(!nonEmptyProductCounters.Contains(pc))
            {
                nonEmptyProductCounters.Add(pc);
            }
        }
        
        if(nonEmptyProductCounters.Count == 0)
        {
            TutorSystem.ShowGameTips(TipsType.NoProduct);            
        }

    }
    
    /// <summary>
    /// Clamps to 0..100 (100.6 becomes 100, -1 becomes 0) and stores the value in storeData so it
    /// is saved, then recomputes the customer rate and refreshes the game view.
    /// </summary>
    public void setPopularity(float f)
    {
        storeData.popularity = Mathf.Clamp(f, 0, 100);
        setCustomerGenerationPerMinFromPopularity();
        
        GameController.UpdateGameView();
    }

    private void setCustomerGenerationPerMinFromPopularity()
    {
        setCustomerGenerationPerMin(getCustomerGenerationPerMin(customerGenerationFreqMultiplier));
    }

    /// <summary>
    /// Linear from minNumCustomersPerMin at popularity 0 to maxNumCustomersPerMin at 100, rounded
    /// before the modifier and truncated after it. For example, popularity 50 gives 8 + 12 * 0.5 =
    /// 14; a modifier of 1.5 makes that 21, and 1.1 gives 15.4, truncated to 15.
    /// </summary>
    public int getCustomerGenerationPerMin(float modifier)
    {
        return (int)(Mathf.Round(minNumCustomersPerMin + (maxNumCustomersPerMin - minNumCustomersPerMin) * storeData.popularity/100) * modifier);
    }
    
    /// <summary>
    /// Grows the store by byAmount rows and columns. It updates storeData and the derived size,
    /// rebuilds the grid systems, moves the top and right walls and wall props outward, tiles the
    /// new strip and adds walls on the new edges. For example, with 8 rows and columns and byAmount
    /// 2, the last index goes from 7 to 9, so walls on row 7 facing 180 move 2 units in z and walls
    /// on column 7 facing 270 move 2 units in x.
    /// </summary>
    public void expandArea(int byAmount)
    {    
        // Indices of the last row and column before growing; walls and wall props on these edges
        // are the ones that move.
        int oldNumRow = storeData.numRow-1;
        int oldNumCols = storeData.numCols-1;
        
        storeData.numRow += byAmount;
        storeData.numCols += byAmount;
        
        int newNumRow = storeData.numRow-1;
        int newNumCols = storeData.numCols-1;
        
        int numRowDiff = newNumRow - oldNumRow;
        int numColsDiff = newNumCols - oldNumCols;        
        // Rows and columns grow by the same byAmount, so both values are equal.
        float moveAmtInGridSizeZ = GridSize * numRowDiff;
        float moveAmtInGridSizeX = GridSize * numColsDiff;
        
        //update bounds first, so that we can put floor and wall on the updated bounds
        processStoreData();

        //re-init grids
        furnishingSystem.initGridSystemsWithClonedGrids();
        // With the grid systems rebuilt for the new size, every grid holder's colour is reset
        // before pieces are registered again.
        furnishingSystem.resetAllGridHoldersColor();
        
        
        #region set active to make sure parent container is correct
        // Containers are made active so that GetComponentsInChildren below also finds hidden walls
        // and new walls land under active containers; the saved states are put back at the end.
        bool wbActive = container_wallProps_bottom.active;
        bool wtActive = container_wallProps_top.active;
        bool wlActive = container_wallProps_left.active;
        bool wrActive = container_wallProps_right.active;
        bool wsbActive = container_walls_bottom.active;
        bool wstActive = container_walls_top.active;
        bool wslActive = container_walls_left.active;
        bool wsrActive = container_walls_right.active;
        
        container_wallProps_bottom.SetActiveRecursively(true);
        container_wallProps_top.SetActiveRecursively(true);
        container_wallProps_left.SetActiveRecursively(true);
        container_wallProps_right.SetActiveRecursively(true);
        container_walls_bottom.SetActiveRecursively(true);
        container_walls_top.SetActiveRecursively(true);
        container_walls_left.SetActiveRecursively(true);
        container_walls_right.SetActiveRecursively(true);
        #endregion
        
        
        #region move existing stuffs + register gridobject
        //move around existing wall props
        WallDecoration[] wdecorations = container_wallPropsContainers.GetComponentsInChildren<WallDecoration>();
        foreach(WallDecoration wp in wdecorations)
        {
            int propRow = 0;
            int propCol = 0;
            FurnishingSystem.GetRowColFromItem(wp.gameObject, ref propRow, ref propCol);
            // A piece on the old top row facing 180 moves up and is registered at its new cell;
            // continue keeps a corner piece from also being tested against the right edge.
            if(propRow == oldNumRow)
            {
                if(MathUtils.Equals(wp.transform.eulerAngles.y, 180, 0.1f))
                {
                    wp.transform.position += new Vector3(0, 0, moveAmtInGridSizeZ);
                    furnishingSystem.registerGridObject(wp.gameObject);
                    continue;
                }
            }
            
            if(propCol == oldNumCols)
            {
                if(MathUtils.Equals(wp.transform.eulerAngles.y, 270, 0.1f))
                {
                    wp.transform.position += new Vector3(moveAmtInGridSizeX, 0, 0);
                    furnishingSystem.registerGridObject(wp.gameObject);
                }
            }
        }
        
        //move around existing walls
        Wall[] walls = container_wallContainers.GetComponentsInChildren<Wall>();
        foreach(Wall wall in walls)
        {
            int propRow = 0;
            int propCol = 0;
            FurnishingSystem.GetRowColFromItem(wall.gameObject, ref propRow, ref propCol);
            if(propRow == oldNumRow)
            {
                if(MathUtils.Equals(wall.transform.eulerAngles.y, 180, 0.1f))
                {
                    wall.transform.position += new Vector3(0, 0, moveAmtInGridSizeZ);
                    furnishingSystem.registerGridObject(wall.gameObject);
                    continue;
                }
            }
            
            if(propCol == oldNumCols)
            {
                if(MathUtils.Equals(wall.transform.eulerAngles.y, 270, 0.1f))
                {
                    wall.transform.position += new Vector3(moveAmtInGridSizeX, 0, 0);
                    furnishingSystem.registerGridObject(wall.gameObject);
                }
            }
        }
        #endregion
        
        #region instantiate new things
        //newly added grids
        for(int col = 0; col < storeData.numCols; col++)
        {
            for(int rowDiff = 0; rowDiff < numRowDiff; rowDiff++)
            {
                // New tiles on the new top rows across every column; for example, 10 columns and 2
                // new rows give 20 tiles on rows 9 and 8.
                instantiateItem("5", "0_0", newNumRow - rowDiff, col, new Vector3(0, 0, 0));
            }
        }
        
        // Then tiles on the new right columns for the old rows only, so the corner cells are not
        // tiled twice: 8 old rows times 2 new columns give 16 tiles.
        for(int row = 0; row < (storeData.numRow - numRowDiff); row++)
        {
            for(int colDiff = 0; colDiff < numColsDiff; colDiff++)
            {
                instantiateItem("5", "0_0", row, newNumCols - colDiff, new Vector3(0, 0, 0));
            }
        }
        
        //newly added walls
        for(int rowDiff = 0; rowDiff < numRowDiff; rowDiff++)
        {
            // New walls go on the left edge (column 0, facing 90) and the right edge (last column,
            // facing 270) for each new row, then on the top edge (last row, facing 180) and the
            // bottom edge (row 0, facing 0) for each new column.
            instantiateItem("4", "0_0", newNumRow - rowDiff, 0, new Vector3(0, 90, 0));
        }
            
        for(int rowDiff = 0; rowDiff < numRowDiff; rowDiff++)
        {
            instantiateItem("4", "0_0", newNumRow - rowDiff, newNumCols, new Vector3(0, 270, 0));
        }

        for(int colDiff = 0; colDiff < numColsDiff; colDiff++)
        {
            instantiateItem("4", "0_0", newNumRow, newNumCols - colDiff, new Vector3(0, 180, 0));
        }
        
        for(int colDiff = 0; colDiff < numColsDiff; colDiff++)
        {
            instantiateItem("4", "0_0", 0, newNumCols - colDiff, new Vector3(0, 0, 0));
        }
        
        #endregion
        
        #region reset back to original state
        // Restored after spawning; reparentItem has already set each new piece's own visibility
        // from the facing checks.
        container_wallProps_bottom.SetActiveRecursively(wbActive);
        container_wallProps_top.SetActiveRecursively(wtActive);
        container_wallProps_left.SetActiveRecursively(wlActive);
        container_wallProps_right.SetActiveRecursively(wrActive);
        container_walls_bottom.SetActiveRecursively(wsbActive);
        container_walls_top.SetActiveRecursively(wstActive);
        container_walls_left.SetActiveRecursively(wslActive);
        container_walls_right.SetActiveRecursively(wsrActive);
        #endregion
    }
    
    /// <summary>
    /// Tears down in order: listeners first, so no event reaches a half-cleared store, then
    /// customers, then both path managers, which are disabled and have their pending requests
    /// dropped.
    /// </summary>
    public void destroy()
    {
        removeListeners();
        
        removeAllCustomers();
        
        pathManager.enabled = false;
        pathManager_facilityCheck.enabled = false;
        
        pathManager.RemoveAllRequest();
        pathManager_facilityCheck.RemoveAllRequest();
    }
    
    /// <summary>
    /// Opens the door and schedules it to close two seconds later; called for each new customer.
    /// </summary>
    public void openAndCloseDoor()
    {   
        door.open();
        door.closeAfter(2f);
    }
    
    public void closeDoorNow()
    {
        door.closeAfter(0);
    }
    
    
    /// <summary>
    /// Fades or restores every renderer under the ground props container and turns
    /// SelectionSystem.MasterEnabled off while faded; a call with the current state does nothing.
    /// Hiding records each renderer's shader and swaps in shader_fadeGroundProp at alpha 0.15;
    /// showing sets alpha back to 1 and restores the recorded shader. Renderer.material gives each
    /// renderer its own material instance, so these changes stay per renderer.
    /// </summary>
    public void showGroundProps(bool b)
    {
        if(isShowingGroundProps != b)
        {
            isShowingGroundProps = b;
            
            SelectionSystem.MasterEnabled = b;
            
            if(!b)
            {
                _rendererShaderMaps = new Dictionary<Renderer, Shader>();
            }

            Color c;
            
            Renderer[] renderers = container_groudPropsContainers.GetComponentsInChildren<Renderer>();
            foreach(Renderer r in renderers)
            {
                if(b)
                {
                    if(_rendererShaderMaps.ContainsKey(r))
                    {
                        // Alpha is restored only when the material has a main colour ("_Color").
                        if(r.material.HasProperty("_Color"))
                        {
                            c = r.material.color;
                            r.material.color = new Color(c.r, c.g, c.b, 1);
                        }
                        r.material.shader = _rendererShaderMaps[r];
                    }
                    else
                    {
                        // A renderer added after the props were hidden has no record and is left
                        // as it is.
                        Debug.Log("No shader record");
                    }
                }
                else
                {
                    _rendererShaderMaps[r] = r.material.shader;
                    r.material.shader = shader_fadeGroundProp;
                    c = r.material.color;
                    r.material.color = new Color(c.r, c.g, c.b, 0.15f);
                }
            }
        }
    }
    
    /// <summary>
    /// Places the new customer at the door's enter point, facing the same way, and initializes it
    /// with this store. It applies any queued VIP once, then tracks the customer and opens the
    /// door.
    /// </summary>
    private void onCustomerGenerated(GameObject go)    
    {
        Customer customer = go.GetComponent<Customer>();
        customer.transform.position = door.enterPoint.transform.position;
        customer.transform.eulerAngles = door.enterPoint.transform.eulerAngles;
        customer.init(this);
        
        if(_nextCustomerVIPData != null)
        {
            customer.setVIPData(_nextCustomerVIPData);
            // applyVIPEffect changes the store-wide multipliers and stock; cancelVIPEffect resets
            // the multipliers.
            applyVIPEffect(_nextCustomerVIPData);
            vipSystem.genVIP(customer.transform, _nextCustomerVIPData);
            _nextCustomerVIPData = null;
        }
        
        customers.Add(customer);
        
        openAndCloseDoor();
    }
    
    /// <summary>
    /// Happy raises popularity by 0.6 and Angry lowers it by 1, so 50 becomes 50.6 or 49;
    /// setPopularity clamps the value and updates the customer rate each time.
    /// </summary>
    private void OnCustomerEmotionChanged(Customer c, EmotionType et)
    {
        switch(et)
        {
            case EmotionType.Happy:
                setPopularity(storeData.popularity + 0.6f);
                break;
            case EmotionType.Angry:
                setPopularity(storeData.popularity - 1);
                break;
            default:
                break;
        }
    }
    
    /// <summary>
    /// Resets the generator with the new average; every popularity or multiplier change reaches the
    /// generator through here.
    /// </summary>
    public void setCustomerGenerationPerMin(int averageNumInstancesPerMin)
    {
        customerGenerator.reset(averageNumInstancesPerMin);
    }
    
    /// <summary>
    /// Generator check: allows a customer while fewer than maxNumCustomers exist. Before allowing
    /// it, it may queue a VIP for the player's level and point the generator at the VIP's prefab
    /// under Resources/prefabs. It returns true whether or not a VIP was chosen.
    /// </summary>
    public bool canAddCustomers()
    {
        if(customers.Count < maxNumCustomers)
        {  
            if(vipSystem.canGenerateVIP())
            {
                VIPData vipData = VIPSystem.GetRandomVIPData(GameData.CurrentPlayerData.playerLevel);
                    
                if(vipData != null)
                {
                    _nextCustomerVIPData = vipData;
                    customerGenerator.setNextDestinatedPrefabToGen(Resources.Load("prefabs/" + vipData.assetPath) as GameObject);
                }
            }
            
            return true;
        }
        
        return false;
    }
    
    public void addCustomer()
    {
        customerGenerator.generateOnce();
    }
    
    /// <summary>
    /// Removes each customer's VIP and destroys the customer, then replaces the list rather than
    /// removing items inside the foreach.
    /// </summary>
    public void removeAllCustomers()
    {
        foreach(Customer c in customers)
        {
            vipSystem.removeVIP(c.vipData);
            c.destroy();
        }
        
        customers = new List<Customer>();
    }
    
    /// <summary>
    /// Releases the VIP first when the customer has one, then takes the customer out of the list
    /// before destroying it.
    /// </summary>
    public void removeCustomer(Customer c)
    {
        if(c.vipData != null)
        {
            vipSystem.removeVIP(c.vipData);
        }
        
        customers.Remove(c);
        c.destroy();
    }
    
    /// <summary>
    /// Returns null when there are no customers or when the only one is the excluded customer.
    /// Otherwise it draws at random until it gets a customer other than exceptThisCustomer, with
    /// Time.time + 1 as the give-up time.
    /// </summary>
    public Customer getRandomCustomer(Customer exceptThisCustomer)
    {
        if(customers.Count == 0)
        {
            return null;
        }
        else if(customers.Count == 1)
        {
            if(customers[0] == exceptThisCustomer)
            {
                return null;
            }
        }
        
        float endTime = Time.time + 1;
        
        Customer customer = null;
        do
        {
            customer = customers[UnityEngine.Random.Range(0, customers.Count)];
            
            if(Time.time > endTime)
            {
                return null;
            }
        }
        while(customer == exceptThisCustomer);
        
        return customer;
    }
    
    /// <summary>
    /// Removes the most recently added customer, if there is one.
    /// </summary>
    public void removeCustomer()
    {
        if(customers.Count > 0)
        {
            removeCustomer(customers[customers.Count-1]);
        }
    }
    
    /// <summary>
    /// Applies a VIP's multipliers. Stocked pools are rescaled and rounded (10 plates times 1.5
    /// gives 15, with a refill effect), current customers get their use time scaled, and the
    /// customer rate is recomputed with the new frequency multiplier. A pool multiplier of exactly
    /// 1 leaves the pools alone.
    /// </summary>
    public void applyVIPEffect(VIPData vipData)
    {
        customerUseProductTimeMutliplier = vipData.customerUseProductTimeMutliplier;
        customerGenerationFreqMultiplier = vipData.customerGenerationFreqMultiplier;
        
        //affect non-empty product
        if(vipData.productPoolQuantityMultiplier != 1)
        {
            foreach(ProductCounter pc in nonEmptyProductCounters)
            {
                pc.setProductPoolQuantity((int)Mathf.Round(pc.productPool.quantity * vipData.productPoolQuantityMultiplier));
                if(vipData.productPoolQuantityMultiplier > 1)
                {
                    pc.showRefillEffect();
                }
            }
        }
    
        //affect doring customer's reaction speed
        foreach(Customer c in customers)
        {
            c.scaleUseProductTime(customerUseProductTimeMutliplier);
        }
        
        setCustomerGenerationPerMinFromPopularity();
    }
    
    /// <summary>
    /// Puts both multipliers back to 1, recomputes the rate and restarts the generator routine.
    /// </summary>
    public void cancelVIPEffect(VIPData vipData)
    {
        customerUseProductTimeMutliplier = 1;
        customerGenerationFreqMultiplier = 1;
        
        setCustomerGenerationPerMinFromPopularity();
        
        customerGenerator.startGenerateRoutine();
    }
    
    /// <summary>
    /// Counts the entries in CurrentStore's saved parkingItemDatas whose category and item indices
    /// both match.
    /// </summary>
    public static int GetNumParkingItems(string categoryIdnex, string itemIndex)
    {
        int count = 0;
        
        foreach(ParkingItemData pid in Store.CurrentStore.storeData.parkingItemDatas)
        {
            if(pid.categoryIndex == categoryIdnex && pid.itemIndex == itemIndex)
            {
                count++;
            }
        }
        
        return count;
    }
    
    /// <summary>
    /// Number of registered creators, whether or not they hold a life cycle.
    /// </summary>
    public static int GetNumActiveProductCreators()
    {
        return CurrentStore.productCreators.Count;
    }
    
    /// <summary>
    /// Starts the timed customer routine; the Running state does this itself only once every
    /// tutorial is finished.
    /// </summary>
    public void StartGenCustomer()
    {
        customerGenerator.startGenerateRoutine();
    }
    
    /// <summary>
    /// Shown only for larger stores: more than 5 on-duty staff and more than 20 available chairs
    /// and counters together.
    /// </summary>
    private void showPreparingStoreTips()
    {
                //Show preparing store tip
        if(StaffManager.OnDutyActiveStaffs.Count > 5
            && availableChairs.Count + nonEmptyProductCounters.Count + emptyProductCounters.Count > 20
            )
        {
            TutorSystem.ShowGameTips(TipsType.PreparingStore, true);
        }
    }
}
