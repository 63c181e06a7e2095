/*
 * Boots cafés whose saved StoreData is edited between two runs and checks customers, payments,
 * bonus coins, VIPs, offline earnings and the open or closed state. Cafe boots once past the
 * tutorial, quits, lets the edit change Store.CurrentStore, writes its store data to
 * storeData_versioned.xml and boots again with the same options, so the second run loads the edit.
 * Stock adds a product pool on the first counter's cell, and Paid counts OnCustomerPaid events
 * during an action, unsubscribing in finally so a failing action leaves no handler on the static
 * event.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Issue 5: the café runs from its saved StoreData: the path checks open or close it, customers come, sit, are
	// served and pay, bonus coins drop and are picked up, offline earnings are paid on the next start.
	public class CafeTests
	{
		/// <summary>A café past the tutorial, quit as the host quits, its saved StoreData changed by edit, started again.</summary>
		private static Host.Game Cafe (Action<Store> edit)
		{
			Host.Options options = TestGame.NewOptions();
			using (Host.Game first = TestGame.BootPastTutorial(options)) {
				first.Quit();
				// The edit runs after Quit and before the explicit serialize below, so its changes
				// end up in the file the second boot reads.
				edit(Store.CurrentStore);
				GameSerializer.SerializeObject<StoreData>(Store.CurrentStore.storeData, CrossPlatformManager.DocumentRoot() + "storeData_versioned.xml", true);
			}
			return TestGame.Boot(options);
		}

		private static void Stock (Store store)
		{
			GridObject counter = store.GetComponentsInChildren<ProductCounter>()[0].GetComponent<GridObject>();
			// Quantity 30 is the baseline that later asserts compare with to tell that stock was
			// sold.
			store.storeData.productPoolDatas.Add(new ProductPoolData { poolCategoryIndex = "9", poolItemIndex = "0",
				lifeCycleCategoryIndex = "8", lifeCycleItemIndex = "0", quantity = 30, col = counter.occupyingGrids[0].col, row = counter.occupyingGrids[0].row });
		}

		private static int Paid (Action run)
		{
			int paid = 0;
			Action<Customer> onPaid = c => paid++;
			Customer.OnCustomerPaid += onPaid;
			try { run(); } finally { Customer.OnCustomerPaid -= onPaid; }
			return paid;
		}

		[Fact]
		public void CustomersComeSitAreServedAndPayAndTheSavesFollow ()
		{
			using (Host.Game game = Cafe(Stock)) {
				Assert.Equal(StoreState.Running, Store.CurrentStore.state);
				int coins = GameData.CurrentPlayerData.basicCoins;
				string shown = null;
				Assert.True(Paid(() => shown = TestGame.Play(game, "wait 90", "show tm_basicCoins")) > 0);
				Assert.True(GameData.CurrentPlayerData.basicCoins > coins);
				Assert.Contains("tm_basicCoins: " + GameData.CurrentPlayerData.basicCoins, shown);
				// Pausing is expected to write the saves, so the versioned files read below
				// reflect the sold stock and the current coin count.
				Engine.Pause(true);
				Assert.True(ServerSyncController.GetInstanceFromVersionedSave<StoreData>("storeData_versioned.xml").productPoolDatas[0].quantity < 30);
				Assert.Equal(GameData.CurrentPlayerData.basicCoins, ServerSyncController.GetInstanceFromVersionedSave<PlayerData>("playerData_versioned.xml").basicCoins);
				Assert.Empty(Engine.Errors);
			}
		}

		[Fact]
		public void WithOneSeatTheOtherCustomersLeaveForLackOfSeats ()
		{
			// Drops every category "1" item on row 5 or column 2; the test expects one chair to
			// remain, so the other customers find no seat.
			using (Host.Game game = Cafe(s => { Stock(s); s.storeData.parkingItemDatas.RemoveAll(p => p.categoryIndex == "1" && (p.row == 5 || p.col == 2)); })) {
				int left = 0;
				Action<Customer> onLeft = c => left++;
				Customer.OnCustomerLeftDueToNotEnoughSeats += onLeft;
				TestGame.Play(game, "wait 60");
				Customer.OnCustomerLeftDueToNotEnoughSeats -= onLeft;
				Assert.Equal(1, Store.CurrentStore.initialNumAvailableChairs);
				Assert.True(left >= 2);
			}
		}

		[Fact]
		public void TheFifthPayingCustomerDropsABonusCoinAndTappingItPaysIt ()
		{
			using (Host.Game game = Cafe(Stock)) {
				// Setting the served count to 4 makes the next payment the fifth; the loop then
				// runs 1 s steps, at most 90, until a "coins" object appears.
				GameData.GameStatisticsDatas.numCustomersServed = 4;
				Assert.True(Paid(() => { for (int i = 0; i < 90 && Host.Game.FindActive("coins") == null; i++) Engine.Run(1f); }) > 0);
				int coins = GameData.CurrentPlayerData.basicCoins;
				// Tapping the coin pays through the pickup, not through a customer, so no
				// OnCustomerPaid fires while the balance rises by exactly 10.
				Assert.Equal(0, Paid(() => TestGame.Play(game, "tap coins")));
				Assert.Equal(coins + 10, GameData.CurrentPlayerData.basicCoins);
				Assert.Null(Host.Game.FindActive("coins"));
			}
		}

		[Fact]
		public void AVIPComesWithItsEffectsAndIsIntroducedUntilOK ()
		{
			using (Host.Game game = Cafe(Stock)) {
				Customer vip = null;
				// Steps one second at a time, at most 80 s, until some customer carries vipData.
				for (int i = 0; i < 80 && vip == null; i++) {
					Engine.Run(1f);
					vip = Store.CurrentStore.customers.FirstOrDefault(c => c.vipData != null);
				}
				Assert.NotNull(vip);
				Assert.Equal(vip.vipData.customerGenerationFreqMultiplier, Store.CurrentStore.customerGenerationFreqMultiplier);
				Assert.Contains(vip.vipData.vipName, TestGame.Play(game, "wait 9", "show"));
				Assert.True(VIPSystem.IsVIPViewOn);
				TestGame.Play(game, "tap VIP_OK");
				Assert.False(VIPSystem.IsVIPViewOn);
			}
		}

		[Fact]
		public void AStockedCafeLeftForAnHourPaysOfflineEarningsOnTheNextStart ()
		{
			int coins = 0;
			using (Host.Game game = Cafe(s => {
				Stock(s);
				// Moving lastLogoutTime an hour back and saving makes the second boot see an hour
				// away; coins is read after that save, so earned counts only what the new start
				// pays.
				GameData.CurrentPlayerData.lastLogoutTime = GameData.CurrentPlayerData.lastLogoutTime.AddHours(-1);
				GameController.SavePlayerData();
				coins = GameData.CurrentPlayerData.basicCoins;
			})) {
				int earned = GameData.CurrentPlayerData.basicCoins - coins;
				Assert.True(earned > 0);
				Assert.Contains("description1: " + earned, TestGame.Play(game, "show OfflineEarning"));
				Assert.True(Store.CurrentStore.nonEmptyProductCounters[0].productPool.quantity < 30);
			}
		}

		[Fact]
		public void TheOfflineCoinsForTheTimeAwayDropOnceThoughTheGameIsResumedWhileTheyDrop ()
		{
			using (Host.Game game = TestGame.BootPastTutorial()) {
				int dropped = 0;
				Action<int> count = n => dropped += n;
				GenOfflineRewardSystem.OnOfflineRewardsCreated += count;
				// 1000 s since the last pickable drop; the test expects 11 coins in total although
				// the offline reward is requested twice.
				GameData.PickableDatas.lastTimeGenPickableItem = DateTime.Now.AddSeconds(-1000);
				// At launch Start and the unpause callback each ask for the coins, one right after the other.
				Engine.Pause(false);
				// The second call is the unpause callback right after Start; a second drop would
				// raise dropped above 11.
				Engine.Pause(false);
				TestGame.Play(game, "wait 3");
				GenOfflineRewardSystem.OnOfflineRewardsCreated -= count;
				Assert.Equal(11, dropped);
			}
		}

		[Fact]
		public void TheMarketHeaderNamesEveryCategory ()
		{
			using (Host.Game game = TestGame.BootPastTutorial()) {
				string shown = TestGame.Play(game, "wait 5", "tap MsgDialog/Close", "tap DesignMenu");
				// Eight NextCategory taps walk through the market; each header shown must name a
				// category, never a bare number after "Market: ".
				for (int i = 0; i < 8; i++) {
					shown += TestGame.Play(game, "tap Inventory/NextCategory", "show tm_category");
				}
				Assert.Contains("Market: Tables", shown);
				Assert.DoesNotMatch(@"Market: \d", shown);
			}
		}

		[Fact]
		public void APathBlockedFromTheDoorKeepsTheStoreClosed ()
		{
			using (Host.Game game = Cafe(s => {
				// Eight category "7" items fill row 1, columns 0 to 7, which is expected to cut
				// every path from the door.
				for (int col = 0; col < 8; col++) {
					s.storeData.parkingItemDatas.Add(new ParkingItemData { categoryIndex = "7", itemIndex = "0", col = col, row = 1 });
				}
			})) {
				Assert.False(Store.CurrentStore.canOpenStore);
				Assert.NotEqual(StoreState.Running, Store.CurrentStore.state);
				Assert.Empty(Store.CurrentStore.availableHostTables);
				Assert.Contains("Your cafe is closed.", TestGame.Play(game, "show"));
			}
		}
	}
}
