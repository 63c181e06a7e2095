/*
 * Drives the cooking flow in a booted game through scripted taps and waits, then checks the
 * stove's dish state, the coin and exp balances, the counter's plate pool and the saved files. The
 * helpers build on each other. Act taps an appliance. Start uses Act to open the book, pick a
 * recipe and put it into Waiting. InstantFinish skips the wait with premium coins. Serve chains
 * Start, InstantFinish and two more Acts so the dish goes through Prepared and onto the counter.
 * Each test boots its own game inside a using block, so the game is disposed when the test ends.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Issue: products - the book, cooking at an appliance, its manage panels, the counters, the stars' exp.
	public class ProductTests
	{
		/// <summary>
		/// The tests rely on creator index 0 being the appliance that the "creator_stove" taps
		/// reach.
		/// </summary>
		private static ProductCreator Stove { get { return Store.CurrentStore.productCreators[0]; } }
		private static ProductCounter Counter { get { return Object.FindObjectOfType<ProductCounter>(); } }
		/// <summary>
		/// This reads null when the stove holds no life cycle, so Assert.Null(Dish) means the dish
		/// has left the stove. The check uses Unity's bool conversion, so a destroyed cycle also
		/// reads as null.
		/// </summary>
		private static ProductLifeCycleState? Dish { get { return Stove.productLifeCycle ? Stove.productLifeCycle.state : (ProductLifeCycleState?)null; } }

		/// <summary>Taps the appliance again (selecting it first if needed), so it takes its action, and lets the bar fill.</summary>
		private static void Act (Host.Game game, string name = "creator_stove")
		{
			// The selection state is read before tapping. Without this check, an appliance that is
			// already selected would take its action twice.
			if (!Host.Game.FindActive(name).GetComponent<ActionSelectableItem>().isSelected) {
				TestGame.Play(game, "tap " + name);
			}
			TestGame.Play(game, "tap " + name, "wait 2");
		}

		/// <summary>Opens the stove's book, picks the recipe and taps it into the Waiting stage.</summary>
		private static void Start (Host.Game game, int product = 0)
		{
			Act(game);
			// The first Act opened the book on the empty stove. The Act after the pick is the tap
			// that moves the dish into Waiting, as the assertion checks.
			TestGame.Play(game, "tap ProductBook/Product" + product, "wait 2");
			Act(game);
			Assert.Equal(ProductLifeCycleState.Waiting, Dish);
		}

		/// <summary>Opens the Waiting dish's panel and finishes it at once, paying premium coins.</summary>
		private static void InstantFinish (Host.Game game)
		{
			// Exactly the fee is added before paying it, so the tap succeeds whatever the balance
			// and the premium balance ends where it started. For example, 5 coins become 5 + fee,
			// then 5 again.
			GameController.AddCoins(CurrencyType.PremiumCoin, ProductCreator.InstantFinishProductCreationFee);
			// Tapping the Waiting dish opens its panel, whose "Waiting/" button the next step
			// taps.
			Act(game);
			TestGame.Play(game, "tap Waiting/InstantFinishProductCreation");
		}

		/// <summary>Cooks the recipe at once and serves it onto the counter.</summary>
		private static void Serve (Host.Game game, int product = 0)
		{
			Start(game, product);
			InstantFinish(game);
			// The first Act takes the finished dish to Prepared and the second moves it onto the
			// counter, as the first test checks step by step.
			Act(game);
			Act(game);
			Assert.Null(Dish);
		}

		[Fact]
		public void ADishCookedFromTheBookEndsOnACounterWithTheFeePaidTheExpGainedAndTheSavesWritten ()
		{
			using (Host.Game game = TestGame.Boot()) {
				Start(game);
				// The recipe fee is charged when cooking starts, not when the dish is served, and
				// the first exp point already arrives at this stage.
				Assert.Equal(490, GameData.CurrentPlayerData.basicCoins);
				Assert.Equal(1, GameData.CurrentPlayerData.playerExp);
				// This lets the cooking time run out by itself, the path that InstantFinish skips.
				TestGame.Play(game, "wait 30");
				Assert.Equal(ProductLifeCycleState.WaitCompleted, Dish);
				Act(game);
				Assert.Equal(ProductLifeCycleState.Prepared, Dish);
				Act(game);
				Assert.Null(Dish);
				// A truthy productPool means a plate pool now sits on the counter.
				Assert.True(Counter.productPool);
				// Serving raises exp from the 1 gained at the start to 5.
				Assert.Equal(5, GameData.CurrentPlayerData.playerExp);
				Assert.Equal(1, ProductSystem.CurrentProductDrillDatas["8_0"]);
				// Reading the versioned save files, not memory, proves the pool and the exp were
				// written to disk. The store save must hold exactly one pool, with quantity 4.
				Assert.Equal(4, Assert.Single(ServerSyncController.GetInstanceFromVersionedSave<StoreData>("storeData_versioned.xml").productPoolDatas).quantity);
				Assert.Equal(5, ServerSyncController.GetInstanceFromVersionedSave<PlayerData>("playerData_versioned.xml").playerExp);
				Assert.Empty(Engine.Errors);
			}
		}

		[Fact]
		public void TheBookOpensFromItsButtonSwitchesTabsAndPagesAndCloses ()
		{
			using (Host.Game game = TestGame.BootPastTutorial()) {
				// Play returns the text of the final "show", so both tab and paging taps run
				// before the book is read.
				string book = TestGame.Play(game, "tap OpenProductBook", "tap ProductBook/Category1", "tap ProductBook/NextPage", "tap ProductBook/PreviousPage", "show productBook");
				Assert.Contains("productName: Cupcakes", book);
				Assert.Contains("categoryTitle: Dishes", book);
				// Paging does not change the tab: the category stays at 1, as tapped.
				Assert.Equal(1, Object.FindObjectOfType<ProductBookController>().currentCategory);
				TestGame.Play(game, "tap ProductBook/Close");
				Assert.False(Object.FindObjectOfType<ProductBookController>().productBook.active);
				Assert.Empty(Engine.Errors);
			}
		}

		[Fact]
		public void ARecipeTooDearShowsTheNotEnoughCoinsDialogAndCooksNothing ()
		{
			using (Host.Game game = TestGame.BootPastTutorial()) {
				// The past-tutorial balance is 500 (the level-up test counts from 500), so 5 coins
				// are left. That is below the recipe's fee of 10, and the assertion checks that no
				// fee was taken.
				GameController.SpendCoins(CurrencyType.BasicCoin, 495);
				Act(game);
				TestGame.Play(game, "tap ProductBook/Product0", "wait 1");
				Assert.True(TestGame.Shown(GameDialogPanelType.NotEnoughCoinsDialog));
				Assert.Null(Dish);
				Assert.Equal(5, GameData.CurrentPlayerData.basicCoins);
			}
		}

		[Fact]
		public void InstantFinishSkipsTheWaitForPremiumCoinsElseOffersThePurchaseDialog ()
		{
			using (Host.Game game = TestGame.BootPastTutorial()) {
				Start(game);
				// Spending 5 leaves no premium coins, so the first instant-finish tap cannot pay
				// and must leave the dish Waiting.
				GameController.SpendCoins(CurrencyType.PremiumCoin, 5);
				Act(game);
				TestGame.Play(game, "tap Waiting/InstantFinishProductCreation");
				Assert.Equal(ProductLifeCycleState.Waiting, Dish);
				Assert.True(TestGame.Shown(GameDialogPanelType.PurchaseDialog));
				TestGame.Play(game, "tap PurchaseDialog/Close");
				// InstantFinish tops up exactly the fee, so this tap succeeds and the balance
				// returns to 0.
				InstantFinish(game);
				Assert.Equal(ProductLifeCycleState.WaitCompleted, Dish);
				Assert.Equal(0, GameData.CurrentPlayerData.premiumCoins);
				Assert.Empty(Engine.Errors);
			}
		}

		[Fact]
		public void ADishLeftPastItsVoidTimeIsVoidedThenRecoveredOrRemoved ()
		{
			using (Host.Game game = TestGame.BootPastTutorial()) {
				Start(game);
				InstantFinish(game);
				// Setting the void time to now makes the next check void the finished dish. The
				// short wait gives that check a frame.
				Stove.productLifeCycle.voidDateTime = TimeManager.GetCurrentDateTime();
				TestGame.Play(game, "wait 0.1");
				Assert.Equal(ProductLifeCycleState.Voided, Dish);
				Act(game);
				TestGame.Play(game, "tap Voided/RecoverVoidedProduct");
				Assert.Equal(ProductLifeCycleState.WaitCompleted, Dish);
				// InstantFinish left the premium balance unchanged, so this 0 shows what
				// recovering the dish charged.
				Assert.Equal(0, GameData.CurrentPlayerData.premiumCoins);

				Stove.productLifeCycle.voidDateTime = TimeManager.GetCurrentDateTime();
				// No separate wait is needed here: Act's own "wait 2" lets the void check run
				// before the Voided panel is tapped.
				Act(game);
				TestGame.Play(game, "tap Voided/RemoveProduct");
				Assert.Null(Dish);
				Assert.Empty(Engine.Errors);
			}
		}

		[Fact]
		public void ADishWithNoFreeCounterStaysPreparedAndSaysSo ()
		{
			using (Host.Game game = TestGame.BootPastTutorial()) {
				// The level is raised before Serve because this test picks book entry 1. The
				// counter's pool then records index "1".
				GameData.CurrentPlayerData.playerLevel = 2;
				Serve(game, 1);
				Assert.Equal("1", Counter.productPool.lifeCycleItemIndex);
				Start(game);
				InstantFinish(game);
				Act(game);
				// Exp is read once the second dish is Prepared. An unchanged value after the next
				// Act shows that nothing is paid unless the dish reaches a counter.
				int exp = GameData.CurrentPlayerData.playerExp;
				Act(game);
				Assert.Equal(ProductLifeCycleState.Prepared, Dish);
				Assert.Equal(exp, GameData.CurrentPlayerData.playerExp);
				Assert.True(TestGame.Shown(GameDialogPanelType.MsgDialog2));
				Assert.Empty(Engine.Errors);
			}
		}

		[Fact]
		public void ARecipeServedPastItsFirstThresholdShowsItsLevelUpDialogAndPaysItsGifts ()
		{
			using (Host.Game game = TestGame.BootPastTutorial()) {
				// Seeding the served count at 2 makes this one serve cross the recipe's first
				// threshold.
				ProductSystem.CurrentProductDrillDatas["8_0"] = 2;
				Serve(game);
				Assert.Contains("productLevel: Lv 1", TestGame.Play(game, "show ProductLevelUpDialog"));
				// Coins are 500 minus the 10 fee plus the 50 gift. Exp is the usual 5 from serving
				// plus 5 more.
				Assert.Equal((500 - 10 + 50, 5 + 5), (GameData.CurrentPlayerData.basicCoins, GameData.CurrentPlayerData.playerExp));
				Assert.Empty(Engine.Errors);
			}
		}

		[Fact]
		public void CustomersTakePlatesUntilThePoolIsEmpty ()
		{
			using (Host.Game game = TestGame.BootPastTutorial()) {
				Serve(game);
				int coins = GameData.CurrentPlayerData.basicCoins;
				// The loop polls in 5-second steps, at most 20 times (100 s of game time), and
				// stops as soon as the pool is gone.
				for (int i = 0; i < 20 && Counter.productPool; i++) {
					TestGame.Play(game, "wait 5");
				}
				// Unity's overloaded == treats a destroyed pool as null, which Assert.Null would
				// not.
				Assert.True(Counter.productPool == null);
				Assert.Contains(Counter, Store.CurrentStore.emptyProductCounters);
				Assert.True(GameData.CurrentPlayerData.basicCoins > coins);
			}
		}

		[Fact]
		public void ACounterIsClearedFromItsManagePanel ()
		{
			using (Host.Game game = TestGame.BootPastTutorial()) {
				Serve(game);
				// Acting on the counter opens its manage panel rather than the stove's.
				Act(game, "counter_basic");
				TestGame.Play(game, "tap ProductPoolManagement/ClearCounter");
				Assert.True(Counter.productPool == null);
				Assert.False(ProductCounter.ManagePanelMaps[ProductCounterManageType.ProductPoolManagement].contentContainer.active);
				Assert.Contains(Counter, Store.CurrentStore.emptyProductCounters);
				Assert.Empty(Engine.Errors);
			}
		}

		[Fact]
		public void EachStarPaysAFifthOfTheExpOverTheStepsThePreparedOneTheRestAndOneStepDoesNotDivideByZero ()
		{
			using (TestGame.BootPastTutorial()) {
				// The life cycle is built outside any appliance and Start is called by hand, since
				// no frame runs to call it.
				ProductLifeCycle plc = GameController.Instantiate("8", "1").GetComponent<ProductLifeCycle>();
				plc.Start();
				// A star at the first step brings exp to 1.
				RewardStarCreator.CreateRewardStar(Vector3.zero, plc);
				Assert.Equal(1, GameData.CurrentPlayerData.playerExp);
				// Moving the index past the last progress step makes the next star the prepared
				// one, which pays the rest. The total, written as 8 - 1, is 7, so this star adds
				// 6.
				plc.changeCycleIndex(plc.productProgresses.Length);
				RewardStarCreator.CreateRewardStar(Vector3.zero, plc);
				Assert.Equal(8 - 1, GameData.CurrentPlayerData.playerExp);
				// With a single step, this is the test name's division-by-zero case. The expected
				// 7 + 2 shows the star still pays, adding 2.
				plc.productProgresses = new[] { ProductLifeCycleState.Waiting };
				plc.changeCycleIndex(0);
				RewardStarCreator.CreateRewardStar(Vector3.zero, plc);
				Assert.Equal(7 + 2, GameData.CurrentPlayerData.playerExp);
			}
		}
	}
}
