using System;
using Xunit;

public class AdsAndBonusTests : GameTest {
	void AtLevelStart(int level, int highestBeaten) {
		LaunchAtLevel(level, highestBeaten);
		OpenLevelStart();
	}

	[Fact]
	public void PastTheInterstitialLevelAWatchedVideoPaysAMoreTimeBeforeTheLevel() {
		AtLevelStart(6, 5);
		Host.Tap(0, 0);
		Assert.Equal("Free Lifeline", LastDialog);
		Host.Do("yes");
		Wait(6);
		Assert.Equal("Success", LastDialog);
		Assert.Equal(7, Count(LifelineType.MoreTime));
		Host.Do("ok");
		Wait(4);
		Assert.Equal(9, Tiles().Count);
	}

	[Fact]
	public void ADeclinedVideoIsNotOfferedAgainForAWhileAndAnInterstitialShowsOnArrival() {
		AtLevelStart(6, 5);
		Host.Tap(0, 0);
		Host.Do("no");
		Host.Tap(0, 0);
		Wait(4);
		Assert.Equal(9, Tiles().Count);
		Assert.DoesNotContain("ads: interstitial shown", Phone.said);

		Launch();
		OpenLevelStart();
		Host.Tap(0, 0);
		Assert.Null(LastDialog);
		Assert.Contains("ads: interstitial shown", Phone.said);
		Assert.Empty(Tiles());
		Host.Tap(0, 0);
		Wait(4);
		Assert.Equal(9, Tiles().Count);
	}

	[Fact]
	public void WithoutAdsNeitherVideoNorInterstitialIsOffered() {
		CryptoPlayerPrefs.SetInt("noAds", 1);
		AtLevelStart(6, 5);
		Host.Tap(0, 0);
		Wait(4);
		Assert.Null(LastDialog);
		Assert.DoesNotContain("ads: interstitial shown", Phone.said);
		Assert.Equal(9, Tiles().Count);
	}

	[Fact]
	public void TheDailyBonusIsOfferedOnceADayAndTheDiamondClubPaysIt() {
		CryptoPlayerPrefs.SetInt("levelCurrent", 3);
		CryptoPlayerPrefs.Save();
		Launch();
		OpenLevelStart();
		Assert.Equal("Daily Bonus", LastDialog);
		Host.Do("ok");
		Tap("cc-btnCurlPink");
		Wait(1);
		Assert.Equal("Daily Bonus", LastDialog);
		Assert.Equal(7, Count(LifelineType.MoreTime));
		Host.Do("ok");
		Host.Tap(0, -200);
		Wait(4);
		Assert.Empty(Tiles());
		Tap("X");
		Wait(1);
		StartLevel();
		Assert.Null(LastDialog);
		Assert.Equal(6, Tiles().Count);
	}

	[Fact]
	public void ARunStartedOfflineShowsNoDiamondButtonWhenTheTopBarSlidesOut() {
		Phone.internet = false;
		Launch();
		OpenLevelStart();
		Assert.True(Shows("tap anywhere to play!"));
		Assert.False(Shows("cc-btnCurlPink"));
	}

	[Fact]
	public void LeavingSchedulesANotificationThatPaysARevealOneWhenOpened() {
		Host.Do("leave");
		Assert.Equal("Don't give up yet!", Phone.notifications[0].title);
		Launch();
		Host.Do("notification");
		Assert.Equal(5, Count(LifelineType.RevealOne));
		Assert.Equal("Success", LastDialog);

		SA_Singleton<AndroidInAppPurchaseManager>.instance.CompletePurchase(Explorer11.IAP_UNLIMITED);
		Host.Do("leave");
		Assert.Empty(Phone.notifications);
	}
}
