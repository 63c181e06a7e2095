/*
 * Runs the furnishing mode of a store scene. The player selects an item already placed in the
 * scene or one picked from the inventory or market menus, drags it across the grid by touch, and
 * then buys it, places it, stores it, sells it or releases it. Each frame, LateUpdate reads the
 * first touch, raycasts against layerMask and moves the selected GridObject to the hit point, then
 * snaps it to the nearest grid cell. changeState is the state machine over Idle, SelectedObject,
 * DraggingObject and ReleasedObject; it toggles camera interaction, the item panels and the
 * selection icon. Event handlers are added by enable(true) and removed by enable(false), and init
 * must run first so that gridSystemMap and _currentGridSystem are set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GridSystemSpace;


public class FurnishingSystem : MonoBehaviour
{
    // ------------------------------------------------------------
    // Nested Types
    public enum SelectedItemSource
    {
        Store,
        Inventory,
        Market,
    }

    // ------------------------------------------------------------
    // Events
    public static event Action OnBuyNewItem;
    /// <summary>
    /// Receives the category index and item index of the item that was just bought.
    /// </summary>
    public static event Action<string, string> OnFinishBuyItemQuest;

    // Public Variables
    public Store store;
    /// <summary>
    /// Each grid system is initialised with the store's rows, columns and size. After init, the
    /// first one becomes the default current grid system.
    /// </summary>
    public List<GridSystem> gridSystems;
    public FurnishState state;
    public LayerMask layerMask;

    /// <summary>
    /// When this is true, LateUpdate and onTouchPosChanged act only if
    /// FingerManagerSystem.CanPassTest(failureFingerManagerSysStatus) succeeds.
    /// </summary>
    public bool isDependentOnFingerManagerSys = true;
    public int failureFingerManagerSysStatus;

    // Private Variables
    private Dictionary<string, GridSystem> gridSystemMap = new Dictionary<string, GridSystem>();
    private GridSystem _currentGridSystem;
    private GridObject _currentSelectedGridObject;
    /// <summary>
    /// The code branches on the values "1", "2", "4" and "5". The analytics mapping in
    /// buySelectedItem names these Chair, DecorA, Wall and Tile.
    /// </summary>
    private string _currentSelectedGOCategoryIndex;
    /// <summary>
    /// Records the position at selection time. A Store item dropped on an unavailable cell is moved
    /// back here.
    /// </summary>
    private Vector3 _originalItemPos;
    /// <summary>
    /// Menu-spawned items start at this position until the first drag moves them to a raycast hit
    /// point.
    /// </summary>
    private Vector3 _newItemPos = new Vector3(0, 0, -10000);
    /// <summary>
    /// True when the selection is the same object again, which sets the drag delay to zero.
    /// </summary>
    private bool _isSameSelectedItem;

    /// <summary>
    /// Holds the tile or wall whose renderer is hidden while a dragged tile or wall covers its
    /// cell. Only one is hidden at a time, and enableHiddenItem shows it again.
    /// </summary>
    private GameObject _disabledItem;
    /// <summary>
    /// Set for Inventory and Market objects and cleared once they are bought, placed or abandoned.
    /// A repeated selection of this object from SelectionSystem keeps its menu source instead of
    /// switching to Store.
    /// </summary>
    private GridObject _externalGridObject;
    private ItemGenericData _externalGOGenericItemData;
    private SelectedItemSource _currentSelectedItemSource;

    /// <summary>
    /// For Store items, dragging moves the item only while the touch continues from the previous
    /// frame; a new touch in DraggingObject releases the item instead.
    /// </summary>
    private bool _didPreviousFrameHaveTouch;

    /// <summary>
    /// A Time.time threshold. Before it, moving the touch releases the selection instead of
    /// dragging it, and the Store item panel is not shown yet.
    /// </summary>
    private float _canChangeToDraggingStateTime;
    /// <summary>
    /// A latch that makes showItemPanel open a panel only once per selection;
    /// changeState(SelectedObject) resets it.
    /// </summary>
    private bool _isSelectedItemPanelOn;

    /// <summary>
    /// The touch position at selection. If the first touch moves more than 10 pixels from it,
    /// onTouchPosChanged runs.
    /// </summary>
    private Vector2 _lastSelectItemTouchPos;

    // Initialization
    public void init()
    {
        // enable(false) has an effect only if the component is currently enabled; in that case it
        // hides the grid holders, removes the handlers and enters Idle. An empty gridSystems list
        // makes the next line throw.
        initGridSystems(null);
        enable(false);

        _currentGridSystem = gridSystems[0];
    }
    
    /// <summary>
    /// Collects each grid system's current grid array in list order. initGridSystems then
    /// re-initialises every system with the grids of its own index.
    /// </summary>
    public void initGridSystemsWithClonedGrids()
    {
        List<GridSystemSpace.Grid[,]> clonedGrids = new List<GridSystemSpace.Grid[,]>();

        GridSystemSpace.Grid[,] grids;
        foreach (GridSystem gs in this.gridSystems)
        {
            grids = gs.getGrids();
            clonedGrids.Add(grids);
        }
        this.initGridSystems(clonedGrids);
    }

    public void initGridSystems(List<GridSystemSpace.Grid[,]> toBeClonedGrids)
    {
        // Every bound passed to init is offset by half a cell from 0 or from the store width or
        // height.
        float halfWithGridSize = Store.GridSize / 2;
        for(int i = 0; i < this.gridSystems.Count; i++)
        {
            GridSystemSpace.Grid[,] grids = null;
            // A null list, or one shorter than gridSystems, gives the remaining systems null
            // grids.
            if (toBeClonedGrids != null &&
                toBeClonedGrids.Count > i)
            {
                grids = toBeClonedGrids[i];
            }
            this.gridSystems[i].init(store.storeData.numRow, store.storeData.numCols, -halfWithGridSize, store.width - halfWithGridSize, store.height - halfWithGridSize, -halfWithGridSize,
                                    grids);

            // If two grid systems share an ID, the later one replaces the earlier one in the map.
            gridSystemMap[this.gridSystems[i].ID] = this.gridSystems[i];
        }
    }

    /// <summary>
    /// Binds the object to the grid system named by its category. The object is marked permeable
    /// when its category does not occupy the grid.
    /// </summary>
    public void initGrid(GridObject go, CategoryData cd)
    {
        go.init(getGridSystemFromData(go.gameObject));
        go.isPermeable = !cd.occupyGrid;

        // This runs only after the store reports that all props are generated; then any child
        // PathColliderAdapter is returned to its normal scale.
        if (Store.CurrentStore.areAllPropsGenerated)
        {
            PathColliderAdapter pca = go.GetComponentInChildren<PathColliderAdapter>();
            if (pca)
            {
                pca.backToNormalScale();
            }
        }
    }

    //----------------------------------
    private void addListeners()
    {
        SelectionSystem.OnSetSelected += onItemSetSelectedFromSelectionSys;
        InventorySystem.OnMarketItemSelected += onMarketItemSelected;
        InventorySystem.OnInventoryStorageSelected += onInventoryStorageSelected;
        InventorySystem.OnInventoryDisplayModeChanged += onInventoryDisplayModeChanged;
        MarketSystem.OnItemSold += onItemSold;
        MarketSystem.OnItemSellingDenied += onItemSoldDenied;
        FurnishingItemPanel_Button.OnButtonClicked += onFurnishingItemPanelButtonClicked;
    }

    private void removeListeners()
    {
        SelectionSystem.OnSetSelected -= onItemSetSelectedFromSelectionSys;
        InventorySystem.OnMarketItemSelected -= onMarketItemSelected;
        InventorySystem.OnInventoryStorageSelected -= onInventoryStorageSelected;
        InventorySystem.OnInventoryDisplayModeChanged -= onInventoryDisplayModeChanged;
        MarketSystem.OnItemSold -= onItemSold;
        MarketSystem.OnItemSellingDenied -= onItemSoldDenied;
        FurnishingItemPanel_Button.OnButtonClicked -= onFurnishingItemPanelButtonClicked;
    }

    /// <summary>
    /// The LateUpdate is being used in case a TouchPhase.Ended is sent,
    /// in which case the SelectionSystem.Update() is to be called after first.
    /// This is specifically designed to cater to clearing the selected item,
    /// because upon selection, the first touch on screen is still ended at this point.
    /// </summary>
    void LateUpdate()
    {
        // If the first touch moves more than 10 pixels from the selection point (sqrMagnitude
        // above 100), onTouchPosChanged decides between drag and release. For example, (200,300)
        // to (206,308) gives 36+64=100, which does not trigger it. Menu items store (0,0) as the
        // selection point, so almost any touch triggers it.
        if (_currentSelectedGridObject != null &&
            Input.touches.Length > 0)
        {
            Vector2 v2 = _lastSelectItemTouchPos - Input.touches[0].position;
            if (v2.sqrMagnitude > 100)
            {
                onTouchPosChanged();
            }
        }

        // The panel check runs before the finger-manager test, so panels can still open while
        // touches are being blocked.
        showItemPanel();

        // Clearing the flag makes the next accepted touch count as a fresh touch. A Store item in
        // DraggingObject then releases instead of moving.
        if (!canPassFingerManagerSystemTest())
        {
            _didPreviousFrameHaveTouch = false;
            return;
        }

        if (Input.touches.Length > 0)
        {
            // Multi-touch returns before _didPreviousFrameHaveTouch is updated, so the flag keeps
            // its previous value.
            if (Input.touches.Length > 1)
            {
                // Ignore Pan and Zoom
                return;
            }

            RaycastHit hit = new RaycastHit();
            // Only a hit on layerMask moves the item. A miss changes nothing, but the frame still
            // counts as having a touch.
            if (Physics.Raycast(Camera.main.ScreenPointToRay((Vector3)Input.touches[0].position), out hit, Mathf.Infinity, layerMask))
            {
                switch (state)
                {
                    case FurnishState.DraggingObject:
                        showItemPanel();

                        GameController.EnableCamInteraction(false);

                        // Menu items follow the finger even on the first touch of a drag. Store
                        // items need a continuing touch; otherwise the else branch releases them.
                        if (_didPreviousFrameHaveTouch || _currentSelectedItemSource != SelectedItemSource.Store)
                        {
                            panCamera();

                            // The item goes to the hit point first and is then snapped.
                            // attachGridObjectToNearestGrid returns the covered grids, or null,
                            // which skips every category rule below.
                            _currentSelectedGridObject.transform.position = hit.point;

                            _currentGridSystem.resetAllGridHoldersColor(true);
                            GridSystemSpace.Grid[] grids = _currentGridSystem.attachGridObjectToNearestGrid(_currentSelectedGridObject, 0f, true);

                            if (grids != null)
                            {
                                // Categories "2" and "4" are turned to face the store edge they
                                // sit on and are reparented for that category.
                                if (_currentSelectedGOCategoryIndex == "2" ||
                                    _currentSelectedGOCategoryIndex == "4")
                                {
                                    alignSelectedItemToBoundary(grids[0], hit.point);
                                    store.reparentItem(_currentSelectedGridObject.gameObject, _currentSelectedGOCategoryIndex);
                                }
                            }

                            if (grids != null)
                            {
                                // For chairs ("1") with no table in front but a neighbouring
                                // table, the chair turns by AngleDir toward that table. A result
                                // of 0 rotates twice, 1 rotates with true, and -1 rotates with
                                // false.
                                if (_currentSelectedGOCategoryIndex == "1")
                                {
                                    Chair co = _currentSelectedGridObject.GetComponent<Chair>();
                                    Table table = co.getTableInFront();
                                    if (!table)
                                    {
                                        table = co.getNonInFrontNeighbourTable();
                                        if (table)
                                        {
                                            int angleDir = Vector3Utils.AngleDir(_currentSelectedGridObject.transform.forward,
                                                                                table.transform.position - _currentSelectedGridObject.transform.position,
                                                                                  Vector3.up);
                                            switch (angleDir)
                                            {
                                                case 0:
                                                    _currentSelectedGridObject.rotateAroundPivot(true);
                                                    _currentSelectedGridObject.rotateAroundPivot(true);
                                                    break;

                                                case -1:
                                                    _currentSelectedGridObject.rotateAroundPivot(false);
                                                    break;

                                                case 1:
                                                    _currentSelectedGridObject.rotateAroundPivot(true);
                                                    break;
                                            }
                                        }
                                    }
                                }
                            }

                            // Any previously hidden item is restored before a new one is hidden,
                            // so at most one stays hidden.
                            enableHiddenItem();

                            // A dragged tile ("5") hides the existing tile at the first covered
                            // cell. A dragged wall ("4") hides the wall at the same cell with the
                            // same y angle.
                            if (_currentSelectedGOCategoryIndex == "5")
                            {
                                if (grids != null)
                                {
                                    Tile t = getTileByRowCol(grids[0].row, grids[0].col);
                                    if (t)
                                    {
                                        setHiddenItem(t.gameObject);
                                    }
                                }
                            }
                            else if (_currentSelectedGOCategoryIndex == "4")
                            {
                                if (grids != null)
                                {
                                    Wall wall = getWallByRowColAngle(grids[0].row, grids[0].col, _currentSelectedGridObject.transform.eulerAngles.y);
                                    if (wall)
                                    {
                                        setHiddenItem(wall.gameObject);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // ReleasedObject moves on to Idle inside changeState, so the item is
                            // committed and deselected here.
                            changeState(FurnishState.ReleasedObject);
                            enableHiddenItem();
                        }
                        break;
                }
            }

            _didPreviousFrameHaveTouch = true;
        }
        else
        {
            switch (state)
            {
                case FurnishState.DraggingObject:
                    // When the touch is lifted, a drop on free cells registers the item and
                    // returns to SelectedObject. A failed drop moves Store items back to
                    // _originalItemPos. Menu items go to Idle, which destroys them.
                    if (releaseCurrentSelectedItemToGrid())
                    {
                        changeState(FurnishState.SelectedObject);
                    }
                    else
                    {
                        if (_currentSelectedItemSource != SelectedItemSource.Store)
                        {
                            changeState(FurnishState.Idle);
                        }
                    }
                    break;
            }

            _didPreviousFrameHaveTouch = false;
        }
    }

    /// <summary>
    /// ReleasedObject is transient: it commits the item, recurses into Idle and returns, so state
    /// never stays ReleasedObject. The state field is written only after each case has run.
    /// </summary>
    public void changeState(FurnishState fs)
    {
        switch (fs)
        {
            case FurnishState.DraggingObject:
                destroyItemDisplayIcon();

                break;

            // Selecting again resets the panel latch and the touch continuity, so the new
            // selection starts without a drag in progress.
            case FurnishState.SelectedObject:
                _isSelectedItemPanelOn = false;

                _didPreviousFrameHaveTouch = false;

                if (_currentSelectedItemSource == SelectedItemSource.Store)
                {
                    if (_isSameSelectedItem)
                    {
                        _canChangeToDraggingStateTime = 0;
                    }
                    else
                    {
                        // For a new Store selection there is a 0.15 second window. Moving the
                        // touch during it releases the selection, and the panel opens only after
                        // it ends.
                        _canChangeToDraggingStateTime = Time.time + 0.15f;
                    }

                    // state still holds the previous state here. So only a selection made while
                    // already in SelectedObject shows the panel at once; Staff objects get the
                    // panel hidden instead.
                    if (state == FurnishState.SelectedObject)
                    {
                        if (!_currentSelectedGridObject.GetComponent<Staff>())
                        {
                            InventorySystem.ShowSelectedItemPanel(true, IsObjectRotatable(_currentSelectedGridObject.gameObject));
                        }
                        else
                        {
                            InventorySystem.ShowSelectedItemPanel(false);
                        }
                    }

                    InventorySystem.ShowExternalItemPanel(false);
                }
                else
                {
                    // Menu items get no delay, so they can be dragged straight away and never
                    // released by early movement.
                    _canChangeToDraggingStateTime = 0;
                }

                GameController.EnableCamInteraction(false);

                createItemDisplayIcon();

                break;

            case FurnishState.Idle:
                GameController.EnableCamInteraction(true);

                SelectionSystem.SetSelectedItem(null);

                // Only pending menu objects are destroyed. Store items stay in the scene and are
                // just deselected.
                if (_currentSelectedItemSource != SelectedItemSource.Store &&
                    _currentSelectedGridObject)
                {
                    resetExternalGridObject();

                    GameController.DestroyItem(_currentSelectedGridObject.gameObject);

                    InventorySystem.ShowExternalItemPanel(false);
                    enableHiddenItem();
                }

                break;

            case FurnishState.ReleasedObject:
                GameController.EnableCamInteraction(true);

                InventorySystem.ShowSelectedItemPanel(false);
                InventorySystem.ShowExternalItemPanel(false);

                // The result is ignored. If the selection was cleared beforehand, as in
                // releaseAndRemainSelectedItemInPlace, this only resets the grid colours.
                releaseCurrentSelectedItemToGrid();

                _currentGridSystem.resetAllGridHoldersColor(true);

                changeState(FurnishState.Idle);
                // Returning skips the assignment below, because the nested Idle call has already
                // set state.
                return;
        }

        state = fs;
    }

    /// <summary>
    /// Uses SimpleSelectableItem if the object has one, and falls back to ActionSelectableItem only
    /// when it does not.
    /// </summary>
    private void destroyItemDisplayIcon()
    {
        if (_currentSelectedGridObject != null)
        {
            SimpleSelectableItem ssi = _currentSelectedGridObject.GetComponentInChildren<SimpleSelectableItem>();
            if (ssi != null)
            {
                ssi.stopShowSelectedEffect();
            }

            if (ssi == null)
            {
                ActionSelectableItem asi = _currentSelectedGridObject.GetComponentInChildren<ActionSelectableItem>();
                if (asi != null)
                {
                    asi.stopShowSelectedEffect();
                }
            }
        }
    }

    /// <summary>
    /// Follows the same preference order as destroyItemDisplayIcon, and does nothing when no object
    /// is selected.
    /// </summary>
    private void createItemDisplayIcon()
    {
        if (_currentSelectedGridObject == null)
        {
            return;
        }

        SimpleSelectableItem ssi = _currentSelectedGridObject.GetComponentInChildren<SimpleSelectableItem>();
        if (ssi != null)
        {
            ssi.createDisplayIcon();
        }

        if (ssi == null)
        {
            ActionSelectableItem asi = _currentSelectedGridObject.GetComponentInChildren<ActionSelectableItem>();
            if (asi != null)
            {
                asi.createDisplayIcon();
            }
        }
    }

    /// <summary>
    /// Disables the object's renderer and remembers it, so enableHiddenItem can show it again
    /// later.
    /// </summary>
    private void setHiddenItem(GameObject go)
    {
        _disabledItem = go;
        _disabledItem.renderer.enabled = false;
    }

    private void enableHiddenItem()
    {
        if (_disabledItem)
        {
            _disabledItem.renderer.enabled = true;
            _disabledItem = null;
        }
    }

    /// <summary>
    /// Calling this with the current value does nothing. Disabling forces Idle, which clears the
    /// selection and destroys any pending menu object.
    /// </summary>
    public void enable(bool b)
    {
        if (this.enabled != b)
        {
            for (int i = 0; i < gridSystems.Count; i++)
            {
                gridSystems[i].showGridHolders(b);
            }

            this.enabled = b;
            if (this.enabled)
            {
                addListeners();
                resetAllGridHoldersColor();
            }
            else
            {
                removeListeners();
                changeState(FurnishState.Idle);
            }
        }
    }

    /// <summary>
    /// Resets the holder colours of every grid system. LateUpdate resets only the current one.
    /// </summary>
    public void resetAllGridHoldersColor()
    {
        for (int i = 0; i < gridSystems.Count; i++)
        {
            gridSystems[i].resetAllGridHoldersColor(true);
        }
    }

    /// <summary>
    /// When the inventory closes, both item panels are hidden and ground props are shown again.
    /// </summary>
    private void onInventoryDisplayModeChanged(InventoryDisplayMode idm)
    {
        if (idm == InventoryDisplayMode.NotDisplayed)
        {
            InventorySystem.ShowSelectedItemPanel(false);
            InventorySystem.ShowExternalItemPanel(false);
            store.showGroundProps(true);
        }
    }

    private void onInventoryStorageSelected(string categoryIndex, string itemIndex)
    {
        menuItemSelectedAction(categoryIndex, itemIndex, SelectedItemSource.Inventory);
    }

    private void onMarketItemSelected(string categoryIndex, string itemIndex)
    {
        menuItemSelectedAction(categoryIndex, itemIndex, SelectedItemSource.Market);
    }

    /// <summary>
    /// setCurrentSelectedGridObject runs before _currentSelectedItemSource is updated. So the
    /// previous selection's source decides whether the previous object is destroyed. The item
    /// starts at _newItemPos with zero rotation.
    /// </summary>
    private void menuItemSelectedAction(string categoryIndex, string itemIndex, SelectedItemSource fromSource)
    {
        ItemGenericData igd = GameData.GetItemGenericData(categoryIndex, itemIndex);

        GameObject go = GameController.Instantiate(categoryIndex, itemIndex);

        go.transform.eulerAngles = Vector3.zero;
        go.transform.position = _newItemPos;

        store.reparentItem(go, categoryIndex);

        GridObject co = go.GetComponent<GridObject>();
        setCurrentSelectedGridObject(co);

        _externalGOGenericItemData = igd;
        _externalGridObject = co;

        // With a zero selection point, the first touch more than 10 pixels from the screen origin
        // starts the drag.
        _lastSelectItemTouchPos = new Vector2(0, 0);

        // Placing categories "2", "4" and "5" hides ground props; all other categories show them.
        switch (igd.categoryIndex)
        {
            case "2":
            case "4":
            case "5":
                store.showGroundProps(false);
                break;
            default:
                store.showGroundProps(true);
                break;
        }

        _currentSelectedItemSource = fromSource;

        InventorySystem.ShowSelectedItemPanel(false);

        changeState(FurnishState.SelectedObject);
    }

    /// <summary>
    /// Every button acts only in SelectedObject; presses in any other state are ignored.
    /// </summary>
    private void onFurnishingItemPanelButtonClicked(FurishingItemPanel_ButtonType f)
    {
        switch (f)
        {
            case FurishingItemPanel_ButtonType.Rotate:
                if (state == FurnishState.SelectedObject)
                {
                    rotateSelectedItem();
                }
                break;

            case FurishingItemPanel_ButtonType.Sell:
                if (state == FurnishState.SelectedObject)
                {
                    sellSelectedItem();
                }
                break;

            case FurishingItemPanel_ButtonType.Buy:
                if (state == FurnishState.SelectedObject)
                {
                    buySelectedItem();
                }
                break;

            case FurishingItemPanel_ButtonType.Store:
                if (state == FurnishState.SelectedObject)
                {
                    storeSelectedItem();
                }
                break;

            case FurishingItemPanel_ButtonType.Place:
                if (state == FurnishState.SelectedObject)
                {
                    AudioController.PlayOneShot(AudioController.MAGIC);
                    placeSelectedItem();
                }
                break;
        }
    }

    /// <summary>
    /// Null selections and objects without a GridObject are ignored. The object still becomes
    /// current even when it is the pending menu object, but then the source and state are left
    /// unchanged.
    /// </summary>
    private void onItemSetSelectedFromSelectionSys(SelectableItem si)
    {
        if (si != null)
        {
            GridObject go = si.belongTo.GetComponent<GridObject>();
            if (go)
            {
                setCurrentSelectedGridObject(go);
                if (_externalGridObject != go)
                {
                    _currentSelectedItemSource = SelectedItemSource.Store;
                    // A selection that arrives without a touch keeps the last touch position.
                    if (Input.touches.Length > 0)
                    {
                        _lastSelectItemTouchPos = Input.touches[0].position;
                    }

                    store.showGroundProps(true);

                    changeState(FurnishState.SelectedObject);
                }
            }
        }
    }

    /// <summary>
    /// From SelectedObject, movement after the delay starts a drag. Movement before the delay
    /// releases the item and deselects it.
    /// </summary>
    private void onTouchPosChanged()
    {
        if (canPassFingerManagerSystemTest())
        {
            if (Time.time > _canChangeToDraggingStateTime)
            {
                if (state == FurnishState.SelectedObject)
                {
                    changeState(FurnishState.DraggingObject);
                }
            }
            else
            {
                if (state == FurnishState.SelectedObject)
                {
                    changeState(FurnishState.ReleasedObject);
                }
            }
        }
    }

    /// <summary>
    /// onItemSold, subscribed to MarketSystem.OnItemSold, completes the sale.
    /// </summary>
    private void sellSelectedItem()
    {
        MarketSystem.ClickedSellItem(_currentSelectedGridObject.gameObject);
    }

    /// <summary>
    /// The passed object only supplies the sell price. The coin effect, grid removal and
    /// destruction all act on _currentSelectedGridObject. The item is unregistered from the grid
    /// before it is destroyed, and the store is saved afterwards.
    /// </summary>
    private void onItemSold(GameObject go)
    {
        RecieveAndSpendCoinEffController.CreateGainCoinsEff(_currentSelectedGridObject.transform.position,
                                                            MarketSystem.GetSellPrice(go));

        unregisterGridObject(_currentSelectedGridObject.gameObject);
        GameController.DestroyItem(_currentSelectedGridObject.gameObject);

        GameController.SaveAllStoreSettings(false);

        InventorySystem.ShowSelectedItemPanel(false);
        changeState(FurnishState.Idle);
    }

    private void onItemSoldDenied(GameObject go)
    {
    }

    /// <summary>
    /// GameController.BuyItem decides whether the purchase succeeds. The external references are
    /// cleared first, so Idle no longer treats the object as a pending menu item to destroy.
    /// </summary>
    private void buySelectedItem()
    {
        if (GameController.BuyItem(_currentSelectedGridObject.gameObject))
        {
            resetExternalGridObject();

            ItemData id = _currentSelectedGridObject.GetComponent<ItemData>();

            int spentCoin = MarketSystem.GetBuyPrice(id.categoryIndex, id.itemIndex, CurrencyType.BasicCoin);
            // A BasicCoin price of 0 shows the PremiumCoin price effect instead. For example,
            // basic 0 with premium 5 shows spending 5 premium coins.
            if (spentCoin > 0)
            {
                RecieveAndSpendCoinEffController.CreateSpendCoinsEff
                    (
                        _currentSelectedGridObject.transform.position,
                        spentCoin
                    );
            }
            else
            {
                spentCoin = MarketSystem.GetBuyPrice(id.categoryIndex, id.itemIndex, CurrencyType.PremiumCoin);
                RecieveAndSpendCoinEffController.CreateSpendPremiumCoinsEff
                    (
                        _currentSelectedGridObject.transform.position,
                        spentCoin
                    );
            }

            // Walls and tiles replace what sits in their cell. Other categories are registered
            // with GameController and released where they stand.
            switch (id.categoryIndex)
            {
                case "4":
                    buyOrPlaceSelectedWall(id);
                    break;

                case "5":
                    buyOrPlaceSelectedTile();
                    break;

                default:
                    GameController.RegisterItem(_currentSelectedGridObject.gameObject);
                    releaseAndRemainSelectedItemInPlace();
                    break;
            }

            if (OnFinishBuyItemQuest != null)
            {
                OnFinishBuyItemQuest(id.categoryIndex, id.itemIndex);
            }

            // Flurry Event
            string itemName = id.name;
            // Category indices outside "0" to "7" are logged with an empty category name.
            string categoryName = string.Empty;
            switch (id.categoryIndex)
            {
                case "0":
                    categoryName = "Table";
                    break;

                case "1":
                    categoryName = "Chair";
                    break;

                case "2":
                    categoryName = "DecorA";
                    break;

                case "3":
                    categoryName = "DecorB";
                    break;

                case "4":
                    categoryName = "Wall";
                    break;

                case "5":
                    categoryName = "Tile";
                    break;

                case "6":
                    categoryName = "Product Creator";
                    break;

                case "7":
                    categoryName = "Product Counter";
                    break;
            }
            // Each purchase logs two analytics events: one per category and one for all items.
            FlurryController.LogEvent("Item Purchased", categoryName, itemName);
            FlurryController.LogEvent("All Item Purchased", "All", itemName);


            if (OnBuyNewItem != null)
            {
                OnBuyNewItem();
            }

            InventorySystem.FinishBoughtOrPlaceMarketItem();
            
            GameController.GainExp(MarketSystem.GetItemExpGranted(id.categoryIndex, id.itemIndex));
            GameController.SaveAllStoreSettings(false);
        }
    }

    /// <summary>
    /// Follows the same category dispatch as buying but charges nothing. The item is released from
    /// inventory storage, and both inventory data and store data are saved.
    /// </summary>
    private void placeSelectedItem()
    {
        ItemData id = GetGridObjectItemData(_currentSelectedGridObject.gameObject);
        resetExternalGridObject();

        InventorySystem.ReleaseStoreItem(id.categoryIndex, id.itemIndex);

        switch (id.categoryIndex)
        {
            case "4":
                buyOrPlaceSelectedWall(id);
                break;

            case "5":
                buyOrPlaceSelectedTile();
                break;

            default:
                GameController.RegisterItem(_currentSelectedGridObject.gameObject);
                releaseAndRemainSelectedItemInPlace();
                break;
        }

        InventorySystem.FinishBoughtOrPlaceMarketItem();
        InventorySystem.SaveInventoryItemStoreDatas();
        GameController.SaveAllStoreSettings(false);
    }

    /// <summary>
    /// The selection is cleared before ReleasedObject, so the release step and Idle do nothing more
    /// to this object and it stays where it was dropped.
    /// </summary>
    private void releaseAndRemainSelectedItemInPlace()
    {
        destroyItemDisplayIcon();

        _currentSelectedGridObject = null;

        changeState(FurnishState.ReleasedObject);
    }

    /// <summary>
    /// An existing wall at the same cell and angle is stored into the inventory first. On the
    /// store's default door cell, the stored wall's index has "_DoorWall" trimmed and a door
    /// variant of the new wall is registered instead. The selected plain wall stays current, and
    /// the Idle reached via ReleasedObject destroys it, because its source is not Store.
    /// </summary>
    private void buyOrPlaceSelectedWall(ItemData id)
    {
        int row = 0;
        int col = 0;

        GetRowColFromItem(_currentSelectedGridObject, ref row, ref col);
        bool hasInitialDoor = (row == store.defaultDoorRow &&
                               col == store.defaultDoorCol);
        Wall w = getWallByRowColAngle(row, col, _currentSelectedGridObject.transform.eulerAngles.y);
        if (w)
        {
            if (hasInitialDoor)
            {
                ItemData wid = w.GetComponent<ItemData>();
                storeItem(w.gameObject, "4", wid.itemIndex.TrimEnd("_DoorWall".ToCharArray()));
            }
            else
            {
                storeItem(w.gameObject);
            }
        }

        if (hasInitialDoor)
        {
            GameObject doorWall = GameController.Instantiate("4", id.itemIndex + "_DoorWall");
            doorWall.transform.position = _currentSelectedGridObject.transform.position;
            doorWall.transform.eulerAngles = _currentSelectedGridObject.transform.eulerAngles;
            GameController.RegisterItem(doorWall);
        }
        else
        {
            GameController.RegisterItem(_currentSelectedGridObject.gameObject);
            _currentSelectedGridObject = null;
        }

        changeState(FurnishState.ReleasedObject);
    }

    /// <summary>
    /// Any existing tile at the item's cell is moved to the inventory before the new tile is
    /// registered and released in place.
    /// </summary>
    private void buyOrPlaceSelectedTile()
    {
        int row = 0;
        int col = 0;

        GetRowColFromItem(_currentSelectedGridObject, ref row, ref col);
        Tile t = getTileByRowCol(row, col);
        if (t)
        {
            storeItem(t.gameObject);
        }

        GameController.RegisterItem(_currentSelectedGridObject.gameObject);

        releaseAndRemainSelectedItemInPlace();
    }

    /// <summary>
    /// Re-opens the last menu item as a Market selection. If that data has been cleared, it only
    /// logs a message.
    /// </summary>
    private void showLastSelectedMarketItemIfValid()
    {
        if (_externalGOGenericItemData != null)
        {
            menuItemSelectedAction(_externalGOGenericItemData.categoryIndex, _externalGOGenericItemData.itemIndex, SelectedItemSource.Market);
        }
        else
        {
            Debug.Log("Attempt to buy last market item, but corresponding data is null");
        }
    }

    /// <summary>
    /// Does nothing for categories that are not rotatable.
    /// </summary>
    private void rotateSelectedItem()
    {
        if (IsObjectRotatable(_currentSelectedGridObject.gameObject))
        {
            _currentSelectedGridObject.rotateToState(_currentSelectedGridObject.getNextRotationState(true));
        }
    }

    /// <summary>
    /// Rotation state 0 faces row 0, 2 faces the last row, 1 faces column 0 and 3 faces the last
    /// column. At a corner, the item picks the edge whose neighbouring tile is closer to the touch.
    /// For example, at (0,0) a touch nearer tile (1,0) than tile (0,1) gives state 1. Cells on no
    /// edge keep their rotation.
    /// </summary>
    private void alignSelectedItemToBoundary(GridSystemSpace.Grid grid, Vector3 touchPoint)
    {
        int lastRowIndex = store.storeData.numRow - 1;
        int lastColIndex = store.storeData.numCols - 1;
        if (grid.row == 0)
        {
            if (grid.col == 0)
            {
                if (Vector3.SqrMagnitude(touchPoint - getTileByRowCol(1, 0).transform.position) <
                    Vector3.SqrMagnitude(touchPoint - getTileByRowCol(0, 1).transform.position))
                {
                    _currentSelectedGridObject.rotateToState(1);
                }
                else
                {
                    _currentSelectedGridObject.rotateToState(0);
                }
            }
            else if (grid.col == lastColIndex)
            {
                if (Vector3.SqrMagnitude(touchPoint - getTileByRowCol(1, lastColIndex).transform.position) <
                    Vector3.SqrMagnitude(touchPoint - getTileByRowCol(0, lastColIndex - 1).transform.position))
                {
                    _currentSelectedGridObject.rotateToState(3);
                }
                else
                {
                    _currentSelectedGridObject.rotateToState(0);
                }
            }
            else
            {
                _currentSelectedGridObject.rotateToState(0);
            }
        }
        else if (grid.row == lastRowIndex)
        {
            if (grid.col == 0)
            {
                if (Vector3.SqrMagnitude(touchPoint - getTileByRowCol(lastRowIndex - 1, 0).transform.position) <
                    Vector3.SqrMagnitude(touchPoint - getTileByRowCol(lastRowIndex, 1).transform.position))
                {
                    _currentSelectedGridObject.rotateToState(1);
                }
                else
                {
                    _currentSelectedGridObject.rotateToState(2);
                }
            }
            else if (grid.col == lastColIndex)
            {
                if (Vector3.SqrMagnitude(touchPoint - getTileByRowCol(lastRowIndex, lastColIndex - 1).transform.position) <
                    Vector3.SqrMagnitude(touchPoint - getTileByRowCol(lastRowIndex - 1, lastColIndex).transform.position))
                {
                    _currentSelectedGridObject.rotateToState(2);
                }
                else
                {
                    _currentSelectedGridObject.rotateToState(3);
                }
            }
            else
            {
                _currentSelectedGridObject.rotateToState(2);
            }
        }
        else
        {
            if (grid.col == 0)
            {
                _currentSelectedGridObject.rotateToState(1);
            }
            else if (grid.col == lastColIndex)
            {
                _currentSelectedGridObject.rotateToState(3);
            }
        }
    }

    /// <summary>
    /// The position is read first because a successful storeItem destroys the object.
    /// </summary>
    private void storeSelectedItem()
    {
        Vector3 itemPos = _currentSelectedGridObject.transform.position;

        if (storeItem(_currentSelectedGridObject.gameObject))
        {
            StorageEffController.CreateStoreEff(itemPos);
            changeState(FurnishState.Idle);
        }
        else
        {
            Debug.Log("Cannot store item");
        }
    }

    /// <summary>
    /// Empty overrides make storeItem use the object's own ItemData.
    /// </summary>
    private bool storeItem(GameObject go)
    {
        return storeItem(go, string.Empty, string.Empty);
    }

    /// <summary>
    /// Overrides let a wall be stored under a different item index than its own. The object is
    /// destroyed only if the inventory accepts it; before that it is unregistered from the grid and
    /// the inventory is saved. A refusal leaves the object untouched.
    /// </summary>
    private bool storeItem(GameObject go, string overrideCategoryIndex, string overrideItemIndex)
    {
        bool isStored;

        if (overrideCategoryIndex == string.Empty &&
            overrideItemIndex == string.Empty)
        {
            ItemData id = GetGridObjectItemData(go);
            isStored = InventorySystem.StoreItem(id.categoryIndex, id.itemIndex);
        }
        else
        {
            isStored = InventorySystem.StoreItem(overrideCategoryIndex, overrideItemIndex);
        }

        if (isStored)
        {
            unregisterGridObject(go);
            InventorySystem.ShowSelectedItemPanel(false);

            InventorySystem.SaveInventoryItemStoreDatas();

            GameController.DestroyItem(go);

            GameController.SaveAllStoreSettings(false);
        }

        return isStored;
    }

    private void resetExternalGridObject()
    {
        _externalGridObject = null;
        _externalGOGenericItemData = null;
    }

    /// <summary>
    /// The first grid under the item anchors the availability check, and null means the cells are
    /// not free. On success the item is registered to the grid. On failure only Store items are
    /// moved back; menu items stay where they are.
    /// </summary>
    private bool releaseCurrentSelectedItemToGrid()
    {
        _currentGridSystem.resetAllGridHoldersColor(true);

        if (_currentSelectedGridObject)
        {
            GridSystemSpace.Grid[] grids = _currentGridSystem.getGridsOver(_currentSelectedGridObject);
            GridSystemSpace.Grid[] coveredGrids = _currentGridSystem.areGridsAvailable(_currentSelectedGridObject,
                                                                                        _currentSelectedGridObject.rotationState,
                                                                                        grids[0].row,
                                                                                        grids[0].col);

            if (coveredGrids != null)
            {
                // Has selected an available grid position
                registerGridObject(_currentSelectedGridObject.gameObject);

                return true;
            }
            else
            {
                switch (_currentSelectedItemSource)
                {
                    case SelectedItemSource.Store:
                        _currentSelectedGridObject.transform.position = _originalItemPos;
                        break;

                    default:
                        break;
                }
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// A pending menu object is destroyed when a different object replaces it. _isSameSelectedItem
    /// is computed before the field is overwritten. The new object must carry an ItemData.
    /// </summary>
    private void setCurrentSelectedGridObject(GridObject go)
    {
        if (_currentSelectedItemSource != SelectedItemSource.Store &&
            _currentSelectedGridObject)
        {
            if (_currentSelectedGridObject != go)
            {
                GameController.DestroyItem(_currentSelectedGridObject.gameObject);
                InventorySystem.ShowExternalItemPanel(false);
            }
        }

        _isSameSelectedItem = _currentSelectedGridObject != null && go == _currentSelectedGridObject;
        _currentSelectedGridObject = go;
        _currentSelectedGOCategoryIndex = go.GetComponent<ItemData>().categoryIndex;
        _currentGridSystem = GetGridSystem(go);
        _originalItemPos = go.transform.position;
    }

    /// <summary>
    /// Only categories that occupy the grid write cells. The rotation state is recomputed from the
    /// transform before the cells are set.
    /// </summary>
    public void registerGridObject(GameObject go)
    {
        ItemData id = go.GetComponent<ItemData>();

        if (GameData.GetCategoryData(id.categoryIndex).occupyGrid)
        {
            GridObject co = go.GetComponent<GridObject>();
            co.computeRotationState();

            GetGridSystem(co).setGridObjectToGrids(co);
        }
    }

    /// <summary>
    /// Mirrors registerGridObject: only grid-occupying categories are removed from their grid
    /// system.
    /// </summary>
    public void unregisterGridObject(GameObject go)
    {
        GridObject co = go.GetComponent<GridObject>();
        ItemData id = go.GetComponent<ItemData>();

        if (GameData.GetCategoryData(id.categoryIndex).occupyGrid)
        {
            GetGridSystem(co).unregisterGridObject(co);
        }
    }

    public bool canPassFingerManagerSystemTest()
    {
        return !isDependentOnFingerManagerSys ||
               FingerManagerSystem.CanPassTest(failureFingerManagerSysStatus);
    }

    /// <summary>
    /// Opens a panel once per selection. Store items get the selected-item panel in SelectedObject
    /// once the delay has passed. Market and Inventory items get the external-item panel while
    /// being dragged. Staff objects get no panel, apart from the Market case.
    /// </summary>
    private void showItemPanel()
    {
        if (!_isSelectedItemPanelOn)
        {
            switch (state)
            {
                case FurnishState.SelectedObject:
                    if (Time.time > _canChangeToDraggingStateTime)
                    {
                        switch (_currentSelectedItemSource)
                        {
                            case SelectedItemSource.Store:
                                _isSelectedItemPanelOn = true;
                                InventorySystem.ChangeInventoryDisplayMode(InventoryDisplayMode.HalfDisplay);

                                if (!_currentSelectedGridObject.GetComponent<Staff>())
                                {
                                    InventorySystem.ShowSelectedItemPanel(true, IsObjectRotatable(_currentSelectedGridObject.gameObject));
                                }
                                break;
                        }
                    }
                    break;

                case FurnishState.DraggingObject:
                    if (!_isSelectedItemPanelOn)
                    {
                        switch (_currentSelectedItemSource)
                        {
                            case SelectedItemSource.Market:
                                _isSelectedItemPanelOn = true;
                                InventorySystem.ChangeInventoryDisplayMode(InventoryDisplayMode.HalfDisplay);
                                InventorySystem.ShowExternalItemPanel(true, true, IsObjectRotatable(_currentSelectedGridObject.gameObject));
                                break;

                            case SelectedItemSource.Inventory:
                                _isSelectedItemPanelOn = true;
                                InventorySystem.ChangeInventoryDisplayMode(InventoryDisplayMode.HalfDisplay);
                                if (!_currentSelectedGridObject.GetComponent<Staff>())
                                {
                                    InventorySystem.ShowExternalItemPanel(true, false, IsObjectRotatable(_currentSelectedGridObject.gameObject));
                                }
                                break;
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// The dictionary indexer throws if the category's gridSystemID was never registered by
    /// initGridSystems.
    /// </summary>
    private GridSystem getGridSystemFromData(GameObject go)
    {
        return gridSystemMap[GetGridSystemID(go)];
    }

    /// <summary>
    /// Converts a cell to world coordinates, with col as x and row as z, each scaled by GridSize.
    /// It then does a linear search for a tile within 0.1 of that point and returns null if none
    /// matches. For example, GridSize 2, row 3, col 1 looks for x 2, z 6.
    /// </summary>
    public Tile getTileByRowCol(int row, int col)
    {
        float col_pos = (Store.GridSize == 1) ? col : col * Store.GridSize;
        float row_pos = (Store.GridSize == 1) ? row : row * Store.GridSize;

        foreach (Tile t in store.tiles)
        {
            if (MathUtils.Equals(t.transform.position.x, col_pos, 0.1f) &&
                MathUtils.Equals(t.transform.position.z, row_pos, 0.1f))
            {
                return t;
            }
        }

        return null;
    }

    /// <summary>
    /// While dragging near a screen edge, this nudges the camera target each frame. The bands are
    /// 90 pixels at the left and right and 70 pixels at the bottom and top. The steps are 0.07
    /// along the camera's right axis and 0.14 along its forward axis. It nudges only when the touch
    /// is still or moving toward that edge.
    /// </summary>
    private void panCamera()
    {
        Vector2 pos = Input.touches[0].position;
        if (pos.x < 90)
        {
            if (Input.touches[0].deltaPosition.x <= 0)
            {
                store.cameraTouchMovement.addTargetPositionBy(Camera.main.transform.right * 0.07f);
            }
        }
        else if (pos.x > Screen.width - 90)
        {
            if (Input.touches[0].deltaPosition.x >= 0)
            {
                store.cameraTouchMovement.addTargetPositionBy((-Camera.main.transform.right) * 0.07f);
            }
        }

        if (pos.y < 70)
        {
            if (Input.touches[0].deltaPosition.y <= 0)
            {
                store.cameraTouchMovement.addTargetPositionBy(Camera.main.transform.forward * 0.14f);
            }
        }
        else if (pos.y > Screen.height - 70)
        {
            if (Input.touches[0].deltaPosition.y >= 0)
            {
                store.cameraTouchMovement.addTargetPositionBy((-Camera.main.transform.forward) * 0.14f);
            }
        }
    }

    /// <summary>
    /// Uses the same cell-to-world lookup as getTileByRowCol, and also requires the wall's y
    /// rotation to match within 0.1 degrees.
    /// </summary>
    public Wall getWallByRowColAngle(int row, int col, float angle)
    {
        float col_pos = (Store.GridSize == 1) ? col : col * Store.GridSize;
        float row_pos = (Store.GridSize == 1) ? row : row * Store.GridSize;

        foreach (Wall w in store.walls)
        {
            if (MathUtils.Equals(w.transform.position.x, col_pos, 0.1f) &&
                MathUtils.Equals(w.transform.position.z, row_pos, 0.1f))
            {
                if (MathUtils.Equals(w.transform.eulerAngles.y, angle, 0.1f))
                {
                    return w;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// True when the first touch moved more than about 3.16 pixels this frame (sqrMagnitude above
    /// 10).
    /// </summary>
    private bool isLastFrameScreenBeingDragged()
    {
        if (Input.touchCount > 0)
        {
            return Input.touches[0].deltaPosition.sqrMagnitude > 10;
        }

        return false;

    }

    // Static Members
    private static GridSystem GetGridSystem(GridObject go)
    {
        return go.gridSystem;
    }

    private static string GetGridSystemID(GameObject go)
    {
        return GameData.GetCategoryData(GetGridObjectItemData(go).categoryIndex).gridSystemID;
    }

    private static bool IsObjectRotatable(GameObject go)
    {
        return GameData.GetCategoryData(GetGridObjectItemData(go).categoryIndex).isRotatable;
    }

    public static ItemData GetGridObjectItemData(GameObject go)
    {
        return go.GetComponent<ItemData>();
    }

    /// <summary>
    /// The inverse of the cell lookups: world x and z are divided by GridSize and rounded. For
    /// example, with GridSize 2, x 4.1 and z 5.9 give col 2 and row 3.
    /// </summary>
    public static void GetRowColFromItem(GameObject go, ref int row, ref int col)
    {
        col = (int)Mathf.Round(go.transform.position.x / Store.GridSize);
        row = (int)Mathf.Round(go.transform.position.z / Store.GridSize);
    }

    public static void GetRowColFromItem(GridObject go, ref int row, ref int col)
    {
        GetRowColFromItem(go.gameObject, ref row, ref col);
    }
}
