/*
 * Checks player progression in booted games: tutorial steps driven by taps, tips, exp for several
 * levels at once, quests and the news pages. Tests reach their state through Play scripts, direct
 * calls on the static systems, FinishSteps to jump into the tutorial, or reflection on one private
 * quest handler. Most assertions read the shown text that Play returns together with the player
 * data the actions changed.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Issue 9, first half: experience and level-up, quests, tutorial and tips, news.
	public class ProgressionTests
	{
		/// <summary>
		/// Each step from 0 to upTo - 1 is checked and then marked finished, in that order. With
		/// upTo 0 nothing happens; with 11 the tutorial continues from step 11.
		/// </summary>
		static void FinishSteps (int upTo)
		{
			for (int step = 0; step < upTo; step++) {
				TutorSystem.CheckTutorFinish(step);
				TutorSystem.FinishedTutorStep(step);
			}
		}

		[Fact]
		public void AFreshPlayerIsTaughtToCookByTaps ()
		{
			using (Host.Game game = TestGame.Boot()) {
				Assert.Contains("Tap the stove to cook", TestGame.Play(game, "wait 2", "show"));
				// Two taps are needed on the stove, the first only selecting it. After the recipe
				// is picked, the tutorial stands at step 2.
				string shown = TestGame.Play(game, "tap creator_stove", "tap creator_stove", "wait 2", "tap ProductBook/Product0", "wait 2", "show");
				Assert.Equal(2, TutorSystem.checkCurrentTutorStep());
				Assert.Contains("Cooking takes a little time", shown);
				Assert.Empty(Engine.Errors);
			}
		}

		[Fact]
		public void TheHudTutorialRunsFromTheEventThroughTheStaffBookToItsEnd ()
		{
			using (Host.Game game = TestGame.Boot()) {
				FinishSteps(11);
				// Shortening tutorStepWait to 1 second lets the short waits below cover each
				// step's delay.
				Object.FindObjectOfType<GameView>().tutorStepWait = 1f;
				TestGame.Play(game, "wait 2", "tap event_0", "wait 4");
				Assert.Contains("Staff get tired", TestGame.Play(game, "show StaffMenu"));
				TestGame.Play(game, "wait 4", "tap StaffMenu", "tap Staff0/Recover");
				// Recovering the tired staff member is what brings the tutorial to step 17.
				Assert.Equal(17, TutorSystem.checkCurrentTutorStep());
				Assert.Contains("Tutorial Finish!", TestGame.Play(game, "tap StaffBook/Close", "show MsgDialog"));
				Assert.True(TutorSystem.FinishedAllTutor());
				Assert.Empty(Engine.Errors);
			}
		}

		[Fact]
		public void TipsWaitForTheTutorialAndOnceOnlyTipsShowOnce ()
		{
			using (Host.Game game = TestGame.Boot()) {
				// On a fresh boot the tutorial is running, so this tip is held back.
				TutorSystem.ShowGameTips(TipsType.NotEnoughSeats);
				Assert.DoesNotContain("more tables", TestGame.Play(game, "wait 0.5", "show ToastController"));
				// Passing true makes this a once-only tip, and it shows even mid-tutorial.
				TutorSystem.ShowGameTips(TipsType.StaffUpgradeTips, true);
				Assert.Contains("productivity", TestGame.Play(game, "wait 0.5", "show ToastController"));
				// Waiting 10 seconds lets the first toast go, so the repeat below can only be
				// absent because it was already shown.
				TestGame.Play(game, "wait 10");
				TutorSystem.ShowGameTips(TipsType.StaffUpgradeTips, true);
				Assert.DoesNotContain("productivity", TestGame.Play(game, "wait 0.5", "show ToastController"));
			}
		}

		[Fact]
		public void ExpForSeveralLevelsAtOnceShowsOneDialogWithAllGifts ()
		{
			using (Host.Game game = TestGame.BootPastTutorial()) {
				// 300 exp lifts the player to level 5 at once. The single dialog sums the gifts:
				// 500 coins brings the balance from 500 to 1000, and 2 premium coins bring it from
				// 5 to 7.
				GameController.GainExp(300);
				string dialog = TestGame.Play(game, "wait 1", "show LevelUpDialog");
				Assert.Contains("coinsText: 500", dialog);
				Assert.Contains("pCoinsText: 2", dialog);
				Assert.Equal(5, GameData.CurrentPlayerData.playerLevel);
				Assert.Equal((1000, 7), (GameData.CurrentPlayerData.basicCoins, GameData.CurrentPlayerData.premiumCoins));
				// The creator slots must reach at least what level 5 unlocks.
				Assert.True(GameData.CurrentPlayerData.ownProductCreatorSlot >= MarketSystem.UnlockSlotReqDatas[5].UnlockProductCreator);
				// After Ok an empty show result means no further level-up dialog is queued.
				Assert.Equal("", TestGame.Play(game, "tap LevelUpDialog/Ok", "show LevelUpDialog"));
			}
		}

		[Fact]
		public void HiringStaffCompletesTheQuestAndPaysItsRewards ()
		{
			using (Host.Game game = TestGame.BootPastTutorial()) {
				Assert.Contains("progressingText: 0/1", TestGame.Play(game, "tap MsgDialog/Close", "tap Quest", "show QuestDialog"));
				// The 500 added coins make the hire affordable, so the quest can complete.
				GameController.AddCoins(CurrencyType.BasicCoin, 500);
				string shown = TestGame.Play(game, "tap QuestDialog/Close", "tap StaffMenu", "tap Staff1/Hire", "show QuestCompleteDialog");
				Assert.Contains("Hire a new staff", shown);
				Assert.Equal((7, 20), (GameData.CurrentPlayerData.premiumCoins, GameData.CurrentPlayerData.playerExp));
				Assert.True(QuestSystem.IsQuestCompleted("q_hire_staff"));
			}
		}

		[Fact]
		public void QuestRulesRefreshForCoinsItemRewardsAndTheOpenButton ()
		{
			using (Host.Game game = TestGame.BootPastTutorial()) {
				// The quest dialog is opened through its controller directly, not by a tap.
				Object.FindObjectOfType<QuestDialogViewController>().clickedBtn(QuestBtnType.OpenQuestDialog);
				Assert.Contains("Buy a wooden chair", TestGame.Play(game, "show QuestDialog"));
				// Advancing "Buying" for "1_0" completes the chair quest, paying 50 coins (500 to
				// 550) and the "3_0" item.
				QuestSystem.AdvanceActiveQuestsProgressWithTargetID("Buying", "1_0", 1);
				Assert.Equal(550, GameData.CurrentPlayerData.basicCoins);
				Assert.True(InventorySystem.HaveStoreItem("3_0"));
				// A refresh at 550 coins is refused. After adding 450 the balance is 1000, and the
				// confirmed refresh takes all of it.
				TestGame.Play(game, "tap QuestCompleteDialog/Close", "tap QuestDialog/Refresh");
				Assert.True(TestGame.Shown(GameDialogPanelType.NotEnoughCoinsDialog));
				GameController.AddCoins(CurrencyType.BasicCoin, 450);
				TestGame.Play(game, "tap NotEnoughCoinsDialog/Close", "tap QuestDialog/Refresh", "tap YesNoPanel/Yes");
				Assert.Equal(0, GameData.CurrentPlayerData.basicCoins);
			}
		}

		[Fact]
		public void BuyingTheChairPutsTheNextQuestInItsBar ()
		{
			using (Host.Game game = TestGame.BootPastTutorial()) {
				// The chair is bought through the real inventory flow, so the quest chain moves on
				// by itself.
				string shown = TestGame.Play(game, "wait 5", "tap MsgDialog/Close", "tap DesignMenu", "tap Inventory/NextCategory", "tap Inventory/Slot0",
					"drag Floor 1 1", "tap ExternalItem/Buy", "tap QuestCompleteDialog/Close", "tap Inventory/Close", "tap Quest", "show QuestDialog");
				Assert.Contains("Pick up 3 bonus coins", shown);
				Assert.DoesNotContain("Buy a wooden chair", shown);
			}
		}

		[Fact]
		public void NewsPagesTurnAndTheirButtonLeadsToTheTarget ()
		{
			using (Host.Game game = TestGame.BootPastTutorial()) {
				Assert.Contains("Cook now", TestGame.Play(game, "tap MsgDialog/Close", "wait 1", "tap News", "show NewsDialog"));
				Assert.Contains("Meet staff", TestGame.Play(game, "tap News/NextPage", "show NewsDialog"));
				Assert.Contains("hirePriceText", TestGame.Play(game, "tap News/GoTarget", "show StaffBookController"));
				Assert.Contains("Cook now", TestGame.Play(game, "tap StaffBook/Close", "tap News", "tap News/PrevPage", "show NewsDialog"));
				// A quest news entry is appended and its page made current. initNewsPage must run
				// after currentPage is set so that GoTarget uses the new entry.
				NewsSystem.NewsDatas.Add(new NewsData { newsType = NewsType.QuestNews, newsPic = "", wordingOfNewsBtn = "Quests" });
				NewsSystem._Instance.currentPage = NewsSystem.NewsDatas.Count - 1;
				NewsSystem.initNewsPage();
				Assert.Contains("Buy a wooden chair", TestGame.Play(game, "tap News/GoTarget", "show QuestDialog"));
				Assert.Empty(Engine.Errors);
			}
		}

		[Fact]
		public void TheFirstCustomersVisitIsStepsNineAndTenSoTheWholeTutorialPlaysByTaps ()
		{
			using (Host.Game game = TestGame.Boot()) {
				TestGame.Play(game, "wait 2", "tap creator_stove", "tap creator_stove", "wait 2", "tap ProductBook/Product0", "wait 2",
					"tap creator_stove", "tap creator_stove", "wait 2", "tap creator_stove", "tap creator_stove", "wait 2",
					"tap Waiting/InstantFinishProductCreation", "tap creator_stove", "wait 2", "tap creator_stove", "wait 2",
					"tap StaffMenu", "tap StaffBook/Close");
				// Steps 9 and 10 are the first customer's visit, so exactly one customer is
				// present at this point.
				Assert.Equal(9, TutorSystem.checkCurrentTutorStep());
				Assert.Single(Store.CurrentStore.customers);
				int coins = GameData.CurrentPlayerData.basicCoins;
				// 60 seconds lets that visit finish, moving the tutorial to step 11 and paying
				// coins.
				TestGame.Play(game, "wait 60");
				Assert.Equal(11, TutorSystem.checkCurrentTutorStep());
				Assert.True(GameData.CurrentPlayerData.basicCoins > coins);
				Object.FindObjectOfType<GameView>().tutorStepWait = 1f;
				TestGame.Play(game, "tap event_0", "wait 8", "tap StaffMenu", "tap Staff0/Recover");
				Assert.Contains("Tutorial Finish!", TestGame.Play(game, "tap StaffBook/Close", "show MsgDialog"));
				// Once the tutorial ends, new customers keep arriving.
				TestGame.Play(game, "tap MsgDialog/Close", "wait 12");
				Assert.NotEmpty(Store.CurrentStore.customers);
				Assert.Empty(Engine.Errors);
			}
		}

		[Fact]
		public void CookingInTheStoveCategoryAdvancesAStoveQuest ()
		{
			using (Host.Game game = TestGame.BootPastTutorial()) {
				Quest quest = QuestSystem.GetActiveQuests()["q_cook_cupcake"];
				(quest.subType, quest.targetID) = ("0", "");
				// The private handler is invoked through reflection with a product ID and category
				// "0", standing in for a finished cooking event.
				typeof(QuestCheckingManager).GetMethod("onFinishMakeProduct", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
					.Invoke(Object.FindObjectOfType<QuestCheckingManager>(), new object[] { "Stove_Lunch", "0" });
				Assert.Equal(1, quest.numCompletedSteps);
			}
		}

		[Fact]
		public void AOnceOnlyQuestDoneWhileAllOthersAreActiveStillUpdatesTheActiveList ()
		{
			using (Host.Game game = TestGame.BootPastTutorial()) {
				// Placeholder quests are put in under these IDs so every other quest is active
				// when the chair quest completes.
				foreach (string id in new[] { "q_level_up", "q_pick_coins", "q_recover_staff" }) {
					QuestSystem.GetActiveQuests()[id] = new Quest { ID = id };
				}
				SerializableDictionary<string, Quest> updated = null;
				System.Action<SerializableDictionary<string, Quest>> onUpdated = quests => updated = quests;
				QuestSystem.OnActiveQuestsUpdated += onUpdated;
				// The handler is removed in finally, so a throw cannot leave it on the static
				// event for later tests.
				try {
					QuestSystem.AdvanceActiveQuestsProgressWithTargetID("Buying", "1_0", 1);
				} finally {
					QuestSystem.OnActiveQuestsUpdated -= onUpdated;
				}
				// The updated list passed to the event must no longer hold the completed chair
				// quest.
				Assert.False(updated.ContainsKey("q_buy_chair"));
			}
		}
	}
}
