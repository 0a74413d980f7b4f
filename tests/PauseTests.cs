/*
 * Checks the ways a running level pauses and resumes: the pause button, the back key, the app
 * going to the background while the store is open, and a level left midway that is restored on
 * relaunch.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class PauseTests : GameTest {
	[Fact]
	public void ThePauseButtonStopsTheTimerAndCoversThePictureUntilResumed() {
		OpenLevelStart();
		StartLevel();
		Tap("II");
		Wait(0.5f);
		int points = Points();
		Assert.True(Shows("Paused") && Shows("GAME_latex"));
		Wait(5);
		// The points stay frozen through 5 seconds of pause.
		Assert.Equal(points, Points());
		Tap("Resume");
		Wait(1.5f);
		Assert.False(Shows("Paused") || Shows("GAME_latex"));
		Assert.InRange(Points(), points - 20, points - 5);
	}

	[Fact]
	public void TheBackKeyAndTheBackgroundPauseTheGame() {
		OpenLevelStart();
		StartLevel();
		Host.Do("back");
		Assert.True(game.gameScene.isPaused && Shows("Paused"));
		Host.Do("back");
		Wait(1);
		Assert.False(game.gameScene.isPaused || Shows("Paused"));
		Host.Do("leave");
		// Returning from the background brings the game back paused, not running.
		Host.Do("return");
		Assert.True(game.gameScene.isPaused && Shows("Paused"));
	}

	[Fact]
	public void LeavingTheAppWhileTheGameIsSuspendedSuspendsNothingAgain() {
		OpenLevelStart();
		StartLevel();
		Wait(3);
		OpenStore();
		float spent = CryptoPlayerPrefs.GetFloat("actualTimeSpent");
		Host.Do("leave");
		Host.Do("return");
		Assert.False(Shows("Paused"));
		// The store already suspends the game, so leaving and returning adds no Paused screen and
		// no time spent.
		Assert.Equal(spent, CryptoPlayerPrefs.GetFloat("actualTimeSpent"));
	}

	[Fact]
	public void ALevelLeftMidwayComesBackAsItWasAfterARestart() {
		LaunchAtLevel(4);
		OpenLevelStart();
		StartLevel();
		Tap("Reveal\\nOne");
		Wait(10);
		string layout = Layout();
		FSeen locked = Seen("GAME_revealedLock").Single();
		Host.Do("leave");
		// Points are read after leaving as the baseline. The restart must keep the layout, the
		// lock and the used lifeline, and lose at most 50 points.
		int points = Points();

		Launch();
		OpenLevelStart();
		StartLevel();
		Assert.Equal(layout, Layout());
		Assert.Equal(locked.x, Seen("GAME_revealedLock").Single().x);
		Assert.InRange(Points(), points - 50, points);
		Assert.Equal(1, game.gameScene.lifelinesUsed[LifelineType.RevealOne]);
	}
}
