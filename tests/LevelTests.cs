/*
 * Plays single levels through the GameTest helpers. It covers the start screen, the countdown and
 * shuffle, dragging, a tile held past time-out, revealed tiles, and the saved progress after a win
 * or a loss. Cells reads the grid back from drawn positions, so each check is about what the
 * screen shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests : GameTest {
	[Fact]
	public void PlayFromTheMenuOpensTheLevelStartScreen() {
		OpenLevelStart();
		Assert.True(Shows("Level 1"));
		Assert.True(Shows("Drag the tiles to descramble the pic!"));
		Assert.True(Shows("tap anywhere to play!"));
		Assert.True(Shows("GAME_starBacker") && Shows("GAME_barEmpty"));
	}

	[Fact]
	public void ATapOnTheLevelStartCountsDownAndShufflesEveryTileOutOfItsCell() {
		OpenLevelStart();
		Host.Tap(0, 0);
		// At 1.3 seconds a numbered get-ready sprite is showing, and by 2 seconds it has reached
		// Go.
		Wait(1.3f);
		Assert.Contains(Futile.Seen(), item => item.name.StartsWith("GAME_getReady_"));
		Wait(0.7f);
		Assert.True(Shows("GAME_getReadyGo"));
		Wait(2);
		Dictionary<string, string> cells = Cells();
		Assert.Equal(4, cells.Count);
		// No tile name ends with its current cell, so the shuffle moved every tile.
		Assert.All(cells, cell => Assert.False(cell.Key.EndsWith(cell.Value)));
		Assert.True(Shows("GAME_countdownPillGreen") && Shows("II") && Shows("Store"));
		int points = Points();
		int lit = TimeCells();
		Wait(20);
		// Level 1 starts at 1000 points and 60 seconds, so 20 seconds costs about 333 points and
		// leaves about two thirds of the time bar lit.
		Assert.InRange(Points(), points - 350, points - 310);
		Assert.InRange(TimeCells(), lit * 2 / 3 - 1, lit * 2 / 3 + 1);
	}

	/// <summary>The time bar's lit cells, fully or partly.</summary>
	static int TimeCells() {
		// Any pill other than the black one counts as lit, whether fully or partly.
		return Futile.Seen().Count(item => item.name.StartsWith("GAME_countdownPill") && item.name != "GAME_countdownPillBlack");
	}

	[Fact]
	public void DraggedTilesSwapCellsAndADropOnNoTileGoesBack() {
		LaunchAtLevel(4);
		OpenLevelStart();
		StartLevel();
		Dictionary<string, string> before = Cells();
		FSeen first = Tiles()[0];
		FSeen second = Tiles()[1];
		// Dropping one tile onto another swaps the two tiles' cells.
		Host.Drag(first.x, first.y, second.x, second.y);
		Wait(0.5f);
		Dictionary<string, string> after = Cells();
		Assert.Equal(before[second.name], after[first.name]);
		Assert.Equal(before[first.name], after[second.name]);

		// The grab starts 20 below the tile's centre and still picks it up. The drop lands where
		// there is no tile, so the layout stays as it was after the swap.
		Host.Drag(first.x, first.y - 20, -480, 300);
		Wait(0.5f);
		Assert.Equal(after, Cells());
	}

	[Fact]
	public void ATileStillHeldWhenTheTimeRunsOutLeavesTheNextLevelDraggable() {
		OpenLevelStart();
		StartLevel();
		FSeen held = Tiles()[0];
		// A touch that begins but does not end keeps the tile held past level 1's 60 seconds.
		Host.Touch(TouchPhase.Began, held.x, held.y);
		Wait(62);
		Host.Touch(TouchPhase.Ended, held.x, held.y);
		Wait(6);
		// Dismisses the dialog shown after the loss, so the next level can start.
		Phone.Answer(0);
		StartLevel();
		string layout = Layout();
		List<FSeen> tiles = Tiles();
		Host.Drag(tiles[0].x, tiles[0].y, tiles[1].x, tiles[1].y);
		Wait(0.5f);
		// A changed layout shows that the touch held over from the lost level does not block
		// dragging.
		Assert.NotEqual(layout, Layout());
	}

	[Fact]
	public void ARevealedTileIsNeitherDraggedNorDroppedOn() {
		LaunchAtLevel(4);
		OpenLevelStart();
		StartLevel();
		Tap("Reveal\\nOne");
		Wait(1);
		Dictionary<string, string> cells = Cells();
		FSeen locked = Seen("GAME_revealedLock")[0];
		// Picks a tile that is not drawn under the lock, allowing up to 1 unit of drawing
		// difference.
		FSeen other = Tiles().First(tile => Math.Abs(tile.x - locked.x) > 1 || Math.Abs(tile.y - locked.y) > 1);
		Host.Drag(locked.x, locked.y, other.x, other.y);
		Wait(0.5f);
		Host.Drag(other.x, other.y, locked.x, locked.y);
		Wait(0.5f);
		Assert.Equal(cells, Cells());
	}

	[Fact]
	public void WinningSavesTheProgressAndShowsTheScoreThenTheNextLevel() {
		OpenLevelStart();
		StartLevel();
		Solve();
		Wait(0.5f);
		Assert.True(Shows("GAME_gameWinGraphic"));
		Assert.Equal(2, Saved("levelCurrent"));
		Assert.Equal(1, Saved("levelHighestBeaten"));
		int score = Saved("scoreCurrent");
		// A quick solve keeps most of the 1000 starting points.
		Assert.InRange(score, 850, 1000);
		Assert.Equal(score, Saved("scoreHigh"));
		Wait(2);
		// The time text starts with "0:0", so the solve took under ten seconds.
		Assert.Contains(Futile.Seen(), item => item.name.StartsWith("\"You scored " + score + " points in 0:0"));
		Wait(3.5f);
		Assert.True(Shows("Level 2") && Shows("Level 2 (" + score + ")"));
		Assert.True(Shows("GAME_marker") && Shows("2"));
	}

	[Fact]
	public void ReachingAMilestoneLightsItsStars() {
		// Solving level 9 reaches the milestone at 10.
		LaunchAtLevel(9);
		OpenLevelStart();
		Assert.Single(Seen("GAME_star"));
		StartLevel();
		Solve();
		Wait(9);
		// The last milestone's, the reached one's at the star bar's right end, and the top bar's.
		Assert.Equal(3, Seen("GAME_star").Count);
	}

	[Fact]
	public void LosingSendsThePlayerBackAfterTheLastMilestoneWithTheGraveAndTheTipOnce() {
		LaunchAtLevel(7);
		OpenLevelStart();
		StartLevel();
		// Waiting 50 seconds empties level 7's time bar.
		Wait(50);
		Assert.True(Shows("GAME_gameLoseGraphic"));
		Assert.Equal(0, TimeCells());
		// The loss sends the player back to 6, the level after the last milestone (5).
		Assert.Equal(6, Saved("levelCurrent"));
		Wait(3);
		Assert.True(Shows("You Lost!"));
		Assert.Contains(Futile.Seen(), item => item.name.StartsWith("\"You had ") && item.name.EndsWith(" of 9 total tiles correct!\""));
		Wait(4);
		Assert.True(Shows("Level 6") && Shows("GAME_markerGrave") && Shows("7"));
		Assert.Equal("Game Tip", LastDialog);
		// Touch stays off while the tip dialog is open and comes back when the dialog is answered.
		Assert.False(FTouchManager.isEnabled);
		Phone.Answer(0);
		Assert.True(FTouchManager.isEnabled);
		Assert.Equal(7, Saved("levelHighestLost"));
		Assert.Equal(1, Saved("hasSeenGrave"));
	}
}
