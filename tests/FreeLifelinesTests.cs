/*
 * Checks each free-lifeline offer in the store popup: what it opens on the phone, what it pays
 * once the app is returned to, and which saved values stop it from being offered again. Taken
 * seeds the save and relaunches, so only the offer under test is still open. The rewards are
 * checked against the starting counts of 6 More Time, 4 Reveal One and 1 Skip Level.
 */
using System;
using System.IO;
using Xunit;

public class FreeLifelinesTests : GameTest {
	/// <summary>Saved offers already taken (1 like us, 2 follow us, 4 like our apps), whether rated, and whether a share is due.</summary>
	void Taken(int likes, bool rated, bool shareDue) {
		CryptoPlayerPrefs.SetInt("freeLifelineLikes", likes);
		CryptoPlayerPrefs.SetInt("hasLeftReview", rated ? 1 : 0);
		CryptoPlayerPrefs.SetLong("lastUntargetedShare", shareDue ? 0 : DateTime.Now.ToFileTimeUtc());
		CryptoPlayerPrefs.Save();
		Launch();
		OpenLevelStart();
	}

	static string Shared() {
		// Takes the most recent share line, or null when nothing was shared.
		return Phone.said.FindLast(line => line.StartsWith("share: "));
	}

	[Fact]
	public void ALikePaysOnReturnAndIsNotOfferedAgain() {
		// Bits 1 and 2 are taken, which leaves only the apps like (bit 4) to offer.
		Taken(1 | 2, true, false);
		OpenStore();
		Assert.True(Shows("Watch Video"));
		Tap("Like Our Apps!");
		Assert.Contains("page: fb://page/000000000000002", Phone.said);
		// The game stays paused while the page is open, and the reward arrives on "return".
		Assert.True(UnityEngine.Engine.isPaused);
		Host.Do("return");
		Assert.Equal(2, Count(LifelineType.SkipLevel));
		// 1 | 2 plus the paid 4 gives 7, so every like is now taken and none is offered again.
		Assert.Equal(7, Saved("freeLifelineLikes"));
		Assert.False(Shows("Free Lifelines"));
		Tap("FREE!");
		Assert.True(Shows("Free Lifelines") && Shows("Watch Video"));
		Assert.False(Shows("Like Our Apps!") || Shows("Like Us!") || Shows("Follow Us!"));
	}

	[Fact]
	public void ASharePostsItsTextAndPictureAndPaysOnReturn() {
		// 7 marks all likes as taken, which puts the share offer in their place.
		Taken(7, true, true);
		OpenStore();
		Tap("Share the App");
		Assert.Contains("share: OMG, did you try #UnscrambleThePic yet? Try it free on iOS, Android & Kindle: http://link.example/", Shared());
		Assert.True(File.Exists(Path.Combine(saveFolder, "Shareshot.png")));
		Host.Do("return");
		Assert.Equal(6, Count(LifelineType.RevealOne));
		Assert.Equal(1, Saved("appShares"));
	}

	[Fact]
	public void ASharedGameShowsItsOwnScreen() {
		Taken(7, true, true);
		StartLevel();
		OpenStore();
		Tap("Share the App");
		// Once a level is running, the share uses the level's own text and a screenshot instead of
		// the Shareshot picture.
		Assert.Contains("share: Think you can unscramble this pic on #UnscrambleThePic!", Shared());
		Assert.EndsWith("/Screenshot.png)", Shared());
	}

	[Fact]
	public void RatingPaysOnReturnFromTheStorePage() {
		Taken(1 | 2, false, false);
		OpenStore();
		Tap("Rate Us 5 Stars");
		Assert.Equal("Feedback", LastDialog);
		Host.Do("yes");
		Assert.Contains("page: market://details?id=com.telvanex.explorer11", Phone.said);
		Host.Do("return");
		Assert.Equal(9, Count(LifelineType.RevealOne));
		Assert.Equal(1, Saved("hasLeftReview"));
	}

	[Fact]
	public void AVideoPaysOnlyWhenWatchedToTheEnd() {
		Taken(7, true, false);
		OpenStore();
		// The ad fake reports the next video as abandoned, so the first watch ends in "Full Video"
		// with no reward.
		AdNetwork.nextVideoCompleted = false;
		Tap("Watch Video");
		Wait(6);
		Assert.Equal("Full Video", LastDialog);
		Assert.Equal(6, Count(LifelineType.MoreTime));
		Host.Do("ok");
		Tap("Watch Video");
		Wait(6);
		Assert.Equal("Success", LastDialog);
		Assert.Equal(7, Count(LifelineType.MoreTime));
	}

	[Fact]
	public void AnInstalledCrossPromotedAppPaysItsRevealOnesOnce() {
		CryptoPlayerPrefs.SetInt("levelHighestBeaten", 10);
		Taken(7, true, false);
		Assert.Equal("Free Lifelines", LastDialog);
		// Reads the package from the promoter the store uses, so that the later install matches
		// the offer.
		string package = game.semaphore.kingsCourt.GetAppToShow().packageName;
		Host.Do("no");
		OpenStore();
		Tap("Download App");
		Host.Do("yes");
		Assert.True(UnityEngine.Engine.isPaused);
		Host.Do("return");
		// Returning without installing pays nothing; 4 is the starting Reveal One count.
		Assert.Equal(4, Count(LifelineType.RevealOne));
		Host.Do("leave");
		Host.Do("install " + package);
		Host.Do("return");
		// Installing the promoted package and then returning pays 3.
		Assert.Equal(7, Count(LifelineType.RevealOne));

		Tap("Download App");
		Host.Do("yes");
		Host.Do("return");
		// Downloading the same app a second time pays nothing more.
		Assert.Equal(7, Count(LifelineType.RevealOne));
	}
}
