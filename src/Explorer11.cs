/*
 * Runs the game's top-level controller on a shared base class: it seeds first-run preferences,
 * builds the top bar, scenes and popups in Start, and routes store, share, like, rate,
 * notification and reward callbacks into lifeline counts. Most grants follow one path: read the
 * stored "COUNT" pref for a lifeline type, add an amount, write it back through
 * gameScene.SaveLifeline, then refresh the store and game buttons. It also owns the level timer:
 * StartTimer arms it, Update drains gameScene.timeBar.percentTime each frame and turns it into
 * points, StopTimer saves it to "levelTime", and AddTime tops it up.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Explorer11 : CandyBase {
	/// <summary>
	/// Store product identifiers; the first four are consumable lifeline packs and the last two are
	/// non-consumables that turn ads off.
	/// </summary>
	public const string IAP_1 = "com.telvanex.explorer11.iap1";
	public const string IAP_2 = "com.telvanex.explorer11.iap2";
	public const string IAP_3 = "com.telvanex.explorer11.iap3";
	public const string IAP_4 = "com.telvanex.explorer11.iap4";
	public const string IAP_PREMIUM = "com.telvanex.explorer11.premium";
	public const string IAP_UNLIMITED = "com.telvanex.explorer11.unlimited";

	/// <summary>
	/// Used both as the notification identifier in NotificationString and as the action that
	/// ActOnOpenedAction matches, so the two must stay equal.
	/// </summary>
	private const string _REVEAL_NOTIFICATION = "com.telvanex.explorer11.REVEAL";

	public FSprite bg;
	public CandyTopBar topBar;
	private FSprite _star;
	private CandySliceButton _storeButton;
	private CandySliceButton _pauseButton;
	/// <summary>
	/// Gates the countdown in Update; set only by StartTimer and cleared by StopTimer or when the
	/// bar runs out.
	/// </summary>
	private bool _startTimer;
	/// <summary>
	/// Time.time at the previous Update, so each frame subtracts only the seconds since the last
	/// check.
	/// </summary>
	private float _previousTimerTime;
	/// <summary>
	/// Full level duration in seconds; a frame's elapsed time divided by this is the fraction taken
	/// off the time bar.
	/// </summary>
	private float _totalTimerTime;
	private CandyLabelWithShadow _pointsLabel;
	
	public SlicedImageAtlas slicedImageAtlas;
	
	public int totalLevels;
	public int levelsBeforeInterstitials;
	public int minutesBetweenIncentivizedDecline;
	public int minutesBetweenShares;
	/// <summary>
	/// Four comma-separated tiers, one per pack, each four dash-separated integers in the order
	/// MoreTime, RevealOne, SneakPeek, SkipLevel, as ConsumedSku reads them.
	/// </summary>
	public string iapLifelineQuantities;
	public int levelsBeforeDailyBonus;
	
	public AudioClip gameplayMusic;
	public AudioClip storeButtonSound;
	public AudioClip pauseButtonSound;
	public AudioClip unmuteButtonSound;
	public AudioClip advanceScreenSound;
	public AudioClip milestoneSound;
	public AudioClip countdownSound;
	public AudioClip goSound;
	public AudioClip flashSound;
	public AudioClip successSound;
	public AudioClip failureSound;
	public AudioClip sliceDropSound;
	public AudioClip lifelineSound;
	public AudioClip lifelineBounceSound;
	public AudioClip sliceRevealedSound;
	public AudioClip fillSound;
	public AudioClip ghostSound;
	public AudioClip storeItemButtonSound;
	public AudioClip freeLifelineButtonSound;
	
	public Color freeLifelineTitleColor;
	public Color freeLifelineDescriptionColor;
	public Color freeLifelinePriceColor;
	
	public MenuScene menuScene;
	public StoreScene storeScene;
	public LevelStartAndResultScene levelStartAndResultScene;
	public GameScene gameScene;
	public PausePopup pausePopup;
	public FreeLifelinesPopup freeLifelinesPopup;
	
	public float bannerHeight = 45.0f;
	
	/// <summary>
	/// Fixed reward table used by RatePloy, ReceivedShareResultAction and LikeReturn: each free
	/// action pairs a lifeline type with how many are granted.
	/// </summary>
	public LifelineType lifelineTypeForRate { get { return LifelineType.RevealOne; } }
	public int lifelineCountForRate { get { return 5; } }
	public LifelineType lifelineTypeForAppShare { get { return LifelineType.RevealOne; } }
	public int lifelineCountForAppShare { get { return 2; } }
	public LifelineType lifelineTypeForLikeUs { get { return LifelineType.SkipLevel; } }
	public int lifelineCountForLikeUs { get { return 1; } }
	public LifelineType lifelineTypeForLikeOurApps { get { return LifelineType.SkipLevel; } }
	public int lifelineCountForLikeOurApps { get { return 1; } }
	public LifelineType lifelineTypeForFollowUs { get { return LifelineType.RevealOne; } }
	public int lifelineCountForFollowUs { get { return 2; } }
	public LifelineType lifelineTypeForWatchVideo { get { return LifelineType.MoreTime; } }
	public int lifelineCountForWatchVideo { get { return 1; } }
	
	private bool _showShare;
	public bool showShare { get { return _showShare; } }
	
	public bool freeLifelinesAvailable = true;
	
	/// <summary>
	/// Writes first-run defaults on top of the base class ones: level 1, zero scores, a full time
	/// bar ("levelTime" of 1), and each lifeline type's starting count.
	/// </summary>
	protected override void InitPrefs() {
		base.InitPrefs();
		
		CryptoPlayerPrefs.SetInt("levelCurrent", 1);
		CryptoPlayerPrefs.SetInt("levelHighestBeaten", 0);
		CryptoPlayerPrefs.SetInt("levelHighestLost", 0);
		CryptoPlayerPrefs.SetInt("levelLastStarted", 0);
		CryptoPlayerPrefs.SetInt("scoreCurrent", 0);
		CryptoPlayerPrefs.SetInt("scoreHigh", 0);
		CryptoPlayerPrefs.SetFloat("levelTime", 1);
		
		CryptoPlayerPrefs.SetFloat("actualTimeSpent", 0);
		CryptoPlayerPrefs.SetInt("appShares", 0);
		// The checksum is the square of the summed starting counts; with counts 3, 2, 1 and 0 the
		// sum is 6 and "lifelineChecksum" becomes 36.
		int checksum = 0;
		foreach (LifelineType type in Enum.GetValues(typeof(LifelineType))) {
			int count = GameLogic.GetInitialAmountOfLifeline(type);
			checksum += count;
			CryptoPlayerPrefs.SetInt(LifelineButton.LifelineTypeName(type) + "COUNT", count);
			CryptoPlayerPrefs.SetInt(LifelineButton.LifelineTypeName(type) + "USED", 0);
		}
		CryptoPlayerPrefs.SetInt("lifelineChecksum", checksum * checksum); 
		CryptoPlayerPrefs.SetInt("userReachedEndOfGameAlready", 0);
		
		// Set last rejection date to minutesBetweenIncentivizedDecline ago
		DateTime d = DateTime.Now;
		// Backdating by the cooldown makes the first incentivized video offer available at once
		// instead of after a full wait.
		d = d.AddMinutes(-minutesBetweenIncentivizedDecline);
		CryptoPlayerPrefs.SetLong("incentivizedVideoLastRejectionDateString", d.ToFileTimeUtc());
		CryptoPlayerPrefs.SetInt("hasSeenGrave", 0);
		
		CryptoPlayerPrefs.SetInt("freeLifelineLikes", 0);
		
		// Set last share date to minutesBetweenShares ago
		d = DateTime.Now;
		// Same backdating for sharing, so OpenStoreCoroutine finds a share due on first launch.
		d = d.AddMinutes(-minutesBetweenShares);
		CryptoPlayerPrefs.SetLong("lastUntargetedShare", d.ToFileTimeUtc());
		
		CryptoPlayerPrefs.Save();
	}
	
	/// <summary>
	/// Pack purchases are only consumed here; their lifelines are granted in ConsumedSku. Other
	/// SKUs are recorded in the inventory, and premium or unlimited hides the banner and saves
	/// "noAds".
	/// </summary>
	public override void PurchasedSku(GooglePurchaseTemplate purchase, AmazonReceipt receipt) {
		// Consume sku, grant extras
		string sku = string.Empty;
		if (purchase.SKU == IAP_1 || purchase.SKU == IAP_2 || purchase.SKU == IAP_3 || purchase.SKU == IAP_4) {
			SA_Singleton<AndroidInAppPurchaseManager>.instance.consume(purchase.SKU);
		}
		else {
			SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.addPurchase(purchase);
			sku = purchase.SKU;
			if (sku == IAP_PREMIUM || sku == IAP_UNLIMITED) {
				CandyBase.instance.HideBanner();
				CryptoPlayerPrefs.SetInt("noAds", 1);
				CryptoPlayerPrefs.Save();
				if (sku == IAP_UNLIMITED) {
					// Unlimited sets each of the four lifeline types to 999 outright, replacing
					// the stored counts instead of adding to them.
					gameScene.SaveLifeline(LifelineType.MoreTime, 999);
					gameScene.SaveLifeline(LifelineType.RevealOne, 999);
					gameScene.SaveLifeline(LifelineType.SneakPeek, 999);
					gameScene.SaveLifeline(LifelineType.SkipLevel, 999);
					storeScene.UpdateLifelineButtonCount(LifelineType.MoreTime);
					storeScene.UpdateLifelineButtonCount(LifelineType.RevealOne);
					storeScene.UpdateLifelineButtonCount(LifelineType.SneakPeek);
					storeScene.UpdateLifelineButtonCount(LifelineType.SkipLevel);
					gameScene.UpdateLifelineButtonCount(LifelineType.MoreTime);
					gameScene.UpdateLifelineButtonCount(LifelineType.RevealOne);
					gameScene.UpdateLifelineButtonCount(LifelineType.SneakPeek);
					gameScene.UpdateLifelineButtonCount(LifelineType.SkipLevel);
				}
			}
		}
	}
	
	/// <summary>
	/// Adds a pack's tier quantities to the current counts. For example, with quantities
	/// "1-2-0-0,3-5-1-1,..." a consumed IAP_2 picks tier "3-5-1-1" and adds 3 MoreTime, 5
	/// RevealOne, 1 SneakPeek and 1 SkipLevel. A tier that is missing or not made of integers makes
	/// indexing or Int32.Parse throw.
	/// </summary>
	public override void ConsumedSku(string sku) {
		// Grant lifeline extras
		if (sku == IAP_1 || sku == IAP_2 || sku == IAP_3 || sku == IAP_4) {
			string[] tiers = iapLifelineQuantities.Split(new char[] { ',' });
			string[] counts = new string[] { "0", "0", "0", "0" };
			switch (sku) {
			case IAP_1:
				counts = tiers[0].Split(new char[] { '-' });
				break;
			case IAP_2:
				counts = tiers[1].Split(new char[] { '-' });
				break;
			case IAP_3:
				counts = tiers[2].Split(new char[] { '-' });
				break;
			case IAP_4:
				counts = tiers[3].Split(new char[] { '-' });
				break;
			}
			
			gameScene.SaveLifeline(LifelineType.MoreTime, CryptoPlayerPrefs.GetInt(LifelineButton.LifelineTypeName(LifelineType.MoreTime) + "COUNT") + Int32.Parse(counts[0]));
			gameScene.SaveLifeline(LifelineType.RevealOne, CryptoPlayerPrefs.GetInt(LifelineButton.LifelineTypeName(LifelineType.RevealOne) + "COUNT") + Int32.Parse(counts[1]));
			gameScene.SaveLifeline(LifelineType.SneakPeek, CryptoPlayerPrefs.GetInt(LifelineButton.LifelineTypeName(LifelineType.SneakPeek) + "COUNT") + Int32.Parse(counts[2]));
			gameScene.SaveLifeline(LifelineType.SkipLevel, CryptoPlayerPrefs.GetInt(LifelineButton.LifelineTypeName(LifelineType.SkipLevel) + "COUNT") + Int32.Parse(counts[3]));
			
			storeScene.UpdateLifelineButtonCount(LifelineType.MoreTime);
			storeScene.UpdateLifelineButtonCount(LifelineType.RevealOne);
			storeScene.UpdateLifelineButtonCount(LifelineType.SneakPeek);
			storeScene.UpdateLifelineButtonCount(LifelineType.SkipLevel);

			gameScene.UpdateLifelineButtonCount(LifelineType.MoreTime);
			gameScene.UpdateLifelineButtonCount(LifelineType.RevealOne);
			gameScene.UpdateLifelineButtonCount(LifelineType.SneakPeek);
			gameScene.UpdateLifelineButtonCount(LifelineType.SkipLevel);

			// Every pack but the first also removes ads.
			if (sku != IAP_1) {
				CandyBase.instance.HideBanner();
				CryptoPlayerPrefs.SetInt("noAds", 1); 
				CryptoPlayerPrefs.Save();
			}
		}
	}
	
	/// <summary>
	/// Shows the banner only when "noAds" is unset and neither premium nor unlimited is owned;
	/// otherwise it stores "noAds" so later checks do not need the inventory.
	/// </summary>
	public override void RetrievedSkus() {
		// Check if prior purchase included premium
		if (CryptoPlayerPrefs.GetInt("noAds") != 1 && !(IsItemPurchased(IAP_PREMIUM) || IsItemPurchased(IAP_UNLIMITED))) {
			CandyBase.instance.ShowBanner();
		}
		else {
			CandyBase.instance.HideBanner();
			CryptoPlayerPrefs.SetInt("noAds", 1); 
			CryptoPlayerPrefs.Save();
		}
	}
	
	/// <summary>
	/// Pausing on exit keeps the level timer from running while the app is away; an already paused
	/// game is left alone.
	/// </summary>
	protected override void ExitingApp() {
		if (currentScene == gameScene && !gameScene.isPaused) {
			PauseGame(null);
		}
	}
	
	/// <summary>
	/// Picks the reward by which external page was opened. An unmatched value keeps MoreTime with a
	/// count of 0, so nothing is added, but the sound still plays and the popup still closes.
	/// </summary>
	public override void LikeReturn() {
		LifelineType type = LifelineType.MoreTime;
		int lifelineCount = 0;
		switch (CandyBase.OPEN_EXTERNAL) {
		case CandyExternal.LIKE_US:
			lifelineCount = lifelineCountForLikeUs;
			type = lifelineTypeForLikeUs;
			break;
		case CandyExternal.LIKE_APPS:
			lifelineCount = lifelineCountForLikeOurApps;
			type = lifelineTypeForLikeOurApps;
			break;
		case CandyExternal.FOLLOW_US:
			lifelineCount = lifelineCountForFollowUs;
			type = lifelineTypeForFollowUs;
			break;
		}
		
		gameScene.SaveLifeline(type, CryptoPlayerPrefs.GetInt(LifelineButton.LifelineTypeName(type) + "COUNT") + lifelineCount);
		storeScene.UpdateLifelineButtonCount(type);
		gameScene.UpdateLifelineButtonCount(type);
		CandySoundManager.PlaySound(lifelineSound.name, 1.0f);
		freeLifelinesPopup.Close();
	}
	
	public override void ReceivedShareResultAction() {
		int lifelineCount = lifelineCountForAppShare;
		LifelineType type = lifelineTypeForAppShare;
		gameScene.SaveLifeline(type, CryptoPlayerPrefs.GetInt(LifelineButton.LifelineTypeName(type) + "COUNT") + lifelineCount);
		storeScene.UpdateLifelineButtonCount(type);
		gameScene.UpdateLifelineButtonCount(type);
		CandySoundManager.PlaySound(lifelineSound.name, 1.0f);
		freeLifelinesPopup.Close();
		// Cleared so a share is not offered again until the next OpenStoreCoroutine recomputes it.
		_showShare = false;
	}

	public override void RatePloy() {
		int lifelineCount = lifelineCountForRate;
		LifelineType type = lifelineTypeForRate;
		gameScene.SaveLifeline(type, CryptoPlayerPrefs.GetInt(LifelineButton.LifelineTypeName(type) + "COUNT") + lifelineCount);
		storeScene.UpdateLifelineButtonCount(type);
		gameScene.UpdateLifelineButtonCount(type);
		CandySoundManager.PlaySound(lifelineSound.name, 1.0f);
		freeLifelinesPopup.Close();
	}
	
	/// <summary>
	/// Acts only on an Escape press this frame while the scene is showing, touch is enabled and no
	/// ad is pending. In the game scene it toggles pause; other scenes use the base behaviour.
	/// </summary>
	protected override void AndroidBackButton() {
		if (Input.GetKeyDown(KeyCode.Escape) && currentScene.isShowing && FTouchManager.isEnabled && !willShowAd) {
			if (currentScene == gameScene) {
				if (gameScene.isPaused) {
					gameScene.ResumeGame();
				}
				else {
					PauseGame(null);
				}
			}
			else {
				base.AndroidBackButton();
			}
		}
	}

	public override void KCApplyReward(int rewardCount) {
		gameScene.SaveLifeline(LifelineType.RevealOne, CryptoPlayerPrefs.GetInt(LifelineButton.LifelineTypeName(LifelineType.RevealOne) + "COUNT") + rewardCount);
		gameScene.UpdateLifelineButtonCount(LifelineType.RevealOne);
		storeScene.UpdateLifelineButtonCount(LifelineType.RevealOne);
	}
	
	public override string StringForRewardCount(int rewardCount) {
		// Appends "s" only for counts above one: 1 gives "1 " plus the item text, 3 gives the
		// plural.
		string reward = rewardCount + " " + kcRewardedItemText + (rewardCount > 1 ? "s" : string.Empty);
		return reward;
	}
	
	public override bool ReadyToShowKing() {
		// Needs the key to exist at all, so a missing pref never counts as level 0 passing a
		// threshold of 0.
		return (CryptoPlayerPrefs.HasKey("levelHighestBeaten") && levelsBeforeKingsCourt <= CryptoPlayerPrefs.GetInt("levelHighestBeaten"));
	}
	
	public override void InitDCButtonForBar() {
		topBar.InitDCButton();
	}
	
	public override void Awake() {
		// Set before base.Awake so the base class sees this game's bundle ID during its own setup.
		bundleID = "com.telvanex.explorer11";
		base.Awake();
	}
		
	public override void Start() {
		CandyScene.slideDuration = 1.0f;
		CandyScene.slideEaseType = GoEaseType.QuadOut;
		// The SKU list has to be in place before base.Start; the static instance is assigned only
		// after it.
		iapSkus = new string[] { IAP_1, IAP_2, IAP_3, IAP_4, IAP_PREMIUM, IAP_UNLIMITED };
		base.Start();
		CandyBase.instance = this;
		
		// Atlases and fonts are loaded before any sprite or label below names an element from
		// them.
		Futile.atlasManager.LoadAtlas("Atlas/game");
		Futile.atlasManager.LoadAtlas("Atlas/gameCount");
		Futile.atlasManager.LoadAtlas("Atlas/store");
		
		Futile.atlasManager.LoadFont("Elegance72_game", "GAME_elegance_72", "Atlas/elegance_72", 0, 0);
		Futile.atlasManager.LoadFont("Elegance72_store", "STORE_elegance_72", "Atlas/elegance_72", 0, 0);
		Futile.atlasManager.LoadFont("ArialRoundedMT48_game", "GAME_arialRoundedMT_48", "Atlas/arialRoundedMT_48", 0, 0);
		Futile.atlasManager.LoadFont("ArialRoundedMT48_store", "STORE_arialRoundedMT_48", "Atlas/arialRoundedMT_48", 0, 0);
		
		Futile.atlasManager.LoadImage("BG/menuBg");
		bg = new FSprite("BG/menuBg");
		bg.width = Futile.screen.width;
		bg.height = Futile.screen.height;
		Futile.stage.AddChild(bg);
		// Keeps the full-screen background behind the scenes and top bar added later.
		bg.MoveToBack();
		
		int currentLevel = CryptoPlayerPrefs.GetInt("levelCurrent");
		
		_star = new FSprite("GAME_star");
		_star.scale = 0.35f;
		if (GameLogic.GetIsLevelMilestone(currentLevel)) {
			_star.alpha = 1.0f;
		}
		else {
			_star.alpha = 0.0f;
		}
		
		topBar = new CandyTopBar("GAME_navBg", Futile.screen.width, 59, 29.5f, 27.5f, 29.5f, 27.5f, 14, 10, true, 0.0f);
		if (topBar.dcStoreScene != null) {
			topBar.dcStoreScene.SignalCandySceneCovered += TopBarCovered;
			topBar.dcStoreScene.SignalCandySceneUnCovered += TopBarUncovered;
		}
		
		int currentScore = CryptoPlayerPrefs.GetInt("scoreCurrent");
		// When the level is a milestone the title is shifted right by half the star's scaled width
		// plus 10, which leaves room for the star placed just left of the text on the next line.
		topBar.SetTitle("Elegance72_game", "Level " + currentLevel + (currentScore > 0 ? " (" + currentScore + ")" : string.Empty), Color.clear, Color.black, 2.0f, 2.0f, _star.alpha == 1.0f ? _star.width * _star.scale / 2 + 10 : 0, 3, 0.85f, 0.0f);
		_star.x = -(topBar.title.textRect.width * topBar.title.scale / 2) - _star.width * _star.scale / 2;
		_star.y = topBar.title.y;
		topBar.AddChild(_star);
		topBar.SignalSlideOutCompleted += TopBarSlideOutCompleted;
		topBar.SignalDiamondClubSlideInStarted += DCSlideInStarted;
		topBar.SignalDiamondClubSlideOutStarted += DCSlideOutStarted;
		topBar.SignalDiamondClubSlideOutCompleted += DCSlideOutCompleted;
		// Daily bonus is offered once the current level reaches levelsBeforeDailyBonus and
		// unlimited is not owned; its reward adds one MoreTime and recomputes the checksum from
		// all stored counts.
		topBar.isDailyBonus = delegate() {
			return ((CandyBase.instance as Explorer11).levelsBeforeDailyBonus <= CryptoPlayerPrefs.GetInt("levelCurrent") && !(CandyBase.instance as Explorer11).IsItemPurchased(IAP_UNLIMITED));
		};
		topBar.rewardDailyBonus = delegate() {
			int checksum = 0;
			foreach (LifelineType type in Enum.GetValues(typeof(LifelineType))) {
				int initialCount = CryptoPlayerPrefs.GetInt(LifelineButton.LifelineTypeName(type) + "COUNT");
				if (type == LifelineType.MoreTime) {
					initialCount++;
					CryptoPlayerPrefs.SetInt(LifelineButton.LifelineTypeName(type) + "COUNT", initialCount);
				}
				checksum += initialCount;
			}
			CryptoPlayerPrefs.SetInt("lifelineChecksum", checksum * checksum);
			CryptoPlayerPrefs.Save();
			storeScene.UpdateLifelineButtonCount(LifelineType.MoreTime);
			gameScene.UpdateLifelineButtonCount(LifelineType.MoreTime);
			return;
		};
		
		_storeButton = new CandySliceButton("GAME_navButtonLight", 170, 47, 23.5f, 17.5f, 23.5f, 17.5f, storeButtonSound.name);
		_storeButton.x = Futile.screen.halfWidth - _storeButton.width/2 - 14;
		_storeButton.y = 3;
		_storeButton.SetLabel("Elegance72_store", "Store", 25, 1.0f, 0.85f, 0.0f);
		_storeButton.SignalRelease += OpenStore;
		
		FSprite rotatingLifeline = new FSprite("GAME_rotatingLifeline");
		rotatingLifeline.x = 20 + rotatingLifeline.width / 2 - _storeButton.width / 2;
		_storeButton.AddChild(rotatingLifeline);
		// Iterations of -1 repeat the tween without end, and the relative 360 turns the sprite one
		// full revolution every 3.6 seconds.
		GoTweenConfig rotationConfig = new GoTweenConfig().setDelay(0).setIterations(-1).floatProp("rotation", 360, true);
		Go.to(rotatingLifeline, 3.6f, rotationConfig);
		
		_pauseButton = new CandySliceButton("GAME_navButtonLight", 95, 47, 23.5f, 17.5f, 23.5f, 17.5f, pauseButtonSound.name);
		_pauseButton.y = 3;
		_pauseButton.SetLabel("Elegance72_store", "II", 0, 2.0f, 1.8f, 1.3f);
		_pauseButton.SignalRelease += PauseGame;
		
		menuScene = new MenuScene();
		
		storeScene = new StoreScene();
		storeScene.SignalCandySceneCovered += TopBarCovered;
		storeScene.SignalCandySceneUnCovered += TopBarUncovered;
		
		levelStartAndResultScene = new LevelStartAndResultScene();
		
		gameScene = new GameScene();
		
		pausePopup = new PausePopup();
		
		freeLifelinesPopup = new FreeLifelinesPopup();

		_pointsLabel = new CandyLabelWithShadow("Elegance72_game", "1000", Color.clear, Color.black, 2.0f, 2.0f, 1);
		// Centers the points label in the gap between the screen's left edge and a centered area
		// latexWidth wide: with halfWidth 240 and latexWidth 300, x is -240 + (240 - 150) / 2 =
		// -195.
		_pointsLabel.x = -Futile.screen.halfWidth + (Futile.screen.halfWidth - gameScene.latexWidth / 2) / 2;
		_pointsLabel.y = 3;
		
		// These two scenes are added to the base class's exitOnlyScenes list.
		exitOnlyScenes.Add(menuScene);
		exitOnlyScenes.Add(levelStartAndResultScene);
		
		// The menu is the first scene shown, and the top bar is added after it so the bar draws on
		// top.
		currentScene = menuScene;
		menuScene.isShowing = true;
		Futile.stage.AddChild(menuScene);
		Futile.stage.AddChild(topBar);
	}
	
	public override bool IsEligibleForNotifications() {
		// Reminders go only to players who have not reached the last level and do not own
		// unlimited.
		return CryptoPlayerPrefs.GetInt("levelCurrent") < totalLevels && !IsItemPurchased(IAP_UNLIMITED);
	}
	
	public override string NotificationString() {
		return SetNotification(_REVEAL_NOTIFICATION, 
								"Don't give up yet!", 
								"Tap here to claim a free \"" + LifelineButton.LifelineTypeName(LifelineType.RevealOne) + "\" lifeline!",
								"sndlifeline",
								false);
	}
	
	public override void ActOnOpenedAction(string action) {
		if (action == _REVEAL_NOTIFICATION) {
			LogFlurryEvent("Local Notif Launch - Shallow");
			CandySoundManager.PlaySound(lifelineSound.name, 1.0f);
			// Opening the reminder grants one RevealOne and confirms it in a native dialog.
			gameScene.SaveLifeline(LifelineType.RevealOne, CryptoPlayerPrefs.GetInt(LifelineButton.LifelineTypeName(LifelineType.RevealOne) + "COUNT") + 1);
			CandyNativeMessageDialog dialog = new CandyNativeMessageDialog("Success", "You have claimed 1 free \"" + LifelineButton.LifelineTypeName(LifelineType.RevealOne) + "\" lifeline!", "Ok");
			dialog.Show();
		}
	}
	
	public void OpenStore(CandySliceButton button = null) {
		// Started by name as a coroutine because opening may need to wait a frame for a
		// screenshot.
		StartCoroutine("OpenStoreCoroutine");
	}
	
	private IEnumerator OpenStoreCoroutine() {
		// File times are 100-nanosecond ticks, so dividing by 10,000,000 gives seconds and by 60
		// gives minutes. With a cooldown of 60, a last share 90 minutes ago makes a share due.
		_showShare = (((DateTime.Now.ToFileTimeUtc() - CryptoPlayerPrefs.GetLong("lastUntargetedShare")) / 10000000) / 60) >= minutesBetweenShares;
		if (currentScene == gameScene) {
			if (showShare) {
				// Stopping the timer also saves the time bar to "levelTime".
				StopTimer();
				freeLifelinesPopup.inGameScreenshot = true;
				Application.CaptureScreenshot("/Screenshot.png");
				// Unity writes the screenshot at the end of the frame, so waiting one frame
				// captures the game before the store slides over it.
				yield return null;
			}
			gameScene.SuspendGame(true);
		}
		else {
			freeLifelinesPopup.inGameScreenshot = false;
		}
		storeScene.SlideIn(CandySlideDirection.Up, true, StoreScene.slideDuration);
	}
	
	/// <summary>
	/// Waits frame by frame until the daily bonus check is done, so the countdown does not start
	/// under it.
	/// </summary>
	private IEnumerator StartGame() {
		while (!isDailyBonusChecked) {
			yield return null;
		}
		
		gameScene.LoadTimeAndStartCountdown();
	}
	
	private void PauseGame(CandySliceButton button) {
		gameScene.SuspendGame(true);
		pausePopup.Open();
	}
	
	private void TopBarCovered() {
		Futile.stage.RemoveChild(topBar);
	}
	
	private void TopBarUncovered() {
		Futile.stage.AddChild(topBar);
	}
	
	/// <summary>
	/// Runs while the bar is off screen: refreshes the title and star for the current level,
	/// rebuilds the buttons for the scene, then slides the bar back in.
	/// </summary>
	private void TopBarSlideOutCompleted() {
		int currentLevel = CryptoPlayerPrefs.GetInt("levelCurrent");
		int currentScore = CryptoPlayerPrefs.GetInt("scoreCurrent");
		if (GameLogic.GetIsLevelMilestone(currentLevel)) {
			_star.alpha = 1.0f;
		}
		else {
			_star.alpha = 0.0f;
		}

		topBar.ReplaceTitleText("Level " + currentLevel + (currentScore > 0 ? " (" + currentScore + ")" : string.Empty), _star.alpha == 1.0f ? _star.width * _star.scale / 2 + 10 : 0, 3, 0.85f, 0.0f);
		_star.x = -(topBar.title.textRect.width * topBar.title.scale / 2) - _star.width * _star.scale / 2;
		_star.y = topBar.title.y;
		
		// Removing everything first keeps the label and buttons from being added twice across
		// repeated slides.
		topBar.RemoveChild(_pointsLabel);
		topBar.RemoveAllButtons();
		
		if (currentScene == gameScene) {
			topBar.AddButton(_pauseButton, CandyTopBarButtonAlignment.RIGHT);
			topBar.AddButton(_storeButton, CandyTopBarButtonAlignment.RIGHT);
			// Shows the score the saved time bar is worth; "levelTime" comes from StopTimer, or 1
			// after InitPrefs.
			_pointsLabel.text = Math.Round(GameLogic.GetStartingScore() * CryptoPlayerPrefs.GetFloat("levelTime")).ToString();
			topBar.AddChild(_pointsLabel);
		}
		else if (currentScene != menuScene) {
			topBar.AddButton(_storeButton, CandyTopBarButtonAlignment.RIGHT);
		}
		
		topBar.SlideIn(-1);
	}
	
	/// <summary>
	/// The game is suspended while that panel covers it and resumed in DCSlideOutCompleted, only if
	/// the game scene is current.
	/// </summary>
	private void DCSlideInStarted() {
		if (currentScene == gameScene) {
			gameScene.SuspendGame(true);
		}
	}
	
	private void DCSlideOutStarted() {
		bg.MoveToBack();
	}
	
	private void DCSlideOutCompleted() {
		if (currentScene == gameScene) {
			gameScene.ResumeGame();
		}
	}
	
	public override void Update() {
		base.Update();
		
		if (_startTimer) {
			float newTimerTime = Time.time;
			float elapsedSinceLastCheck = newTimerTime - _previousTimerTime;
			_previousTimerTime = newTimerTime;
			
			// Each frame takes elapsed/total off the bar: with a 60-second level, a 0.5-second
			// frame removes about 0.0083, and points are the starting score times what is left,
			// rounded.
			if (gameScene.timeBar.percentTime > 0) {
				gameScene.timeBar.percentTime -= (elapsedSinceLastCheck / _totalTimerTime);
				gameScene.currentPoints = (int)Math.Round(GameLogic.GetStartingScore() * gameScene.timeBar.percentTime);
				_pointsLabel.text = gameScene.currentPoints.ToString();
			}
			else {
				// Once the bar reaches zero the timer stops itself, shows 0 points and calls
				// gameScene.TimerEnded.
				_startTimer = false;
				gameScene.currentPoints = 0;
				_pointsLabel.text = "0";
				gameScene.TimerEnded();
			}
		}
	}
	
	public void StartTimer() {
		// The duration comes from the current level; StartTimer does not reset the bar, so a
		// resumed level keeps its remaining fraction.
		_totalTimerTime = GameLogic.GetStartingSecondsForLevel(CryptoPlayerPrefs.GetInt("levelCurrent"));
		_startTimer = true;
		_previousTimerTime = Time.time;
	}
	
	public void StopTimer() {
		_startTimer = false;
		CryptoPlayerPrefs.SetFloat("levelTime", gameScene.timeBar.percentTime);
		CryptoPlayerPrefs.Save();
	}
	
	public void AddTime(float ratioToAdd) {
		// Caps the bar at full: 0.8 plus 0.3 becomes 1, not 1.1; points and label are then
		// recomputed as in Update.
		gameScene.timeBar.percentTime = (gameScene.timeBar.percentTime + ratioToAdd > 1 ? 1 : gameScene.timeBar.percentTime + ratioToAdd);
		gameScene.currentPoints = (int)Math.Round(GameLogic.GetStartingScore() * gameScene.timeBar.percentTime);
		_pointsLabel.text = gameScene.currentPoints.ToString();
	}
}
