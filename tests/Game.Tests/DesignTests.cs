/*
 * Exercises design mode with scripted taps and drags on a café booted past the tutorial. Design
 * advances frames until every prop is generated before closing the message dialog and opening the
 * design menu, so the items the taps name exist. Items finds placed clones through their ItemData
 * component, At matches an exact floor position and, when angle is not negative, a yaw within 0.1
 * degree, and Stored reads a count from the saved inventory file, 0 when the file or the key is
 * absent. Coin asserts start from 500 basic and 5 premium coins.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Issue 7: design mode - enter and leave it, buy, place, move, rotate, store and sell furniture, expand the café.
	public class DesignTests
	{
		/// <summary>Boots past the tutorial, waits for the café to be built and enters design mode.</summary>
		private static Host.Game Design ()
		{
			Host.Game game = TestGame.BootPastTutorial();
			while (!Store.CurrentStore.areAllPropsGenerated) {
				Engine.Frame();
			}
			TestGame.Play(game, "tap MsgDialog/Close", "tap DesignMenu");
			return game;
		}

		private static GameObject[] Items (string name)
		{
			return Object.FindObjectsOfType<ItemData>().Select(i => i.gameObject).Where(g => g.name == name + "(Clone)").ToArray();
		}

		private static bool At (string name, float x, float z, float angle = -1f)
		{
			return Items(name).Any(g => g.transform.position == new Vector3(x, 0f, z) && (angle < 0f || Mathf.Abs(g.transform.eulerAngles.y - angle) < 0.1f));
		}

		private static int Stored (string fullItemID)
		{
			var saved = ServerSyncController.GetInstanceFromVersionedSave<SerializableDictionary<string, int>>("InventoryStoreDatas_versioned.xml");
			return saved != null && saved.ContainsKey(fullItemID) ? saved[fullItemID] : 0;
		}

		[Fact]
		public void EnteringDesignModeClosesTheCafeAndHandsTheFloorToTheFurnishing ()
		{
			using (Design()) {
				Assert.Equal(GameState.InInventory, GameController.State);
				Assert.True(Store.CurrentStore.furnishingSystem.enabled);
				Assert.True(ActionSelectableItem.MasterLockAction);
				Assert.False(Store.CurrentStore.door.isOpen);
				Assert.Empty(Store.CurrentStore.customers);
				Assert.False(GameController.GetInstance().gameView.isBottomNormalPanelOn);
				Assert.Empty(Engine.Errors);
			}
		}

		[Fact]
		public void LeavingDesignModeReopensTheCafeAndSavesTheStoreAndTheStorage ()
		{
			using (Host.Game game = Design()) {
				TestGame.Play(game, "tap chair_wood", "tap SelectedItem/Store", "tap Inventory/Close");
				Assert.Equal(GameState.InProgress, GameController.State);
				Assert.False(Store.CurrentStore.furnishingSystem.enabled);
				Assert.True(GameController.GetInstance().gameView.isBottomNormalPanelOn);
				StoreData saved = ServerSyncController.GetInstanceFromVersionedSave<StoreData>("storeData_versioned.xml");
				// Storing one chair leaves three category "1" items in the saved store and one
				// "1_0" in storage; both files are expected to be written on leaving design mode.
				Assert.Equal(3, saved.parkingItemDatas.Count(p => p.categoryIndex == "1"));
				Assert.Equal(1, Stored("1_0"));
				Assert.Empty(Engine.Errors);
			}
		}

		[Fact]
		public void AMarketItemDroppedOnFreeCellsIsBoughtForCoinsOrPremiumCoinsAndRefusedWhenTheyFallShort ()
		{
			using (Host.Game game = Design()) {
				// Slot 0 of the first category holds table_wood; the purchase takes the balance
				// from 500 to 400, a price of 100.
				TestGame.Play(game, "tap Inventory/Slot0", "drag Floor 1 1", "tap ExternalItem/Buy");
				Assert.True(At("table_wood", 1f, 1f));
				Assert.Equal(400, GameData.CurrentPlayerData.basicCoins);
				// The coin robot costs 40 premium coins; the player has 5.
				TestGame.Play(game, "tap Inventory/NextCategory", "tap Inventory/NextCategory", "tap Inventory/NextCategory",
					"tap Inventory/Slot1", "drag Floor 6 1", "tap ExternalItem/Buy");
				// With 5 premium coins the robot is refused: the balance stays and the item is
				// still selected rather than placed.
				Assert.Equal(5, GameData.CurrentPlayerData.premiumCoins);
				Assert.Equal(FurnishState.SelectedObject, Store.CurrentStore.furnishingSystem.state);
				// After 40 more the same Buy goes through, and 45 minus 40 leaves 5 again; basic
				// coins stay at 400.
				GameController.AddCoins(CurrencyType.PremiumCoin, 40);
				TestGame.Play(game, "tap ExternalItem/Buy");
				Assert.Equal(5, GameData.CurrentPlayerData.premiumCoins);
				Assert.True(At("robot_coin", 6f, 1f));
				Assert.Equal(400, GameData.CurrentPlayerData.basicCoins);
			}
		}

		[Fact]
		public void AnApplianceBeyondTheSlotsIsRefusedUntilALevelUnlocksAnotherSlot ()
		{
			using (Host.Game game = Design()) {
				// Buying one appliance and then picking Slot0 again is expected to open
				// MsgDialog2, with two product creators active as the limit at this level.
				TestGame.Play(game, "tap Inventory/PrevCategory", "tap Inventory/PrevCategory", "tap Inventory/Slot0", "drag Floor 1 1", "tap ExternalItem/Buy", "tap Inventory/Slot0");
				Assert.True(TestGame.Shown(GameDialogPanelType.MsgDialog2));
				Assert.Equal(2, Store.GetNumActiveProductCreators());
				// 80 experience is expected to raise one level, which frees a third appliance
				// slot.
				GameController.GainExp(80);
				TestGame.Play(game, "tap LevelUpDialog/Ok", "tap Inventory/Slot0", "drag Floor 6 1", "tap ExternalItem/Buy");
				Assert.Equal(3, Store.GetNumActiveProductCreators());
			}
		}

		[Fact]
		public void ABoughtWallOrTileReplacesTheOldOneWhichGoesToStorage ()
		{
			using (Host.Game game = Design()) {
				TestGame.Play(game, "tap Inventory/NextCategory", "tap Inventory/NextCategory", "tap Inventory/NextCategory", "tap Inventory/NextCategory",
					"tap Inventory/Slot1", "drag Floor 7 2", "tap ExternalItem/Buy",
					"tap Inventory/NextCategory", "tap Inventory/Slot1", "drag Floor 2 2", "tap ExternalItem/Buy");
				Assert.True(At("wall_striped", 7f, 2f, 270f));
				Assert.False(At("wall_brick", 7f, 2f));
				Assert.True(At("tile_checkered", 2f, 2f));
				Assert.False(At("tile_wood", 2f, 2f));
				// Each replaced piece goes to storage once, under 4_0_0 and 5_0_0; the two
				// purchases take 55 from 500.
				Assert.Equal(1, Stored("4_0_0"));
				Assert.Equal(1, Stored("5_0_0"));
				Assert.Equal(500 - 40 - 15, GameData.CurrentPlayerData.basicCoins);
			}
		}

		[Fact]
		public void AStoredItemIsPlacedBackFromTheStorage ()
		{
			using (Host.Game game = Design()) {
				// The chair is stored, then placed back from the storage tab at 6,2 at no cost:
				// four chairs, none left in storage, coins still 500.
				TestGame.Play(game, "tap chair_wood", "tap SelectedItem/Store", "tap Inventory/StorageTab", "tap Inventory/NextCategory",
					"tap Inventory/Slot0", "drag Floor 6 2", "tap ExternalItem/Place");
				Assert.True(At("chair_wood", 6f, 2f));
				Assert.Equal(4, Items("chair_wood").Length);
				Assert.Equal(0, Stored("1_0"));
				Assert.Equal(500, GameData.CurrentPlayerData.basicCoins);
			}
		}

		[Fact]
		public void AMovedItemStaysOnFreeCellsAndGoesBackFromAnOccupiedOne ()
		{
			using (Host.Game game = Design()) {
				// Dragging to 6,1 is accepted; a later drag onto 3,3, the table's cell, is refused
				// and the chair stays at 6,1.
				TestGame.Play(game, "tap chair_wood", "drag chair_wood 6 1");
				Assert.True(At("chair_wood", 6f, 1f));
				TestGame.Play(game, "drag chair_wood 3 3");
				Assert.True(At("chair_wood", 6f, 1f));
				Assert.True(At("table_wood", 3f, 3f));
			}
		}

		[Fact]
		public void AChairTurnedOnTheWayToJustUnderAFullTurnStillDropsOnFreeCells ()
		{
			using (Host.Game game = Design()) {
				// A café saved and loaded again holds the chair's quarter turn so; turning to face the table on the way ends just under 360.
				Host.Game.FindActive("chair_wood").transform.eulerAngles = new Vector3(0f, 89.999985f, 0f);
				TestGame.Play(game, "tap chair_wood", "drag chair_wood 6 1");
				// Reaching SelectedObject means the drop at 6,1 was accepted despite the yaw just
				// under 90 degrees.
				Assert.Equal(FurnishState.SelectedObject, Store.CurrentStore.furnishingSystem.state);
				Assert.Empty(Engine.Errors);
			}
		}

		[Fact]
		public void TheCellsTintedGreenOnTheWayAreClearedOnceTheItemIsDropped ()
		{
			using (Host.Game game = Design()) {
				TestGame.Play(game, "tap chair_wood", "drag chair_wood 6 1");
				// The material's shader values sit in a private string-keyed _properties
				// dictionary, read here by reflection; green at 0.3 alpha is the tint each cell
				// must no longer hold.
				FieldInfo properties = typeof(Material).GetField("_properties", BindingFlags.NonPublic | BindingFlags.Instance);
				foreach (Renderer cell in Host.Game.FindActive("GridSystem_Ground").GetComponentsInChildren<Renderer>()) {
					Assert.NotEqual(new Color(0, 1, 0, 0.3f), ((Dictionary<string, object>)properties.GetValue(cell.material)).GetValueOrDefault("_TintColor"));
				}
			}
		}

		[Fact]
		public void OnlyAnItemOfARotatableCategoryTurns ()
		{
			using (Host.Game game = Design()) {
				// One Rotate turns the chair from its start to 180 at 2,3; the table at 3,3 keeps
				// 0 after Rotate.
				TestGame.Play(game, "tap chair_wood", "tap SelectedItem/Rotate");
				Assert.True(At("chair_wood", 2f, 3f, 180f));
				TestGame.Play(game, "tap table_wood", "tap SelectedItem/Rotate");
				Assert.True(At("table_wood", 3f, 3f, 0f));
			}
		}

		[Fact]
		public void AStoredItemLeavesTheCafeForTheStorage ()
		{
			using (Host.Game game = Design()) {
				TestGame.Play(game, "tap chair_wood", "tap SelectedItem/Store");
				Assert.Equal(3, Items("chair_wood").Length);
				Assert.True(InventorySystem.HaveStoreItem("1_0"));
				Assert.Empty(Engine.Errors);
			}
		}

		[Fact]
		public void ASoldItemIsPaidOnlyOnceTheSaleIsConfirmed ()
		{
			using (Host.Game game = Design()) {
				// Declining keeps both tables; confirming removes one and adds 50 to the 500
				// coins.
				TestGame.Play(game, "tap table_wood", "tap SelectedItem/Sell", "tap SellingDialog/No");
				Assert.Equal(2, Items("table_wood").Length);
				TestGame.Play(game, "tap table_wood", "tap SelectedItem/Sell", "tap SellingDialog/Yes");
				Assert.Single(Items("table_wood"));
				Assert.Equal(550, GameData.CurrentPlayerData.basicCoins);
			}
		}

		[Fact]
		public void TheAreaExpandsForPremiumCoinsButForCoinsOnlyFromItsLevel ()
		{
			using (Host.Game game = Design()) {
				GameController.AddCoins(CurrencyType.BasicCoin, 5000);
				// Neither tap buys: coins are refused at this level and 5 premium coins fall
				// short, so the rows stay at 8, coins at 5500, and a NotEnoughPremiumCoins dialog
				// is left to close.
				TestGame.Play(game, "tap ExpandArea", "tap ExpendAreaDialog/BuyByCoins", "tap ExpendAreaDialog/BuyByPremiumCoins");
				Assert.Equal(8, Store.CurrentStore.storeData.numRow);
				Assert.Equal(5500, GameData.CurrentPlayerData.basicCoins);
				// 35 premium coins minus the price of 30 leaves 5, and the rows grow from 8 to 9.
				GameController.AddCoins(CurrencyType.PremiumCoin, 30);
				TestGame.Play(game, "tap NotEnoughPremiumCoinsDialog/Close", "tap ExpandArea", "tap ExpendAreaDialog/BuyByPremiumCoins");
				Assert.Equal(9, Store.CurrentStore.storeData.numRow);
				Assert.Equal(5, GameData.CurrentPlayerData.premiumCoins);
				// Issue 30: the far walls move out to the new last row and column; none is left on the old one.
				Wall[] walls = Object.FindObjectsOfType<Wall>();
				// With 9 rows, the nine walls facing 180 must all sit at z = 8 and the nine facing
				// 270 at x = 8.
				Assert.Equal(Enumerable.Repeat(8f, 9), walls.Where(w => Mathf.Abs(w.transform.eulerAngles.y - 180f) < 0.1f).Select(w => Mathf.Round(w.transform.position.z)));
				Assert.Equal(Enumerable.Repeat(8f, 9), walls.Where(w => Mathf.Abs(w.transform.eulerAngles.y - 270f) < 0.1f).Select(w => Mathf.Round(w.transform.position.x)));
				Assert.Empty(Engine.Errors);
			}
		}
	}
}
