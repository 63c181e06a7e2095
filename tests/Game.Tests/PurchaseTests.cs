/*
 * Checks currency conversion, premium coin purchases per platform and offer-wall points. Boot sets
 * the bundle and platform in the host options, boots past the tutorial, adds premium coins and
 * closes the opening dialogs. AssertBalances checks each balance three ways: player data, the
 * currency controller and the saved player file, so a change that reaches memory but not disk
 * fails.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Issue 10: converting premium coins to coins, buying premium coins per platform, offer-wall points.
	public class PurchaseTests
	{
		private static Host.Game Boot (string bundle = null, RuntimePlatform platform = RuntimePlatform.WindowsEditor, int premium = 0)
		{
			Host.Options o = TestGame.NewOptions();
			// A null bundle keeps the default from NewOptions.
			o.Bundle = bundle ?? o.Bundle;
			o.Platform = platform;
			Host.Game game = TestGame.BootPastTutorial(o);
			GameController.AddCoins(CurrencyType.PremiumCoin, premium);
			TestGame.Play(game, "tap MsgDialog/Close", "tap NoticeBoard/Close");
			return game;
		}

		private static PlayerData Saved ()
		{
			return ServerSyncController.GetInstanceFromVersionedSave<PlayerData>("playerData_versioned.xml");
		}

		private static void AssertBalances (int coins, int premium)
		{
			Assert.Equal(new[] { coins, premium }, new[] { GameData.CurrentPlayerData.basicCoins, GameData.CurrentPlayerData.premiumCoins });
			Assert.Equal(new[] { coins, premium }, new[] { CurrencyController.PlayerOwnedCurrency[CurrencyType.BasicCoin], CurrencyController.PlayerOwnedCurrency[CurrencyType.PremiumCoin] });
			Assert.Equal(new[] { coins, premium }, new[] { Saved().basicCoins, Saved().premiumCoins });
		}

		[Fact]
		public void AFixedPackConvertsByTheXmlRateAndIsSaved ()
		{
			// Adding 195 to the 5 premium coins after boot gives 200. Pack1 costs 100 of them and
			// pays 10000 coins.
			using (Host.Game game = Boot(premium: 195)) {
				ConvertAndPurchaseController.ToConvertPage();
				Assert.Contains("You've received 10000 coins!", TestGame.Play(game, "tap ConventCoinsDialog/Pack1", "show MsgDialog"));
				AssertBalances(500 + 10000, 200 - 100);
			}
		}

		[Fact]
		public void TheNotEnoughCoinsDialogConvertsTheMissingCoinsAsACustomPack ()
		{
			// The premium balance is 100 here. The hire is 5000 coins short, and converting that
			// shortfall costs 50 premium coins.
			using (Host.Game game = Boot(premium: 95)) {
				string shown = TestGame.Play(game, "tap StaffMenu", "wait 1", "tap Staff1/Hire", "show NotEnoughCoinsDialog");
				Assert.Contains("5000", shown);
				TestGame.Play(game, "tap NotEnoughCoinsDialog/Convert");
				AssertBalances(500 + 5000, 100 - 50);
			}
		}

		[Fact]
		public void APackTooDearShowsThePurchaseDialogAndChangesNothing ()
		{
			using (Host.Game game = Boot()) {
				ConvertAndPurchaseController.ToConvertPage();
				TestGame.Play(game, "tap ConventCoinsDialog/Pack0");
				Assert.NotNull(Host.Game.FindActive("PurchaseDialog/Product0"));
				// With only the 5 premium coins from boot, Pack0 cannot be paid and the balance
				// stays unchanged.
				Assert.Equal(5, GameData.CurrentPlayerData.premiumCoins);
			}
		}

		[Theory]
		[InlineData("AppleAppStore", RuntimePlatform.IPhonePlayer, null)]
		[InlineData("GoogleAndroid", RuntimePlatform.Android, null)]
		[InlineData("Kindle", RuntimePlatform.Android, "Connection Fail!")]
		public void AnUnpaidPurchaseEndsWithoutPremiumCoins (string bundle, RuntimePlatform platform, string dialog)
		{
			using (Host.Game game = Boot(bundle, platform)) {
				int premium = GameData.CurrentPlayerData.premiumCoins;
				ConvertAndPurchaseController.ToPurchasePage();
				string shown = TestGame.Play(game, "tap PurchaseDialog/Product2", "wait 1", "show MsgDialog2");
				Assert.Null(Host.Game.FindActive("PurchaseLoadingDialog/Close"));
				// The shown text is passed as the failure message so a wrong dialog is visible in
				// the report.
				Assert.True(dialog == null ? shown == "" : shown.Contains(dialog), shown);
				Assert.Equal(premium, GameData.CurrentPlayerData.premiumCoins);
			}
		}

		[Fact]
		public void APaidPurchaseAddsThePriceDataPremiumCoinsAndSaves ()
		{
			using (Host.Game game = Boot()) {
				ConvertAndPurchaseController.ToPurchasePage();
				TestGame.Play(game, "tap PurchaseDialog/Product2");
				// Paying for the product ID at index 2 completes the purchase opened by the tap.
				// The amount granted comes from the "3.99" price data.
				StoreKitManager.Pay(CurrentPlatformSetting.productIds[2]);
				Assert.Contains("You've received 48 Pet Points!", TestGame.Play(game, "show MsgDialog"));
				AssertBalances(500, 5 + GameData.PriceDatas["3.99"].numOfPremiumCoins);
			}
		}

		[Fact]
		public void OfferWallsOnAndroidGiveOnlyThePointsTheyReport ()
		{
			using (Host.Game game = Boot("GoogleAndroid", RuntimePlatform.Android)) {
				ConvertAndPurchaseController.ToPurchasePage();
				// Tapping offers and waiting grants nothing: points only arrive once a wall
				// reports them.
				TestGame.Play(game, "tap PurchaseDialog/Tapjoy", "tap AndroidOfferWall/Offer1", "tap AndroidOfferWall/Offer2", "wait 6");
				Assert.Equal(5, GameData.CurrentPlayerData.premiumCoins);
				TapjoyAndroid.GivePoints(7);
				W3iController.GivePoints(3);
				// The W3i points are checked right away, which produces this message before
				// Tapjoy's poll runs.
				PurchaseManager.CheckW3iPoint();
				Assert.Contains("You've received 3 Pet Points!", TestGame.Play(game, "show MsgDialog"));
				// Tapjoy's balance is asked every 10 s; the points it reports are spent, so they come once.
				TestGame.Play(game, "wait 20");
				AssertBalances(500, 5 + 7 + 3);
			}
		}
	}
}
