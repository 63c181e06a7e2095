/*
 * Checks side features of a booted game: the VIP gallery, day and timed rewards, the environment
 * gift, feature trials, level-up gifts, quest reminders, interactive events, photo mode, blocker
 * counting and prop fading. Most tests drive the game through TestGame.Play with tap, wait and
 * show commands and then read GameData, saved files or dialog state. Tests that span runs reuse
 * one Host.Options, so each later boot loads the saves of the one before. The blocker test builds
 * bare GameObjects and boots no game.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Issue 9, second half: VIP gallery, rewards, feature trials, interactive events, photo mode.
	public class ExtrasTests
	{
		[Fact]
		public void TheVipGalleryOpensAGuestsPageAndClosesBackToTheMainMenu ()
		{
			using (Host.Game game = TestGame.BootPastTutorial()) {
				TestGame.Play(game, "tap MainMenu", "tap MainMenuDialog/VIPGallery");
				Assert.False(TestGame.Shown(GameDialogPanelType.MainMenuDialog));
				VIPDialogController vip = UnityEngine.Object.FindObjectOfType<VIPDialogController>();
				// The first guest is expected to be shown locked, and the third selection button
				// hidden.
				Assert.True(vip.vipSelectionBtn[0].GetComponent<VIPDialogSelectionBtn>().lockIcon.active);
				Assert.False(vip.vipSelectionBtn[2].active);
				string page = TestGame.Play(game, "tap VIP/Select0", "show VIPInfoDialog");
				Assert.Contains("vipName: Duchess Cat", page);
				Assert.Contains("+50%", page);
				TestGame.Play(game, "tap VIP/InfoPageClose");
				Assert.True(TestGame.Shown(GameDialogPanelType.VIPSelectionDialog));
				Assert.False(TestGame.Shown(GameDialogPanelType.VIPInfoDialog));
				TestGame.Play(game, "tap VIP/SelectionPageClose");
				Assert.True(TestGame.Shown(GameDialogPanelType.MainMenuDialog));
				Assert.Empty(Engine.Errors);
			}
		}

		[Fact]
		public void TheSecondDayRewardIsGivenOnceOnALaterRun ()
		{
			Host.Options options = TestGame.NewOptions();
			using (Host.Game game = TestGame.Boot(options)) {
				game.Quit();
			}
			// After one run exactly one timed reward, "SD", is pending; moving its start an hour
			// back and saving makes it due on the next boot.
			TimedReward secondDay = Assert.Single(GameData.TimedRewardDatas);
			Assert.Equal("SD", secondDay.index);
			secondDay.rewardStartTime = DateTime.Now.AddHours(-1);
			GameData.SaveTimedRewardData();
			using (Host.Game game = TestGame.Boot(options)) {
				// The reward adds 200 to the 5 premium coins, 205, and writes RDataSD.xml; the
				// third boot still shows 205, so it is not paid twice.
				Assert.Equal(205, GameData.CurrentPlayerData.premiumCoins);
				Assert.Contains("200 Pet Points", TestGame.Play(game, "show NoticeBoard"));
				Assert.True(File.Exists(Path.Combine(options.Saves, "RDataSD.xml")));
			}
			using (TestGame.Boot(options)) {
				Assert.Equal(205, GameData.CurrentPlayerData.premiumCoins);
			}
		}

		[Fact]
		public void TimedRewardsPayInTheirWindowOrScaledAfterItAndNeverOnTheFirstLogin ()
		{
			using (TestGame.Boot()) {
				DateTime now = TimeManager.GetCurrentDateTime();
				OneTimeRewardController.AddTimedReward(new TimedReward("early", CurrencyType.PremiumCoin, 10, "", "", now.AddHours(-2), now.AddHours(2), 0f));
				OneTimeRewardController.GiveTimedRewards();
				Assert.Equal(5, GameData.CurrentPlayerData.premiumCoins);	// first login: skipped, not deferred

				// A later login now: "late" is past its window and pays 100 × 0.5 = 50, "gone" has
				// scale 0 and pays nothing, "soon" has not opened; two calls must still give 550,
				// not 600.
				GameData.GameStatisticsDatas.numOfLoggedIn = 2;
				OneTimeRewardController.AddTimedReward(new TimedReward("late", CurrencyType.BasicCoin, 100, "", "expired", now.AddHours(-3), now.AddHours(-2), 0.5f));
				OneTimeRewardController.AddTimedReward(new TimedReward("gone", CurrencyType.BasicCoin, 100, "", "", now.AddHours(-3), now.AddHours(-2), 0f));
				OneTimeRewardController.AddTimedReward(new TimedReward("soon", CurrencyType.BasicCoin, 100, "", "", now.AddHours(2), now.AddHours(3), 1f));
				OneTimeRewardController.GiveTimedRewards();
				OneTimeRewardController.GiveTimedRewards();
				Assert.Equal(5, GameData.CurrentPlayerData.premiumCoins);
				Assert.Equal(550, GameData.CurrentPlayerData.basicCoins);
				// No save file is expected for a reward whose window has not begun.
				Assert.False(File.Exists(CrossPlatformManager.DocumentRoot() + "RDatasoon.xml"));
			}
		}

		[Fact]
		public void TheEnvironmentGiftPaysOnceAndStaysGoneOnTheNextRun ()
		{
			Host.Options options = TestGame.NewOptions();
			using (Host.Game game = TestGame.BootPastTutorial(options)) {
				// Two taps on the gift, then 2 s; premium coins go from 5 to 35, and the gift and
				// its particles are gone.
				TestGame.Play(game, "tap giftObj", "tap giftObj", "wait 2");
				Assert.Equal(35, GameData.CurrentPlayerData.premiumCoins);
				Assert.Null(Host.Game.FindActive("giftObj"));
				Assert.Null(Host.Game.FindActive("particle_gift"));
			}
			using (TestGame.Boot(options)) {
				// The next boot counts one bonus taken and does not bring the gift back.
				Assert.Equal(1, GameData.GameStatisticsDatas.numOfGetBonus);
				Assert.Null(Host.Game.FindActive("giftObj"));
			}
		}

		[Fact]
		public void ComingBackAfterTenMinutesStartsTheTrashRobotTrialOnlyOnce ()
		{
			using (Host.Game game = TestGame.BootPastTutorial()) {
				for (int visit = 0; visit < 2; visit++) {
					// Each visit backdates the last pickable drop by 10 minutes and unpauses; only
					// the first visit is expected to show the Trash Robot offer.
					GameData.PickableDatas.lastTimeGenPickableItem = DateTime.Now.AddMinutes(-10);
					Engine.Pause(false);
					Engine.Run(1f);
					if (visit == 0) {
						Assert.Contains("Try the Trash Robot", TestGame.Play(game, "show SalesTutor"));
						TestGame.Play(game, "tap SalesTutor/Close");
					}
				}
				Assert.False(TestGame.Shown(GameDialogPanelType.SalesTutor));
				Assert.True(File.Exists(CrossPlatformManager.DocumentRoot() + "FeatureTrials_versioned.xml"));
				// The trial is not expected to leave the robot in storage.
				Assert.False(InventorySystem.HaveStoreItem("3_53_0"));
				Assert.Empty(Engine.Errors);
			}
		}

		[Fact]
		public void ThreeBonusCoinsStartTheCoinRobotTrialUnlessTheShopIsANeighboursOrHasTheRobot ()
		{
			using (Host.Game game = TestGame.BootPastTutorial()) {
				// Five coins are created in all and currentBonusCoin ends at 5; the offer is
				// expected only after the last one, made as host with no coin robot in storage.
				GameData.IsHostPlayer = false;
				for (int i = 0; i < 3; i++) {
					CoinsRewardCreator.CreateRewardCoin(new Vector3(2f, 0f, 2f), RewardType.Online, null);
				}
				GameData.IsHostPlayer = true;
				InventorySystem.GiftItem("3_52_0", 1);
				CoinsRewardCreator.CreateRewardCoin(new Vector3(2f, 0f, 2f), RewardType.Online, null);
				Engine.Run(0.5f);
				Assert.False(TestGame.Shown(GameDialogPanelType.SalesTutor));
				InventorySystem.ReleaseStoreItem("3", "52_0");
				CoinsRewardCreator.CreateRewardCoin(new Vector3(2f, 0f, 2f), RewardType.Online, null);
				Assert.Contains("Try the Coin Robot", TestGame.Play(game, "wait 0.5", "show SalesTutor"));
				Assert.Equal(5, GameController.GetInstance().currentBonusCoin);
				TestGame.Play(game, "wait 2", "tap SalesTutor/ToTarget");
				Assert.Equal(GameState.InInventory, GameController.State);
			}
		}

		[Fact]
		public void ALevelUpGiftOfPremiumCoinsOnlyShowsNoCoinsAmount ()
		{
			using (Host.Game game = TestGame.BootPastTutorial()) {
				// Two level-ups of 80 experience each; the second one's gift is expected to hold
				// only premium coins, 2, so the dialog shows pCoinsText and no coinsText line.
				GameController.GainExp(80);
				TestGame.Play(game, "wait 1", "tap LevelUpDialog/Ok");
				GameController.GainExp(80);
				string dialog = TestGame.Play(game, "wait 1", "show LevelUpDialog");
				Assert.Contains("pCoinsText: 2", dialog);
				Assert.DoesNotContain("coinsText", dialog);
			}
		}

		[Fact]
		public void TheRemindIconOfADoneQuestOpensTheQuestDialog ()
		{
			using (Host.Game game = TestGame.BootPastTutorial()) {
				GameController.AddCoins(CurrencyType.BasicCoin, 300);
				// Hiring with the 300 added coins is expected to complete a quest, whose remind
				// icon is then tapped and removed.
				TestGame.Play(game, "tap MsgDialog/Close", "tap StaffMenu", "tap Staff1/Hire", "tap StaffBook/Close", "tap remindIcons0");
				Assert.True(TestGame.Shown(GameDialogPanelType.QuestDialog));
				Assert.Null(Host.Game.FindActive("remindIcons0"));
			}
		}

		[Fact]
		public void AnInteractiveEventIsTappedPaidAndPutOffUntilItsNextTime ()
		{
			using (Host.Game game = TestGame.BootPastTutorial()) {
				TestGame.Play(game, "wait 1", "tap event_0", "wait 2");
				PlayerData player = GameData.CurrentPlayerData;
				// The event pays either 1 premium coin, 5 to 6, or 50 coins with 5 experience, 500
				// to 550; both outcomes pass.
				Assert.True(player.premiumCoins == 6 || (player.basicCoins == 550 && player.playerExp == 5), player.basicCoins + " coins, " + player.premiumCoins + " premium");
				Assert.Null(Host.Game.FindActive("event_0"));
				DateTime next = ServerSyncController.GetInstanceFromVersionedSave<InteractiveEventSaveData>("interactiveEvent_versioned.xml").nextInteractiveEventDateTime;
				Assert.InRange(next, DateTime.Now.AddMinutes(4), DateTime.Now.AddMinutes(16));
				Assert.Empty(Engine.Errors);
			}
		}

		[Fact]
		public void PhotoModeTakesAPhotoSendsItToTheSignInAndHoldsLevelUpsUntilItIsLeft ()
		{
			Host.Options options = TestGame.NewOptions();
			using (Host.Game game = TestGame.BootPastTutorial(options)) {
				TestGame.Play(game, "tap ToTakePhotoMode");
				Assert.True(GameController.IsInPhotoMode);
				// In photo mode the stats display shows as empty text.
				Assert.Equal("", TestGame.Play(game, "show statsDisplay"));
				TestGame.Play(game, "tap Photo/TakePhoto");
				Assert.Contains("Photo saved!", ToastController._Instance.displayWords);
				Assert.True(File.Exists(Path.Combine(options.Saves, "CafePhoto.png")));
				TestGame.Play(game, "tap Photo/Upload");
				// Upload is expected to fail here and toast the connection error.
				Assert.Contains("Cannot connect to Facebook, please try again later.", ToastController._Instance.displayWords);

				// 1000 experience is expected to level up, yet no dialog appears while in photo
				// mode; leaving it brings back the stats and the held dialog.
				GameController.GainExp(1000);
				Engine.Run(0.5f);
				Assert.False(TestGame.Shown(GameDialogPanelType.LevelUpDialog));
				TestGame.Play(game, "tap Photo/Close");
				Assert.False(GameController.IsInPhotoMode);
				Assert.Null(Host.Game.FindActive("Photo/Close"));
				Assert.Contains("tm_lv", TestGame.Play(game, "show statsDisplay"));
				Assert.True(TestGame.Shown(GameDialogPanelType.LevelUpDialog));
				Assert.Empty(Engine.Errors);
			}
		}

		[Fact]
		public void AnInstantPanelWithoutABlockerLeavesAnotherPanelsBlockerUp ()
		{
			// Only the blocking element carries a backgroundBlocker, so showing and hiding the
			// plain one must not lower BlockerCounter.
			GameObject blocker = new GameObject("blocker");
			blocker.AddComponent<BoxCollider>();
			TweenElement blocking = new TweenElement { mainObject = new GameObject("a"), backgroundBlocker = blocker };
			TweenElement plain = new TweenElement { mainObject = new GameObject("b") };
			TweenController.NoTweenMovementDispaly(blocking, TweenType.ActiveDisplay);
			TweenController.NoTweenMovementDispaly(plain, TweenType.ActiveDisplay);
			TweenController.NoTweenMovementDispaly(plain, TweenType.DeactiveDisplay);
			// Read before the blocking element hides, since afterwards no blocker is expected to
			// remain.
			bool blocked = BlockerCounter.IsBlocking;
			TweenController.NoTweenMovementDispaly(blocking, TweenType.DeactiveDisplay);
			Assert.True(blocked);
			Assert.False(BlockerCounter.IsBlocking);
		}

		[Fact]
		public void PlacingAWallDecorFadesTheGroundPropsAndClosingTheInventoryBringsThemBack ()
		{
			using (Host.Game game = TestGame.BootPastTutorial()) {
				// A bare Renderer under the ground-props container is the prop watched here;
				// picking the second category's first slot is expected to fade it to alpha 0.15,
				// and closing the inventory restores 1.
				Renderer prop = new GameObject("prop").AddComponent<Renderer>();
				prop.transform.parent = Store.CurrentStore.container_groudPropsContainers.transform;
				TestGame.Play(game, "wait 5", "tap MsgDialog/Close", "tap DesignMenu", "tap Inventory/NextCategory", "tap Inventory/NextCategory", "tap Inventory/Slot0");
				Assert.Equal(0.15f, prop.material.color.a);
				TestGame.Play(game, "tap Inventory/Close");
				Assert.Equal(1f, prop.material.color.a);
			}
		}
	}
}
