using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Prices, experience and selling of market items, the product creator slots unlocked per level,
/// and buying an area expansion.
/// </summary>
public class MarketSystem {

#region Member
	public static event Action<GameObject> OnItemSold;
	public static event Action<GameObject> OnItemSellingDenied;

	private static string _UnlockSlotReqDataPath = "XML/UnlockSlotReqData";
	private static string _OwnExpansionSaveFile = "OwnExpansionDatas_versioned.xml";
	private static Dictionary<int, UnlockSlotReqData> _UnlockSlotReqDatas;
#endregion


#region Data
	/// <summary>
	/// Keyed by player level.
	/// </summary>
	public static Dictionary<int, UnlockSlotReqData> UnlockSlotReqDatas {
		get {
			if (_UnlockSlotReqDatas == null) {
				_UnlockSlotReqDatas = new Dictionary<int, UnlockSlotReqData>();
				foreach (UnlockSlotReqData usrd in GameSerializer.DeserializeObject2<List<UnlockSlotReqData>>(((TextAsset)Resources.Load(_UnlockSlotReqDataPath)).text)) {
					_UnlockSlotReqDatas[usrd.level] = usrd;
				}
			}
			return _UnlockSlotReqDatas;
		}
	}

	public static int GetBuyPrice(string categoryIndex, string itemIndex, CurrencyType ct) {
		MarketItemData mid = InventorySystem.MarketingItemDatas[GameData.GetFullItemID(categoryIndex, itemIndex)];
		return (int)(ct == CurrencyType.PremiumCoin ? mid.buyPremiumPrice : mid.buyPrice);
	}

	public static int GetSellPrice(GameObject go) {
		ItemData id = go.GetComponent<ItemData>();
		return (int)InventorySystem.MarketingItemDatas[GameData.GetFullItemID(id.categoryIndex, id.itemIndex)].sellPrice;
	}

	public static int GetItemExpGranted(string categoryIndex, string itemIndex) {
		return InventorySystem.MarketingItemDatas[GameData.GetFullItemID(categoryIndex, itemIndex)].itemExp;
	}

	/// <summary>
	/// A product creator takes one of the slots the player's level has unlocked; with every slot
	/// in use the player is told so and it is refused.
	/// </summary>
	public static bool CheckProductCreatorSlot(string categoryIndex) {
		if (categoryIndex != "6" || Store.GetNumActiveProductCreators() < GameData.CurrentPlayerData.ownProductCreatorSlot)
			return true;

		GameController.ShowManagePanel(GameDialogPanelType.MsgDialog2, "All your appliance slots are in use!", "Level up to unlock another slot.");
		return false;
	}
#endregion


#region Selling
	/// <summary>
	/// Asks to confirm; only market items can be sold.
	/// </summary>
	public static void ClickedSellItem(GameObject go) {
		ItemData id = go.GetComponent<ItemData>();
		if (!InventorySystem.MarketingItemDatas.ContainsKey(GameData.GetFullItemID(id.categoryIndex, id.itemIndex))) {
			ToastController.ShowToast("This item cannot be sold.");
			if (OnItemSellingDenied != null)
				OnItemSellingDenied(go);
			return;
		}

		GameController.ShowManagePanel(GameDialogPanelType.SellingDialog, "Sell " + id.name + "?",
		                               "You will get " + GetSellPrice(go) + " coins.", delegate { sellItem(go); }, null);
	}

	private static void sellItem(GameObject go) {
		if (GameController.SellItem(go)) {
			if (OnItemSold != null)
				OnItemSold(go);
		}
	}
#endregion


#region Expansion
	public static void clickedExpandBtn() {
		if (Store.CurrentStore.storeData.numRow < InventorySystem.MaxmiumRows) {
			AudioController.PlayOneShot(AudioController.BUTTON_CLICKED);
			GameController.ShowManagePanel(GameDialogPanelType.ExpendAreaDialog);
		}
	}

	/// <summary>
	/// Pays the expansion item's price (coins, else premium coins) and grows the store to the
	/// blueprint's size; a price the player cannot cover opens the matching not-enough dialog.
	/// </summary>
	public static void ConfirmExpandArea(string categoryIndex, string itemIndex, bool closeDialog) {
		MarketItemData mid = InventorySystem.MarketingItemDatas[GameData.GetFullItemID(categoryIndex, itemIndex)];
		bool paid;
		if (mid.buyPrice > 0) {
			paid = GameController.SpendCoins(CurrencyType.BasicCoin, (int)mid.buyPrice);
			if (!paid)
				GameController.ShowManagePanel(GameDialogPanelType.NotEnoughCoinsDialog, (int)mid.buyPrice - GameData.CurrentPlayerData.basicCoins);
		} else {
			paid = GameController.SpendCoins(CurrencyType.PremiumCoin, (int)mid.buyPremiumPrice);
			if (!paid)
				GameController.ShowManagePanel(GameDialogPanelType.NotEnoughPremiumCoinsDialog);
		}

		if (closeDialog)
			GameController.CloseManagePanel(GameDialogPanelType.ExpendAreaDialog);
		if (!paid)
			return;

		ExpansionBluePrint ebp = InventorySystem.ExpansionBluePrints.Find(e => e.categoryIndex == categoryIndex && e.itemIndex == itemIndex);
		Store.CurrentStore.expandArea(ebp.rows - Store.CurrentStore.storeData.numRow);

		List<string> owned = null;
		if (File.Exists(CrossPlatformManager.DocumentRoot() + _OwnExpansionSaveFile))
			owned = ServerSyncController.GetInstanceFromVersionedSave<List<string>>(_OwnExpansionSaveFile);
		if (owned == null)
			owned = new List<string>();
		owned.Add(GameData.GetFullItemID(categoryIndex, itemIndex));
		GameSerializer.SerializeObject(owned, CrossPlatformManager.DocumentRoot() + _OwnExpansionSaveFile, true);

		GameController.GainExp(mid.itemExp);
		GameController.SaveAllStoreSettings(false);
		GameController.updateAudioControllerPos();
		GameView.UpdateExpandAreaBtn();
	}
#endregion
}
