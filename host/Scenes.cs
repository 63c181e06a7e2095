/*
 * Builds each scene the game loads out of plain GameObjects. Build maps a scene name, in any case,
 * to Initialization, SyncWithServerSaving or Store; these create the scene's root objects through
 * Wiring, set the fields the game reads and leave the rest to Wiring.Fill. In the store scene,
 * Declare first tells Wiring which fields to leave empty, how long arrays are and which components
 * their objects carry. Store then creates every system, wires the camera, finger managers, HUD,
 * dialogs and books, fills the new objects and moves UI objects onto layer 8, so the two finger
 * managers hit separate things. Options must be set before Build runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Host
{
	// The scenes of Unity's build settings, in their build order, built as GameObjects with the game's components.
	public static class Scenes
	{
		/// <summary>
		/// Game.Start hands this list to Application.levels, and Build matches a loaded name
		/// against it.
		/// </summary>
		public static readonly string[] BuildOrder = { "initialization", "syncWithServerSaving", "store" };

		/// <summary>
		/// The default for --bundle, used as the current bundle id and the preset bundle id.
		/// </summary>
		public const string DefaultBundle = "MacUnityEditor";

		/// <summary>
		/// Set by Game.Start before the first scene is built; the builders read the bundle, the
		/// platform and the save server port from it.
		/// </summary>
		public static Options Options;

		public static bool Build (string name)
		{
			Wiring.BeginScene();
			// As Unity's build settings, the scene names answer in any case ("Store" is "store").
			switch (BuildOrder.FirstOrDefault(s => string.Equals(s, name, StringComparison.OrdinalIgnoreCase))) {
				case "initialization": Initialization(); return true;
				case "syncWithServerSaving": SyncWithServerSaving(); return true;
				case "store": Store(); return true;
				// An unknown name returns false with no objects built.
				default: return false;
			}
		}

		/// <summary>The bundles of the build: one entry per platform, its bundle id the platform's name.</summary>
		private static SwitchPlatform[] Bundles ()
		{
			// One bundle per Platform value, with version "1.0", six product ids and eight
			// pay-per-action ids built from the platform's name. For a value P these are
			// "P_product0" to "P_product5" and "P_ppa0" to "P_ppa7".
			return Enum.GetValues(typeof(Platform)).Cast<Platform>().Select(p => new SwitchPlatform {
				bundleID = p.ToString(), platform = p, version = "1.0", munerisAppKey = "", itunesID = "",
				productKey = "", productsIds = Enumerable.Range(0, 6).Select(i => p + "_product" + i).ToArray(), facebookID = "",
				tapjoyPlayPerAction = Enumerable.Range(0, 8).Select(i => p + "_ppa" + i).ToArray(),
			}).ToArray();
		}

		private static void Initialization ()
		{
			CurrentPlatformSetting setting = Wiring.Root<CurrentPlatformSetting>();
			setting.switchPlatform = Bundles();
			setting.currentBundleID = Options.Bundle;

			ServerSyncController sync = Wiring.Root<ServerSyncController>("ServerSyncController");
			// Saves go to the save server on the local port from the options, at api.php.
			sync.serverAPI = "http://127.0.0.1:" + Options.SaveServerPort + "/api.php";
			// On an iPhone build the scene names the app itself (there is no native app bundle to ask here).
			sync.usePresetBundleID = sync.usePresetVersion = Options.Platform == RuntimePlatform.IPhonePlayer;
			sync.presetBundleID = Options.Bundle;
			sync.presetVersion = "1.0";

			// Roots this scene needs for start-up: purchases, the SDK bridges, social networking
			// and the title screen, which carries the scene's audio listener.
			Wiring.Root<PurchaseManager>().gameObject.AddComponent<StoreKitController>();
			Wiring.Root<AmazonSDKBridge>();
			Wiring.Root<MunerisBridge>();
			Wiring.Root<SocialNetworkingController>();
			Wiring.Root<TitleScreen>().gameObject.AddComponent<AudioListener>();
			// The sound player (kept across scenes): its clips indexed by the sound ids the game plays.
			AudioController audio = Wiring.Root<AudioController>();
			// 18 effect clips and 2 music clips, named sfx0 to sfx17 and bgm0 to bgm1, so each
			// sound index below those counts has a clip.
			audio.SFXs = Enumerable.Range(0, 18).Select(i => new AudioClip { name = "sfx" + i }).ToArray();
			audio.BGMs = Enumerable.Range(0, 2).Select(i => new AudioClip { name = "bgm" + i }).ToArray();

			// Initialization gets two path managers, the main one and a separate one for the
			// facility check, and uses the sync controller as its game serializer.
			Initialization init = Wiring.Root<Initialization>();
			init.pathManager = Wiring.Root<PathManagerComponent>("PathManager");
			init.pathManager_facilityCheck = new GameObject("PathManager_FacilityCheck").AddComponent<PathManagerComponent>();
			init.gameSerializer = sync;
			// Fill must come first, because the close button below goes under
			// init.internetConnectionAlert, which is empty until it is filled.
			Wiring.Fill(init.gameObject);
			// The scene's camera and the finger manager that brings a touch to the alert's close button.
			Wiring.Root<Camera>("MainCamera").gameObject.tag = "MainCamera";
			Wiring.Root<FingerManager>();
			IntenetAlertCloseBtn close = Button<IntenetAlertCloseBtn>(init.internetConnectionAlert, "IntenetAlertCloseBtn");
			close.initialization = init;
			close.toBeClosed = init.internetConnectionAlert;
			// The alert starts hidden, close button included.
			init.internetConnectionAlert.SetActiveRecursively(false);
			// These two are filled only after their fields have been set by hand; Fill fills only
			// what is empty, so it keeps those values.
			Wiring.Fill(setting.gameObject);
			Wiring.Fill(sync.gameObject);
		}

		private static void SyncWithServerSaving ()
		{
			// The sync scene has a single root, whose fields Wiring fills.
			Wiring.Fill(Wiring.Root<SyncWithServerAndLoadStore>().gameObject);
		}

		/// <summary>
		/// The layer of every UI object. FingerManager_UIs sees only this layer, while the facility
		/// finger manager and furnishing see every other layer.
		/// </summary>
		public const int UiLayer = 8;

		// The store scene's systems, in scene order (OfflineEarningController before StaffManager: it
		// listens for the data being read in its own start-up).
		private static readonly Type[] _storeSystems = {
			typeof(OfflineEarningController), typeof(StaffManager), typeof(GameView), typeof(Store), typeof(GameController),
			typeof(FurnishingSystem), typeof(InventorySystem), typeof(VIPSystem), typeof(InstanceGenerator), typeof(Door),
			typeof(ProductSystem), typeof(ProductBookController), typeof(StaffBookController), typeof(SelectionSystem),
			typeof(CameraManager), typeof(NavigationPanelController), typeof(RemindSystem), typeof(QuestSystem), typeof(QuestCheckingManager),
			typeof(QuestDialogViewController), typeof(NewsSystem), typeof(EnviromentSystem), typeof(EnviromentMovingObjSystem),
			typeof(EnviromentCarGenerator), typeof(InteractiveEventSystem), typeof(PhotoTakingAndUploadSystem),
			typeof(GenOfflineRewardSystem), typeof(ExpendAreaIcon_Controller), typeof(VIPDialogController), typeof(TutorSystem),
			typeof(OptionsController), typeof(MainMenuController), typeof(GameFeatureTrialController), typeof(FunctionalItemPanel),
			typeof(SocialNetworkingManager), typeof(ToastController), typeof(EnvironmentBonusSystem),
		};

		// The scene's objects in the café itself (tapped through fingerManager_facility); the others are UI.
		private static readonly Type[] _world = {
			typeof(Camera), typeof(Store), typeof(TouchLocalMovement), typeof(Door), typeof(PathGridComponent), typeof(FurnishingSystem),
			typeof(EnviromentSystem), typeof(EnviromentMovingObjSystem), typeof(EnviromentCarGenerator), typeof(InteractiveEventSystem),
			typeof(EnvironmentBonusSystem),
		};

		// What the scene file says beyond "fill what is empty": the fields the game sets at run time (left empty),
		// the arrays' lengths, and the components on the objects of GameObject fields.
		private static void Declare ()
		{
			// Declare runs before every Fill in the store scene. Unset fields stay empty, and
			// Store builds zChecker and xChecker itself at its end with WallChecker.
			Wiring.Unset<TweenElement>("backgroundBlocker");
			Wiring.Unset<ToastController>("toastObjSlot", "toastTextSlot");
			Wiring.Unset<GameView>("tutorBtnSlot");
			Wiring.Unset<ProductCreator>("tutorBtn");
			Wiring.Unset<Store>("closestAvailableHostTableEntrancePoint", "storeData", "pathManager", "pathManager_facilityCheck", "zChecker", "xChecker");
			// Eleven tween slots, indices 0 to 10, which Hud fills.
			Wiring.Size<GameView>("tweenElement", 11);
			// One tm_states entry per OptionsBtnType value, the same count as the option buttons
			// the options dialog makes.
			Wiring.Size<OptionsController>("tm_states", Enum.GetValues(typeof(OptionsBtnType)).Length);
			// Size gives an array its length and each element's components; here there is one
			// remind icon, carrying a RemindBtn.
			Wiring.Size<RemindSystem>("remindIcons", 1, typeof(RemindBtn));
			Wiring.Size<VIPSystem>("tm_vipNames", 1);
			// Six slots; Books numbers them 0 to 5 and names them Inventory/Slot0 to
			// Inventory/Slot5.
			Wiring.Size<InventorySystem>("itemSlots", 6);
			// Three buttons per furnishing item panel, matching the three button types Books
			// assigns to each panel.
			Wiring.Size<FurnishingItemPanel_Controller>("btn", 3, typeof(FurnishingItemPanel_Button));
			Wiring.Size<StaffBookController>("staffSelections", 2);
			// Parts puts these components on the object held in that GameObject field, so Books
			// can GetComponent them there.
			Wiring.Parts<StaffBookController>("previousPage", typeof(StaffBookBtn));
			Wiring.Parts<StaffBookController>("nextPage", typeof(StaffBookBtn));
			foreach (string b in new[] { "hireBtn", "trainBtn", "onDutyBtn", "refillPowerBtn", "wakeUpBtn" }) {
				Wiring.Parts<StaffSelection>(b, typeof(StaffSelectionBtn));
			}
			// Four product entries and two categories; Books names them ProductBook/Product0 to 3
			// and ProductBook/Category0 to 1, and gives each category its page.
			Wiring.Size<ProductBookController>("productSelection", 4, typeof(ProductBookSelectionInfo), typeof(ProductBookSelectionBtn));
			Wiring.Size<ProductBookController>("categorySelection", 2, typeof(ProductBookCategoryTitle), typeof(ProductBookPageBtn));
			Wiring.Size<ProductBookController>("selectedCategoryMat", 2);
			Wiring.Size<ProductBookController>("unselectedCategoryMat", 2);
			Wiring.Parts<ProductBookController>("previousPage", typeof(ProductBookBtn));
			Wiring.Parts<ProductBookController>("nextPage", typeof(ProductBookBtn));
			Wiring.Parts<ProductBookController>("displayPageIcon", typeof(DisplayPageIcon));
			Wiring.Parts<ProductBookController>("displaySelectPageIcon", typeof(DisplayPageIcon));
			// Five renderers per product entry for its level rating.
			Wiring.Size<ProductBookSelectionInfo>("productLvRating", 5, typeof(Renderer));
			Wiring.Size<VIPDialogController>("vipSelectionBtn", 3, typeof(VIPDialogSelectionBtn));
			Wiring.Parts<VIPDialogController>("prevPageBtn", typeof(VIPDIalogBtn));
			Wiring.Parts<VIPDialogController>("nextPageBtn", typeof(VIPDIalogBtn));
			foreach (string bar in new[] { "expBar", "tipsBar", "customerFreqBar", "refillFoodBar", "eatingSpeedBar" }) {
				Wiring.Parts<VIPInfoController>(bar, typeof(VIPInfoDisplay));
			}
			Wiring.Parts<VIPInfoDisplay>("theDisplayValueText", typeof(Renderer));
			Wiring.Size<VIPInfoController>("genInfoPos", 5);
			Wiring.Parts<EnvironmentBonusSystem>("giftObj", typeof(EnvironmentBonusActiveBtn));
			Wiring.Unset<EnvironmentBonusSystem>("particleObj");
			Wiring.Parts<NewsSystem>("prevPageBtn", typeof(NewsBtn));
			Wiring.Parts<NewsSystem>("nextPageBtn", typeof(NewsBtn));
			Wiring.Parts<NewsSystem>("goToTargetPageBtn", typeof(NewsBtn));
			foreach (string cell in new[] { "p_grid1", "p_grid2", "p_gridWall" }) {
				Wiring.Parts<GridSystem>(cell, typeof(Renderer));
			}
			Wiring.Parts<ExpendAreaIcon_Controller>("expendAreaBtn", typeof(ExpandAreaBtn));
			// One button per FunctionalItemType value; Store gives each button the type whose
			// number is its index.
			Wiring.Size<FunctionalItemPanel>("btns", Enum.GetValues(typeof(FunctionalItemType)).Length, typeof(FunctionalItemBtn));
		}

		private static void Store ()
		{
			// Declare runs before anything is created or filled, so its rules apply to each Fill
			// below.
			Declare();
			// Objects still alive from earlier scenes are remembered, so the fill and layer passes
			// below touch only this scene's objects.
			GameObject[] survivors = UnityEngine.Object.FindObjectsOfType<GameObject>();
			Camera cam = Wiring.Root<Camera>("MainCamera");
			cam.gameObject.tag = "MainCamera";
			cam.gameObject.AddComponent<AudioListener>();
			// One root object per system, in _storeSystems order.
			foreach (Type t in _storeSystems) {
				Wiring.Root(t);
			}
			Store store = Find<Store>();
			store.door = Find<Door>();
			// The door stands at (1, 0, -0.5) and its enter point half a unit further along -z, at
			// (1, 0, -1).
			store.door.transform.position = new Vector3(1f, 0f, -0.5f);
			store.door.enterPoint = Wiring.Child<Transform>(store.door.gameObject, "enterPoint");
			store.door.enterPoint.position = new Vector3(1f, 0f, -1f);
			// Two path grids, one for walking and one for the facility check, each holding a grid,
			// obstacles and terrain on one object.
			PathGrid(store, "PathGrid", false);
			PathGrid(store, "PathGrid_Facility", true);
			// The default store layout is read from the XML/DefaultStoreData text asset.
			store.ta_defaultStoreData = Resources.Load("XML/DefaultStoreData") as TextAsset;
			FurnishingSystem furnishing = store.furnishingSystem = Find<FurnishingSystem>();
			// Furnishing ignores the UI layer: ~(1 << 8) covers every layer but 8.
			furnishing.layerMask = ~(1 << UiLayer);
			store.customerGenerator = Find<InstanceGenerator>();
			// Customers come from "prefabs/customer", which Prefabs gives a Customer and a walk
			// agent.
			store.customerGenerator.p_instances = new[] { (GameObject)Resources.Load("prefabs/customer") };
			// Three grid systems in the order Ground, Wall, Tile; Grid gives only Wall the
			// center-cells mode.
			furnishing.gridSystems = new[] { "Ground", "Wall", "Tile" }.Select(id => Grid(furnishing, id)).ToList();

			// Panning and orbiting share one pivot under the store: the floor moves it with one
			// finger, and TouchOrbit circles the camera around it.
			Transform pivot = Wiring.Child<Transform>(store.gameObject, "cameraPivot");
			TouchLocalMovement floor = Wiring.Root<TouchLocalMovement>("Floor");
			floor.gameObject.AddComponent<BoxCollider>();
			floor.target = pivot;
			store.cameraTouchMovement = floor;
			TouchOrbit orbit = cam.gameObject.AddComponent<TouchOrbit>();
			orbit.target = pivot;
			orbit.cameraPanAgent = floor;

			GameController gc = Find<GameController>();
			gc.touchOrbit = orbit;
			gc.fingerManager_UIs = Wiring.Child<FingerManager>(gc.gameObject, "FingerManager_UIs");
			// The UI finger manager sees only layer 8 (1 << 8 is 256); the facility one sees every
			// other layer, is blockable and has systemStatus 1.
			gc.fingerManager_UIs.layerMask = 1 << UiLayer;
			gc.fingerManager_facility = Wiring.Child<FingerManager>(gc.gameObject, "FingerManager_Facility");
			gc.fingerManager_facility.layerMask = ~(1 << UiLayer);
			gc.fingerManager_facility.systemStatus = 1;
			gc.fingerManager_facility.isBlockable = true;

			Hud(Find<GameView>());
			CameraManager cameras = Find<CameraManager>();
			// One camera per CameraType value: the main camera for Main, otherwise a child camera
			// named after the type.
			cameras.cameras = Enum.GetValues(typeof(CameraType)).Cast<CameraType>()
				.Select(t => t == CameraType.Main ? cam : Wiring.Child<Camera>(cameras.gameObject, t.ToString())).ToArray();
			ProductBookController productBook = Find<ProductBookController>();
			productBook.productBook = Wiring.Child<Transform>(productBook.gameObject, "productBook").gameObject;
			// The product book is shown and hidden by tweening its book object.
			productBook.tweenElement = new TweenElement { mainObject = productBook.productBook };
			Find<ProductSystem>().productBookController = productBook;
			// Three quest groups, group0 to group2, with the types Cooking and Goal; Buying and
			// Misc; and Staff, Staff2 and Staff3.
			Find<QuestSystem>().activeQuestGroups = new[] { new[] { "Cooking", "Goal" }, new[] { "Buying", "Misc" }, new[] { "Staff", "Staff2", "Staff3" } }
				.Select((types, i) => new QuestGroup { ID = "group" + i, questTypes = types.ToList() }).ToArray();
			foreach (Vector3 point in new[] { new Vector3(2f, 0f, 2f), new Vector3(-2f, 0f, 3f) }) {
				Wiring.Child<EventPoint>(store.gameObject, "eventPoint").transform.position = point;
			}
			Find<EnviromentSystem>().growPlaces = new[] { Wiring.Child<Transform>(Find<EnviromentSystem>().gameObject, "growPlace_0") };
			// The street outside the café: a sidewalk the passers-by walk (turning at its corner) and a road for the cars.
			EnviromentMovingObjSystem traffic = Find<EnviromentMovingObjSystem>();
			// Street turns x,z number pairs into points named name0, name1 and so on. peoplePath
			// gets three points, (-10, -4), (6, -4) and (6, -8), the middle one the corner;
			// carPath gets two.
			MovingPath Street (string name, params float[] xz) => new MovingPath { movingPath = Enumerable.Range(0, xz.Length / 2).Select(i => {
				Transform point = Wiring.Child<Transform>(traffic.gameObject, name + i);
				point.position = new Vector3(xz[2 * i], 0f, xz[2 * i + 1]);
				return point.gameObject;
			}).ToArray() };
			traffic.peoplePaths = new[] { Street("peoplePath", -10f, -4f, 6f, -4f, 6f, -8f) };
			traffic.carPaths = new[] { Street("carPath", -14f, -10f, 14f, -10f) };
			traffic.people = new[] { (GameObject)Resources.Load("prefabs/environment/people") };
			Find<EnviromentCarGenerator>().car = new[] { (GameObject)Resources.Load("prefabs/environment/car") };
			// The toast object is a child of the toast controller and holds a TextMesh named
			// "text".
			Wiring.Child<TextMesh>(Find<ToastController>().toastObject = Wiring.Child<Transform>(Find<ToastController>().gameObject, "toastObject").gameObject, "text");
			GameObject dialogs = new GameObject("Dialogs");
			// One dialog per GameDialogPanelType value, all under a "Dialogs" root.
			GameDialogPanel[] panels = Enum.GetValues(typeof(GameDialogPanelType)).Cast<GameDialogPanelType>().Select(t => Dialog(dialogs, t)).ToArray();

			// Each object this scene has made so far is filled; the manage panels made after this
			// pass fill their own objects.
			foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>().Except(survivors)) {
				Wiring.Fill(go);
			}
			// Two appliance panels, for waiting and voided products, and one counter panel; their
			// buttons are named after the panel and action, such as "Waiting/Quit" or
			// "Voided/RemoveProduct".
			ManagePanel<ProductCreatorManagePanel, ProductCreator_ManageAppliance_Button, ProductCreator_ManageAppliance_Button.ManageType>(dialogs, "Waiting",
				p => p.managedProductLifeCycleState = ProductLifeCycleState.Waiting, (b, t) => b.manageType = t,
				ProductCreator_ManageAppliance_Button.ManageType.InstantFinishProductCreation, ProductCreator_ManageAppliance_Button.ManageType.Quit);
			ManagePanel<ProductCreatorManagePanel, ProductCreator_ManageAppliance_Button, ProductCreator_ManageAppliance_Button.ManageType>(dialogs, "Voided",
				p => p.managedProductLifeCycleState = ProductLifeCycleState.Voided, (b, t) => b.manageType = t,
				ProductCreator_ManageAppliance_Button.ManageType.RecoverVoidedProduct, ProductCreator_ManageAppliance_Button.ManageType.RemoveProduct,
				ProductCreator_ManageAppliance_Button.ManageType.Quit);
			ManagePanel<ProductCounterManagePanel, ProductCounterManagePanel_Button, ProductCounterManagePanel_Button.ManageType>(dialogs, "ProductPoolManagement",
				p => p.panelType = ProductCounterManageType.ProductPoolManagement, (b, t) => b.manageType = t,
				ProductCounterManagePanel_Button.ManageType.ClearCounter, ProductCounterManagePanel_Button.ManageType.Quit);
			// The VIP info view moves into the VIPInfoDialog's content, so it shows and hides with
			// that dialog.
			Find<VIPDialogController>().vipInfoController.transform.parent = panels.First(p => p.panelType == GameDialogPanelType.VIPInfoDialog).contentContainer.transform;
			Books(productBook);
			// The panel's other children move into its content, then the children of the system
			// that owns the dialog's parts (see _dialogParts); the content starts hidden.
			foreach (GameDialogPanel panel in panels) {
				Into(panel.contentContainer, panel.transform);
				if (_dialogParts.TryGetValue(panel.panelType, out Type owner)) {
					// Each direct child of the owning system's object moves over.
					Into(panel.contentContainer, ((Component)UnityEngine.Object.FindObjectOfType(owner)).transform.Cast<Transform>().ToArray());
				}
				panel.contentContainer.SetActiveRecursively(false);
			}
			NewsSystem news = Find<NewsSystem>();
			// Buttons are named Owner/Type, such as "News/PrevPage", so Game.FindActive can find
			// them by name.
			foreach (var (btn, type) in new[] { (news.prevPageBtn, NewsBtnType.PrevPage), (news.nextPageBtn, NewsBtnType.NextPage), (news.goToTargetPageBtn, NewsBtnType.GoTarget) }) {
				btn.GetComponent<NewsBtn>().newsBtnType = type;
				btn.name = "News/" + type;
			}
			VIPDialogController vip = Find<VIPDialogController>();
			foreach (var (btn, type) in new[] { (vip.prevPageBtn, VIPDialogBtnType.PreviousPage), (vip.nextPageBtn, VIPDialogBtnType.NextPage) }) {
				btn.GetComponent<VIPDIalogBtn>().vipDialogBtn = type;
				btn.name = "VIP/" + type;
			}
			// The three selection buttons become VIP/Select0 to VIP/Select2.
			for (int i = 0; i < vip.vipSelectionBtn.Length; i++) {
				vip.vipSelectionBtn[i].name = "VIP/Select" + i;
			}
			Find<ExpendAreaIcon_Controller>().expendAreaBtn.name = "ExpandArea";
			FunctionalItemPanel functional = Find<FunctionalItemPanel>();
			foreach (FunctionalItemBtn btn in functional.btns) {
				// Each button's type is its index in btns cast to FunctionalItemType; it is named
				// FunctionalItem/Type and moved under the panel.
				btn.functionalItemType = (FunctionalItemType)Array.IndexOf(functional.btns, btn);
				btn.name = "FunctionalItem/" + btn.functionalItemType;
				btn.transform.parent = functional.panel.transform;
			}
			// Each root made in this scene that has none of the _world components goes onto the UI
			// layer with all its children, inactive ones included, so only FingerManager_UIs hits
			// them.
			foreach (GameObject root in UnityEngine.Object.FindObjectsOfType<GameObject>().Except(survivors).Where(g => g.transform.parent == null)) {
				if (!_world.Any(t => root.GetComponent(t) != null)) {
					foreach (Transform t in root.GetComponentsInChildren<Transform>(true)) {
						t.gameObject.layer = UiLayer;
					}
				}
			}
			// Each side's walls and wall props move under the shared containers before the
			// checkers are built.
			Into(store.container_wallContainers, store.container_walls_top.transform, store.container_walls_bottom.transform, store.container_walls_left.transform, store.container_walls_right.transform);
			Into(store.container_wallPropsContainers, store.container_wallProps_top.transform, store.container_wallProps_bottom.transform, store.container_wallProps_left.transform, store.container_wallProps_right.transform);
			// zChecker switches between the bottom and top walls, xChecker between the left and
			// right ones, by the way the camera faces.
			store.zChecker = WallChecker(store, "zChecker", cam.transform, store.container_walls_bottom, store.container_wallProps_bottom, store.container_walls_top, store.container_wallProps_top);
			store.xChecker = WallChecker(store, "xChecker", cam.transform, store.container_walls_left, store.container_wallProps_left, store.container_walls_right, store.container_wallProps_right);
		}

		// GameView's buttons: type, GameView field, parent (0 the bottom bar, 1 the top bar, else GameView itself).
		private static readonly (GameViewBtnType type, string field, int parent)[] _hudButtons = {
			(GameViewBtnType.DesignMenu, "createBtn", 0), (GameViewBtnType.StaffMenu, "staffBtn", 0),
			(GameViewBtnType.ToggleFunctionalItemPanel, "functionalPanelBtn", 0), (GameViewBtnType.News, "newsBtn", 0),
			(GameViewBtnType.ToTakePhotoMode, "photoBtn", 0), (GameViewBtnType.Quest, "questBtn", 0),
			(GameViewBtnType.MainMenu, null, 1), (GameViewBtnType.VisitNeighbour, "neighbourBtn", 2),
			(GameViewBtnType.BackHome, "homeBtn", 2), (GameViewBtnType.VIP_OK, null, 2),
		};

		// GameView.tweenElement slots: 0 top bar, 1 bottom bar, 2 VIP OK, 3 VIP name, 4 VIP alert, 5 photo panel,
		// 6/7 photo frames, 8 home, 9 sandclock, 10 neighbour button.
		private static void Hud (GameView view)
		{
			// The bottom button bar and the top stats bar are children of GameView; the five stat
			// texts go into the top bar.
			GameObject bottom = view.bottomBtnDisplay = Wiring.Child<Transform>(view.gameObject, "bottomBtnDisplay").gameObject;
			GameObject top = view.statsDisplay = Wiring.Child<Transform>(view.gameObject, "statsDisplay").gameObject;
			foreach (string tm in new[] { "tm_basicCoins", "tm_premiumCoins", "tm_exp", "tm_lv", "tm_popularity" }) {
				// Each text is set through reflection on the public GameView field of the same
				// name, so every name here must match a field exactly, or GetField returns null.
				typeof(GameView).GetField(tm).SetValue(view, Wiring.Child<TextMesh>(top, tm));
			}
			Dictionary<GameViewBtnType, GameObject> buttons = new Dictionary<GameViewBtnType, GameObject>();
			foreach (var b in _hudButtons) {
				// Parent 0 puts a button in the bottom bar, 1 in the top bar and 2 directly under
				// GameView; MainMenu, for example, goes in the top bar and has no field.
				GameViewBtn btn = Button<GameViewBtn>(b.parent == 0 ? bottom : b.parent == 1 ? top : view.gameObject, b.type.ToString());
				btn.gameViewBtnType = b.type;
				buttons[b.type] = btn.gameObject;
				if (b.field != null) {
					typeof(GameView).GetField(b.field).SetValue(view, btn.gameObject);
				}
			}
			view.btn_design = buttons[GameViewBtnType.DesignMenu].renderer;
			view.btn_news = buttons[GameViewBtnType.News].renderer;
			foreach (string t in new[] { "tutorBtnA", "tutorBtnB", "tutorBtnC", "tutorBtnD" }) {
				// The names join up, so the first tutorial button loads
				// "prefabs/Tutor/StaffMenututorBtnA", which Prefabs gives a TutorIcon.
				typeof(GameView).GetField(t).SetValue(view, Resources.Load("prefabs/Tutor/StaffMenu" + t));
			}
			// Fill comes after the hand-set fields, so it keeps them, and before the shown list
			// below, which reads photoTopFrame, photoBotFrame, homeBtn and the sandclock.
			Wiring.Fill(view.gameObject);
			GameObject photo = Wiring.Child<Transform>(view.gameObject, "photoPanel").gameObject;
			// One button per PhotoBtn.BtnType, named Photo/Type, each pointing at the photo
			// system.
			foreach (PhotoBtn.BtnType t in Enum.GetValues(typeof(PhotoBtn.BtnType))) {
				PhotoBtn btn = Button<PhotoBtn>(photo, "Photo/" + t);
				btn.btnType = t;
				btn.photoSystem = Find<PhotoTakingAndUploadSystem>();
			}
			photo.SetActiveRecursively(false);
			// Slots 3 and 4 (VIP name and alert) are null here, so those tween elements keep what
			// Fill gave them.
			GameObject[] shown = { top, bottom, buttons[GameViewBtnType.VIP_OK], null, null, photo, view.photoTopFrame, view.photoBotFrame,
				view.homeBtn, view.gui3d_neighbourSandclock.gameObject, view.neighbourBtn };
			for (int i = 0; i < shown.Length; i++) {
				if (shown[i] != null) {
					view.tweenElement[i].mainObject = shown[i];
				}
			}
		}

		/// <summary>A tappable UI object: component T, a collider and a renderer, on the UI layer.</summary>
		private static T Button<T> (GameObject parent, string name) where T : Component
		{
			// Button adds only the collider and renderer; the layer pass at the end of Store moves
			// it onto the UI layer unless its root is a world object.
			T c = Wiring.Child<T>(parent, name);
			c.gameObject.AddComponent<BoxCollider>();
			c.gameObject.AddComponent<Renderer>();
			return c;
		}

		// The systems whose parts (texts, buttons) are shown in a dialog: they move into its content.
		private static readonly Dictionary<GameDialogPanelType, Type> _dialogParts = new Dictionary<GameDialogPanelType, Type> {
			{ GameDialogPanelType.QuestDialog, typeof(QuestDialogViewController) }, { GameDialogPanelType.NewsDialog, typeof(NewsSystem) },
			{ GameDialogPanelType.OptionsDialog, typeof(OptionsController) }, { GameDialogPanelType.VIPSelectionDialog, typeof(VIPDialogController) },
		};

		/// <summary>A dialog named after its type: content (texts, Yes/No/Close buttons named "Type/Yes"...) shown by its tween.</summary>
		private static GameDialogPanel Dialog (GameObject parent, GameDialogPanelType type)
		{
			// The panel is named after its type, such as "QuestDialog", and its buttons
			// "QuestDialog/Yes", "QuestDialog/No" and "QuestDialog/Close".
			GameDialogPanel panel = Wiring.Child<GameDialogPanel>(parent, type.ToString());
			panel.panelType = type;
			GameObject content = panel.contentContainer = Wiring.Child<GameDialogInfo>(panel.gameObject, "content").gameObject;
			// The content's tween scales it between full size and a tenth, with transitionTime
			// 0.3.
			panel.tweenElement = new TweenElement { mainObject = content, scaleOrgSize = Vector3.one, scaleMinSize = Vector3.one * 0.1f, transitionTime = 0.3f };
			foreach (var (name, manage) in new[] { ("Yes", GameDialogPanel_Button.ManageType.Yes), ("No", GameDialogPanel_Button.ManageType.No), ("Close", GameDialogPanel_Button.ManageType.Quit) }) {
				Button<GameDialogPanel_Button>(content, type + "/" + name).manageType = manage;
			}
			// The dialogs' own controllers: on the panel where the game gets them by GetComponent, else in the content.
			switch (type) {
				case GameDialogPanelType.LevelUpDialog:
					// Each amount stands under its icon, shown and hidden with it.
					LevelUpDialogController levelUp = panel.gameObject.AddComponent<LevelUpDialogController>();
					levelUp.coinsText = Wiring.Child<TextMesh>(levelUp.coinsIcon = Wiring.Child<Transform>(content, "coinsIcon").gameObject, "coinsText");
					levelUp.pCoinsText = Wiring.Child<TextMesh>(levelUp.pCoinsIcon = Wiring.Child<Transform>(content, "pCoinsIcon").gameObject, "pCoinsText");
					Button<LevelUpDialogBtn>(content, type + "/Ok");
					break;
				case GameDialogPanelType.ProductLevelUpDialog:
					panel.gameObject.AddComponent<ProductLevelUpDialog>();
					break;
				case GameDialogPanelType.MainMenuDialog:
					Button<MainMenuBtn>(content, type + "/Options");
					// The main menu gets two buttons: Options, and VIPGallery, which has
					// toVIPGallery set.
					Button<MainMenuBtn>(content, type + "/VIPGallery").toVIPGallery = true;
					break;
				case GameDialogPanelType.OptionsDialog:
					foreach (OptionsBtnType option in Enum.GetValues(typeof(OptionsBtnType))) {
						Button<OptionsBtn>(content, type + "/" + option).optionsBtnType = option;
					}
					Button<MainMenuBtn>(content, type + "/Facebook").toFacebookOptions = true;
					VersionUDIDSwitcher version = Button<VersionUDIDSwitcher>(content, type + "/Version");
					// The version button shows its text on its own TextMesh.
					version.tm_version = version.gameObject.AddComponent<TextMesh>();
					break;
				case GameDialogPanelType.FacebookOptionsPanel:
					// Its Close is a FacebookOptionsBtn, in place of the dialogs' own.
					UnityEngine.Object.DestroyImmediate(content.GetComponentsInChildren<GameDialogPanel_Button>().Last().gameObject);
					// Every option button shares the single State text.
					TextMesh state = Wiring.Child<TextMesh>(content, type + "/State");
					foreach (FacebookOptionsBtnType b in Enum.GetValues(typeof(FacebookOptionsBtnType))) {
						FacebookOptionsBtn btn = Button<FacebookOptionsBtn>(content, type + "/" + b);
						btn.facebookOptionsBtnType = b;
						btn.tm_state = state;
					}
					break;
				case GameDialogPanelType.QuestDialog:
					Button<QuestBtn>(content, type + "/Refresh").questBtnType = QuestBtnType.RefreshQuest;
					// Three quest bars, displayQuestBar0 to displayQuestBar2, inside the quest
					// dialog's content.
					Find<QuestDialogViewController>().displayQuestBar = Enumerable.Range(0, 3).Select(i => Wiring.Child<QuestViewController>(content, "displayQuestBar" + i)).ToList();
					break;
				case GameDialogPanelType.QuestCompleteDialog:
					Find<QuestDialogViewController>().displayCompleteQuest = Wiring.Child<QuestViewController>(content, "displayCompleteQuest");
					break;
				case GameDialogPanelType.VIPInfoDialog:
					Button<VIPDIalogBtn>(content, "VIP/InfoPageClose").vipDialogBtn = VIPDialogBtnType.InfoPageClose;
					break;
				case GameDialogPanelType.VIPSelectionDialog:
					Button<VIPDIalogBtn>(content, "VIP/SelectionPageClose").vipDialogBtn = VIPDialogBtnType.SelectionPageClose;
					break;
				case GameDialogPanelType.SalesTutor:
					// The button to the shop's item, its label on it.
					SalesTutorDialogInfo sales = content.AddComponent<SalesTutorDialogInfo>();
					sales.button = Button<TutorBtn>(content, type + "/" + TutorBtnType.ToTarget).gameObject;
					sales.btnText = Wiring.Child<TextMesh>(sales.button, "btnText");
					break;
				case GameDialogPanelType.NotEnoughCoinsDialog:
					Button<ConvertGameCoinsBtn>(content, type + "/Convert").convertGameCoinsBtnType = ConvertGameCoinsBtnType.CustomPack;
					break;
				case GameDialogPanelType.ConventCoinsDialog:
				case GameDialogPanelType.ConvertCoinsDialog_Kindle:
					// Both coin dialogs get six buttons, Pack0 to Pack5, whose types are 0 to 5
					// cast to ConvertGameCoinsBtnType.
					for (int i = 0; i < 6; i++) {
						Button<ConvertGameCoinsBtn>(content, type + "/Pack" + i).convertGameCoinsBtnType = (ConvertGameCoinsBtnType)i;
					}
					break;
				case GameDialogPanelType.PurchaseDialog:
				case GameDialogPanelType.AndroidOfferWall:
					foreach (PurchaseBtnType b in Enum.GetValues(typeof(PurchaseBtnType))) {
						// True when both sides agree: PurchaseDialog takes the values below
						// Offer1, and AndroidOfferWall takes Offer1 and the ones after it.
						if ((type == GameDialogPanelType.PurchaseDialog) == (b < PurchaseBtnType.Offer1)) {
							Button<PurchaseBtn>(content, type + "/" + b).purchaseBtnType = b;
						}
					}
					break;
				case GameDialogPanelType.ExpendAreaDialog:
					ExpandAreaDialogController area = content.AddComponent<ExpandAreaDialogController>();
					area.coinsBuyBtn = Button<ExpandAreaBuyBtn>(content, type + "/BuyByCoins").gameObject;
					area.premiumCoinsBtn = Button<ExpandAreaBuyBtn>(content, type + "/BuyByPremiumCoins").gameObject;
					// Only the premium button's type is set here; the coins button keeps the type
					// it already has.
					area.premiumCoinsBtn.GetComponent<ExpandAreaBuyBtn>().expandAreaBuyBtnType = ExpandAreaBuyBtnType.BuyByPremiumCoins;
					break;
			}
			return panel;
		}

		// The books: their parts inside the book object (shown and hidden with it), their buttons named "Book/Part".
		private static void Books (ProductBookController productBook)
		{
			// The staff book takes the staff controller's other children and a Close button; its
			// page buttons step -1 and +1.
			StaffBookController staff = Find<StaffBookController>();
			Into(staff.staffBook, staff.transform);
			Button<StaffBookBtn>(staff.staffBook, "StaffBook/Close");
			staff.previousPage.GetComponent<StaffBookBtn>().pageStep = -1;
			staff.nextPage.GetComponent<StaffBookBtn>().pageStep = 1;
			staff.previousPage.name = "StaffBook/Previous";
			staff.nextPage.name = "StaffBook/Next";
			for (int i = 0; i < staff.staffSelections.Length; i++) {
				StaffSelection card = staff.staffSelections[i];
				foreach (var (btn, type) in new[] { (card.hireBtn, StaffSelectionBtnType.Hire), (card.trainBtn, StaffSelectionBtnType.Train),
					(card.onDutyBtn, StaffSelectionBtnType.Duty), (card.refillPowerBtn, StaffSelectionBtnType.Recover), (card.wakeUpBtn, StaffSelectionBtnType.WakeUp) }) {
					btn.GetComponent<StaffSelectionBtn>().staffSelectionBtnType = type;
					// Card buttons are named Staff<i>/<type>, such as "Staff0/Hire" or
					// "Staff1/WakeUp".
					btn.name = "Staff" + i + "/" + type;
				}
				// A button's price and currency icons are shown and hidden with it, the sleeping text with its timer.
				Into(card.sleepingTimer, card.sleepingText.transform);
				Into(card.hireBtn, card.hirePriceText.transform, card.hireByCoinIcon.transform, card.hireByPCoinIcon.transform);
				Into(card.trainBtn, card.trainPriceText.transform, card.trainByCoinIcon.transform, card.trainByPCoinIcon.transform);
				Into(card.refillPowerBtn, card.refillPriceText.transform, card.recoverByCoinIcon.transform, card.recoverByPCoinIcon.transform);
			}

			Into(productBook.productBook, productBook.transform);
			// The three extra buttons are made with the name "x" and are renamed by type in the
			// loop below, as ProductBook/Close, ProductBook/AddCoins and ProductBook/AddPoints.
			var pageButtons = new[] { (productBook.previousPage, ProductBookBtnType.PreviousPage), (productBook.nextPage, ProductBookBtnType.NextPage),
				(Button<ProductBookBtn>(productBook.productBook, "x").gameObject, ProductBookBtnType.Close),
				(Button<ProductBookBtn>(productBook.productBook, "x").gameObject, ProductBookBtnType.AddCoins),
				(Button<ProductBookBtn>(productBook.productBook, "x").gameObject, ProductBookBtnType.AddPoints) };
			foreach (var (btn, type) in pageButtons) {
				ProductBookBtn b = btn.GetComponent<ProductBookBtn>();
				b.productBookBtnType = type;
				b.productBookController = productBook;
				btn.name = "ProductBook/" + type;
			}
			for (int i = 0; i < productBook.productSelection.Length; i++) {
				productBook.productSelection[i].name = "ProductBook/Product" + i;
			}
			for (int i = 0; i < productBook.categorySelection.Length; i++) {
				productBook.categorySelection[i].GetComponent<ProductBookPageBtn>().page = i;
				productBook.categorySelection[i].name = "ProductBook/Category" + i;
			}
			// The open button asks for the "Book_Stove" book.
			Button<OpenProductBookBtn>(productBook.gameObject, "OpenProductBook").productBookType = "Book_Stove";
			// The book starts hidden, with everything already moved into it.
			productBook.productBook.SetActiveRecursively(false);

			InventorySystem inventory = Find<InventorySystem>();
			// The item slots move into the inventory book; each learns its index and is named
			// Inventory/Slot0 to Inventory/Slot5.
			Into(inventory.inventoryBook, inventory.itemSlots.Select(slot => slot.transform).ToArray());
			for (int i = 0; i < inventory.itemSlots.Length; i++) {
				inventory.itemSlots[i].slotIndex = i;
				inventory.itemSlots[i].name = "Inventory/Slot" + i;
			}
			foreach (InventoryBtn.BtnType type in Enum.GetValues(typeof(InventoryBtn.BtnType))) {
				if (type != InventoryBtn.BtnType.Slot) {
					// Slot buttons exist already and are skipped; ToggleBook goes on the
					// inventory's own object, every other type inside the book.
					Button<InventoryBtn>(type == InventoryBtn.BtnType.ToggleBook ? inventory.gameObject : inventory.inventoryBook, "Inventory/" + type).btnType = type;
				}
			}
			// The selected item panel's buttons are Rotate, Store and Sell, the external item
			// panel's Rotate, Buy and Place, named for example "SelectedItem/Sell".
			foreach (var (panel, name, types) in new[] {
				(inventory.selectedItemPanel, "SelectedItem/", new[] { FurishingItemPanel_ButtonType.Rotate, FurishingItemPanel_ButtonType.Store, FurishingItemPanel_ButtonType.Sell }),
				(inventory.externalItemPanel, "ExternalItem/", new[] { FurishingItemPanel_ButtonType.Rotate, FurishingItemPanel_ButtonType.Buy, FurishingItemPanel_ButtonType.Place }) }) {
				for (int i = 0; i < types.Length; i++) {
					panel.btn[i].GetComponent<FurnishingItemPanel_Button>().furishingItemPanel_BtnType = types[i];
					panel.btn[i].name = name + types[i];
				}
			}
		}

		/// <summary>
		/// A manage panel (appliance or counter) named after the state it manages: content with its buttons named
		/// "Panel/Action", hidden until the game shows it.
		/// </summary>
		private static void ManagePanel<TPanel, TButton, TType> (GameObject parent, string name, Action<TPanel> setType, Action<TButton, TType> setButton, params TType[] buttons)
			where TPanel : Component where TButton : Component
		{
			TPanel panel = Wiring.Child<TPanel>(parent, name);
			setType(panel);
			GameObject content = Wiring.Child<Transform>(panel.gameObject, "content").gameObject;
			// Set through reflection, so TPanel must have public fields named contentContainer and
			// tweenElement.
			typeof(TPanel).GetField("contentContainer").SetValue(panel, content);
			typeof(TPanel).GetField("tweenElement").SetValue(panel, new TweenElement { mainObject = content });
			foreach (TType t in buttons) {
				TButton button = Button<TButton>(content, name + "/" + t);
				setButton(button, t);
				// Each button is filled as it is made; the panel is filled after them, then its
				// other children move into the content, which starts hidden.
				Wiring.Fill(button.gameObject);
			}
			Wiring.Fill(panel.gameObject);
			Into(content, panel.transform);
			content.SetActiveRecursively(false);
		}

		/// <summary>Moves the other children of the root (or the given parts) into the book object.</summary>
		private static void Into (GameObject book, params Transform[] parts)
		{
			// A single part that is the book's own parent stands for all its other children:
			// Into(content, panel.transform) moves every child of panel except content. Any other
			// parts are each put under the book.
			if (parts.Length == 1 && parts[0] == book.transform.parent) {
				parts = parts[0].Cast<Transform>().Where(t => t != book.transform).ToArray();
			}
			foreach (Transform part in parts) {
				part.parent = book.transform;
			}
		}

		/// <summary>Shows the walls (and their props) on one side, or the opposite ones, as the camera faces.</summary>
		private static FaceCamCheckEnabler WallChecker (Store store, string name, Transform cam, GameObject walls, GameObject props, GameObject opposite, GameObject oppositeProps)
		{
			FaceCamCheckEnabler checker = Wiring.Child<FaceCamCheckEnabler>(store.gameObject, name);
			checker.camera = cam;
			checker.container = walls;
			checker.associatedContainers = new[] { props };
			// The other side's walls and props, switched the opposite way to this side.
			checker.oppositeContainers = new[] { opposite, oppositeProps };
			return checker;
		}

		private static T Find<T> () where T : UnityEngine.Object
		{
			// The first loaded object of type T, or null when there is none.
			return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
		}

		private static void PathGrid (Store store, string name, bool facility)
		{
			PathGridComponent grid = new GameObject(name).AddComponent<PathGridComponent>();
			ObstacleGridComponent obstacles = grid.gameObject.AddComponent<ObstacleGridComponent>();
			PathTerrainComponent terrain = grid.gameObject.AddComponent<PathTerrainComponent>();
			// The obstacle and terrain components both point at the grid on their own object.
			obstacles.m_pathGrid = terrain.m_pathGrid = grid;
			if (facility) {
				store.gridComponent_facilityCheck = grid;
				store.obstalceGridComponent_facilityCheck = obstacles;
				store.pathTerrainComponent_facilityCheck = terrain;
			} else {
				store.gridComponent = grid;
				store.obstacleGridComponent = obstacles;
				store.pathTerrainComponent = terrain;
			}
		}

		private static GridSystem Grid (FurnishingSystem furnishing, string id)
		{
			GridSystem grid = Wiring.Child<GridSystem>(furnishing.gameObject, "GridSystem_" + id);
			grid.ID = id;
			// Walls and wall decorations stand only on the edge cells.
			grid.autoGenUnavailableGridsMode = id == "Wall" ? GridSystem.AutoGenerateUnavailableGridsMode.CenterGrids : GridSystem.AutoGenerateUnavailableGridsMode.None;
			return grid;
		}
	}
}
