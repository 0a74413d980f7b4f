/*
 * Checks the store: sliding over a paused game, prices and the "Your Lifelines:" row, touches
 * while it slides, the banner rule, the no-billing case, and purchases granted only when the
 * billing fake completes them. Counts reads the saved values and StoreCounts reads the drawn ones,
 * both in the order More Time, Reveal One, Sneak Peek, Skip Level.
 */
using System;
using System.Linq;
using Xunit;

public class StoreTests : GameTest {
	static AndroidInAppPurchaseManager Billing {
		get { return SA_Singleton<AndroidInAppPurchaseManager>.instance; }
	}

	static int[] Counts() {
		return new[] { Count(LifelineType.MoreTime), Count(LifelineType.RevealOne), Count(LifelineType.SneakPeek), Count(LifelineType.SkipLevel) };
	}

	/// <summary>The counts in the store's own "Your Lifelines:" row, left to right.</summary>
	static string[] StoreCounts() {
		// The row's labels sit in a thin band between y -315 and -300, and sorting them by x
		// matches the order of Counts.
		return Futile.Seen().FindAll(item => item.kind == "label" && item.y < -300 && item.y > -315).OrderBy(item => item.x).Select(item => item.name.Trim('"')).ToArray();
	}

	void OpenStoreInGame() {
		OpenLevelStart();
		StartLevel();
		OpenStore();
	}

	[Fact]
	public void TheStoreSlidesOverTheGameWithPricesAndCountsAndClosingResumes() {
		OpenLevelStart();
		StartLevel();
		Tap("Reveal\\nOne");
		Wait(1);
		OpenStore();
		Assert.True(game.gameScene.isPaused);
		foreach (string price in new[] { "$0.99", "$2.99", "$4.99", "$9.99", "$19.99" }) {
			Assert.True(Shows(price), price);
		}
		// One Reveal One was used before the store opened, so that count shows 3.
		Assert.Equal(new[] { "6", "3", "4", "1" }, StoreCounts());
		Assert.True(Shows("Free Lifelines"));
		// The first X closes the Free Lifelines popup, and the second closes the store.
		Tap("X");
		Tap("X");
		Wait(1.5f);
		Assert.False(Shows("Your Lifelines:"));
		Assert.False(game.gameScene.isPaused);
	}

	[Fact]
	public void TheStoreTakesTheTouchesThatLandOnItUntilItHasSlidOut() {
		OpenLevelStart();
		OpenStore();
		// Back closes only the popup. The tap that follows lands on the store, so it must not
		// start the level.
		Host.Do("back");
		Host.Tap(-300, 200);
		Wait(4);
		Assert.Empty(Tiles());
		Tap("X");
		Wait(1.5f);
		StartLevel();
		Assert.Equal(4, Tiles().Count);
	}

	[Fact]
	public void TheBannerShowsOutsideTheStoreUnlessTheSaveSaysNoAds() {
		Assert.True(AdNetwork.isBannerShowing);
		OpenLevelStart();
		OpenStore();
		Assert.False(AdNetwork.isBannerShowing);
		Host.Do("back");
		Tap("X");
		Wait(1.5f);
		Assert.True(AdNetwork.isBannerShowing);

		CryptoPlayerPrefs.SetInt("noAds", 1);
		CryptoPlayerPrefs.Save();
		Host.NewPhone();
		Launch();
		Assert.False(AdNetwork.isBannerShowing);
	}

	[Fact]
	public void WithoutBillingTheStoreIsNotAvailable() {
		Billing.isServiceAvailable = false;
		Launch();
		OpenLevelStart();
		Tap("Store");
		Wait(1);
		Assert.Equal("Store Not Available", LastDialog);
		Assert.False(Shows("Your Lifelines:"));
	}

	[Fact]
	public void ABuyIsAnsweredUnpaidAndOnlyACompletedPurchaseGrantsItsTier() {
		OpenStoreInGame();
		Tap("X");
		// Tapping a price only asks billing, and the counts stay the same until CompletePurchase.
		Tap("$0.99");
		Assert.Contains(Phone.said, line => line.StartsWith("billing: asked to buy com.telvanex.explorer11.iap1"));
		Assert.Equal(new[] { 6, 4, 4, 1 }, Counts());

		Billing.CompletePurchase(Explorer11.IAP_1);
		// Tier 1 adds 5, 3, 2 and 1 and leaves ads on. Tier 2 adds 12, 8, 5 and 3 and sets noAds.
		Assert.Equal(new[] { 11, 7, 6, 2 }, Counts());
		Assert.Equal(0, Saved("noAds"));
		Billing.CompletePurchase(Explorer11.IAP_2);
		Assert.Equal(new[] { 11 + 12, 7 + 8, 6 + 5, 2 + 3 }, Counts());
		Assert.Equal(1, Saved("noAds"));
		// The open store's row shows the new totals without being reopened.
		Assert.Equal(new[] { "23", "15", "11", "5" }, StoreCounts());
	}

	[Fact]
	public void PremiumDoublesTheScoreAndUnlimitedShowsEndlessCountsWithoutAds() {
		Assert.True(AdNetwork.isBannerShowing);
		Billing.CompletePurchase(Explorer11.IAP_PREMIUM);
		// Premium doubles the 1000 starting score and hides the banner.
		Assert.Equal(2000, GameLogic.GetStartingScore());
		Assert.False(AdNetwork.isBannerShowing);

		Billing.CompletePurchase(Explorer11.IAP_UNLIMITED);
		// Unlimited saves 999 for each count, the row draws infinity, and using Skip Level spends
		// nothing.
		Assert.Equal(999, Count(LifelineType.SkipLevel));
		OpenStoreInGame();
		Assert.Equal(new[] { "\u221E", "\u221E", "\u221E", "\u221E" }, StoreCounts());
		Tap("X");
		Tap("X");
		Wait(1.5f);
		Assert.False(AdNetwork.isBannerShowing);
		Tap("Skip\\nLevel");
		Wait(1.5f);
		Assert.Equal(999, Count(LifelineType.SkipLevel));
	}
}
