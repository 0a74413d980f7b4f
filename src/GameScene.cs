/*
 * Runs one level of a sliding picture puzzle: the level image is cut into a grid of slices, the
 * slices are shuffled or restored from a save, and the player drags one slice onto another to swap
 * them until every slice sits in its home cell. A level moves through these calls in order:
 * HandleSlideInStarted builds the slices, LoadTimeAndStartCountdown plays the countdown, and
 * CountdownEndedGo starts a white flash. The flash's begin handler (OverlayFlashStarted) arranges
 * the slices while they are hidden, and its complete handler (WhiteOverlayEnded) turns on touch
 * and the timer. Four lifeline buttons spend counts kept in encrypted player prefs, guarded by a
 * squared-sum checksum. CheckLevelComplete and TimerEnded both persist the result and fade in the
 * win or lose graphic before handing off to the result scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene that owns the puzzle grid, the lifeline buttons, the time bar and the overlays, and takes
/// single touches to drag slices.
/// </summary>
public class GameScene : CandyScene, FSingleTouchableInterface {
	/// <summary>
	/// Set by SuspendGame and cleared by WhiteOverlayEnded.
	/// </summary>
	public bool isPaused;
	public TimeBar timeBar;

	/// <summary>
	/// Countdown animation; its end fires CountdownEndedGo.
	/// </summary>
	private CandyAnimatedSprite _animated321;
	private FSprite _goSprite;
	/// <summary>
	/// Backdrop image behind the grid; shown over the slices only while the game is suspended.
	/// </summary>
	private FSprite _latexSprite;
	/// <summary>
	/// Black frame 8 units larger than the grid in each dimension, giving a 4-unit border on each
	/// side.
	/// </summary>
	private FSprite _blackBack;
	/// <summary>
	/// Indexed by each slice's home row and column; a slice's positionRow and positionColumn hold
	/// the cell it currently occupies.
	/// </summary>
	private SlicedImageSprite[,] _slices;
	/// <summary>
	/// Screen position of each grid cell's centre, filled in by SetNewImageSlices.
	/// </summary>
	private Vector2[,] _correctPositions;
	private int _currentRows;
	private int _currentColumns;
	/// <summary>
	/// Countdown sprite scale; also used to reset the "go" sprite before each flash.
	/// </summary>
	private float _countdownScale = 1.0f;
	/// <summary>
	/// Points for the current level; CheckLevelComplete adds them to the stored running score.
	/// </summary>
	public int currentPoints;
	public float latexWidth;
	/// <summary>
	/// Width and height of the backdrop as first laid out; slice and cell positions are measured
	/// from this left edge and top edge.
	/// </summary>
	private float _originalLatexWidth;
	private float _originalLatexHeight;
	/// <summary>
	/// Flow that fades the white flash and the "go" sprite; rebuilt by SetupOverlayTween each time
	/// it is played.
	/// </summary>
	private GoTweenFlow _goTween;
	private FSliceSprite _whiteOverlay;
	private GoTween _whiteAlphaTween;
	private LifelineButton _moreTimeLifelineButton;
	private LifelineButton _revealLifelineButton;
	private LifelineButton _sneakPeekLifelineButton;
	private LifelineButton _skipLevelLifelineButton;
	private Vector2 _localTouchPosition;
	/// <summary>
	/// Where the dragged slice sat before the drag; SwapTiles sends the other slice there, so this
	/// must be set before every swap.
	/// </summary>
	private float _currentDraggedOriginalX;
	private float _currentDraggedOriginalY;
	private SlicedImageSprite _currentDraggedSlice;
	/// <summary>
	/// Slice currently under the drag that would be swapped on release.
	/// </summary>
	private SlicedImageSprite _dropSlice;
	private FSprite _winSprite;
	private FSprite _loseSprite;
	private FSprite _darkOverlaySprite;
	/// <summary>
	/// Per-type count of lifelines used on this level, rebuilt in HandleSlideInStarted.
	/// </summary>
	public Dictionary<LifelineType, int> lifelinesUsed;
	/// <summary>
	/// True once the level is won or lost; new drags are then refused and a drag in progress snaps
	/// back.
	/// </summary>
	private bool _advanceReady;
	/// <summary>
	/// Checked by the result tweens' completion handlers before they open the result scene.
	/// </summary>
	private bool _autoAdvance;
	/// <summary>
	/// Time.time when play last resumed; SaveGameState and CheckLevelComplete add the span since
	/// then to the stored time spent.
	/// </summary>
	private float _startTime;
	/// <summary>
	/// Vertical gap between lifeline buttons, and the Y of the top button.
	/// </summary>
	private float _buttonYStep;
	private float _buttonYStart;

	public GameScene() : base(true, false) {
		_latexSprite = new FSprite("GAME_latex");
		// Scales the backdrop to the available height: screen height minus the top bar, the
		// banner, a 20-unit margin and the 8-unit frame.
		_latexSprite.scale = (Futile.screen.height - ((Explorer11) CandyBase.instance).topBar.height - ((Explorer11) CandyBase.instance).bannerHeight - 20.0f - 8.0f) / _latexSprite.height;
		// Centres the backdrop between the banner at the bottom and the top bar at the top.
		_latexSprite.y = (((Explorer11) CandyBase.instance).bannerHeight - ((Explorer11) CandyBase.instance).topBar.height) / 2.0f;
		_latexSprite.alpha = 0;
		
		_blackBack = new FSprite("Futile_White");
		_blackBack.width = _latexSprite.width + 8.0f;
		_blackBack.height = _latexSprite.height + 8.0f;
		_blackBack.color = Color.black;
		_blackBack.y = _latexSprite.y;
		AddChild(_blackBack);
		
		AddChild(_latexSprite);
		
		// Public copy of the backdrop width, taken before any per-level resize.
		latexWidth = _latexSprite.width;
		
		_originalLatexWidth = _latexSprite.width;
		_originalLatexHeight = _latexSprite.height;
		
		timeBar = new TimeBar(12,12,13, Futile.screen.height - ((Explorer11) CandyBase.instance).topBar.height - ((Explorer11) CandyBase.instance).bannerHeight - 20.0f);
		// Puts the time bar halfway across the left margin. For example, with a half-width of 480
		// and a backdrop width of 600, x = -480 + (480 - 300)/2 = -390.
		timeBar.x = -Futile.screen.halfWidth + (Futile.screen.halfWidth - (_originalLatexWidth / 2.0f) ) / 2.0f;
		timeBar.y = _latexSprite.y;
		AddChild(timeBar);
		
		_moreTimeLifelineButton = new LifelineButton(LifelineType.MoreTime, false); {
			// The available height minus half a button, split into four steps. Placing buttons at
			// start, start-step, start-2·step and start-3·step gives offsets of +1.5, +0.5, -0.5
			// and -1.5 steps, centred on the backdrop.
			_buttonYStep = (Futile.screen.height - ((Explorer11) CandyBase.instance).topBar.height - ((Explorer11) CandyBase.instance).bannerHeight - 20.0f - _moreTimeLifelineButton.height/2.0f)/4.0f;
			_buttonYStart = _latexSprite.y + 1.5f*_buttonYStep;
			// Mirror of the time bar's X, halfway across the right margin.
			_moreTimeLifelineButton.x = Futile.screen.halfWidth - (Futile.screen.halfWidth - ( (_originalLatexWidth)/2.0f ))/2.0f;
			_moreTimeLifelineButton.y = _buttonYStart;
			_moreTimeLifelineButton.SignalRelease += delegate (CandySliceButton button) {
				int currentLevel = CryptoPlayerPrefs.GetInt("levelCurrent");
				int currentLifelineCount = CryptoPlayerPrefs.GetInt(LifelineButton.LifelineTypeName(LifelineType.MoreTime) + "COUNT");
				// CheckLifelines returns -1 when the checksum fails (and zeroes every count), 0
				// when none are left, and the stored count otherwise.
				int checkLifeline = CheckLifelines(LifelineType.MoreTime);
				
				// Spends a lifeline only when the level allows it and the count is positive. A
				// count of 0 opens the store, and -1 does nothing.
				if (GameLogic.GetLevelAllowsLifeline(currentLevel, LifelineType.MoreTime) && checkLifeline != -1 && checkLifeline > 0) {
					((Explorer11) CandyBase.instance).AddTime(GameLogic.GetLifelineMoreTimeRatio(currentLevel));
					lifelinesUsed[LifelineType.MoreTime]++;
					CandyBase.DebugLog("LIFELINE USED: " + lifelinesUsed[LifelineType.MoreTime]);
					// Holders of the unlimited purchase keep their count. Only without it is the
					// count decremented, the used tally persisted and the checksum rewritten
					// through SaveLifeline.
					if (!CandyBase.instance.IsItemPurchased("com.telvanex.explorer11.unlimited")) {
						_moreTimeLifelineButton.count = --currentLifelineCount;
						CryptoPlayerPrefs.SetInt(LifelineButton.LifelineTypeName(LifelineType.MoreTime) + "USED", lifelinesUsed[LifelineType.MoreTime]);
						SaveLifeline(LifelineType.MoreTime, currentLifelineCount);
					}
					CandyBase.LogFlurryEvent("Game - Lifeline 'More Time'");
				} else if (checkLifeline == 0){
					((Explorer11) CandyBase.instance).OpenStore();
				} 
			};
		}
		AddChild(_moreTimeLifelineButton);
		
		_revealLifelineButton = new LifelineButton(LifelineType.RevealOne, false); {
			_revealLifelineButton.x = _moreTimeLifelineButton.x;
			_revealLifelineButton.y = _moreTimeLifelineButton.y - _buttonYStep;
			_revealLifelineButton.SignalRelease += delegate (CandySliceButton button) {
				int currentLevel = CryptoPlayerPrefs.GetInt("levelCurrent");
				int currentLifelineCount = CryptoPlayerPrefs.GetInt(LifelineButton.LifelineTypeName(LifelineType.RevealOne) + "COUNT");
				int checkLifeline = CheckLifelines(LifelineType.RevealOne);
				
				if (GameLogic.GetLevelAllowsLifeline(currentLevel, LifelineType.RevealOne) && checkLifeline != -1 && checkLifeline > 0) {
					// Touch stays off while the swap animation runs.
					FTouchManager.isEnabled = false;
					SlicedImageSprite droppedPiece = null;
					// Picks random grid cells until it finds a slice that is not yet correct.
					while (droppedPiece == null) {
						droppedPiece = _slices[UnityEngine.Random.Range(0, _currentRows), UnityEngine.Random.Range(0, _currentColumns)];
						if (droppedPiece.IsCorrect()) {
							droppedPiece = null;
						}
					}
					
					// SwapTiles sends the second slice to these coordinates, so they must be the
					// picked slice's current position.
					_currentDraggedOriginalX = droppedPiece.x;
					_currentDraggedOriginalY = droppedPiece.y;

					SlicedImageSprite correctHolder = null;
					// Finds the slice now occupying the picked slice's home cell, so the swap
					// lands the picked slice at home.
					foreach (SlicedImageSprite slice in _slices) {
						if (slice.positionRow == droppedPiece.row && slice.positionColumn == droppedPiece.column) {
							correctHolder = slice;
						}
					}

					SwapTiles(droppedPiece, correctHolder);
					// Marks the slice as revealed; revealed slices can no longer be dragged or
					// chosen as drop targets.
					droppedPiece.OverlayRevealedSignifier(true, true);
					lifelinesUsed[LifelineType.RevealOne]++;
					
					if (!CandyBase.instance.IsItemPurchased("com.telvanex.explorer11.unlimited")) {
						_revealLifelineButton.count = --currentLifelineCount;
						CryptoPlayerPrefs.SetInt(LifelineButton.LifelineTypeName(LifelineType.RevealOne) + "USED", lifelinesUsed[LifelineType.RevealOne]);
						SaveLifeline(LifelineType.RevealOne, currentLifelineCount);
					}
					CandyBase.LogFlurryEvent("Game - Lifeline 'Reveal One'");
				} else if (checkLifeline == 0){
					((Explorer11) CandyBase.instance).OpenStore();
				} 
			};
		}
		AddChild(_revealLifelineButton);
		
		_sneakPeekLifelineButton = new LifelineButton(LifelineType.SneakPeek, false); {
			_sneakPeekLifelineButton.x = _moreTimeLifelineButton.x;
			_sneakPeekLifelineButton.y = _revealLifelineButton.y - _buttonYStep;
			_sneakPeekLifelineButton.SignalRelease += delegate (CandySliceButton button) {
				int currentLevel = CryptoPlayerPrefs.GetInt("levelCurrent");
				int currentLifelineCount = CryptoPlayerPrefs.GetInt(LifelineButton.LifelineTypeName(LifelineType.SneakPeek) + "COUNT");
				int checkLifeline = CheckLifelines(LifelineType.SneakPeek);
				
				if (GameLogic.GetLevelAllowsLifeline(currentLevel, LifelineType.SneakPeek) && checkLifeline != -1 && checkLifeline > 0) {
					FTouchManager.isEnabled = false;
					// Stops the timer and disables touches without showing the backdrop, so the
					// solved picture stays visible.
					SuspendGame(false);
			
					// Shows every slice at its home cell for the peek; positionRow and
					// positionColumn are left unchanged, so the shuffled state can be put back.
					foreach (SlicedImageSprite slice in _slices) {
						slice.x = _correctPositions[slice.row, slice.column].x;
						slice.y = _correctPositions[slice.row, slice.column].y;
					}
					
					lifelinesUsed[LifelineType.SneakPeek]++;
					
					if (!CandyBase.instance.IsItemPurchased("com.telvanex.explorer11.unlimited")) {
						_sneakPeekLifelineButton.count = --currentLifelineCount;
						CryptoPlayerPrefs.SetInt(LifelineButton.LifelineTypeName(LifelineType.SneakPeek) + "USED", lifelinesUsed[LifelineType.SneakPeek]);
						SaveLifeline(LifelineType.SneakPeek, currentLifelineCount);
					}
					
					CandyBase.LogFlurryEvent("Game - Lifeline 'Sneak Peek'");
					
					// After the peek duration, hides the grid behind the white overlay and puts
					// each slice back at the cell in positionRow and positionColumn. The formula
					// matches the one in SetNewImageSlices. ResumeGame then fades the overlay and
					// re-enables play.
					CandyBase.GameWait(GameLogic.GetLifelinePeekDuration(), timeBar, delegate(AbstractGoTween abt2) {
						_whiteOverlay.alpha = 1;
						foreach (SlicedImageSprite slice in _slices) {
							slice.x = (slice.width * (slice.positionColumn + 0.5f)) - _originalLatexWidth/2.0f;
							slice.y = (_originalLatexHeight/2.0f - slice.height * (slice.positionRow + 0.5f)) + _latexSprite.y;
						}
						ResumeGame();
					});
				} else if (checkLifeline == 0){
					((Explorer11) CandyBase.instance).OpenStore();
				} 
			};
		}
		AddChild(_sneakPeekLifelineButton);
		
		_skipLevelLifelineButton = new LifelineButton(LifelineType.SkipLevel, false); {
			_skipLevelLifelineButton.x = _moreTimeLifelineButton.x;
			_skipLevelLifelineButton.y = _sneakPeekLifelineButton.y - _buttonYStep;
			_skipLevelLifelineButton.SignalRelease += delegate (CandySliceButton button) {
				int currentLevel = CryptoPlayerPrefs.GetInt("levelCurrent");
				int currentLifelineCount = CryptoPlayerPrefs.GetInt(LifelineButton.LifelineTypeName(LifelineType.SkipLevel) + "COUNT");
				int checkLifeline = CheckLifelines(LifelineType.SkipLevel);
				
				if (GameLogic.GetLevelAllowsLifeline(currentLevel, LifelineType.SkipLevel) && checkLifeline != -1 && checkLifeline > 0) {
					FTouchManager.isEnabled = false;
					
					GoTweenFlow correctTween = new GoTweenFlow();
					
					// Tweens every slice home together over 0.5 seconds and sets each slice's
					// current cell to its home cell.
					foreach (SlicedImageSprite slice in _slices) {
						GoTweenConfig correctConfig = new GoTweenConfig()
							.setDelay(0.0f)
							.floatProp("x", _correctPositions[slice.row, slice.column].x)
							.floatProp("y", _correctPositions[slice.row, slice.column].y);
						GoTween correctSliceTween = new GoTween(slice, 0.5f, correctConfig);
						correctTween.insert(0.0f, correctSliceTween);
						slice.positionRow = slice.row;
						slice.positionColumn = slice.column;
					}
					
					// Runs the win check once all slices have arrived.
					correctTween.setOnCompleteHandler(delegate(AbstractGoTween abt) {
						CheckLevelComplete();
					});
					
					correctTween.play();
					
					lifelinesUsed[LifelineType.SkipLevel]++;
					
					if (!CandyBase.instance.IsItemPurchased("com.telvanex.explorer11.unlimited")) {
						_skipLevelLifelineButton.count = --currentLifelineCount;
						CryptoPlayerPrefs.SetInt(LifelineButton.LifelineTypeName(LifelineType.SkipLevel) + "USED", lifelinesUsed[LifelineType.SkipLevel]);
						SaveLifeline(LifelineType.SkipLevel, currentLifelineCount);
					}
					
					CandyBase.LogFlurryEvent("Game - Lifeline 'Skip Level'");
				} else if (checkLifeline == 0){
					((Explorer11) CandyBase.instance).OpenStore();
				} 
			};
		}
		AddChild(_skipLevelLifelineButton);
		
		// Countdown of 15 frames at 20 frames per second. It plays the countdown sound on frames
		// 1, 6 and 11 and is scaled to half the backdrop height.
		_animated321 = new CandyAnimatedSprite(15, "GAME_getReady_1", 20.0f, false, false);
		_animated321.alpha = 0.0f;
		_animated321.y = _latexSprite.y;
		_animated321.SignalAnimationEnded += new CandyAnimatedSprite.CandyAnimatedSpriteSignalDelegate(CountdownEndedGo);
		_animated321.SetFrameTriggeredSound(1, ((Explorer11) CandyBase.instance).countdownSound.name);
		_animated321.SetFrameTriggeredSound(6, ((Explorer11) CandyBase.instance).countdownSound.name);
		_animated321.SetFrameTriggeredSound(11, ((Explorer11) CandyBase.instance).countdownSound.name);
		_animated321.scale = _latexSprite.height/2.0f/_animated321.height;
		_countdownScale = _animated321.scale;
		AddChild(_animated321);
		
		// White cover over the grid; it hides slice rearrangements while the level starts and
		// while the peek restores positions.
		_whiteOverlay = new FSliceSprite("Futile_White", _latexSprite.width, _latexSprite.height, 1f, 1f, 1f, 1f);
		_whiteOverlay.y = _latexSprite.y;
		_whiteOverlay.alpha = 0.0f;
		AddChild(_whiteOverlay);
		
		_goSprite = new FSprite("GAME_getReadyGo");
		_goSprite.alpha = 0.0f;
		_goSprite.y = _latexSprite.y;
		_goSprite.scale = _countdownScale;
		AddChild(_goSprite);
		
		_winSprite = new FSprite("GAME_gameWinGraphic");
		_winSprite.alpha = 0.0f;
		_winSprite.y = _latexSprite.y;
		// Win graphic scaled to four fifths of the screen width; the lose graphic reuses this
		// scale.
		_winSprite.scale = (Futile.screen.width * 4.0f/5.0f)/_winSprite.width;
		AddChild(_winSprite);
		
		_loseSprite = new FSprite("GAME_gameLoseGraphic");
		_loseSprite.alpha = 0.0f;
		_loseSprite.y = _latexSprite.y;
		_loseSprite.scale = _winSprite.scale;
		AddChild(_loseSprite);
		
		// Full-screen black sheet that fades to 0.3 alpha behind the win or lose graphic.
		_darkOverlaySprite = new FSprite("Futile_White");
		_darkOverlaySprite.color = Color.black;
		_darkOverlaySprite.width = Futile.screen.width;
		_darkOverlaySprite.height = Futile.screen.height;
		_darkOverlaySprite.alpha = 0.0f;
		AddChild(_darkOverlaySprite);
	}
	
	/// <summary>
	/// Builds the start flash as two parallel 0.5-second tweens: the white overlay fades out, and
	/// the "go" sprite fades while growing to three times its current scale. Its begin handler
	/// arranges the slices under the still-opaque overlay. Its complete handler enables play. It is
	/// rebuilt on every call because the scale target depends on the sprite's scale at that moment.
	/// </summary>
	private void SetupOverlayTween() {
		_goTween = new GoTweenFlow();
		
		GoTweenConfig whiteAlphaConfig = new GoTweenConfig().setDelay(0.0f).floatProp("alpha",0.0f);
		_whiteAlphaTween = new GoTween(_whiteOverlay, 0.5f, whiteAlphaConfig);
		_goTween.insert(0.0f, _whiteAlphaTween);
		
		GoTweenConfig goConfig = new GoTweenConfig().setDelay(0.0f).floatProp("alpha",0.0f).floatProp("scale", 3f * _goSprite.scale);
		GoTween goAlphaScaleTween = new GoTween(_goSprite, 0.5f, goConfig);
		_goTween.insert(0.0f, goAlphaScaleTween);
		
		_goTween.setOnCompleteHandler(WhiteOverlayEnded);
		_goTween.setOnBeginHandler(OverlayFlashStarted);
	}
	
	/// <summary>
	/// Checks the stored lifeline counts against the stored checksum, which must equal the square
	/// of the sum of all counts. For example, counts 2, 1, 0 and 3 sum to 6, so the checksum must
	/// be 36. On a match, it returns the requested type's count. On a mismatch, it zeroes every
	/// count and the checksum and returns -1.
	/// </summary>
	public int CheckLifelines (LifelineType lifelineToCheck) {
		int lifelineTotal = 0;
		foreach (LifelineType lifelineType in Enum.GetValues(typeof(LifelineType))) {
			lifelineTotal += CryptoPlayerPrefs.GetInt(LifelineButton.LifelineTypeName(lifelineType) + "COUNT");
		}
		if (lifelineTotal*lifelineTotal == CryptoPlayerPrefs.GetInt("lifelineChecksum")) {
			return CryptoPlayerPrefs.GetInt(LifelineButton.LifelineTypeName(lifelineToCheck) + "COUNT");
		} else {
			foreach (LifelineType lifelineType in Enum.GetValues(typeof(LifelineType))) {
				CryptoPlayerPrefs.SetInt(LifelineButton.LifelineTypeName(lifelineType) + "COUNT", 0);
			}
			CryptoPlayerPrefs.SetInt("lifelineChecksum", 0);
			return -1;
		}
	}
	
	/// <summary>
	/// Stores a new count for one lifeline type and rewrites the checksum as the square of the new
	/// total. It does nothing when the current state already fails CheckLifelines. For example,
	/// with other counts of 2, 0 and 3 and a new count of 1, the total is 6 and the checksum is 36.
	/// </summary>
	public void SaveLifeline (LifelineType lifelineToSave, int lifelineCount) {
		if (CheckLifelines(lifelineToSave) != -1) {
			int lifelineTotal = 0;
			foreach (LifelineType lifelineType in Enum.GetValues(typeof(LifelineType))) {
				if (lifelineType != lifelineToSave) {
					lifelineTotal += CryptoPlayerPrefs.GetInt(LifelineButton.LifelineTypeName(lifelineType) + "COUNT");
				}
			}
			lifelineTotal += lifelineCount;
			CryptoPlayerPrefs.SetInt(LifelineButton.LifelineTypeName(lifelineToSave) + "COUNT", lifelineCount);
			CryptoPlayerPrefs.SetInt("lifelineChecksum", lifelineTotal*lifelineTotal);
			CryptoPlayerPrefs.Save();
		}
	}
	
	/// <summary>
	/// Copies the stored count for one type onto its button, without verifying the checksum.
	/// </summary>
	public void UpdateLifelineButtonCount (LifelineType lifelineToUpdate) {
		int lifelineCount = CryptoPlayerPrefs.GetInt(LifelineButton.LifelineTypeName(lifelineToUpdate) + "COUNT");
		switch (lifelineToUpdate) {
			case LifelineType.MoreTime:
				_moreTimeLifelineButton.count = lifelineCount;
				break;
			case LifelineType.RevealOne:
				_revealLifelineButton.count = lifelineCount;
				break;
			case LifelineType.SneakPeek:
				_sneakPeekLifelineButton.count = lifelineCount;
				break;
			case LifelineType.SkipLevel:
				_skipLevelLifelineButton.count = lifelineCount;
				break;

		}
	}
	
	/// <summary>
	/// Raises the top bar above the scene's sprites while the scene slides out.
	/// </summary>
	public override void HandleSlideOutStarted(AbstractGoTween abt) {
		base.HandleSlideOutStarted(abt);
		((Explorer11) CandyBase.instance).topBar.MoveToFront();
		
	}
	
	/// <summary>
	/// Resets per-level state before the scene slides in: it clears the drag, empties the time bar,
	/// rebuilds the grid for the stored level and refreshes button counts when the checksum holds.
	/// </summary>
	public override void HandleSlideInStarted(AbstractGoTween abt) {
		_advanceReady = false;
		_autoAdvance = false;
		_currentDraggedSlice = null;
		_dropSlice = null;
		timeBar.EmptyBar();
		
		SetNewImageSlices();
		
		if (CheckLifelines(LifelineType.MoreTime) != -1) {
			UpdateLifelineButtonCount(LifelineType.MoreTime);
			UpdateLifelineButtonCount(LifelineType.RevealOne);
			UpdateLifelineButtonCount(LifelineType.SneakPeek);
			UpdateLifelineButtonCount(LifelineType.SkipLevel);
		}
		
		lifelinesUsed = new Dictionary<LifelineType, int>();
		// A stored level time below 1 is the resumed-level case, which OverlayFlashStarted also
		// restores from the saved state. In that case the used tallies are loaded from prefs.
		// Otherwise they are reset to zero both in prefs and in memory.
		bool isNewLevel = (CryptoPlayerPrefs.GetFloat("levelTime") < 1f);
		foreach (LifelineType lifelineType in Enum.GetValues(typeof(LifelineType))) {
			if (isNewLevel) {
				lifelinesUsed.Add(lifelineType, CryptoPlayerPrefs.GetInt(LifelineButton.LifelineTypeName(lifelineType) + "USED"));
			} else {
				CryptoPlayerPrefs.SetInt(LifelineButton.LifelineTypeName(lifelineType) + "USED", 0);
				lifelinesUsed.Add(lifelineType, 0);
			}
		}
		CryptoPlayerPrefs.Save();
		
		// Raises the backdrop, countdown, "go" sprite and white overlay above the new slices, then
		// hides them until the countdown starts.
		_latexSprite.MoveToFront();
		_animated321.MoveToFront();
		_goSprite.MoveToFront();
		_whiteOverlay.MoveToFront();
		
		_latexSprite.alpha = 0.0f;
		_animated321.alpha = 0.0f;
		_goSprite.alpha = 0.0f;
		_whiteOverlay.alpha = 0.0f;
		
		_moreTimeLifelineButton.y = _buttonYStart;
		_revealLifelineButton.y = _moreTimeLifelineButton.y - _buttonYStep;
		_sneakPeekLifelineButton.y = _revealLifelineButton.y - _buttonYStep;
		_skipLevelLifelineButton.y = _sneakPeekLifelineButton.y - _buttonYStep;
		
		// Touch stays off until WhiteOverlayEnded runs after the start flash.
		FTouchManager.isEnabled = false;
		
		base.HandleSlideInStarted(abt);
	}
	
	/// <summary>
	/// Reads the grid for the stored level (columns first, then rows), replaces any old slices, and
	/// places each new slice at its home cell.
	/// </summary>
	private void SetNewImageSlices() {
		int currentLevel = CryptoPlayerPrefs.GetInt("levelCurrent");
		int[] grid = GameLogic.GetGridForLevel(currentLevel);
		_currentColumns = grid[0];
		_currentRows = grid[1];
		
		// CLEAR OLD SLICES
		if (_slices != null) {
			foreach (SlicedImageSprite slice in _slices) {
				RemoveChild(slice);
			}
		}
		
		// Both arrays are indexed [row, column].
		_slices = new SlicedImageSprite[_currentRows, _currentColumns];
		_correctPositions = new Vector2[_currentRows,_currentColumns];
		for (int i = 0; i < _currentRows; i++) {
			for (int j = 0; j < _currentColumns; j++) {
				_slices[i,j] = new SlicedImageSprite(currentLevel, i, j);
				// A cell's centre is measured from the backdrop's left edge and top edge. For
				// example, with slice width 100 and original backdrop width 600, column 2 has x =
				// 100·2.5 - 300 = -50. Row 0 lies half a slice below the top edge.
				_correctPositions[i,j].x = (_slices[i,j].width * (j + 0.5f)) - _originalLatexWidth/2.0f;
				_correctPositions[i,j].y = (_originalLatexHeight/2.0f - _slices[i,j].height	 * (i + 0.5f)) + _latexSprite.y;
				_slices[i,j].x = _correctPositions[i,j].x;
				_slices[i,j].y = _correctPositions[i,j].y;
				AddChild(_slices[i,j]);
			}
		}
		
		float oldBlackBackWidth = _blackBack.width;
		float oldBlackBackHeight = _blackBack.height;
		
		// Resizes the frame to fit the grid exactly, plus the 8-unit border.
		_blackBack.width = _slices[0,0].width * _currentColumns + 8.0f;
		_blackBack.height = _slices[0,0].height * _currentRows + 8.0f;
		
		// Shifting the centre by half the size change keeps the frame's left edge and top edge
		// fixed, so the frame stays aligned with the cells, which are laid out from those edges.
		_blackBack.x += (_blackBack.width - oldBlackBackWidth)/2.0f;
		_blackBack.y -= (_blackBack.height - oldBlackBackHeight)/2.0f;
		
		// The backdrop and the white overlay follow the frame's new inner size and centre.
		_latexSprite.width = _blackBack.width - 8.0f;
		_latexSprite.height = _blackBack.height - 8.0f;
		_latexSprite.x = _blackBack.x;
		_latexSprite.y = _blackBack.y;
		
		_whiteOverlay.width = _latexSprite.width;
		_whiteOverlay.height = _latexSprite.height;
		_whiteOverlay.x = _latexSprite.x;
		_whiteOverlay.y = _latexSprite.y;
		_winSprite.alpha = 0.0f;
		_loseSprite.alpha = 0.0f;
		_darkOverlaySprite.alpha = 0.0f;
	}
	
	/// <summary>
	/// Starts the main instance's "StartGame" coroutine once the slide-in has finished.
	/// </summary>
	public override void HandleSlideInCompleted(AbstractGoTween abt) {
		base.HandleSlideInCompleted(abt);
		((Explorer11) CandyBase.instance).StartCoroutine("StartGame");
	}
	
	/// <summary>
	/// Loads the stored level time into the time bar, plays the countdown and stops music; touch
	/// stays disabled through the countdown.
	/// </summary>
	public void LoadTimeAndStartCountdown() {
		timeBar.LoadInitialTime(CryptoPlayerPrefs.GetFloat("levelTime"));
		_animated321.alpha = 1.0f;
		_animated321.Restart();
		CandySoundManager.StopMusic();
		FTouchManager.isEnabled = false;
		
	}
	
	/// <summary>
	/// Runs when the countdown ends. It records the current level as last started, covers the grid
	/// in white with the "go" sprite, and plays the flash that reveals the arranged grid.
	/// </summary>
	private void CountdownEndedGo (CandyAnimatedSprite sprite) {
		CryptoPlayerPrefs.SetInt("levelLastStarted", CryptoPlayerPrefs.GetInt("levelCurrent"));
		CryptoPlayerPrefs.Save();
		
		sprite.alpha = 0.0f;
		_whiteOverlay.alpha = 1.0f;
		_goSprite.alpha = 1.0f;
		_goSprite.scale = _countdownScale;
		
		
		CandySoundManager.PlaySound(((Explorer11) CandyBase.instance).goSound.name, 1.0f);
		
		SetupOverlayTween();
		_goTween.play();
		CandySoundManager.PlayMusic(((Explorer11) CandyBase.instance).gameplayMusic.name, CandyBase.instance.backgroundVolume);
	}
	
	/// <summary>
	/// Arranges the slices while the white overlay still covers them. A stored level time of
	/// exactly 1 means a fresh start, so the slices are shuffled. A time below 1 means a resume, so
	/// the saved layout is restored. Any other value leaves slices at home.
	/// </summary>
	private  void OverlayFlashStarted(AbstractGoTween abt) {
		if (CryptoPlayerPrefs.GetFloat("levelTime") == 1) {
			
			bool suitableShuffle = false;
			//Randomize starting slices and positions
			do {
				bool[,] picked = new bool[_currentRows,_currentColumns];
				for (int i = 0; i < _currentRows; i++) {
					for (int j = 0; j < _currentColumns; j++) {
						picked[i,j] = false;
					}
				}
				
				for (int i = 0; i < _currentRows; i++) {
					for (int j = 0; j < _currentColumns; j++) {
						bool goodPosition = false;
						do {
							int newRow = UnityEngine.Random.Range(0, _currentRows);
							int newColumn = UnityEngine.Random.Range(0, _currentColumns);
							if (!picked[newRow, newColumn]) {
								_slices[i,j].x = _correctPositions[newRow,newColumn].x;
								_slices[i,j].y = _correctPositions[newRow,newColumn].y;
								_slices[i,j].positionRow = newRow;
								_slices[i,j].positionColumn = newColumn;

								picked[newRow, newColumn] = true;
								goodPosition = true;
							}
						} while(!goodPosition);
					}
				}
				
				suitableShuffle = true;
				
				for (int i = 0; i < _currentRows; i++) {
					for (int j = 0; j < _currentColumns; j++) {
						// A slice at its home cell rejects the whole shuffle. The break only
						// leaves the inner loop, but the flag is already false, so the shuffle is
						// repeated.
						if (_slices[i,j].x == _correctPositions[i,j].x && _slices[i,j].y == _correctPositions[i,j].y) {
							suitableShuffle = false;
							break;
						}
					}
				}
				
			} while (!suitableShuffle);
		} else if (CryptoPlayerPrefs.GetFloat("levelTime") < 1.0f) {
			// The saved state is a comma-separated list of
			// "homeRow-homeColumn:currentRow-currentColumn:revealed", as written by SaveGameState.
			// For example, "0-1:2-0:1" moves home cell (0,1) to cell (2,0) and marks it revealed.
			string gameState = CryptoPlayerPrefs.GetString("gameState");
			string[] slices = gameState.Split(new char[] {','});
			foreach (string slice in slices) {
				string[] sliceInfo = slice.Split(new char[] {':'});
				string[] defaultRowColumn = sliceInfo[0].Split(new char[] {'-'});
				string[] newRowColumn = sliceInfo[1].Split(new char[] {'-'});

				int defaultRow = Int32.Parse(defaultRowColumn[0]);
				int defaultColumn = Int32.Parse(defaultRowColumn[1]);
				int newRow = Int32.Parse(newRowColumn[0]);
				int newColumn = Int32.Parse(newRowColumn[1]);
				bool isRevealed = Int32.Parse(sliceInfo[2]) == 1;
				
				_slices[defaultRow,defaultColumn].positionRow = newRow;
				_slices[defaultRow,defaultColumn].positionColumn = newColumn;
				_slices[defaultRow,defaultColumn].x = _correctPositions[newRow,newColumn].x;
				_slices[defaultRow,defaultColumn].y = _correctPositions[newRow,newColumn].y;
				
				_slices[defaultRow,defaultColumn].OverlayRevealedSignifier(isRevealed, false);
			}
			
		}
		
		CandySoundManager.PlaySound(((Explorer11) CandyBase.instance).flashSound.name, 1.0f);
	}
	
	/// <summary>
	/// Bounces one lifeline button to draw attention. When the level's reward goal is to use a
	/// lifeline, it bounces that goal's button. Otherwise it bounces a random one:
	/// Random.Range(1,5) with integers yields 1 to 4.
	/// </summary>
	public void LifelineBounce () {
		int currentLevel = CryptoPlayerPrefs.GetInt("levelCurrent");
		RewardGoal rewardGoal = GameLogic.GetRewardGoalForLevel(currentLevel);
		if (rewardGoal != null && rewardGoal as RewardGoalUseLifeline != null) {
			switch (rewardGoal.rewardLifeline) {
				case LifelineType.MoreTime: 
					_moreTimeLifelineButton.Bounce(true);
					break;
				case LifelineType.RevealOne: 
					_revealLifelineButton.Bounce(true);
					break;
				case LifelineType.SneakPeek: 
					_sneakPeekLifelineButton.Bounce(true);
					break;
				case LifelineType.SkipLevel: 
					_skipLevelLifelineButton.Bounce(true);
					break;
			}
		} else {
			switch (UnityEngine.Random.Range(1,5)) {
				case 1: 
					_moreTimeLifelineButton.Bounce(true);
					break;
				case 2: 
					_revealLifelineButton.Bounce(true);
					break;
				case 3: 
					_sneakPeekLifelineButton.Bounce(true);
					break;
				case 4: 
					_skipLevelLifelineButton.Bounce(true);
					break;
			}
		}
	}
	
	/// <summary>
	/// Handles running out of time. It stops button bounces, resets the stored time and score,
	/// sends the player back, then fades in the lose graphic before opening the failure result.
	/// </summary>
	public void TimerEnded() {
		_moreTimeLifelineButton.Bounce(false);
		_revealLifelineButton.Bounce(false);
		_sneakPeekLifelineButton.Bounce(false);
		_skipLevelLifelineButton.Bounce(false);
		
		_moreTimeLifelineButton.y = _buttonYStart;
		_revealLifelineButton.y = _moreTimeLifelineButton.y - _buttonYStep;
		_sneakPeekLifelineButton.y = _revealLifelineButton.y - _buttonYStep;
		_skipLevelLifelineButton.y = _sneakPeekLifelineButton.y - _buttonYStep;
		
		CryptoPlayerPrefs.SetFloat("levelTime", 1f);
		CryptoPlayerPrefs.SetInt("scoreCurrent", 0);
		
		int failedLevel = CryptoPlayerPrefs.GetInt("levelCurrent");
		// Level 1, or a level whose last milestone is 1, restarts at level 1. Otherwise play
		// restarts just after the last milestone. For example, a last milestone of 10 gives level
		// 11.
		int newLevel = failedLevel == 1 || GameLogic.GetLastMilestoneBeforeLevel(failedLevel) == 1 ? 1 : GameLogic.GetLastMilestoneBeforeLevel(failedLevel) + 1;
		CryptoPlayerPrefs.SetInt("levelCurrent", newLevel);
		CryptoPlayerPrefs.Save();
		
		_darkOverlaySprite.MoveToFront();
		// Timeline: the dark sheet starts fading toward 0.3 alpha at 0.2 seconds, the lose graphic
		// appears at 0.3 seconds with the failure sound, and a further tween holds it to the
		// 1.7-second mark.
		GoTweenFlow darkOverlayTween = new GoTweenFlow();
		GoTweenConfig darkOverlayAlpha = new GoTweenConfig().setDelay(0.2f).floatProp("alpha", 0.3f);
		darkOverlayTween.insert(0.0f, new GoTween(_darkOverlaySprite, 0.5f, darkOverlayAlpha));
		
		_loseSprite.MoveToFront();
		GoTweenConfig loseAlphaConfig = new GoTweenConfig().setDelay(0.0f).floatProp("alpha",1.0f);
		GoTween loseShowTween = new GoTween(_loseSprite, 0.1f, loseAlphaConfig);
		darkOverlayTween.insert(0.3f, loseShowTween);
		
		loseShowTween.setOnBeginHandler(delegate(AbstractGoTween abt) {
			CandySoundManager.PlaySound(((Explorer11) CandyBase.instance).failureSound.name);
			CandySoundManager.StopMusic();
		});
		
		darkOverlayTween.insert(0.7f, new GoTween(_loseSprite, 1.0f, new GoTweenConfig().floatProp("alpha", 1.0f)));
		
		
		// Blocks further dragging before the animation runs.
		_advanceReady = true;
		_autoAdvance = true;
		
		
		// Counts slices sitting in their home cell, for the result screen.
		int correctSlices = 0;
		foreach (SlicedImageSprite slice in _slices) {
			correctSlices += ((slice.positionRow == slice.row && slice.positionColumn == slice.column) ? 1 : 0);
		}
		darkOverlayTween.setOnCompleteHandler(delegate(AbstractGoTween abt) {
			if (_autoAdvance) {
				((Explorer11) CandyBase.instance).levelStartAndResultScene.Failed(failedLevel, newLevel, correctSlices, _slices.Length);
			}
		});
		
		darkOverlayTween.play();
		
	}
	
	/// <summary>
	/// Pauses play: it stops the timer, disables touches on the scene and buttons, resets button
	/// positions and saves the layout. When showLatex is true, it also covers the grid with the
	/// backdrop and white overlay and pauses music.
	/// </summary>
	public void SuspendGame(bool showLatex = true) {
		isPaused = true;
		((Explorer11) CandyBase.instance).topBar.isTouchable = false;
		((Explorer11) CandyBase.instance).StopTimer();
		
		if (showLatex) {
			_whiteOverlay.alpha = 1;
			_latexSprite.MoveToFront();
			_latexSprite.alpha = 1f;
			CandySoundManager.PauseMusic();
		}
		
		DisableSingleTouch();
		_moreTimeLifelineButton.DisableSingleTouch();
		_revealLifelineButton.DisableSingleTouch();
		_sneakPeekLifelineButton.DisableSingleTouch();
		_skipLevelLifelineButton.DisableSingleTouch();
		
		_moreTimeLifelineButton.Bounce(false);
		_revealLifelineButton.Bounce(false);
		_sneakPeekLifelineButton.Bounce(false);
		_skipLevelLifelineButton.Bounce(false);
		
		_moreTimeLifelineButton.y = _buttonYStart;
		_revealLifelineButton.y = _moreTimeLifelineButton.y - _buttonYStep;
		_sneakPeekLifelineButton.y = _revealLifelineButton.y - _buttonYStep;
		_skipLevelLifelineButton.y = _sneakPeekLifelineButton.y - _buttonYStep;
		
		SaveGameState();
	}
	
	/// <summary>
	/// Writes each slice's home cell, current cell and revealed flag as comma-separated entries,
	/// then drops the trailing comma. It also adds the time since play last resumed to the stored
	/// time spent.
	/// </summary>
	public void SaveGameState() {
		float currentTime = Time.time;
		string gameState = string.Empty;
		foreach (SlicedImageSprite slice in _slices) {
			gameState += slice.row.ToString() + "-" + slice.column + ":" + slice.positionRow + "-" + slice.positionColumn + ":" + ((slice.isRevealed) ?  "1" : "0") + ",";
		}
		gameState = gameState.Substring(0, gameState.Length - 1);
		CryptoPlayerPrefs.SetString("gameState", gameState);

		float actualTimeSpentOnLevel = CryptoPlayerPrefs.GetFloat("actualTimeSpent");
		CryptoPlayerPrefs.SetFloat("actualTimeSpent", actualTimeSpentOnLevel + (currentTime - _startTime));
		
		CryptoPlayerPrefs.Save();
	}
	
	/// <summary>
	/// Closes any open popup, hides the backdrop and fades the white overlay out over 0.5 seconds.
	/// WhiteOverlayEnded then turns touch and the timer back on.
	/// </summary>
	public void ResumeGame() {
		FTouchManager.isEnabled = false;
		if (CandyBase.instance.currentPopup != null) {
			CandyBase.instance.currentPopup.Close();
		}
		
		_latexSprite.alpha = 0f;
		_whiteOverlay.MoveToFront();
		
		GoTweenConfig whiteOverlayHide = new GoTweenConfig().setDelay(0.0f).floatProp("alpha",0.0f);
		whiteOverlayHide.onCompleteHandler = WhiteOverlayEnded;
		Go.to(_whiteOverlay, 0.5f, whiteOverlayHide);
		if (CandySoundManager.isMusicPaused) {
			CandySoundManager.ResumeMusic(false, 1.0f, 1.0f);
		}
	}
	
	/// <summary>
	/// Shared end of the start flash and of a resume. It enables touches on the scene, top bar and
	/// buttons, starts the timer, and records the resume time for time-spent tracking.
	/// </summary>
	public void WhiteOverlayEnded(AbstractGoTween abt) {
		FTouchManager.isEnabled = true;
		EnableSingleTouch();
		((Explorer11) CandyBase.instance).topBar.isTouchable = true;
		_moreTimeLifelineButton.EnableSingleTouch();
		_revealLifelineButton.EnableSingleTouch();
		_sneakPeekLifelineButton.EnableSingleTouch();
		_skipLevelLifelineButton.EnableSingleTouch();
		((Explorer11) CandyBase.instance).StartTimer();
		isPaused = false;
		_startTime = Time.time;
		LifelineBounce();
	}
	
	/// <summary>
	/// Declares a win only when every slice reports it is correct. On a win, it stops the timer,
	/// stores the score, reward and level progress, then plays the win animation and opens the
	/// success result.
	/// </summary>
	public void CheckLevelComplete() {
		float currentTime = Time.time;
		bool win = true;
		for (int i = 0; i < _currentRows; i++) {
			for (int j = 0; j < _currentColumns; j++) {
				if (!_slices[i,j].IsCorrect()) {
					win = false;
				}
			}
		}
	

		if (win) {
			_moreTimeLifelineButton.Bounce(false);
			_revealLifelineButton.Bounce(false);
			_sneakPeekLifelineButton.Bounce(false);
			_skipLevelLifelineButton.Bounce(false);
			
			_moreTimeLifelineButton.y = _buttonYStart;
			_revealLifelineButton.y = _moreTimeLifelineButton.y - _buttonYStep;
			_sneakPeekLifelineButton.y = _revealLifelineButton.y - _buttonYStep;
			_skipLevelLifelineButton.y = _sneakPeekLifelineButton.y - _buttonYStep;
			
			int currentLevel = CryptoPlayerPrefs.GetInt("levelCurrent");
			int highestLevel = CryptoPlayerPrefs.GetInt("levelHighestBeaten");

			// WIN ANIMATION
			((Explorer11) CandyBase.instance).StopTimer();
			((Explorer11) CandyBase.instance).topBar.isTouchable = false;
			_moreTimeLifelineButton.DisableSingleTouch();
			_revealLifelineButton.DisableSingleTouch();
			_sneakPeekLifelineButton.DisableSingleTouch();
			_skipLevelLifelineButton.DisableSingleTouch();
			
			int levelPoints = currentPoints;
			// Total play time for the level: the stored time spent plus the current segment,
			// rounded to whole seconds.
			int levelSeconds = (int) Math.Round((CryptoPlayerPrefs.GetFloat("actualTimeSpent") + (currentTime - _startTime)));
			
			// A stored level time of 1 makes the next start a fresh shuffle.
			CryptoPlayerPrefs.SetFloat("levelTime", 1f);
			
			//CHECK FOR REWARD
			RewardGoal rewardGoal = GameLogic.GetRewardGoalForLevel(currentLevel);
			CandyBase.DebugLog("WILL CHECK REWARD FOR LEVEL " + currentLevel + "? " + (rewardGoal != null));
			// An achieved reward either adds points to this level's score or adds rewardMultiplier
			// lifelines of the reward's type. The lifelines are added only when the checksum
			// holds. An unachieved reward is cleared, so the result scene receives null.
			if (rewardGoal != null && rewardGoal.WasRewardAchieved()) {
				CandyBase.DebugLog("REWARD ACHIEVED!");
				if (rewardGoal.rewardType == RewardType.AddPoints) {
					currentPoints += (rewardGoal as RewardGoalUseLifeline).GetRewardPoints();	
				} else {
					int currentLifelineCount = CheckLifelines(rewardGoal.rewardLifeline);
					if (currentLifelineCount != -1) {
						SaveLifeline(rewardGoal.rewardLifeline, (currentLifelineCount + (int) rewardGoal.rewardMultiplier));
					}
				}
			} else {
				rewardGoal = null;
			}
			
			//GOT POINTS FOR LEVEL
			int totalPoints = (CryptoPlayerPrefs.GetInt("scoreCurrent") + currentPoints);
			CryptoPlayerPrefs.SetInt("scoreCurrent", totalPoints);
			
			int newLevel = currentLevel + 1;
			CryptoPlayerPrefs.SetInt("levelCurrent", newLevel);
			
			int scoreHigh = CryptoPlayerPrefs.GetInt("scoreHigh");
			if (totalPoints > scoreHigh) {
				CryptoPlayerPrefs.SetInt("scoreHigh", totalPoints);
			}
			
			// The highest beaten level only moves forward; a milestone level logs an analytics
			// event the first time it is beaten.
			if (currentLevel > highestLevel) {
				CryptoPlayerPrefs.SetInt("levelHighestBeaten", currentLevel);
				if (GameLogic.GetIsLevelMilestone(currentLevel)) {
					CandyBase.LogFlurryEvent("Milestone " + currentLevel + " Reached");
				}
			}
			
			CryptoPlayerPrefs.Save();
			
			_darkOverlaySprite.MoveToFront();
			// Same timeline as the loss animation: the dark sheet fades at 0.2 seconds, the win
			// graphic appears at 0.3 seconds with the success sound, and it is held to 1.7
			// seconds.
			GoTweenFlow darkOverlayTween = new GoTweenFlow();
			GoTweenConfig darkOverlayAlpha = new GoTweenConfig().setDelay(0.2f).floatProp("alpha", 0.3f);
			darkOverlayTween.insert(0.0f, new GoTween(_darkOverlaySprite, 0.5f, darkOverlayAlpha));
			
			_winSprite.MoveToFront();
			GoTweenConfig winAlphaConfig = new GoTweenConfig().setDelay(0.0f).floatProp("alpha",1.0f);
			GoTween winShowTween = new GoTween(_winSprite, 0.1f, winAlphaConfig);
			darkOverlayTween.insert(0.3f, winShowTween);
			
			winShowTween.setOnBeginHandler(delegate(AbstractGoTween abt) {
				CandySoundManager.PlaySound(((Explorer11) CandyBase.instance).successSound.name);
				CandySoundManager.StopMusic();
			});
			darkOverlayTween.insert(0.7f, new GoTween(_winSprite, 1.0f, new GoTweenConfig().floatProp("alpha", 1.0f)));
			
			_advanceReady = true;
			_autoAdvance = true;
			darkOverlayTween.setOnCompleteHandler(delegate(AbstractGoTween abt) {
				if (_autoAdvance) {
					((Explorer11) CandyBase.instance).levelStartAndResultScene.Succeeded(newLevel, rewardGoal, levelPoints, levelSeconds);
				}
			});
			
			darkOverlayTween.play();
		}
	}

	/// <summary>
	/// Starts a drag on the first unrevealed slice under the touch, scanning rows then columns. It
	/// stores the touch's offset inside the slice, so the slice does not jump to the finger, and
	/// enlarges the slice to 1.35. Returning true claims the touch. A revealed slice only shimmers,
	/// and nothing starts once the level has ended.
	/// </summary>
	public override bool HandleSingleTouchBegan (FTouch touch){
		if (_advanceReady) {
		} else if (_currentDraggedSlice == null) {
			foreach (SlicedImageSprite slice in _slices) {
				if (!slice.isRevealed && slice.WasHit(touch.position)) {
					_localTouchPosition = slice.GlobalToLocal(touch.position);
					_currentDraggedSlice = slice;
					_currentDraggedSlice.MoveToFront();
					_currentDraggedSlice.scale = 1.35f;
					_currentDraggedOriginalX = slice.x;
					_currentDraggedOriginalY = slice.y;
					
					return true;
				} else if (slice.isRevealed && slice.WasHit(touch.position)) {
					slice.Shimmer();
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Once the level has ended, a drag in progress is tweened back to its original spot. Otherwise
	/// the slice follows the finger at its grab offset, and the drop target is chosen afresh.
	/// </summary>
	public override void HandleSingleTouchMoved (FTouch touch){
		if (_advanceReady) {
			if (_currentDraggedSlice != null) {
				if (_dropSlice != null) {
					_dropSlice.OverlayDropSignifier(false);
				}
				_dropSlice = null;
				
				GoTweenConfig originalSpotConfig = new GoTweenConfig()
					.setDelay(0.0f)
					.floatProp("x", _currentDraggedOriginalX)
					.floatProp("y", _currentDraggedOriginalY)
					.floatProp("scale", 1.0f);
				Go.to(_currentDraggedSlice, 0.2f, originalSpotConfig);
			}
		} else	if (_currentDraggedSlice != null) {
			
			_currentDraggedSlice.x = touch.position.x - _localTouchPosition.x;
			_currentDraggedSlice.y = touch.position.y - _localTouchPosition.y;
			
			_dropSlice = null;
			// The drop target is the first other unrevealed slice under the finger. Every slice's
			// highlight is cleared on the way, so only one stays highlighted.
			foreach (SlicedImageSprite slice in _slices) {
				slice.OverlayDropSignifier(false);
				if (_dropSlice == null && slice != _currentDraggedSlice && !slice.isRevealed && slice.WasHit(touch.position)) {
					_dropSlice = slice;
					_dropSlice.OverlayDropSignifier(true);
				}
			}
			
			// When no slice is under the finger, it tries the point at the dragged slice's centre
			// instead.
			if (_dropSlice == null) {
				foreach (SlicedImageSprite slice in _slices) {
					slice.OverlayDropSignifier(false);
					if (_dropSlice == null && slice != _currentDraggedSlice && !slice.isRevealed && slice.WasHit(new Vector2(_currentDraggedSlice.x, _currentDraggedSlice.y))) {
						_dropSlice = slice;
						_dropSlice.OverlayDropSignifier(true);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// On release, it either swaps with the highlighted drop target or tweens the slice back to
	/// where the drag began. Both paths end in SliceTweenEnded, which clears the drag and checks
	/// for a win.
	/// </summary>
	public override void HandleSingleTouchEnded (FTouch touch) {
		if (_currentDraggedSlice != null && !_advanceReady) {
			_currentDraggedSlice.x = touch.position.x - _localTouchPosition.x;
			_currentDraggedSlice.y = touch.position.y - _localTouchPosition.y;
			
			if (_dropSlice != null) {
				SwapTiles(_currentDraggedSlice, _dropSlice);
			} else {
				GoTweenConfig originalSpotConfig = new GoTweenConfig()
					.setDelay(0.0f)
					.floatProp("x", _currentDraggedOriginalX)
					.floatProp("y", _currentDraggedOriginalY)
					.floatProp("scale", 1.0f);
				originalSpotConfig.onComplete(SliceTweenEnded);
				Go.to(_currentDraggedSlice, 0.2f, originalSpotConfig);
			}
		}
	}
	
	/// <summary>
	/// Swaps two slices' current cells and animates them. The first slice moves to the second
	/// slice's present spot in 0.1 seconds, playing the drop sound. The second slice moves to
	/// _currentDraggedOriginalX/Y in 0.2 seconds. Callers must set those fields to the first
	/// slice's position before calling.
	/// </summary>
	private void SwapTiles(SlicedImageSprite topSlice, SlicedImageSprite bottomSlice) {
		int newTopRow = topSlice.positionRow;
		int newTopColumn = topSlice.positionColumn;
		
		topSlice.positionRow = bottomSlice.positionRow;
		topSlice.positionColumn = bottomSlice.positionColumn;
		
		bottomSlice.positionRow = newTopRow;
		bottomSlice.positionColumn = newTopColumn;
		
		// Raising the second slice first and then the first slice leaves the first slice drawn on
		// top.
		bottomSlice.MoveToFront();
		topSlice.MoveToFront();
		
		bottomSlice.OverlayDropSignifier(false);
		
		GoTweenFlow swapTween = new GoTweenFlow();
		
		GoTweenConfig newTopSpotConfig = new GoTweenConfig()
			.setDelay(0.0f)
			.floatProp("x", bottomSlice.x)
			.floatProp("y", bottomSlice.y)
			.floatProp("scale", 1.0f);
		GoTween newTopSpotTween = new GoTween(topSlice, 0.1f, newTopSpotConfig);
		newTopSpotTween.setOnCompleteHandler(DropTweenEnded);
		swapTween.insert(0.0f, newTopSpotTween);
		
		GoTweenConfig originalSpotConfig = new GoTweenConfig()
			.setDelay(0.0f)
			.floatProp("x", _currentDraggedOriginalX)
			.floatProp("y", _currentDraggedOriginalY);
		GoTween originalSpotTween = new GoTween(bottomSlice, 0.2f, originalSpotConfig);
		swapTween.insert(0.0f, originalSpotTween);
		
		// Runs after both tweens, when the longer 0.2-second tween has finished.
		swapTween.setOnCompleteHandler(SliceTweenEnded);
		swapTween.play();
	}

	public override void HandleSingleTouchCanceled (FTouch touch){
	}
	
	/// <summary>
	/// Clears the drag state, plays the drop sound and checks for a win; it runs after every swap
	/// or snap-back.
	/// </summary>
	private void SliceTweenEnded(AbstractGoTween abt) {
		_currentDraggedSlice = null;
		_dropSlice = null;
		CandySoundManager.PlaySound(((Explorer11) CandyBase.instance).sliceDropSound.name);
		CheckLevelComplete();
	}
	
	/// <summary>
	/// Plays the drop sound when the moved slice lands, before the other slice has finished moving.
	/// </summary>
	private void DropTweenEnded(AbstractGoTween abt) {
		CandySoundManager.PlaySound(((Explorer11) CandyBase.instance).sliceDropSound.name);
	}
}
