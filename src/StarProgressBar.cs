/*
 * Draws a horizontal progress bar between the previous milestone level (left star) and the next
 * one (right star), with a fill, level markers, locks and grave markers for lost levels. The
 * constructor builds every sprite once and adds most of them as children; the grave, marker grave,
 * its label and the ghost stay detached until a method adds them. SetLevelComingFrom snaps the bar
 * to the level just left, and AnimateLevel then tweens it forward. Its non-failing width tween is
 * relative, so it grows from the width SetLevelComingFrom set. Both methods read the saved
 * levelLastStarted and levelHighestLost values, and AnimateLevel raises levelHighestLost after a
 * failure.
 */
using UnityEngine;

public class StarProgressBar : FContainer
{
	private FLabel _leftStarLevel;
	private FLabel _rightStarLevel;
	private FLabel _markerLevel;
	private FLabel _markerGraveLevel;
	private FSprite _leftLock;
	private FSprite _rightLock;
	private FSprite _marker;
	private FSprite _leftStar;
	private FSprite _rightStar;
	private FSprite _rightGrave;
	private FSprite _markerGrave;
	private FSprite _ghost;
	private FRepeatSprite _barFill;
	private FSprite _barEnd;
	
	/// <summary>
	/// The bar is centred on the container, so its ends sit at -265 and +265, which is where the
	/// stars and star labels are placed.
	/// </summary>
	private float _totalBarWidth = 530f;
	private float _starLevelBaseScale = 0.7f;
	private float _markerLevelBaseScale = 0.6f;
	private float _maxMarkerLevelWidth = 37;
	/// <summary>
	/// Labels wider than these limits are scaled down by the ratio limit/width; e.g. a star label
	/// measuring 86 gets scale 0.7 * 43 / 86 = 0.35.
	/// </summary>
	private float _maxStarLevelWidth = 43;
	
	public StarProgressBar()
	{		
		var starBackerL = new FSprite ("GAME_starBacker");
		starBackerL.scale = 0.85f;
		starBackerL.x = -_totalBarWidth/2;
		AddChild (starBackerL);

		var starBackerR = new FSprite ("GAME_starBacker");
		starBackerR.scale = 0.85f;
		starBackerR.x = _totalBarWidth/2;
		AddChild (starBackerR);
		
		// The 10.5-pixel caps stay unstretched while the middle stretches to the full bar width.
		var barBody = new FSliceSprite ("GAME_barEmpty", _totalBarWidth, 21, 10.5f, 10.5f, 10.5f, 10.5f);
		AddChild (barBody);

		// The image is loaded before the repeat sprite that draws it is constructed.
		Futile.atlasManager.LoadImage("BG/barFill");
		_barFill = new FRepeatSprite("BG/barFill", _totalBarWidth, 14.5f);
		AddChild (_barFill);

		_barEnd = new FSprite ("GAME_barFillEndCap");
		AddChild (_barEnd);

		_leftStar = new FSprite ("GAME_star");
		// The negative scaleX mirrors the left star.
		_leftStar.scaleX = -0.85f;
		_leftStar.scaleY = 0.85f;
		_leftStar.x = -_totalBarWidth/2;
		AddChild (_leftStar);
		
		// This gray star sits under the coloured right star, so setting the coloured one's alpha
		// to 0 shows the milestone as unreached.
		var rightStarGray = new FSprite ("GAME_star_grayscale");
		rightStarGray.scale = 0.85f;
		rightStarGray.x = _totalBarWidth/2;
		AddChild (rightStarGray);

		_rightStar = new FSprite ("GAME_star");
		_rightStar.scale = 0.85f;
		_rightStar.x = _totalBarWidth/2;
		AddChild (_rightStar);

		_leftStarLevel = new FLabel("Elegance72_game","0");
		_leftStarLevel.scale = _starLevelBaseScale;
		_leftStarLevel.color = Color.black;
		_leftStarLevel.x = -_totalBarWidth/2;
		AddChild(_leftStarLevel);

		_rightStarLevel = new FLabel("Elegance72_game","0");
		_rightStarLevel.scale = _starLevelBaseScale;
		_rightStarLevel.color = Color.black;
		_rightStarLevel.x = _totalBarWidth/2 - 4;
		AddChild(_rightStarLevel);

		_leftLock = new FSprite("GAME_starLock");
		_leftLock.scale = 0.85f;
		_leftLock.x = -_totalBarWidth/2 + _leftStar.width/4 - 5;
		_leftLock.y = -_leftStar.height/4 - 4;
		_leftLock.alpha = 0f;
		AddChild (_leftLock);

		_rightLock = new FSprite("GAME_starLock");
		_rightLock.scale = 0.85f;
		_rightLock.x = _totalBarWidth/2 + _rightStar.width/4 + 5;
		_rightLock.y = -_rightStar.height/4 - 4;
		AddChild (_rightLock);

		_marker = new FSprite ("GAME_marker");
		_marker.scale = 0.85f;
		_marker.y = 40;
		AddChild (_marker);
		
		_markerLevel = new FLabel("Elegance72_game","0");
		_markerLevel.scale = _markerLevelBaseScale;
		_markerLevel.y = 47;
		_markerLevel.color = Color.black;
		AddChild(_markerLevel);

		// These four objects are not added here; both methods add and remove them as the saved
		// progress requires.
		_rightGrave = new FSprite ("GAME_RIPgrave");
		_rightGrave.scale = 0.5f;
		_rightGrave.x = _totalBarWidth/2 + _rightStar.width/4 + 5;
		_rightGrave.y = -_rightStar.height/4 - 4;

		_markerGrave = new FSprite("GAME_markerGrave");
		_markerGrave.scale = 0.85f;
		_markerGrave.y = 40;
		
		_markerGraveLevel = new FLabel("Elegance72_game","0");
		_markerGraveLevel.scale = _markerLevelBaseScale;
		_markerGraveLevel.x = _markerGrave.x - 4f;
		_markerGraveLevel.y = 47;
		_markerGraveLevel.color = Color.gray;

		_ghost = new FSprite("GAME_ghost");
		_ghost.scale = 0.6f;
		_ghost.y = -40;

 	}

	// When transitioning from the win/lose screens we want to make sure we handle the milestone levels right
	public void SetLevelComingFrom(int levelFrom, bool isFail)
	{  
		CandyBase.DebugLog("COMING FROM: " + levelFrom + " failed? " + isFail);

		// A milestone level becomes the left end itself; any other level uses the milestone before
		// it.
		int leftLevel = GameLogic.GetIsLevelMilestone(levelFrom) ? levelFrom : GameLogic.GetLastMilestoneBeforeLevel(levelFrom);
		int rightLevel = GameLogic.GetNextMilestoneAfterLevel(levelFrom);
		int highestStarted = CryptoPlayerPrefs.GetInt("levelLastStarted");
		int highestLost = CryptoPlayerPrefs.GetInt("levelHighestLost");

		_leftStarLevel.text = leftLevel.ToString();
		float l = _leftStarLevel.textRect.width;
		if(l > _maxStarLevelWidth)
		{
			_leftStarLevel.scale = _starLevelBaseScale * _maxStarLevelWidth / l;
		}
		
		_rightStarLevel.text = rightLevel.ToString();
		float r = _rightStarLevel.textRect.width;
		if(r > _maxStarLevelWidth)
		{
			_rightStarLevel.scale = _starLevelBaseScale * _maxStarLevelWidth / r;
		}
		// The right star always starts gray here; AnimateLevel fades it in when the milestone is
		// reached.
		_rightStar.alpha = 0f;
		_leftLock.y = -_leftStar.height/4 - 4;

		// The lock shows only when levelFrom is a milestone other than 1 and highestLost is no
		// more than levelFrom; AnimateLevel later drops it.
		if(leftLevel == levelFrom && levelFrom != 1 && levelFrom + 1 > highestLost)
		{
			_leftLock.alpha = 1f;
		}
		else
		{
			_leftLock.alpha = 0f;
		}
		
		// On a fail the fill reflects the last started level. E.g. left 10, right 20, level 15
		// gives 5/10 = 0.5.
		float percent = (float)((isFail ? highestStarted : levelFrom) - leftLevel)/(rightLevel - leftLevel);
		_barFill.width = _totalBarWidth * percent;
		// The repeat sprite is positioned by its centre, so x = (width - 530) / 2 keeps its left
		// edge at -265; width 265 gives x = -132.5, and the end cap lands at 265 - 265 = 0.
		_barFill.x = (_barFill.width - _totalBarWidth)/2;
		_barEnd.x = _barFill.width - _totalBarWidth/2;

		_marker.isVisible = false;
		_markerLevel.isVisible = false;

		// This clears a grave left by an earlier call and restores the lock at the right end.
		RemoveChild(_rightGrave);
		AddChild (_rightLock);

		RemoveChild(_markerGrave);
		RemoveChild(_markerGraveLevel);
		// The grave marker is shown only for a lost level beyond levelFrom that lies strictly
		// inside the range and is not the level right after the left milestone.
		if(levelFrom < highestLost && highestStarted <= highestLost && highestLost != rightLevel && highestLost-1 != leftLevel)
		{
			// E.g. left 10, right 20, highestLost 14: 530 * 4 / 10 - 265 = -53.
			_markerGrave.x = (_totalBarWidth * (highestLost - leftLevel)) / (rightLevel - leftLevel) - (_totalBarWidth / 2);
			_markerGrave.isVisible = true;
			_markerGrave.alpha = 1f;
			_markerGraveLevel.text = highestLost.ToString();
			l = _markerGraveLevel.textRect.width;
			if(l > _maxMarkerLevelWidth)
			{
				_markerGraveLevel.scale = _markerLevelBaseScale * _maxMarkerLevelWidth / l;
			}
			_markerGraveLevel.x = _markerGrave.x - 4f;
			_markerGraveLevel.isVisible = true;
			_markerGraveLevel.alpha = 1f;
			
			AddChild(_markerGrave);
			AddChild(_markerGraveLevel);
		}

		// A grave replaces the right lock when the loss happened at the right milestone itself.
		if((isFail && highestStarted == rightLevel) || highestLost == rightLevel)
		{
			RemoveChild(_rightLock);
			AddChild (_rightGrave);
		}

		if(isFail && leftLevel != 1)
		{
			// After a fail the marker sits one level right of the left milestone and is labelled
			// leftLevel + 1; e.g. left 10, right 20 gives 530 / 10 - 265 = -212.
			_marker.x = (_totalBarWidth * 1) / (rightLevel - leftLevel) - (_totalBarWidth / 2);
			_marker.isVisible = true;
			_marker.alpha = 1f;
			_markerLevel.x = _marker.x;
			_markerLevel.isVisible = true;
			_markerLevel.alpha = 1f;
			_markerLevel.text = (leftLevel+1).ToString();
			
			l = _markerLevel.textRect.width;
			if(l > _maxMarkerLevelWidth)
			{
				_markerLevel.scale = _markerLevelBaseScale * _maxMarkerLevelWidth / l;
			}
		}
	}

	public void AnimateLevel(int currentLevel, bool isFail)
	{
		// Unlike SetLevelComingFrom, a milestone current level is the right end here, so the bar
		// can fill completely.
		int leftLevel = GameLogic.GetLastMilestoneBeforeLevel(currentLevel);
		int rightLevel = GameLogic.GetIsLevelMilestone(currentLevel) ? currentLevel : GameLogic.GetNextMilestoneAfterLevel(currentLevel);
		int highestStarted = CryptoPlayerPrefs.GetInt("levelLastStarted");
		int highestLost = CryptoPlayerPrefs.GetInt("levelHighestLost");

		bool tipIfSeen = false;

		// Level 1 with nothing to show skips the animation, but the save below still runs.
		if(currentLevel != 1 || (isFail && highestStarted != 1))
		{
			GoTweenChain tc = new GoTweenChain();
			
			// The unlock plays when the previous level was a milestone above 1 and no loss is
			// recorded at or above the current level.
			if(!isFail && GameLogic.GetIsLevelMilestone(currentLevel-1) && currentLevel-1>1 && highestLost < currentLevel)
			{
				GoTweenConfig ltc = new GoTweenConfig()
					.setDelay(0)
						.floatProp("y",90,true)
						.setEaseType(GoEaseType.QuadInOut);
				// The lock rises 90 pixels from where it is over 0.2s, then lt2 drops it to just
				// below the screen's bottom edge over 0.4s and hides it.
				GoTween lt = new GoTween (_leftLock, 0.2f, ltc);
				GoTweenConfig ltc2 = new GoTweenConfig()
					.setDelay(0)
						.floatProp("y",-Futile.screen.halfHeight - _leftLock.height/2-5,false)
						.setEaseType(GoEaseType.QuadIn);
				GoTween lt2 = new GoTween (_leftLock, 0.4f, ltc2);
				lt2.setOnCompleteHandler((AbstractGoTween abt) => {
					_leftLock.alpha = 0f;
				});
				
				tc.append(lt).append(lt2);

				// The sound plays while the chain is being built, not when the lock tween starts.
				CandySoundManager.PlaySound( ((Explorer11)CandyBase.instance).milestoneSound.name, 1f );
			}
			
			GoTweenFlow tg = new GoTweenFlow();
			float progressDuration = 0.5f;
			// The width target is one level's share of the bar (53 pixels for a 10-level range).
			// It is added to the current width when not failing and set absolutely when failing;
			// it becomes 0 when failing from milestone 1.
			GoTweenConfig barFill1 = new GoTweenConfig()
				.setDelay(0)
					.floatProp("width",isFail && leftLevel==1 ? 0 : (1.0f / (rightLevel - leftLevel)) * _totalBarWidth ,!isFail)
					.setEaseType(GoEaseType.QuadInOut);
			GoTween barTween1 = new GoTween(_barFill,progressDuration,barFill1);
			tg.insert(0,barTween1);
			
			// The fill's x goes to the same centring formula as SetLevelComingFrom for
			// currentLevel; all three tweens start at 0 and run together for 0.5s.
			GoTweenConfig barFill2 = new GoTweenConfig()
				.setDelay(0)
					.floatProp("x",((_totalBarWidth * (currentLevel - leftLevel)) / (rightLevel - leftLevel) - _totalBarWidth) / 2 ,false)
					.setEaseType(GoEaseType.QuadInOut);
			GoTween barTween2 = new GoTween(_barFill,progressDuration,barFill2);
			tg.insert(0,barTween2);
			
			// The end cap moves to the right edge of the fill's final position.
			GoTweenConfig barFill3 = new GoTweenConfig()
				.setDelay(0)
					.floatProp("x",(_totalBarWidth * (currentLevel - leftLevel)) / (rightLevel - leftLevel) - _totalBarWidth / 2 ,false)
					.setEaseType(GoEaseType.QuadInOut);
			GoTween barTween3 = new GoTween(_barEnd,progressDuration,barFill3);
			tg.insert(0,barTween3);
			
			// Reaching the milestone fades in the coloured right star from 0.3s to 0.4s, before
			// the bar finishes.
			if(currentLevel == rightLevel)
			{
				GoTweenConfig rightTC = new GoTweenConfig()
					.setDelay(0)
						.floatProp("alpha",1,false);
				GoTween rt = new GoTween (_rightStar, 0.1f, rightTC);
				tg.insert(progressDuration-0.2f,rt);
			}
			
			if(isFail)
			{
				CandyBase.DebugLog("IN FAIL!");
				
				// The ghost plays only for a loss beyond any earlier one, when neither that level
				// nor the one before it is a milestone.
				if(highestStarted > highestLost && !GameLogic.GetIsLevelMilestone(highestStarted) && !GameLogic.GetIsLevelMilestone(highestStarted - 1))
				{
					CandyBase.DebugLog("GHOST!");
					
					// Add ghost of level above failed lvl.
					tipIfSeen = true;
					// Add the marker and move it after the bar has been filled!
					GoTweenFlow tg2 = new GoTweenFlow();

					// The grave is placed at highestStarted but kept invisible until tg2 fades it
					// in.
					_markerGrave.x = (_totalBarWidth * (highestStarted - leftLevel)) / (rightLevel - leftLevel) - (_totalBarWidth / 2);
					_markerGrave.isVisible = true;
					_markerGrave.alpha = 0f;
					
					_markerGraveLevel.x = _markerGrave.x - 4f;
					_markerGraveLevel.isVisible = true;
					_markerGraveLevel.alpha = 0f;
					_markerGraveLevel.text = highestStarted.ToString();
					
					float width2 = _markerGraveLevel.textRect.width;
					
					if(width2 > _maxMarkerLevelWidth)
					{
						_markerGraveLevel.scale = _markerLevelBaseScale * _maxMarkerLevelWidth / width2;
					}
					
					AddChild(_markerGrave);
					AddChild(_markerGraveLevel);

					// One config serves both fade tweens below.
					GoTweenConfig markTC = new GoTweenConfig()
						.setDelay(0)
							.floatProp("alpha",1,false);
					GoTween mt = new GoTween (_markerGrave, 0.1f, markTC);
					tg2.insert(0,mt);
					
					GoTween mtL = new GoTween (_markerGraveLevel, 0.1f, markTC);
					tg2.insert(0,mtL);
					
					// tg2 is appended before tg3, so the grave appears before the bar moves.
					tc.append(tg2);
					
					_ghost.y = -40;
					_ghost.x = _markerGrave.x;
					_ghost.isVisible = true;
					_ghost.alpha = 0f;
					AddChild(_ghost);
					GoTweenFlow tg3 = new GoTweenFlow();
					// tg3 runs the bar flow together with the ghost's fade-in and rise.
					tg3.insert(0,tg);

					GoTweenConfig goUpTC = new GoTweenConfig().floatProp("alpha",1,false);
					
					GoTweenConfig ghostTC = new GoTweenConfig().floatProp("y",Futile.screen.halfHeight + _ghost.height,false).setEaseType(GoEaseType.QuadIn);
					GoTween goTween1 = new GoTween(_ghost,0.2f,goUpTC);
					goTween1.setOnBeginHandler(delegate(AbstractGoTween abt) {
						CandySoundManager.PlaySound( ((Explorer11)CandyBase.instance).ghostSound.name );
					});
					tg3.insert(0,goTween1);

					// Removing the ghost on completion detaches it again for the next call.
					GoTween goTween = new GoTween(_ghost,0.9f,ghostTC,delegate(AbstractGoTween abt) {
						RemoveChild(_ghost);
					});
					tg3.insert(0,goTween);
					
					tc.append(tg3);
				}
				else
				{
					CandyBase.DebugLog("BAR ONLY!");
					
					// Bar only...
					tc.append(tg);
					
					if(highestStarted != 1 && GameLogic.GetIsLevelMilestone(highestStarted))
					{
						tipIfSeen = true;
					}
				}
			}
			else
			{
				// Standard bar...
				tc.append(tg);
				
				// A grave left by SetLevelComingFrom goes once the player reaches or passes
				// highestLost.
				if(currentLevel >= highestLost)
				{
					RemoveChild(_markerGrave);
					RemoveChild(_markerGraveLevel);
				}
				
				GoTweenFlow mg = new GoTweenFlow();
				
				_marker.x = (_totalBarWidth * (currentLevel - leftLevel)) / (rightLevel - leftLevel) - (_totalBarWidth / 2);
				_marker.isVisible = true;
				_marker.alpha = 0f;
				
				_markerLevel.x = _marker.x;
				_markerLevel.isVisible = true;
				_markerLevel.alpha = 0f;
				_markerLevel.text = currentLevel.ToString();

				float width = _markerLevel.textRect.width;
				if(width > _maxMarkerLevelWidth)
				{
					_markerLevel.scale = _markerLevelBaseScale * _maxMarkerLevelWidth / width;
				}
				
				GoTweenConfig markTC = new GoTweenConfig()
					.setDelay(0)
						.floatProp("alpha",1,false);
				GoTween mt = new GoTween (_marker, 0.1f, markTC);
				mg.insert(0,mt);

				GoTween mtL = new GoTween (_markerLevel, 0.1f, markTC);
				mg.insert(0,mtL);

				// At the right milestone no marker is shown; the lit right star marks it instead.
				if(currentLevel != rightLevel)
				{
					tc.append(mg);
				}
			}
			
			CandyBase.DebugLog("TWEEN CHAIN PLAY!");
			// The tip is shown only once. Touch stays disabled until the chain finishes and the
			// dialog is dismissed.
			if(tipIfSeen && CryptoPlayerPrefs.GetInt("hasSeenGrave") == 0)
			{
				FTouchManager.isEnabled = false;
				tc.setOnCompleteHandler(ShowGameTip);
			}
			
			tc.play();
		}

		// This runs even when the animation is skipped. highestLost was read above, so the
		// animation still uses the previous value.
		if(isFail && highestLost < highestStarted)
		{
			CryptoPlayerPrefs.SetInt("levelHighestLost",highestStarted);
			CryptoPlayerPrefs.Save();
		}
	}

	private void ShowGameTip(AbstractGoTween abt)
	{
		// The flag is saved before the dialog appears, so the tip never repeats.
		CryptoPlayerPrefs.SetInt("hasSeenGrave",1);
		CryptoPlayerPrefs.Save();
		
		CandyNativeMessageDialog msg = new CandyNativeMessageDialog("Game Tip", "Each time you lose before achieving the next milestone, you will be sent back to the last milestone!", "Ok");
		msg.OkResponse += DismissedTip;
		msg.Show();
	}

	private void DismissedTip()
	{
		// Re-enables the touch input that AnimateLevel turned off before showing the tip.
		FTouchManager.isEnabled = true;
	}

	
} // End
