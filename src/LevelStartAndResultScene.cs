/*
 * Shows the screen between rounds: a result panel after a level is won or lost, and a level-start
 * panel with the level number, a blurb or reward goal, star progress and a tap prompt. Failed or
 * Succeeded fill the result panel, and ShowResult adds it and slides this scene in. A tap or a
 * two-second wait then slides both panels up so the start panel replaces the result, while
 * LevelStart shows the start panel directly from the menu. A tap on the start panel either offers
 * a rewarded video, shows an interstitial on the first tap after arriving, or advances to the game
 * scene, or to the menu once every level is beaten. _atLevelStart, _justArrivedAtLevelStart and
 * _touchCount carry this state between the slide callbacks and the touch handler.
 */
using System;
using UnityEngine;

public class LevelStartAndResultScene : CandyScene
{
    /// <summary>
    /// The two panels. SlideResultToStart moves both up by one screen height at once, and the
    /// result panel is removed when its tween ends.
    /// </summary>
    private FContainer _levelStart;
    private FContainer _levelResult;

    private CandyLabelWithShadow _levelLabel;
    private CandyLabelWithShadow _levelDescription;
    private CandyLabelWithShadow _levelRewardLabel;
    private CandyLabelWithShadow _tapAnywhereLabel;

    private CandyLabelWithShadow _superlativeLabel;
    private CandyLabelWithShadow _resultDescription;
    private CandyLabelWithShadow _rewardDescription;
    private FSprite _rewardSprite;

    private StarProgressBar _starProgressBar;

    /// <summary>
    /// _failed is passed to the star bar so it can start from a lost round, and _atLevelStart
    /// chooses what a tap does. _justArrivedAtLevelStart limits the interstitial to the first tap
    /// after the start panel appears. _touchCount is reset to 0 by Failed and Succeeded, and it
    /// lets only the first of a tap and the timed callback start the slide.
    /// </summary>
    private bool _failed;
    private bool _atLevelStart;
    private bool _justArrivedAtLevelStart;
    private int _touchCount;
    
    /// <summary>
    /// Filled by NextAppAlert and read later by DownloadNextAppConfirm to pick which store page to
    /// open, so the two must run in that order.
    /// </summary>
    private bool _userHasX1;
    private bool _userHasX6;

    public LevelStartAndResultScene() : base(true, false)
    {
        Futile.atlasManager.LoadImage("BG/starburst");

        FSprite background = new FSprite("BG/starburst");
        // Cover-fit: a background wider in aspect than the screen is scaled by height and
        // overflows sideways. For example, a 1024x512 image on a 960x640 screen gets scale 640/512
        // = 1.25, giving a width of 1280, which is at least 960.
        if ((background.width / background.height) > (Futile.screen.width / Futile.screen.height))
        {
            background.scale = Futile.screen.height / background.height;
        }
        else
        {
            background.scale = Futile.screen.width / background.width;
        }

        AddChild(background);

        _levelStart = new FContainer();

        FNode levelStartUpperHalf = new FNode();
        levelStartUpperHalf.y = Futile.screen.halfHeight;

        FNode levelStartLowerHalf = new FNode();
        levelStartUpperHalf.y = -Futile.screen.halfHeight;

        _levelStart.AddChild(levelStartUpperHalf);
        _levelStart.AddChild(levelStartLowerHalf);

        _levelLabel = new CandyLabelWithShadow("Elegance72_game", "Level", Color.black, 1.5f, -1.5f);
        _levelLabel.scale = 2.2f;
        _levelLabel.y = 105;
        _levelStart.AddChild(_levelLabel);

        _levelDescription = new CandyLabelWithShadow("Elegance72_game", "Blurb", Color.black, 1.5f, -1.5f);
        _levelDescription.y = 30;
        _levelStart.AddChild(_levelDescription);

        _levelRewardLabel = new CandyLabelWithShadow("Elegance72_game", "Blurb", Color.black, 1.5f, -1.5f);
        _levelRewardLabel.y = 30;
        _levelStart.AddChild(_levelRewardLabel);

        _tapAnywhereLabel = new CandyLabelWithShadow("Elegance72_game", "Tap Tap", Color.yellow, Color.black, 1.5f, -1.5f);
        _tapAnywhereLabel.y = -140;
        _levelStart.AddChild(_tapAnywhereLabel);

        // The star bar is not added here. SetLevelStart adds it to the start panel only when a
        // playable level remains, and removes it otherwise.
        _starProgressBar = new StarProgressBar();
        _starProgressBar.y = -85;

        _levelResult = new FContainer();

        _levelResult.AddChild(levelStartUpperHalf);
        _levelResult.AddChild(levelStartLowerHalf);

        _superlativeLabel = new CandyLabelWithShadow("Elegance72_game", "Superlative!", Color.black, 1.5f, -1.5f);
        _superlativeLabel.scale = 2.2f;
        _superlativeLabel.y = 85;
        _levelResult.AddChild(_superlativeLabel);

        _resultDescription = new CandyLabelWithShadow("Elegance72_game", "Blurb", Color.black, 1.5f, -1.5f);
        _resultDescription.y = 10;
        _levelResult.AddChild(_resultDescription);

        _rewardDescription = new CandyLabelWithShadow("Elegance72_game", "rewards!", Color.yellow, Color.black, 1.5f, -1.5f);
        _rewardDescription.y = -55;
        _levelResult.AddChild(_rewardDescription);

        _rewardSprite = new FSprite("GAME_reward");
        _rewardSprite.scale = 0.6f;
        // The reward icon shares the description's height, and Succeeded sets its x from the text
        // width.
        _rewardSprite.y = _rewardDescription.y;
        _levelResult.AddChild(_rewardSprite);

        EnableSingleTouch();
    }

    public override void HandleSlideInStarted(AbstractGoTween abt)
    {
        // Preloads the current level's sliced atlas from its grid while the slide is still
        // running. A level past totalLevels means all levels are beaten and has no atlas to load.
        int level = CryptoPlayerPrefs.GetInt("levelCurrent");
        if (level <= ((Explorer11)CandyBase.instance).totalLevels)
        {
            int[] grid = GameLogic.GetGridForLevel(level);
            SlicedImageAtlas.LoadAtlasForLevel(level, grid[1], grid[0]);
        }

        base.HandleSlideInStarted(abt);
    }

    public override void HandleSlideInCompleted(AbstractGoTween abt)
    {
        int level = CryptoPlayerPrefs.GetInt("levelCurrent");
        base.HandleSlideInCompleted(abt);

        // The court alert appears only when the subsystem is initialised and has no active king,
        // and the highest beaten level has reached levelsBeforeKingsCourt. The stored Reveal One
        // count is passed to it.
        if (CandyBase.instance.semaphore != null && CandyBase.instance.semaphore.isInited && !CandyBase.instance.semaphore.kingsCourt.hasActiveKing && CryptoPlayerPrefs.HasKey("levelHighestBeaten") && (CandyBase.instance.levelsBeforeKingsCourt <= CryptoPlayerPrefs.GetInt("levelHighestBeaten")))
        {
            CandyBase.instance.semaphore.kingsCourt.ShowActiveCourtisanAlert(CryptoPlayerPrefs.GetInt(LifelineButton.LifelineTypeName(LifelineType.RevealOne) + "COUNT"));
        }

        // Arriving straight at the start panel from LevelStart animates the stars now. Arriving at
        // the result panel waits two seconds and slides to the start panel, whose slide completion
        // runs the star animation instead.
        if (_atLevelStart)
        {
            if (level <= ((Explorer11)CandyBase.instance).totalLevels)
            {
                _justArrivedAtLevelStart = true;
                _starProgressBar.AnimateLevel(level, _failed);
            }
            else
            {
                CompletedAllLevelsAlert();
            }
        }
        else
        {
            if (!CandySoundManager.isMusicPlaying)
            {
                CandySoundManager.PlayMusic(CandyBase.instance.backgroundMusic.name, CandyBase.instance.backgroundVolume);
            }

            // The timer counts as a touch, so whichever of this callback and a player tap comes
            // first drives SlideResultToStart, and the second is stopped there.
            CandyBase.GameWait(2f, _levelResult, delegate (AbstractGoTween abt2)
            {
                _touchCount++;
                _justArrivedAtLevelStart = true;
                SlideResultToStart();
            });
        }
    }

    private void SlideResultToStart()
    {
        // _atLevelStart is set even on the early return, so any later tap is handled as a tap on
        // the start panel.
        _atLevelStart = true;
        // For example, a tap on the result panel makes _touchCount 1 and starts the slide. The
        // two-second timer then makes it 2 and returns here without starting a second slide.
        if (_touchCount > 1)
        {
            return;
        }

        // Touch stays off until the start panel's tween finishes, so a tap cannot act mid-slide.
        FTouchManager.isEnabled = false;

        AddChild(_levelStart);
        GoTweenFlow flow = new GoTweenFlow();
        // Relative y tween of one screen height. The start panel, placed at minus the screen
        // height by ShowResult, ends at 0, and the result panel moves from 0 off the top. Both
        // tweens share this config and start at time 0, so they move in step.
        GoTweenConfig config = new GoTweenConfig().setDelay(0).floatProp("y", Futile.screen.height, true).setEaseType(slideEaseType);

        flow.insert(0, new GoTween(_levelStart, slideDuration, config, delegate (AbstractGoTween abt)
        {
            FTouchManager.isEnabled = true;

            int level = CryptoPlayerPrefs.GetInt("levelCurrent");
            if (level <= ((Explorer11)CandyBase.instance).totalLevels)
            {
                _starProgressBar.AnimateLevel(level, _failed);
            }
            else
            {
                CompletedAllLevelsAlert();
            }
        }));
        flow.insert(0, new GoTween(_levelResult, slideDuration, config, delegate (AbstractGoTween abt)
        {
            // The result panel is dropped once it is off screen, and ShowResult adds it again
            // after the next round.
            RemoveChild(_levelResult);
        }));

        flow.play();
    }

    public override bool HandleSingleTouchBegan(FTouch touch)
    {
        _touchCount++;
        int level = CryptoPlayerPrefs.GetInt("levelCurrent");

        if (_atLevelStart)
        {
            #region Setup interstitial and incentivized video determinations

            int highestLevelBeaten = CryptoPlayerPrefs.GetInt("levelHighestBeaten");

            // An interstitial needs an available ad, at least levelsBeforeInterstitials levels
            // beaten, and a noAds flag other than 1.
            bool showInterstitial = CandyBase.instance.IsInterstitialAdAvailable()
                                    && highestLevelBeaten >= ((Explorer11)CandyBase.instance).levelsBeforeInterstitials
                                    && CryptoPlayerPrefs.GetInt("noAds") != 1;

            // The video offer also needs enough minutes since the last decline. ToFileTimeUtc
            // counts 100-nanosecond ticks, so dividing by 10,000,000 gives seconds and dividing by
            // 60 gives minutes: a gap of 18,000,000,000 ticks is 1800 seconds, or 30 minutes.
            bool showIncentivizedVideo = CandyBase.instance.IsVideoAdAvailable(true)
                                         && ((DateTime.Now.ToFileTimeUtc() - CryptoPlayerPrefs.GetLong("incentivizedVideoLastRejectionDateString")) / 10000000L / 60L) >= ((Explorer11)CandyBase.instance).minutesBetweenIncentivizedDecline
                                         && highestLevelBeaten >= ((Explorer11)CandyBase.instance).levelsBeforeInterstitials
                                         && CryptoPlayerPrefs.GetInt("noAds") != 1;

            CandyBase.DebugLog("show interstitial = " + showInterstitial);
            CandyBase.DebugLog("show video = " + showIncentivizedVideo);
            CandyBase.DebugLog("will show ad = " + CandyBase.instance.willShowAd);
            CandyBase.DebugLog("video ad available = " + CandyBase.instance.IsVideoAdAvailable(true));
            CandyBase.DebugLog("time now = " + DateTime.Now.ToFileTimeUtc());
            CandyBase.DebugLog("time last = " + CryptoPlayerPrefs.GetLong("incentivizedVideoLastRejectionDateString"));
            CandyBase.DebugLog("time arithmetic = " + ((DateTime.Now.ToFileTimeUtc() - CryptoPlayerPrefs.GetLong("incentivizedVideoLastRejectionDateString")) / 10000000L / 60L));
            CandyBase.DebugLog("minutes between declines = " + ((Explorer11)CandyBase.instance).minutesBetweenIncentivizedDecline);
            CandyBase.DebugLog("highest level = " + highestLevelBeaten);
            CandyBase.DebugLog("levels before interstitials = " + ((Explorer11)CandyBase.instance).levelsBeforeInterstitials);
            CandyBase.DebugLog("level = " + level);

            #endregion

            // willShowAd is set before the dialog, so further taps skip this offer while it is
            // pending. It is cleared on decline in RewardVideoConfirm, in LevelVideoWatched, or in
            // AdvanceToGame.
            if (showIncentivizedVideo && !CandyBase.instance.willShowAd)
            {
                CandyBase.instance.willShowAd = true;
                CandyNativeConfirmDialog confirmRewardDialog = new CandyNativeConfirmDialog("Free Lifeline", "Do you want to earn a free \"" + LifelineButton.LifelineTypeName(LifelineType.MoreTime) + "\" lifeline by watching a quick video?", "Yes!", "Not now");
                confirmRewardDialog.ConfirmResponse += RewardVideoConfirm;
                confirmRewardDialog.Show();
            }
            else
            {
                // check to see if an interstitial ad is available
                if (showInterstitial && _justArrivedAtLevelStart)
                {
                    _justArrivedAtLevelStart = false;
                    CandyBase.instance.ShowInterstitialAd();
                }
                else
                {
                    // A tap after an interstitial also lands here, because
                    // _justArrivedAtLevelStart is cleared below.
                    AdvanceToGame();
                }
            }
            // Cleared after every start-panel tap, whichever branch ran, so the interstitial can
            // only follow the first tap after arrival.
            _justArrivedAtLevelStart = false;
        }
        else
        {
            // A tap on the result panel skips the rest of the two-second wait.
            SlideResultToStart();
        }
        return true;
    }

    /// <summary>
    /// Goes up to the game scene if a playable level remains, otherwise down to the menu. Clearing
    /// willShowAd lets the next visit to the start panel offer a video again.
    /// </summary>
    void AdvanceToGame()
    {
        int level = CryptoPlayerPrefs.GetInt("levelCurrent");
        CandyBase.instance.willShowAd = false;
        CandySoundManager.PlaySound(((Explorer11)CandyBase.instance).advanceScreenSound.name);
        ((Explorer11)CandyBase.instance).topBar.SlideOut();
        if (level <= ((Explorer11)CandyBase.instance).totalLevels)
        {
            SlideOut(CandySlideDirection.Up);
            ((Explorer11)CandyBase.instance).gameScene.SlideIn(CandySlideDirection.Up, false);
        }
        else
        {
            SlideOut(CandySlideDirection.Down);
            ((Explorer11)CandyBase.instance).menuScene.SlideIn(CandySlideDirection.Down);
        }
    }

    public override void HandleSlideOutStarted(AbstractGoTween abt)
    {
        base.HandleSlideOutStarted(abt);

        //we need to rebring top bar so the user can adjust volume
        ((Explorer11)CandyBase.instance).topBar.MoveToFront();
    }

    /// <summary>
    /// Accepting subscribes LevelVideoWatched before the video starts so its result is caught.
    /// Declining stores the time that the minutes check in HandleSingleTouchBegan reads, and the
    /// player stays on the start panel until the next tap.
    /// </summary>
    private void RewardVideoConfirm(bool confirmed)
    {
        if (confirmed)
        {
            CandyBase.instance.SignalIncentivizedAdWatched += LevelVideoWatched;
            CandyBase.instance.ShowVideoAd(true);
        }
        else
        {
            CandyBase.instance.willShowAd = false;
            CryptoPlayerPrefs.SetLong("incentivizedVideoLastRejectionDateString", DateTime.Now.ToFileTimeUtc());
            CryptoPlayerPrefs.Save();
        }
    }

    private void LevelVideoWatched(bool completed, bool error)
    {
        CandyBase.DebugLog("************** Completed?: " + completed);
        CandyBase.DebugLog("************** Error?: " + error);

        CandyBase.instance.willShowAd = false;
        // Unsubscribes itself so a later incentivized video does not call this handler again.
        CandyBase.instance.SignalIncentivizedAdWatched -= LevelVideoWatched;

        // Assign rewards or give user second chance
        if (completed)
        {
            CandyNativeMessageDialog successfulVideoWatchMessageDialog =
                    new CandyNativeMessageDialog("Success", "You have earned 1 \"" +
                                                 LifelineButton.LifelineTypeName(LifelineType.MoreTime) +
                                                 "\" lifeline for watching the full video between levels!",
                                                 "Ok");
            // The game advances only once the player dismisses this dialog.
            successfulVideoWatchMessageDialog.OkResponse += AdvanceToGame;
            successfulVideoWatchMessageDialog.Show();

            // Only the More Time count is raised, and the checksum is the square of the sum of all
            // lifeline counts. For example, with More Time at 2 and the other types summing to 1,
            // More Time becomes 3, the total is 4 and the stored checksum is 16.
            int totalLifelines = 0;
            foreach (LifelineType lifeline in Enum.GetValues(typeof(LifelineType)))
            {
                int lifelineCount = CryptoPlayerPrefs.GetInt(LifelineButton.LifelineTypeName(lifeline) + "COUNT");
                if (lifeline == LifelineType.MoreTime)
                {
                    lifelineCount++;
                    CryptoPlayerPrefs.SetInt(LifelineButton.LifelineTypeName(lifeline) + "COUNT", lifelineCount);
                }

                totalLifelines += lifelineCount;
            }

            CryptoPlayerPrefs.SetInt("lifelineChecksum", totalLifelines * totalLifelines);
            CryptoPlayerPrefs.Save();

            CandyBase.LogFlurryEvent("Video Interstitial - Watched");
        }
        else if (!error)
        {
            CandyNativeMessageDialog tooBadMessageDialog =
                    new CandyNativeMessageDialog("Full Video",
                                                 "Watch the full video between levels next time to claim 1 \"" +
                                                 LifelineButton.LifelineTypeName(LifelineType.MoreTime) +
                                                 "\" lifeline!",
                                                 "Ok");
            tooBadMessageDialog.OkResponse += AdvanceToGame;
            tooBadMessageDialog.Show();
        }
    }

    /// <summary>
    /// Clears both panels and the touch state, hides the reward row and moves the title and text
    /// down into its space before ShowResult.
    /// </summary>
    public void Failed(int failedLevel, int newLevel, int tilesCorrect, int totalTiles)
    {
        RemoveChild(_levelStart);
        RemoveChild(_levelResult);

        _atLevelStart = false;
        _failed = true;
        _touchCount = 0;

        _superlativeLabel.text = "You Lost!";

        _resultDescription.text = "You had " + tilesCorrect + " of " + totalTiles + " total tiles correct!";

        _superlativeLabel.y = 50;
        _resultDescription.y = -20;

        _rewardDescription.alpha = 0;
        _rewardSprite.alpha = 0;

        ShowResult();
    }

    public void Succeeded(int newLevel, RewardGoal rewardGoal, int levelPoints, int levelSeconds)
    {
        RemoveChild(_levelStart);
        RemoveChild(_levelResult);

        _atLevelStart = false;
        _failed = false;
        _touchCount = 0;

        _superlativeLabel.text = "Super";

        // Range with int bounds excludes the upper bound, so 0 to 10 give eleven cases and each
        // one replaces the "Super" default.
        switch (UnityEngine.Random.Range(0, 11))
        {
            case 0:
                _superlativeLabel.text = "Awesome";
                break;
            case 1:
                _superlativeLabel.text = "Fantastic";
                break;
            case 2:
                _superlativeLabel.text = "Terrific";
                break;
            case 3:
                _superlativeLabel.text = "Stupendous";
                break;
            case 4:
                _superlativeLabel.text = "Bravo";
                break;
            case 5:
                _superlativeLabel.text = "Amazing";
                break;
            case 6:
                _superlativeLabel.text = "Outstanding";
                break;
            case 7:
                _superlativeLabel.text = "Great";
                break;
            case 8:
                _superlativeLabel.text = "Well Done";
                break;
            case 9:
                _superlativeLabel.text = "Nice";
                break;
            case 10:
                _superlativeLabel.text = "Incredible";
                break;
        }

        // For example, 125 seconds gives 2 minutes and 5 seconds, padded to "2:05".
        int levelMinutes = levelSeconds / 60;
        string levelTime = levelMinutes + ":" + (levelSeconds % 60).ToString().PadLeft(2, '0');

        _resultDescription.text = "You scored " + levelPoints + " point" + (levelPoints == 1 ? string.Empty : "s") + " in " + levelTime + "!";

        // Without a reward goal the layout matches Failed. With one, the title and text move up to
        // make room for the reward row.
        if (rewardGoal == null)
        {
            _superlativeLabel.y = 50;
            _resultDescription.y = -20;
            _rewardDescription.alpha = 0;
            _rewardSprite.alpha = 0;
        }
        else
        {
            _superlativeLabel.y = 85;
            _resultDescription.y = 10;

            _rewardDescription.alpha = 1;
            _rewardDescription.text = rewardGoal.RewardResultDescription();

            switch (rewardGoal.rewardType)
            {
                case RewardType.Points:
                    _rewardSprite.SetElementByName("GAME_reward");
                    break;

                case RewardType.Lifelines:
                    _rewardSprite.SetElementByName(LifelineButton.LifelineIconName(rewardGoal.rewardLifeline, "GAME"));
                    break;
            }

            _rewardSprite.alpha = 1;
            // Places the icon to the left of the centred description with a 10-unit gap. A
            // 200-wide text and a 40-wide sprite give x = -100 - 20 - 10 = -130.
            _rewardSprite.x = -(_rewardDescription.textRect.width / 2) - (_rewardSprite.width / 2) - 10;
        }

        ShowResult();
    }

    void ShowResult()
    {
        // reset global variable
        CryptoPlayerPrefs.SetFloat("actualTimeSpent", 0f);
        CryptoPlayerPrefs.Save();

        // The start panel is filled and placed one screen below before sliding in, so
        // SlideResultToStart can raise both panels by one screen height.
        SetLevelStart(_failed);

        _levelResult.x = 0;
        _levelResult.y = 0;
        _levelStart.x = 0;
        _levelStart.y = -Futile.screen.height;

        AddChild(_levelResult);

        ((Explorer11)CandyBase.instance).topBar.SlideOut();
        ((Explorer11)CandyBase.instance).gameScene.SlideOut(CandySlideDirection.Up);
        SlideIn(CandySlideDirection.Up, false);
    }

    /// <summary>
    /// Entry from the menu shows the start panel at rest with no result panel. _failed keeps its
    /// value from the last round, so the star bar starts from that state.
    /// </summary>
    public void LevelStart()
    {
        _atLevelStart = true;
        RemoveChild(_levelStart);
        RemoveChild(_levelResult);
        SetLevelStart(_failed);

        _levelStart.x = 0;
        _levelStart.y = 0;

        AddChild(_levelStart);

        ((Explorer11)CandyBase.instance).topBar.SlideOut();
        ((Explorer11)CandyBase.instance).menuScene.SlideOut(CandySlideDirection.Up);
        SlideIn(CandySlideDirection.Up, false);
    }

    /// <summary>
    /// Fills the start panel from the stored current level. A reward goal takes precedence over the
    /// blurb. Text containing a newline raises the title to 125 and lowers the bar and prompt by
    /// 15, and with neither text the layout is drawn closer together. Beyond totalLevels the star
    /// bar is removed and a stay-tuned message replaces the prompt.
    /// </summary>
    public void SetLevelStart(bool failed)
    {
        int level = CryptoPlayerPrefs.GetInt("levelCurrent");

        if (level <= ((Explorer11)CandyBase.instance).totalLevels)
        {
            _levelLabel.text = "Level " + level;
            _levelDescription.text = string.Empty;
            _levelRewardLabel.text = string.Empty;
            _tapAnywhereLabel.text = "tap anywhere to play!";

            string blurb = GameLogic.GetBlurbForLevel(level);
            RewardGoal rewardGoal = GameLogic.GetRewardGoalForLevel(level);

            if (rewardGoal != null)
            {
                _levelRewardLabel.text = rewardGoal.RewardDescription();
                if (_levelRewardLabel.text.Contains("\n"))
                {
                    _levelLabel.y = 125;
                    _levelRewardLabel.y = 30;
                    _starProgressBar.y = -85;
                    _tapAnywhereLabel.y = -140;
                }
                else
                {
                    _levelLabel.y = 105;
                    _levelRewardLabel.y = 30;
                    _starProgressBar.y = -70;
                    _tapAnywhereLabel.y = -125;
                }
            }
            else if (!string.IsNullOrEmpty(blurb))
            {
                _levelDescription.text = blurb;
                if (_levelDescription.text.Contains("\n"))
                {
                    _levelLabel.y = 125;
                    _levelDescription.y = 30;
                    _starProgressBar.y = -85;
                    _tapAnywhereLabel.y = -140;
                }
                else
                {
                    _levelLabel.y = 105;
                    _levelDescription.y = 30;
                    _starProgressBar.y = -70;
                    _tapAnywhereLabel.y = -125;
                }
            }
            else
            {
                _levelLabel.y = 85;
                _starProgressBar.y = -55;
                _tapAnywhereLabel.y = -110;
            }

            _levelStart.AddChild(_starProgressBar);

            // The bar starts from the previous level, except at level 1: level 5 starts from 4,
            // and AnimateLevel later runs it with the current level.
            _starProgressBar.SetLevelComingFrom(level == 1 ? 1 : level - 1, failed);
        }
        // All levels complete
        else
        {
            _levelStart.RemoveChild(_starProgressBar);

            _levelLabel.text = "Stay Tuned!";
            _levelDescription.text = "We will be adding more levels soon!";
            _levelRewardLabel.text = string.Empty;
            _tapAnywhereLabel.text = string.Empty;

            _levelLabel.y = 45;
            _levelDescription.y = -40;
        }
    }

    /// <summary>
    /// The congratulation dialog shows until the player confirms it. Only then is the flag stored,
    /// so answering No shows it again next time, and once stored the app suggestion appears
    /// directly.
    /// </summary>
    private void CompletedAllLevelsAlert()
    {
        if (CryptoPlayerPrefs.GetInt("userReachedEndOfGameAlready") == 0)
        {
            CandyBase.LogFlurryEvent("Game - Beat All Levels");

            CandyNativeConfirmDialog dialog = new CandyNativeConfirmDialog("New Levels", "Congratulations on beating all of the levels in Unscramble the Pic!\n\nCheck back regularly for more levels!", "OK", "No");
            dialog.ConfirmResponse += CompletedGameConfirm;
            dialog.Show();
        }
        else
        {
            NextAppAlert();
        }
    }

    private void CompletedGameConfirm(bool confirmed)
    {
        if (confirmed)
        {
            CryptoPlayerPrefs.SetInt("userReachedEndOfGameAlready", 1);
            CryptoPlayerPrefs.Save();

            NextAppAlert();
        }
    }

    /// <summary>
    /// Suggests only an app that is not installed, and shows nothing if both are present. The
    /// default title names the first app and switches to the second's when the first is already
    /// installed.
    /// </summary>
    private void NextAppAlert()
    {
        _userHasX1 = CandyBase.CheckAppIsPresent("com.pelranor.explorer1");
        _userHasX6 = CandyBase.CheckAppIsPresent("com.pelranor.explorer6");

        // Suggest next app based on which app user does not have
        if (!_userHasX1 || !_userHasX6)
        {
            string nextAppDialogTitle = "What's the Pic?";
            if (_userHasX1)
            {
                nextAppDialogTitle = "What's the Saying?";
            }

            CandyNativeConfirmDialog confirmDownloadNextAppDialog = new CandyNativeConfirmDialog(nextAppDialogTitle,
                                                                                                 "While you're waiting for new levels, why don't you enjoy a free copy of our other smash hit, " +
                                                                                                 nextAppDialogTitle,
                                                                                                 "OK", "No");

            confirmDownloadNextAppDialog.ConfirmResponse += DownloadNextAppConfirm;
            confirmDownloadNextAppDialog.Show();
        }
    }

    /// <summary>
    /// Builds the store link by appending the suffix of the app that was offered, following the
    /// same _userHasX1 test as NextAppAlert.
    /// </summary>
    private void DownloadNextAppConfirm(bool confirmed)
    {
        if (confirmed)
        {
            string myStoreURL = "market://details?id=com.pelranor.explorer";

            if (_userHasX1)
            {
                myStoreURL += "6";
            }
            else
            {
                myStoreURL += "1";
            }

            Application.OpenURL(myStoreURL);
        }
    }
}
