/*
 * The scene's single InventorySystem registers itself in Awake, and the static methods reach the
 * book through it. The market tables load from Resources once, on first use of any of the four
 * data properties. Storage counts load lazily from the versioned save and go back to disk only
 * through SaveInventoryItemStoreDatas. The book's view state is the tab, category number and page.
 * listItems builds the list from that state, showPage clamps the page and fills _pageItems, and
 * selectSlot picks from that list by slot number.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The market book of design mode: lists market items and stored items by category, hands the
/// chosen one to the FurnishingSystem, keeps the storage counts and shows the item panels.
/// </summary>
public class InventorySystem : MonoBehaviour {

#region Member
	/// <summary>
	/// Arguments are category index and item index; raised by selectSlot on the market tab only
	/// after the slot and level checks pass.
	/// </summary>
	public static event Action<string, string> OnMarketItemSelected;
	/// <summary>
	/// Raised for a storage slot, with no level check.
	/// </summary>
	public static event Action<string, string> OnInventoryStorageSelected;
	public static event Action<InventoryDisplayMode> OnInventoryDisplayModeChanged;
	public static event Action OnInventoryBookOpen;
	public static event Action OnInventoryBookClose;

	/// <summary>
	/// The preset pair is consumed by OpenMarketInventoryWithSelectedCategory and then set back to
	/// -1 and empty, meaning no preset.
	/// </summary>
	public static int PresetCategoryIndex = -1;
	public static string PresetItemIndex = string.Empty;
	/// <summary>
	/// Static so it holds without an instance; Reset puts it back to Close.
	/// </summary>
	public static InventoryDisplayMode CurrentInventoryDisplayMode = InventoryDisplayMode.Close;

	public GameObject inventoryBook;
	public GameObject inventoryStatsPanel;
	public TextMesh tm_basicCoins;
	public TextMesh tm_premiumCoins;
	public TextMesh tm_category;
	public TextMesh tm_page;
	/// <summary>
	/// Its length is the page size; slot i shows _pageItems[i].
	/// </summary>
	public InventoryBtn[] itemSlots;
	// Selected panel buttons: 0 Rotate, 1 Store, 2 Sell. External panel buttons: 0 Rotate, 1 Buy, 2 Place.
	public FurnishingItemPanel_Controller selectedItemPanel;
	public FurnishingItemPanel_Controller externalItemPanel;
	/// <summary>
	/// Category index strings in turn order; NextCategory and PrevCategory wrap around this array.
	/// </summary>
	public string[] categories = new string[]{"0", "1", "2", "3", "4", "5", "6", "7"};

	private static string _MarketDataPath = "XML/MarketItemData";
	private static string _ExpansionDataPath = "XML/ExpansionBluePrint";
	private static string _StoreSaveFile = "InventoryStoreDatas_versioned.xml";

	private static InventorySystem _Instance;
	/// <summary>
	/// Keyed by the full item ID from GameData.GetFullItemID; a later duplicate entry overwrites an
	/// earlier one.
	/// </summary>
	private static Dictionary<string, MarketItemData> _MarketingItemDatas;
	private static Dictionary<string, MarketItemData> _ExpansionMarketDatas;
	private static List<ExpansionBluePrint> _ExpansionBluePrints;
	private static int _MaxmiumRows;
	/// <summary>
	/// Counts keyed by full item ID; ReleaseStoreItem removes an entry when it reaches 0.
	/// </summary>
	private static SerializableDictionary<string, int> _StoreItems;

	private bool _isMarket = true;
	private int _categoryNo;
	private int _page;
	/// <summary>
	/// The current page's items in slot order, rebuilt by each showPage.
	/// </summary>
	private List<MarketItemData> _pageItems = new List<MarketItemData>();
#endregion


#region Data
	public static Dictionary<string, MarketItemData> MarketingItemDatas {
		get { LoadMarketDatas(); return _MarketingItemDatas; }
	}

	/// <summary>
	/// Keys "rows_cols_coins" and "rows_cols_premiumCoins": the expansion to that size bought with
	/// coins or with premium coins.
	/// </summary>
	public static Dictionary<string, MarketItemData> ExpansionMarketDatas {
		get { LoadMarketDatas(); return _ExpansionMarketDatas; }
	}

	public static List<ExpansionBluePrint> ExpansionBluePrints {
		get { LoadMarketDatas(); return _ExpansionBluePrints; }
	}

	public static int MaxmiumRows {
		get { LoadMarketDatas(); return _MaxmiumRows; }
	}

	private static void LoadMarketDatas() {
		// A non-null item table means every field below is already loaded.
		if (_MarketingItemDatas != null)
			return;

		_MarketingItemDatas = new Dictionary<string, MarketItemData>();
		foreach (MarketItemData mid in GameSerializer.DeserializeObject2<List<MarketItemData>>(((TextAsset)Resources.Load(_MarketDataPath)).text)) {
			_MarketingItemDatas[GameData.GetFullItemID(mid.categoryIndex, mid.itemIndex)] = mid;
		}

		_ExpansionMarketDatas = new Dictionary<string, MarketItemData>();
		_ExpansionBluePrints = GameSerializer.DeserializeObject2<List<ExpansionBluePrint>>(((TextAsset)Resources.Load(_ExpansionDataPath)).text);
		_MaxmiumRows = 0;
		foreach (ExpansionBluePrint ebp in _ExpansionBluePrints) {
			// Each blueprint must name a market item, as the dictionary indexer throws on a
			// missing key.
			MarketItemData mid = _MarketingItemDatas[GameData.GetFullItemID(ebp.categoryIndex, ebp.itemIndex)];
			// A blueprint of 8 rows and 6 cols whose item has buyPrice 500 gives key "8_6_coins";
			// with buyPrice 0 it gives "8_6_premiumCoins".
			_ExpansionMarketDatas[ebp.rows + "_" + ebp.cols + (mid.buyPrice > 0 ? "_coins" : "_premiumCoins")] = mid;
			// This ends as the largest blueprint row count, or 0 with no blueprints.
			_MaxmiumRows = Mathf.Max(_MaxmiumRows, ebp.rows);
		}
	}

	private static SerializableDictionary<string, int> StoreItems {
		get {
			if (_StoreItems == null) {
				// A missing file, or a save that reads as null, leaves an empty dictionary.
				if (File.Exists(CrossPlatformManager.DocumentRoot() + _StoreSaveFile))
					_StoreItems = ServerSyncController.GetInstanceFromVersionedSave<SerializableDictionary<string, int>>(_StoreSaveFile);
				if (_StoreItems == null)
					_StoreItems = new SerializableDictionary<string, int>();
			}
			return _StoreItems;
		}
	}

	public static void Reset() {
		// Dropping the cache makes the next access reload storage from the save; market tables
		// stay loaded.
		_StoreItems = null;
		PresetCategoryIndex = -1;
		PresetItemIndex = string.Empty;
		CurrentInventoryDisplayMode = InventoryDisplayMode.Close;
	}
#endregion


#region Storage
	public static bool HaveStoreItem(string fullItemID) {
		// ContainsKey is checked first so an unknown ID gives false rather than an exception.
		return StoreItems.ContainsKey(fullItemID) && StoreItems[fullItemID] > 0;
	}

	/// <summary>
	/// Only market items go to storage; anything else (a door wall, a staff) is refused.
	/// </summary>
	public static bool StoreItem(string categoryIndex, string itemIndex) {
		string id = GameData.GetFullItemID(categoryIndex, itemIndex);
		if (!MarketingItemDatas.ContainsKey(id))
			return false;

		// Goes through GiftItem, so a new ID starts from 0 and becomes 1.
		GiftItem(id, 1);
		return true;
	}

	public static void ReleaseStoreItem(string categoryIndex, string itemIndex) {
		string id = GameData.GetFullItemID(categoryIndex, itemIndex);
		// Releasing an ID that is not stored does nothing.
		if (HaveStoreItem(id)) {
			StoreItems[id]--;
			if (StoreItems[id] == 0)
				StoreItems.Remove(id);
		}
	}

	/// <summary>
	/// Adds to the in-memory count only; nothing is written until SaveInventoryItemStoreDatas.
	/// </summary>
	public static void GiftItem(string fullItemID, int amount) {
		if (!StoreItems.ContainsKey(fullItemID))
			StoreItems[fullItemID] = 0;
		StoreItems[fullItemID] += amount;
	}

	public static void SaveInventoryItemStoreDatas() {
		// Written as a versioned save, so it is encrypted, its version is bumped and its upload is
		// queued.
		GameSerializer.SerializeObject(StoreItems, CrossPlatformManager.DocumentRoot() + _StoreSaveFile, true);
	}

	public static void FinishBoughtOrPlaceMarketItem() {
		if (_Instance) {
			// Redraws the page, so counts and lock labels change, and then the coin totals.
			_Instance.showPage();
			_Instance.updateStats();
		}
	}
#endregion


#region Book
	void Awake() {
		_Instance = this;
		// All panels start hidden until the book is opened.
		inventoryBook.SetActiveRecursively(false);
		inventoryStatsPanel.SetActiveRecursively(false);
		selectedItemPanel.gameObject.SetActiveRecursively(false);
		externalItemPanel.gameObject.SetActiveRecursively(false);
	}

	void OnDestroy() {
		// Only this object's own registration is cleared, so an instance that registered later in
		// its Awake keeps its place.
		if (_Instance == this)
			_Instance = null;
	}

	public static void OpenMarketInventory() {
		// Needs both Store.CurrentStore and a live instance.
		Store.CurrentStore.vipSystem.disableVIPSetting();

		_Instance._isMarket = true;
		// The display change draws the page, so the market tab must be set first. The category and
		// page are kept from the last opening.
		ChangeInventoryDisplayMode(InventoryDisplayMode.HalfDisplay);

		if (OnInventoryBookOpen != null)
			OnInventoryBookOpen();

		_Instance.updateStats();
		TutorSystem.ShowGameTips(TipsType.DesignModeExpTips);
	}

	/// <summary>
	/// Opens the book on PresetCategoryIndex, at the page holding PresetItemIndex.
	/// </summary>
	public static void OpenMarketInventoryWithSelectedCategory() {
		InventorySystem inv = _Instance;
		// A preset not in categories, such as -1, gives -1, and the book keeps its previous
		// category and page.
		int no = Array.IndexOf(inv.categories, PresetCategoryIndex.ToString());
		if (no >= 0) {
			inv._categoryNo = no;
			inv._isMarket = true;
			int index = inv.listItems().FindIndex(m => m.itemIndex == PresetItemIndex);
			// An item that is not found (-1) goes to page 0. With 6 slots, index 13 gives page 2,
			// which holds items 12 to 17.
			inv._page = Mathf.Max(0, index) / inv.itemSlots.Length;
		}
		// The preset is cleared either way, so a later plain opening is not affected.
		PresetCategoryIndex = -1;
		PresetItemIndex = string.Empty;

		OpenMarketInventory();
	}

	public static void CloseInventory() {
		ChangeInventoryDisplayMode(InventoryDisplayMode.Close);
		if (OnInventoryBookClose != null)
			OnInventoryBookClose();
	}

	public static void ChangeInventoryDisplayMode(InventoryDisplayMode idm) {
		CurrentInventoryDisplayMode = idm;
		if (_Instance) {
			// NotDisplayed and Close both hide the book, and showPage then returns early.
			_Instance.inventoryBook.SetActiveRecursively(idm == InventoryDisplayMode.HalfDisplay);
			_Instance.showPage();
		}

		// Raised even when there is no instance.
		if (OnInventoryDisplayModeChanged != null)
			OnInventoryDisplayModeChanged(idm);
	}

	public static void ClickedBtn(InventoryBtn btn) {
		InventorySystem inv = _Instance;
		switch (btn.btnType) {
		case InventoryBtn.BtnType.Slot:
			inv.selectSlot(btn.slotIndex);
			return;
		case InventoryBtn.BtnType.NextPage:
			// The page may go out of range here; showPage clamps it. On the last of 3 pages,
			// NextPage gives 3 and is clamped to 2.
			inv._page++;
			break;
		case InventoryBtn.BtnType.PrevPage:
			inv._page--;
			break;
		case InventoryBtn.BtnType.NextCategory:
			// With 8 categories, 7 wraps to 0.
			inv._categoryNo = (inv._categoryNo + 1) % inv.categories.Length;
			inv._page = 0;
			break;
		case InventoryBtn.BtnType.PrevCategory:
			// Adding Length first keeps the value non-negative: 0 gives (0+8-1)%8 = 7.
			inv._categoryNo = (inv._categoryNo + inv.categories.Length - 1) % inv.categories.Length;
			inv._page = 0;
			break;
		case InventoryBtn.BtnType.MarketTab:
		case InventoryBtn.BtnType.StorageTab:
			inv._isMarket = btn.btnType == InventoryBtn.BtnType.MarketTab;
			inv._page = 0;
			break;
		case InventoryBtn.BtnType.ToggleBook:
			// From Close this also gives HalfDisplay.
			ChangeInventoryDisplayMode(CurrentInventoryDisplayMode == InventoryDisplayMode.HalfDisplay ?
			                           InventoryDisplayMode.NotDisplayed : InventoryDisplayMode.HalfDisplay);
			return;
		case InventoryBtn.BtnType.Close:
			CloseInventory();
			return;
		}
		inv.showPage();
	}

	private List<MarketItemData> listItems() {
		string cat = categories[_categoryNo];
		List<MarketItemData> items = new List<MarketItemData>();
		if (_isMarket) {
			foreach (MarketItemData mid in MarketingItemDatas.Values) {
				if (mid.categoryIndex == cat && mid.inventoryItemType != InventoryItemType.Staff)
					items.Add(mid);
			}
			// Sorted by unlock level and then by ordinal item index, so "10" comes before "9".
			items.Sort((a, b) => a.lvUnlock != b.lvUnlock ? a.lvUnlock.CompareTo(b.lvUnlock) : string.CompareOrdinal(a.itemIndex, b.itemIndex));
		} else {
			// Kept in dictionary order with no sort; each stored key must be in the market table,
			// or the indexer throws.
			foreach (KeyValuePair<string, int> kvp in StoreItems) {
				MarketItemData mid = MarketingItemDatas[kvp.Key];
				if (mid.categoryIndex == cat && kvp.Value > 0)
					items.Add(mid);
			}
		}
		return items;
	}

	/// <summary>
	/// The page is drawn only while the book shows; its slots are hidden with it.
	/// </summary>
	private void showPage() {
		if (CurrentInventoryDisplayMode != InventoryDisplayMode.HalfDisplay)
			return;

		List<MarketItemData> items = listItems();
		// Ceiling division with a floor of 1: 13 items on 6 slots give (13+5)/6 = 3 pages, and 0
		// items give 1 page ("1/1").
		int numPages = Mathf.Max(1, (items.Count + itemSlots.Length - 1) / itemSlots.Length);
		_page = Mathf.Clamp(_page, 0, numPages - 1);

		ItemGenericData catName = GameData.GetItemGenericData(categories[_categoryNo], "name");
		tm_category.text = (_isMarket ? "Market: " : "Storage: ") + (catName != null ? catName.name : categories[_categoryNo]);
		tm_page.text = (_page + 1) + "/" + numPages;

		_pageItems.Clear();
		for (int i = 0; i < itemSlots.Length; i++) {
			int index = _page * itemSlots.Length + i;
			bool has = index < items.Count;
			// Items fill slots from the first, so only trailing slots are hidden and _pageItems
			// stays aligned with slot numbers.
			itemSlots[i].gameObject.SetActiveRecursively(has);
			if (!has)
				continue;

			MarketItemData mid = items[index];
			_pageItems.Add(mid);
			string id = GameData.GetFullItemID(mid.categoryIndex, mid.itemIndex);
			string text = GameData.GetItemGenericData(id).name + "\n";
			// The second line shows the stored count, the unlock level, or a coin price; a
			// buyPrice of 0 shows the premium price in diamonds.
			if (!_isMarket)
				text += "x" + StoreItems[id];
			else if (mid.lvUnlock > GameData.CurrentPlayerData.playerLevel)
				text += "Unlock at Lv " + mid.lvUnlock;
			else
				text += mid.buyPrice > 0 ? mid.buyPrice + " Coins" : mid.buyPremiumPrice + " Diamonds";
			itemSlots[i].label.text = text;
		}
	}

	private void selectSlot(int slot) {
		// slotIndex indexes the list filled by the last showPage.
		MarketItemData mid = _pageItems[slot];
		// Category "6" items are refused on both tabs once every unlocked slot is in use; the
		// check shows its own dialog.
		if (!MarketSystem.CheckProductCreatorSlot(mid.categoryIndex))
			return;
		if (_isMarket) {
			// Locked market items only give a toast; storage items skip the level check.
			if (mid.lvUnlock > GameData.CurrentPlayerData.playerLevel) {
				ToastController.ShowToast("Unlock at Lv " + mid.lvUnlock + "!");
				return;
			}
			if (OnMarketItemSelected != null)
				OnMarketItemSelected(mid.categoryIndex, mid.itemIndex);
		} else {
			if (OnInventoryStorageSelected != null)
				OnInventoryStorageSelected(mid.categoryIndex, mid.itemIndex);
		}
	}

	public void updateStats() {
		tm_basicCoins.text = GameData.CurrentPlayerData.basicCoins.ToString();
		tm_premiumCoins.text = GameData.CurrentPlayerData.premiumCoins.ToString();
	}
#endregion


#region Panels
	public static void ShowInventoryStatsPanel(bool b) {
		// Like the other panel methods, this needs a live instance.
		_Instance.inventoryStatsPanel.SetActiveRecursively(b);
	}

	public static void ShowSelectedItemPanel(bool b) {
		ShowSelectedItemPanel(b, false);
	}

	public static void ShowSelectedItemPanel(bool b, bool rotatable) {
		_Instance.selectedItemPanel.gameObject.SetActiveRecursively(b);
		// Button 0 is Rotate, shown according to rotatable.
		if (b)
			_Instance.selectedItemPanel.switchBtn(0, rotatable);
	}

	public static void ShowExternalItemPanel(bool b) {
		ShowExternalItemPanel(b, false, false);
	}

	public static void ShowExternalItemPanel(bool b, bool isMarket, bool rotatable) {
		_Instance.externalItemPanel.gameObject.SetActiveRecursively(b);
		if (b) {
			_Instance.externalItemPanel.switchBtn(0, rotatable);
			// Exactly one of Buy (button 1, market) and Place (button 2, storage) is switched on.
			_Instance.externalItemPanel.switchBtn(1, isMarket, true);
			_Instance.externalItemPanel.switchBtn(2, !isMarket, true);
		}
	}
#endregion
}
