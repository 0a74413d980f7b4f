/*
 * Each level names a reward goal. These tests win a level once meeting the goal and once missing
 * it, and compare the result text and saved values. Counts earned in the first run carry into the
 * second, since only scoreCurrent is reset.
 */
using System;
using System.Linq;
using Xunit;

public class RewardGoalTests : GameTest {
	/// <summary>Plays the level from its start screen, with something done before it is solved; its result text.</summary>
	string WinLevel(int level, Action beforeSolving) {
		// Clearing the score makes scoreCurrent hold only this level's score.
		CryptoPlayerPrefs.SetInt("scoreCurrent", 0);
		LaunchAtLevel(level);
		OpenLevelStart();
		StartLevel();
		beforeSolving();
		Solve();
		Wait(4);
		FSeen reward = Futile.Seen().LastOrDefault(item => item.name.StartsWith("\"You earned"));
		// When the found item's name is null, meaning no "You earned" text is drawn, the result is
		// null.
		return reward.name == null ? null : reward.name.Trim('"');
	}

	[Fact]
	public void UsingTheNamedLifelinePaysItsBonusPoints() {
		CryptoPlayerPrefs.SetInt("levelCurrent", 2);
		CryptoPlayerPrefs.Save();
		Launch();
		OpenLevelStart();
		Assert.True(Shows("Use a \"More Time\" lifeline to earn\\n500 bonus points!"));

		Assert.Equal("You earned 500 bonus points!", WinLevel(2, delegate { Tap("More\\nTime"); }));
		Assert.True(Shows("GAME_reward"));
		// The 500 bonus comes on top of a 900 to 1000 level score.
		Assert.InRange(Saved("scoreCurrent"), 1400, 1500);

		Assert.Null(WinLevel(2, delegate { }));
		Assert.InRange(Saved("scoreCurrent"), 900, 1000);
	}

	[Fact]
	public void AScoreGoalPaysItsLifelinesOnlyAboveItsRatio() {
		// A fast win meets level 11's score goal and pays 2 More Time, taking the count from 6 to
		// 8.
		Assert.Equal("You earned 2 \"More Time\" lifelines!", WinLevel(11, delegate { }));
		Assert.True(Shows("GAME_clock"));
		Assert.Equal(8, Count(LifelineType.MoreTime));

		// Waiting 32 seconds drops the score below the goal, so nothing is paid and the count
		// stays at 8.
		Assert.Null(WinLevel(11, delegate { Wait(32); }));
		Assert.Equal(8, Count(LifelineType.MoreTime));
	}

	[Fact]
	public void ANoLifelinesGoalPaysOnlyWhenNoLifelineWasUsed() {
		Assert.Equal("You earned 2 \"More Time\" lifelines!", WinLevel(15, delegate { }));
		Assert.Equal(8, Count(LifelineType.MoreTime));

		// One Sneak Peek misses level 15's goal and spends the count from 4 to 3.
		Assert.Null(WinLevel(15, delegate { Tap("Sneak\\nPeek"); Wait(2); }));
		Assert.Equal(8, Count(LifelineType.MoreTime));
		Assert.Equal(3, Count(LifelineType.SneakPeek));
	}
}
