/*
 * Checks the staff book and the staff duty cycle in a game booted past the tutorial with the book
 * already open. Tests move a staff record's work or rest times directly, run the engine past the
 * duty check, then compare Molly's live record, the staff save file, the active staff objects and
 * the shown cards. Shown treats a name as visible whenever FindActive finds it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Issue 8: the staff book (open, page, hire, train, duty, wake up, recover), the HUD's sleeping badge, the recharged notification.
	public class StaffTests
	{
		private static Host.Game OpenBook ()
		{
			Host.Game game = TestGame.BootPastTutorial();
			TestGame.Play(game, "tap MsgDialog/Close", "tap StaffMenu");
			return game;
		}

		/// <summary>
		/// The property reads the dictionary on every use, so it always reflects the game's latest
		/// record.
		/// </summary>
		private static StaffSaveData Molly => StaffManager.StaffSaveDatas["waiter0"];

		/// <summary>The staff as saved on disk.</summary>
		private static StaffSaveData Saved (string id) =>
			ServerSyncController.GetInstanceFromVersionedSave<System.Collections.Generic.List<StaffSaveData>>(StaffManager.SaveFileName).SingleOrDefault(s => s.staffID == id);

		private static bool Shown (string name) => Host.Game.FindActive(name) != null;

		/// <summary>Lets Molly's work time run out; the once-a-second duty check puts her to sleep.</summary>
		private static void TireMolly ()
		{
			// Work time ends one second in the past, and running 1.1 seconds lets exactly one
			// check notice it.
			Molly.workFinishTime = TimeManager.GetCurrentDateTime().AddSeconds(-1);
			Engine.Run(1.1f);
			Assert.Equal(StaffDutyState.Sleeping, Molly.staffDutyState);
		}

		[Fact]
		public void TheBookOpensOnTheStaffAndPagesThroughThem ()
		{
			using (Host.Game game = OpenBook()) {
				string page1 = TestGame.Play(game, "show staffBook");
				Assert.Contains("staffNameText: Molly", page1);
				Assert.Contains("staffNameText: Rex", page1);
				Assert.Contains("pageText: 1/2", page1);
				Assert.False(Shown("StaffBook/Previous"));

				string page2 = TestGame.Play(game, "tap StaffBook/Next", "show staffBook");
				Assert.Contains("staffNameText: Coco", page2);
				Assert.DoesNotContain("Molly", page2);
				// Page 2 shows neither Rex's hire button nor a Next button, since it is the last
				// page.
				Assert.False(Shown("Staff1/Hire") || Shown("StaffBook/Next"));

				Assert.Contains("Molly", TestGame.Play(game, "tap StaffBook/Previous", "tap StaffBook/Close", "tap StaffMenu", "show staffBook"));
				TestGame.Play(game, "tap StaffBook/Close");
				Assert.False(Shown("StaffBook/Close"));
				Assert.Empty(Engine.Errors);
			}
		}

		[Fact]
		public void HiringForCoinsPaysSavesAndSendsTheWaiterIntoTheCafe ()
		{
			using (Host.Game game = OpenBook()) {
				// 500 plus 300 is exactly the hire price, leaving 0.
				GameController.AddCoins(CurrencyType.BasicCoin, 300);
				TestGame.Play(game, "tap Staff1/Hire");
				Assert.Equal(0, GameData.CurrentPlayerData.basicCoins);
				Assert.True(StaffManager.StaffSaveDatas["waiter1"].isOnDuty);
				Assert.NotNull(Saved("waiter1"));
				Assert.Contains(StaffManager.GetActiveOrInactiveStaff("waiter1"), StaffManager.OnDutyActiveStaffs);
				Assert.False(Shown("Staff1/Hire"));
				Assert.Contains("ON DUTY", TestGame.Play(game, "show staffSelections1"));
			}
		}

		[Fact]
		public void AHiredWaiterHostsTheCustomers ()
		{
			using (Host.Game game = OpenBook()) {
				GameController.AddCoins(CurrencyType.BasicCoin, 300);
				// Molly is taken off duty so that only the new waiter can host.
				TestGame.Play(game, "tap Staff1/Hire", "tap Staff0/Duty", "tap StaffBook/Close");
				Staff rex = StaffManager.GetActiveOrInactiveStaff("waiter1");
				// Frames are stepped until the waiter takes a task or 15 seconds of game time
				// pass.
				for (float end = Time.time + 15f; rex.currentTask == null && Time.time < end; ) {
					Engine.Frame();
				}
				Customer customer = rex.currentTask.customer;
				Assert.Equal(StaffServiceManager.TaskType.Host, rex.currentTask.type);
				// Five more seconds give the host time to move the customer out of reception.
				Engine.Run(5f);
				Assert.NotEqual(CustomerState.WaitAtReception, customer.state);
				Assert.Empty(Engine.Errors);
			}
		}

		[Fact]
		public void HiringForPremiumCoinsSpendsThem ()
		{
			using (Host.Game game = OpenBook()) {
				// On page 2, Staff0 is the staff member that costs premium coins.
				TestGame.Play(game, "tap StaffBook/Next", "tap Staff0/Hire");
				// 5 - 5, plus the 2 of the hire-a-staff quest when it was active
				Assert.Equal(QuestSystem.IsQuestCompleted("q_hire_staff") ? 2 : 0, GameData.CurrentPlayerData.premiumCoins);
				Assert.True(StaffManager.StaffSaveDatas.ContainsKey("waiter2"));
				Assert.NotNull(StaffManager.GetActiveOrInactiveStaff("waiter2"));
				// Max level at full power: no price is left on the card
				Assert.DoesNotContain("PriceText", TestGame.Play(game, "show staffSelections0"));
			}
		}

		[Fact]
		public void HiringWithoutEnoughCoinsShowsTheNotEnoughDialogAndHiresNoOne ()
		{
			using (Host.Game game = OpenBook()) {
				// The starting 500 coins cannot pay Rex's hire price.
				TestGame.Play(game, "tap Staff1/Hire");
				Assert.True(Shown("NotEnoughCoinsDialog/Convert"));
				Assert.Equal(500, GameData.CurrentPlayerData.basicCoins);
				Assert.False(StaffManager.StaffSaveDatas.ContainsKey("waiter1"));

				TestGame.Play(game, "tap NotEnoughCoinsDialog/Close", "tap StaffBook/Next");
				// Spending 1 premium coin leaves 4, one short of the hire price of 5.
				GameController.SpendCoins(CurrencyType.PremiumCoin, 1);
				TestGame.Play(game, "tap Staff0/Hire");
				Assert.True(Shown("PurchaseDialog/Close"));
				Assert.False(StaffManager.StaffSaveDatas.ContainsKey("waiter2"));
			}
		}

		[Fact]
		public void TrainingRaisesTheLevelAndTheWaitersAbilities ()
		{
			using (Host.Game game = OpenBook()) {
				Staff waiter = StaffManager.GetActiveOrInactiveStaff("waiter0");
				float speed = waiter.speed;
				// Training costs 300, taking 500 down to 200. The card shows Level 2 while the
				// record stores 1.
				Assert.Contains("Level 2", TestGame.Play(game, "tap Staff0/Train", "show staffSelections0"));
				Assert.Equal(200, GameData.CurrentPlayerData.basicCoins);
				Assert.Equal(1, Molly.currentLv);
				Assert.Equal(1, Saved("waiter0").currentLv);
				Assert.True(waiter.speed > speed);
			}
		}

		[Fact]
		public void TakingOffDutySendsTheWaiterOutAndPuttingOnBringsHerBack ()
		{
			using (Host.Game game = OpenBook()) {
				Assert.Contains("OFF DUTY", TestGame.Play(game, "tap Staff0/Duty", "show staffSelections0"));
				Assert.False(Molly.isOnDuty);
				// Going off duty removes the active staff object, so lookup returns null.
				Assert.Null(StaffManager.GetActiveOrInactiveStaff("waiter0"));
				Assert.False(Saved("waiter0").isOnDuty);

				Assert.Contains("ON DUTY", TestGame.Play(game, "tap Staff0/Duty", "show staffSelections0"));
				Assert.Equal(StaffDutyState.Working, Molly.staffDutyState);
				Assert.Contains(StaffManager.GetActiveOrInactiveStaff("waiter0"), StaffManager.OnDutyActiveStaffs);
			}
		}

		[Fact]
		public void ASleepingWaiterShowsTheHudBadgeAndIsWokenOnceRested ()
		{
			using (Host.Game game = OpenBook()) {
				GameView view = UnityEngine.Object.FindObjectOfType<GameView>();
				TireMolly();
				Assert.True(view.notificationIcon.active);
				Assert.True(StaffManager.GetActiveOrInactiveStaff("waiter0").isSleeping);

				// Once rest is over she waits to be woken, which needs the tap below.
				Molly.restFinishTime = TimeManager.GetCurrentDateTime().AddSeconds(-1);
				Engine.Run(1.1f);
				Assert.Equal(StaffDutyState.WaitWakeUp, Molly.staffDutyState);
				TestGame.Play(game, "tap Staff0/WakeUp");
				Assert.Equal(StaffDutyState.Working, Molly.staffDutyState);
				Assert.False(view.notificationIcon.active);
				Assert.False(StaffManager.GetActiveOrInactiveStaff("waiter0").isSleeping);
			}
		}

		[Fact]
		public void RecoveringASleepingWaiterPaysItsPriceAndSetsHerToWork ()
		{
			using (Host.Game game = OpenBook()) {
				TireMolly();
				string card = TestGame.Play(game, "show staffSelections0");
				// At zero remaining power the refill price is 100, and recovering takes 500 down
				// to 400.
				Assert.True(card.Contains("refillPriceText: 100"), card);
				Assert.DoesNotContain("Sleeping", TestGame.Play(game, "tap Staff0/Recover", "show staffSelections0"));
				Assert.Equal(400, GameData.CurrentPlayerData.basicCoins);
				Assert.Equal(StaffDutyState.Working, Molly.staffDutyState);
				Assert.Equal(StaffDutyState.Working, Saved("waiter0").staffDutyState);
			}
		}

		[Fact]
		public void LeavingTheGameSchedulesTheStaffRechargedNotification ()
		{
			using (Host.Game game = OpenBook()) {
				// The schedule is cleared so that Single sees only what Quit adds.
				NotificationController.Scheduled.Clear();
				game.Quit();
				NotificationController.Notification n = NotificationController.Scheduled.Single(x => x.type == "StaffRechargedNotification");
				Assert.Equal("Molly is ready for work!", n.body);
				// The range allows up to 5 seconds of game time passing before the notification is
				// scheduled.
				Assert.InRange(n.seconds, 2100 + 300 - 5, 2100 + 300);
			}
		}

		[Fact]
		public void TheRecoverPriceIsForThePowerMissing ()
		{
			using (Host.Game game = OpenBook()) {
				StaffData sd = StaffManager.StaffDatasMap["waiter0"];
				int total = StaffManager.TotalWorkTime(sd, 0);
				// A quarter of the work time is left, so three quarters of the power is missing:
				// 75 out of 100.
				Molly.workFinishTime = TimeManager.GetTargetDateTime(total / 4);
				Assert.Equal(75, StaffBookController.RecoverPrice(sd));
				StaffManager.SetStaffOnDuty("waiter0", false, true);
				Assert.Equal(StaffDutyState.ResttingAndRecoverPower, Molly.staffDutyState);
				// Resting off duty while recovering power keeps the same price.
				Assert.Equal(75, StaffBookController.RecoverPrice(sd));
				StaffManager.SetStaffOnDuty("waiter0", true, true);
				TireMolly();
				// Half the rest time is left, so half the 100 is charged: 50.
				Molly.restFinishTime = TimeManager.GetTargetDateTime(sd.recoverNeedSec / 2);
				Assert.Equal(50, StaffBookController.RecoverPrice(sd));
			}
		}

		[Fact]
		public void SleepEndsRestedOffDutyAndTrainingOrHiringTwiceCostsNothing ()
		{
			using (Host.Game game = OpenBook()) {
				TireMolly();
				// She is taken off duty while asleep, so once rested she ends off duty instead of
				// waiting to be woken.
				TestGame.Play(game, "tap Staff0/Duty");
				Molly.restFinishTime = TimeManager.GetCurrentDateTime().AddSeconds(-1);
				Engine.Run(1.1f);
				Assert.Equal(StaffDutyState.FullPowerAndOffDuty, Molly.staffDutyState);
				Assert.False(Host.Game.FindActive("Staff0/WakeUp"));

				// With the level set to 2, training leaves it at 2 and hiring an already hired
				// waiter charges nothing, so the balance stays at 500.
				Molly.currentLv = 2;
				StaffBookController.TrainStaff(StaffManager.StaffDatasMap["waiter0"]);
				StaffBookController.HireStaff(StaffManager.StaffDatasMap["waiter0"]);
				Assert.Equal(2, Molly.currentLv);
				Assert.Equal(500, GameData.CurrentPlayerData.basicCoins);
			}
		}
	}
}
