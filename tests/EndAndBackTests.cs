/*
 * Drives the app through the end of the last level and through the back key. Each step checks the
 * dialogs in the order they appear and what the phone fake recorded.
 */
using System;
using UnityEngine;
using Xunit;

public class EndAndBackTests : GameTest {
	[Fact]
	public void BeatingTheLastLevelSaysStayTunedCongratulatesOnceAndOffersTheSisterGame() {
		// Level 300 is the last milestone in GameLogic, so skipping it ends the game instead of
		// moving on to a next level.
		LaunchAtLevel(300);
		OpenLevelStart();
		StartLevel();
		Tap("Skip\\nLevel");
		Wait(8);
		Assert.True(Shows("Stay Tuned!") && Shows("We will be adding more levels soon!"));
		Assert.Equal("New Levels", LastDialog);
		Host.Do("ok");
		Assert.Equal("What's the Pic?", LastDialog);
		Host.Do("yes");
		Assert.Contains("page: market://details?id=com.pelranor.explorer1", Phone.said);

		// A relaunch after the sister package is installed opens with a different prompt. Each
		// "no" and tap then moves on to the next prompt, until Play shows again.
		Launch();
		Host.Do("install com.pelranor.explorer1");
		OpenLevelStart();
		Assert.Equal("What's the Saying?", LastDialog);
		Host.Do("no");
		Assert.Equal("Free Lifelines", LastDialog);
		Host.Do("no");
		Host.Tap(0, 0);
		Assert.Equal("Free Lifeline", LastDialog);
		Host.Do("no");
		Host.Tap(0, 0);
		Wait(2);
		Assert.True(Shows("Play"));
	}

	[Fact]
	public void TheBackKeyClosesAPopupAndLeavesTheAppFromAnExitOnlyScene() {
		OpenLevelStart();
		OpenStore();
		Host.Do("back");
		Assert.False(Shows("Free Lifelines"));
		Assert.True(Shows("Your Lifelines:"));
		Assert.False(Engine.hasQuit);

		Launch();
		// On a scene that only offers exit, Do returns false for the back key, so nothing handles
		// it, and the engine quits.
		Assert.False(Host.Do("back"));
		Assert.True(Engine.hasQuit);
	}
}
