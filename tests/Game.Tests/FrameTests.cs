/*
 * Boots the store scene, drives it through scripted taps, drags, waits and show commands via
 * TestGame.Play, and then checks the results through static controllers such as GameController,
 * GameData and AudioController. The tests cover the HUD text, opening and closing dialogs and
 * their tweens, option toggles and their saved state, selecting an item, yes/no callbacks, and
 * whether open dialogs stop drags on the floor. Every game is booted inside a using block, so it
 * is disposed when its block ends.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Issue 4: the store scene's frame: HUD, dialogs, options, touch input, camera, sound.
	public class FrameTests
	{
		[Fact]
		public void TheHudShowsThePlayersCoinsPremiumCoinsAndLevel ()
		{
			using (Host.Game game = TestGame.Boot()) {
				PlayerData player = GameData.CurrentPlayerData;
				string hud = TestGame.Play(game, "show GameView");
				// Carriage returns are removed so that the "\n" after the coin count ends the
				// match; a count of 5000 would otherwise also contain "500".
				Assert.Contains("tm_basicCoins: " + player.basicCoins + "\n", hud.Replace("\r", ""));
				Assert.Contains("tm_premiumCoins: " + player.premiumCoins, hud);
				Assert.Contains("tm_lv: " + player.playerLevel, hud);
				// Starting from the 500 basic coins a new player has, adding 123 must show 623
				// once the HUD has had half a second to refresh.
				GameController.AddCoins(CurrencyType.BasicCoin, 123);
				Assert.Contains("tm_basicCoins: 623", TestGame.Play(game, "wait 0.5", "show GameView"));
			}
		}

		[Fact]
		public void TheMainMenuOptionsNewsAndQuestButtonsOpenTheirDialogsAndCloseClosesThem ()
		{
			using (Host.Game game = TestGame.BootPastTutorial()) {
				Engine.Run(3f);
				// The taps run in this order because "MainMenuDialog/Options" can only be tapped
				// while the main menu dialog from the previous pass is still open.
				foreach (var (tap, dialog) in new[] { ("MainMenu", GameDialogPanelType.MainMenuDialog), ("MainMenuDialog/Options", GameDialogPanelType.OptionsDialog),
					("News", GameDialogPanelType.NewsDialog), ("Quest", GameDialogPanelType.QuestDialog) }) {
					TestGame.Play(game, "tap " + tap);
					Assert.True(TestGame.Shown(dialog), tap + " did not open " + dialog);
					if (dialog != GameDialogPanelType.MainMenuDialog) {
						// An empty string from Play means the close tap printed nothing.
						Assert.Equal("", TestGame.Play(game, "tap " + dialog + "/Close"));
						Assert.False(TestGame.Shown(dialog));
					}
				}
				// The loop never closes the main menu itself, so it must have been closed by the
				// taps that came after it.
				Assert.False(TestGame.Shown(GameDialogPanelType.MainMenuDialog));
				// A scale tween pops the menu up from its small size; closing by tween hides it when the tween completes.
				TestGame.Play(game, "tap MainMenu");
				// A scale above 0.5 shows that the pop-up tween has grown the content past its
				// small starting size.
				Assert.True(GameController.ManagePanelMaps[GameDialogPanelType.MainMenuDialog].contentContainer.transform.localScale.x > 0.5f);
				GameController.CloseManagePanel(GameDialogPanelType.MainMenuDialog, TweeningType.Scale);
				// Closing with a scale tween does not hide the panel right away, so it still
				// counts as shown until the tween has run during the wait.
				Assert.True(TestGame.Shown(GameDialogPanelType.MainMenuDialog));
				TestGame.Play(game, "wait 0.5");
				Assert.False(TestGame.Shown(GameDialogPanelType.MainMenuDialog));
				Assert.Empty(Engine.Errors);
			}
		}

		[Fact]
		public void SwitchingAnOptionOffAndOnChangesSavesAndAppliesOptionsData ()
		{
			// The same options object is reused for the second boot, so that boot reads the saves
			// written by the first.
			Host.Options options = TestGame.NewOptions();
			using (Host.Game game = TestGame.Boot(options)) {
				Assert.Contains("tm_states1: ON", TestGame.Play(game, "tap MainMenu", "tap MainMenuDialog/Options", "show OptionsDialog"));
				// One tap each turns off BGM, SFX and high resolution, and the first state label
				// then reads OFF.
				Assert.Contains("tm_states1: OFF", TestGame.Play(game, "tap OptionsDialog/BGM", "tap OptionsDialog/SFX", "tap OptionsDialog/HighResolution", "show OptionsDialog"));
				Assert.False(AudioController.IsMusicOn());
				Assert.False(AudioController.IsSoundOn());
				// After the HighResolution toggle, the quality level is expected to be 2.
				Assert.Equal(2, QualitySettings.GetQualityLevel());
			}
			// Read back and applied at the next start: no click sound while SFX is off.
			using (Host.Game game = TestGame.Boot(options)) {
				OptionsData saved = ServerSyncController.GetInstanceFromVersionedSave<OptionsData>("OptionsData_versioned.xml");
				Assert.False(saved.canBGM || saved.canSFX);
				Assert.True(saved.isHighRes);
				Assert.False(AudioController.IsSoundOn());
				AudioSource sfx = AudioController.GetSFXAudioSource();
				TestGame.Play(game, "tap MainMenu", "tap MainMenuDialog/Options");
				// Opening the menu and options with SFX still off from the save must record no
				// played sound on the SFX source.
				Assert.Empty(sfx.Played);
				TestGame.Play(game, "tap OptionsDialog/SFX", "tap OptionsDialog/BGM");
				Assert.True(AudioController.IsSoundOn() && AudioController.IsMusicOn());
				// The saved file already has SFX on before the dialog closes, which shows that
				// each toggle writes the options save at once.
				Assert.True(ServerSyncController.GetInstanceFromVersionedSave<OptionsData>("OptionsData_versioned.xml").canSFX);
				TestGame.Play(game, "tap OptionsDialog/Close");
				// With SFX back on, closing the dialog plays the clip named sfx1.
				Assert.Equal("sfx1", sfx.LastPlayed.name);
			}
		}

		[Fact]
		public void AnItemSelectedWithNoFingerOnTheScreenIsSelected ()
		{
			using (TestGame.BootPastTutorial()) {
				SelectableItem stove = Host.Game.FindActive("creator_stove").GetComponent<SelectableItem>();
				// The item is selected from code, with no touch on the screen.
				stove.setSelected(true);
				Assert.Same(stove, SelectionSystem.SelectedItem);
			}
		}

		[Fact]
		public void AYesNoDialogRunsYesOnYesAndNoOnNo ()
		{
			using (Host.Game game = TestGame.BootPastTutorial()) {
				// 500 starting coins plus 1500 makes 2000, and refreshing the quests asks for
				// confirmation first.
				GameController.AddCoins(CurrencyType.BasicCoin, 1500);
				TestGame.Play(game, "tap Quest", "tap QuestDialog/Refresh");
				Assert.True(TestGame.Shown(GameDialogPanelType.YesNoPanel));
				TestGame.Play(game, "tap YesNoPanel/No");
				// Answering No must leave the 2000 untouched, while Yes is expected to charge 1000
				// and leave 1000.
				Assert.Equal(2000, GameData.CurrentPlayerData.basicCoins);
				TestGame.Play(game, "tap QuestDialog/Refresh", "tap YesNoPanel/Yes");
				Assert.Equal(1000, GameData.CurrentPlayerData.basicCoins);
				Assert.False(TestGame.Shown(GameDialogPanelType.YesNoPanel));
			}
		}

		[Fact]
		public void ADialogStopsTheCafesTouchesAndCameraUntilTheLastDialogClosesAndYesNoCallbacksStayApart ()
		{
			using (Host.Game game = TestGame.BootPastTutorial()) {
				TouchLocalMovement floor = Host.Game.FindActive("Floor").GetComponent<TouchLocalMovement>();
				floor.setReferenceDestination(null);	// as the tutorial's step 12 leaves it
				Transform pivot = floor.target;
				// Three seconds of frames let the camera come to rest, so the start position is
				// stable before any drag.
				Engine.Run(3f);
				Vector3 start = pivot.position;
				// While the main menu is open, a drag on the floor must not move the camera pivot.
				TestGame.Play(game, "tap MainMenu", "drag Floor 3 3");
				Assert.Equal(start, pivot.position);
				GameController.ShowManagePanel(GameDialogPanelType.MsgDialog, "hello");
				// Closing the main menu while the message dialog is still open must keep drags
				// blocked, so blocking lasts until the last dialog is gone.
				TestGame.Play(game, "tap MainMenuDialog/Close", "drag Floor 3 3");
				Assert.Equal(start, pivot.position);
				Assert.Contains("hello", TestGame.Play(game, "show MsgDialog"));
				TestGame.Play(game, "tap MsgDialog/Close", "drag Floor 3 3");
				Assert.NotEqual(start, pivot.position);

				// Each panel gets its own yes and no lambdas; "noyes" proves that the first
				// panel's No and the second panel's Yes each ran once and nothing else ran.
				string ran = "";
				GameController.ShowManagePanel(GameDialogPanelType.YesNoPanel, "?", "", () => ran += "yes", () => ran += "no");
				TestGame.Play(game, "tap YesNoPanel/No");
				GameController.ShowManagePanel(GameDialogPanelType.YesNoPanel, "?", "", () => ran += "yes", () => ran += "no");
				TestGame.Play(game, "tap YesNoPanel/Yes");
				Assert.Equal("noyes", ran);
			}
		}
	}
}
