/*
 * Uses each lifeline in a running level. Each test checks the lifeline's effect on the board or
 * the timer and the saved count it spends, plus the empty and tampered-count cases. Counts start
 * at 6 More Time, 4 Reveal One, 4 Sneak Peek and 1 Skip Level.
 */
using System;
using System.Linq;
using Xunit;

public class LifelineTests : GameTest {
	void PlayLevelFour() {
		LaunchAtLevel(4);
		OpenLevelStart();
		StartLevel();
	}

	[Fact]
	public void MoreTimeAddsAQuarterOfTheTimeButNotPastFull() {
		OpenLevelStart();
		StartLevel();
		Wait(20);
		int points = Points();
		Tap("More\\nTime");
		// After 20 of 60 seconds about 667 points remain. A quarter of the time is worth 250
		// points.
		Assert.InRange(Points(), points + 240, points + 250);
		Assert.Equal(5, Count(LifelineType.MoreTime));
		Tap("More\\nTime");
		// A second use would reach about 1167 points, so it is capped at the full 1000 and still
		// spends a count.
		Assert.Equal(1000, Points());
		Assert.Equal(4, Count(LifelineType.MoreTime));
	}

	[Fact]
	public void RevealOneLocksOneMisplacedTileInItsCell() {
		PlayLevelFour();
		int correct = CorrectTiles();
		Tap("Reveal\\nOne");
		Wait(1);
		Assert.True(FTouchManager.isEnabled);
		Assert.True(CorrectTiles() > correct);
		FSeen locked = Seen("GAME_revealedLock").Single();
		string lockedTile = Tiles().Single(tile => tile.x == locked.x && tile.y == locked.y).name;
		Assert.EndsWith(Cells()[lockedTile], lockedTile);
		Assert.Equal(3, Count(LifelineType.RevealOne));
	}

	[Fact]
	public void SneakPeekShowsThePictureForASecondThenPutsTheTilesBack() {
		PlayLevelFour();
		string layout = Layout();
		Tap("Sneak\\nPeek");
		Wait(0.3f);
		// Level 4 has 9 tiles. All of them sit in their cells 0.3 seconds into the peek and are
		// back in place by 1.8 seconds.
		Assert.Equal(9, CorrectTiles());
		Wait(1.5f);
		Assert.Equal(layout, Layout());
		Assert.Equal(3, Count(LifelineType.SneakPeek));
	}

	[Fact]
	public void SkipLevelPutsEveryTileInItsCellAndWinsTheLevel() {
		OpenLevelStart();
		StartLevel();
		Tap("Skip\\nLevel");
		Wait(1.5f);
		Assert.Equal(4, CorrectTiles());
		Assert.True(Shows("GAME_gameWinGraphic"));
		Assert.Equal(2, Saved("levelCurrent"));
		Assert.Equal(0, Count(LifelineType.SkipLevel));
	}

	[Fact]
	public void ALifelineWithNoneLeftOpensTheStore() {
		CryptoPlayerPrefs.SetInt("Skip LevelCOUNT", 0);
		// The checksum is saved together with the edited count, so the game accepts the zero
		// instead of resetting all counts.
		CryptoPlayerPrefs.SetInt("lifelineChecksum", 14 * 14);
		CryptoPlayerPrefs.Save();
		Launch();
		OpenLevelStart();
		StartLevel();
		Tap("Skip\\nLevel");
		Wait(1);
		Assert.True(Shows("Your Lifelines:"));
		// Instead of using the lifeline, the store opens over the paused level, and the level is
		// not skipped.
		Assert.True(game.gameScene.isPaused);
		Assert.Equal(1, Saved("levelCurrent"));
	}

	[Fact]
	public void CountsEditedWithoutTheirChecksumAreAllResetAndNothingIsUsed() {
		OpenLevelStart();
		StartLevel();
		CryptoPlayerPrefs.SetInt("More TimeCOUNT", 50);
		Wait(10);
		int points = Points();
		Tap("More\\nTime");
		// The first use after an unmatched edit zeroes every count and the checksum. More Time
		// then adds nothing, so the points only tick down.
		Assert.InRange(Points(), points - 5, points);
		foreach (LifelineType type in Enum.GetValues(typeof(LifelineType))) {
			Assert.Equal(0, Count(type));
		}
		Assert.Equal(0, Saved("lifelineChecksum"));
		Assert.False(Shows("Your Lifelines:"));
	}
}
