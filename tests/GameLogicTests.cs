/*
 * Checks the pure level tables in GameLogic: starting seconds per level band, the milestones, the
 * picture order with its hints, and grid sizes.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class GameLogicTests : GameTest {
	[Fact]
	public void StartingTimeFollowsTheLevelBands() {
		// Level 1 gets 60 seconds. Levels 3, 6, 11, 21 and 31 each fall in a later band, which
		// start at 40 seconds and rise to 80.
		Assert.Equal(new float[] { 60, 40, 50, 60, 75, 80 }, new[] { 1, 3, 6, 11, 21, 31 }.Select(GameLogic.GetStartingSecondsForLevel));
	}

	[Fact]
	public void MilestonesAreEveryFifthLevelUpToTheLast() {
		Assert.True(GameLogic.GetIsLevelMilestone(10) && !GameLogic.GetIsLevelMilestone(11));
		Assert.Equal(new[] { 1, 1, 5, 10 }, new[] { 1, 5, 10, 11 }.Select(GameLogic.GetLastMilestoneBeforeLevel));
		// The next milestone is capped at 300, so both 297 and 300 map to 300.
		Assert.Equal(new[] { 5, 15, 300, 300 }, new[] { 1, 12, 297, 300 }.Select(GameLogic.GetNextMilestoneAfterLevel));
	}

	[Fact]
	public void EveryPictureIsShownByExactlyOneLevelAndItsHintFollowsIt() {
		List<int> pictures = Enumerable.Range(1, 300).Select(GameLogic.GetPicForLevel).ToList();
		// The sorted picture numbers equal 1 to 300, so each level shows a different picture and
		// none is missed.
		Assert.Equal(Enumerable.Range(1, 300), pictures.OrderBy(picture => picture));
		Assert.Equal(99, GameLogic.GetPicForLevel(24));
		Assert.Equal("The key to this game is Swift-ness.", GameLogic.GetBlurbForLevel(3));
	}

	[Fact]
	public void GridsAreFixedUpToLevelTwentyThenFollowThePictureFrames() {
		Assert.Equal(new[] { 2, 2 }, GameLogic.GetGridForLevel(1));
		Assert.Equal(new[] { 4, 3 }, GameLogic.GetGridForLevel(17));
		Assert.Equal(new[] { 4, 4 }, GameLogic.GetGridForLevel(21));
		Assert.Equal(new[] { 4, 3 }, GameLogic.GetGridForLevel(24));
		// Both dimensions of every grid are at least 2.
		Assert.All(Enumerable.Range(1, 300), level => Assert.True(GameLogic.GetGridForLevel(level).Min() >= 2));
	}
}
