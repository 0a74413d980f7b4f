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

	void OpenStoreInGame() {
		OpenLevelStart();
		StartLevel();
		Tap("Store");
		Wait(1);
	}

	[Fact]
	public void TheStoreSlidesOverTheGameWithPricesAndCountsAndClosingResumes() {
		OpenStoreInGame();
		Assert.True(game.gameScene.isPaused);
		foreach (string price in new[] { "$0.99", "$2.99", "$4.99", "$9.99", "$19.99" }) {
			Assert.True(Shows(price), price);
		}
		Assert.True(Shows("Your Lifelines:") && Shows("6") && Shows("4") && Shows("1"));
		Assert.True(Shows("Free Lifelines"));
		Assert.False(AdNetwork.isBannerShowing);
		Tap("X");
		Tap("X");
		Wait(1.5f);
		Assert.False(Shows("Your Lifelines:"));
		Assert.False(game.gameScene.isPaused);
		Assert.True(AdNetwork.isBannerShowing);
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
		Tap("$0.99");
		Assert.Contains(Phone.said, line => line.StartsWith("billing: asked to buy com.telvanex.explorer11.iap1"));
		Assert.Equal(new[] { 6, 4, 4, 1 }, Counts());

		Billing.CompletePurchase(Explorer11.IAP_1);
		Assert.Equal(new[] { 11, 7, 6, 2 }, Counts());
		Assert.Equal(0, Saved("noAds"));
		Billing.CompletePurchase(Explorer11.IAP_2);
		Billing.CompletePurchase(Explorer11.IAP_3);
		Billing.CompletePurchase(Explorer11.IAP_4);
		Assert.Equal(new[] { 11 + 12 + 30 + 75, 7 + 8 + 20 + 50, 6 + 5 + 12 + 30, 2 + 3 + 8 + 20 }, Counts());
		Assert.Equal(1, Saved("noAds"));
		Assert.True(Shows("128"));
	}

	[Fact]
	public void PremiumDoublesTheScoreAndUnlimitedShowsEndlessCountsWithoutAds() {
		Assert.True(AdNetwork.isBannerShowing);
		Billing.CompletePurchase(Explorer11.IAP_PREMIUM);
		Assert.Equal(2000, GameLogic.GetStartingScore());
		Assert.False(AdNetwork.isBannerShowing);

		Billing.CompletePurchase(Explorer11.IAP_UNLIMITED);
		Assert.Equal(999, Count(LifelineType.SkipLevel));
		OpenStoreInGame();
		Assert.Equal(4, Seen("\u221E").Count(item => item.y < -300));
		Tap("X");
		Tap("X");
		Wait(1.5f);
		Assert.False(AdNetwork.isBannerShowing);
		Tap("Skip\\nLevel");
		Wait(1.5f);
		Assert.Equal(999, Count(LifelineType.SkipLevel));
	}
}
